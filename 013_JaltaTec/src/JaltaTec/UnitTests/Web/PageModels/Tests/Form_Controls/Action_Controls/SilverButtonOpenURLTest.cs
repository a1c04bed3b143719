/*
 * Browser-driven tests for an open-URL button control. Each test passes a delegate to
 * WebTestRunner.RunTest, which supplies a RemoteWebDriver. Inside the delegate the test opens a
 * flow through RunFlowPage, finds controls by component ID, drives them with clicks, keys and
 * text, and checks results through FrameworkUnitTestAssertion. Every test that opens a popup
 * starts with the same steps: click, then SwitchToNextWindow, then a URL check; where further
 * steps follow, it also calls Close and then SwitchBack so later lookups act on the original form.
 * Several tests reuse the same flow IDs and component IDs, so editing one form in the flow can
 * affect more than one test here.
 */
using System;
using NUnit.Framework;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Tests.Utilities;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
    /// <summary>
    /// Listed under the form-controls and action-controls category through
    /// FrameworkUnitTestCategory, and derives from BaseUnitTest.
    /// </summary>
    [TestFixture]
    [FrameworkUnitTestCategory("Form Controls", "Form Action Controls")]
    public class SilverButtonOpenURLTest : BaseUnitTest
    {
        /// <summary>
        /// Checks that two open-URL buttons load, that the first is semantic, has the shared help
        /// message and shows a label full of special characters. It then has each button open a
        /// window and checks the address; the second window holds a portal page whose report viewer
        /// is also checked.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // The anonymous delegate receives the driver from the runner; every lookup, click and
            // assertion below acts through that driver.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                //Asserting SilverButtonOpenURL
                var runFlowPage = new RunFlowPage(driver, "d6f25ac3-a501-11e7-9bfa-902b34cef3f9");
                // GetComponentByID only wraps the control; the IsLoaded assertion that follows is
                // where a missing control fails, with a message naming which button was absent.
                var buttonToOpenDecisionsURL = runFlowPage.GetComponentByID<SilverButtonOpenURL>("a547bcc7-8c1a-406b-841c-0f30f686c144");
                FrameworkUnitTestAssertion.Assert(buttonToOpenDecisionsURL.IsLoaded, "Fail: SilverButtonOpenURL as 'buttonToOpenDecisionsURL' is not loaded on the form");
                //Asserting another SilverButtonOpenURL
                var buttonToOpenMyTaskFolder = runFlowPage.GetComponentByID<SilverButtonOpenURL>("32388e60-0afd-4ed0-8482-2310d43dd6ff");
                FrameworkUnitTestAssertion.Assert(buttonToOpenMyTaskFolder.IsLoaded, "Fail: SilverButtonOpenURL as 'buttonToOpenMyTaskFolder' is not loaded on the form");
                //Semantic
                FrameworkUnitTestAssertion.Assert(buttonToOpenDecisionsURL.IsSemantic(), "Fail: Silver Open URL button is not semantic control.");
                //HelpMessage
                FrameworkUnitTestAssertion.Assert(buttonToOpenDecisionsURL.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + buttonToOpenDecisionsURL.HelpMessage + "'");
                //Special Characters
                buttonToOpenDecisionsURL.AssertUntilTextMatch("\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+. Click to Open Decisions", "Given text with special character is not displayed on open URL button");
                //Asserting button to open Decisions website first 
                buttonToOpenDecisionsURL.Click();
                // After the switch, the driver's current window is the popup, so the URL check
                // that follows reads the popup's address even though it is called on the button;
                // newWindow is used for the failure message and for closing.
                NewWindowPage newWindow = buttonToOpenDecisionsURL.SwitchToNextWindow();
                // Only the base address is given to IsURLContains; the same string is echoed in
                // the failure message next to the URL actually received.
                string DecisionsURL = "https://vendor.example/";
                // What we're looking for is whether we are at the proper URL. 
                FrameworkUnitTestAssertion.Assert(buttonToOpenDecisionsURL.IsURLContains(DecisionsURL), "Button to open decisions website : Expected URL - '" + DecisionsURL + "', Received URL - '" + newWindow.GetCurrentURL() + "'");
                // The popup is closed before SwitchBack so it does not stay open while the second
                // button opens its own window below.
                newWindow.Close();
                // Here we need to switch back to the original window.
                buttonToOpenDecisionsURL.SwitchBack();


                //Asserting button to open the task folder
                buttonToOpenMyTaskFolder.Click();
                // newWindow is reassigned for the second popup; the first one was already closed,
                // so the old reference is no longer needed.
                newWindow = buttonToOpenMyTaskFolder.SwitchToNextWindow();
                // Expected address is built at run time from Helpers.GetBaseUrl plus a portal
                // path, a folder ID and query options, so the test follows whatever server the
                // helper returns instead of a fixed host.
                DecisionsURL = Helpers.GetBaseUrl() + "/Primary/H/?FolderId=70381b25-c2cd-11e7-9c12-902b34b80ee3&pageName=AccountPage&ForceFormat=true&Chrome=TopBarOnly";
                FrameworkUnitTestAssertion.Assert(buttonToOpenMyTaskFolder.IsURLContains(DecisionsURL), "Button To user portal folder : Expected URL - '" + DecisionsURL + "', Received URL - '" + newWindow.GetCurrentURL() + "'");
                // This lookup goes through newWindow, not runFlowPage, because the report viewer
                // part sits on the page in the popup; this popup is not closed before the test
                // ends.
                ReportViewerPart reportViewer = newWindow.GetComponentByID<ReportViewerPart>("e1d4f618-605a-40c8-a860-145c238cb5b4");
                // Grid mode is set before the load checks so that the GridView assertion two steps
                // later inspects the grid rendering of the report.
                reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // The part as a whole is checked first and the grid view second, so a failure
                // message tells which of the two did not load.
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.IsReportViewerPartLoaded(), "AccountPage report viewer part does not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Grid view of AccountPage report viewer does not loaded.");
            });
        }

        /// <summary>
        /// Checks keyboard triggers in the same flow as BasicTest: on the first button 'f' moves
        /// focus and 't' opens the URL; on the second, 'r' raises a URL validation, and after a URL
        /// is typed into the text box a click opens it.
        /// </summary>
        [Test]
        public void KeyTriggersTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // Same flow ID as BasicTest and TranslationTest, so all three depend on the same
                // form.
                var runFlowPage = new RunFlowPage(driver, "d6f25ac3-a501-11e7-9bfa-902b34cef3f9");
                var buttonToOpenURLByKey1Trigger = runFlowPage.GetComponentByID<SilverButtonOpenURL>("3ec0b859-4a16-4e7f-aa5b-61a74f9c6e52");
                var buttonToOpenURLByKey2Trigger = runFlowPage.GetComponentByID<SilverButtonOpenURL>("974bf21e-4e05-4c16-b4a6-91bc758edb4c");
                // Same component ID as the button BasicTest uses for the vendor address; here it
                // is only the expected focus target of the 'f' key.
                var buttonToOpenAndSetTextboxWithSpl = runFlowPage.GetComponentByID<SilverButtonOpenURL>("a547bcc7-8c1a-406b-841c-0f30f686c144");
                var SilverTextBox = runFlowPage.GetComponentByID<SilverTextBox>("ed67d16c-74d4-4e33-a672-0c51b0f06c1e");
                // All four controls are asserted loaded before any key is sent, so a missing
                // control fails with its own message instead of at a later SendKey.
                FrameworkUnitTestAssertion.Assert(SilverTextBox.IsLoaded, "Fail: SilverTextBox is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(buttonToOpenURLByKey1Trigger.IsLoaded, "Fail: Open URL Key Trigger Button 1 is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(buttonToOpenURLByKey2Trigger.IsLoaded, "Fail: Open URL Key Trigger Button 2 is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(buttonToOpenAndSetTextboxWithSpl.IsLoaded, "Fail: Open URL Key Trigger Button with special characters as name is not loaded on form.");

                // Key F moves focus to another button; key T triggers Open URL.
                buttonToOpenURLByKey1Trigger.SetFocus();
                // 'f' goes to the button focused just above; the IsActiveWithWait assertion then
                // expects focus to have landed on the special-character button.
                buttonToOpenURLByKey1Trigger.SendKey("f");
                FrameworkUnitTestAssertion.Assert(buttonToOpenAndSetTextboxWithSpl.IsActiveWithWait(),
                    "Button to open URL is not focused after triggering 'f' key on Key Trigger Button 1.");
                // Focus is set again because the 'f' key moved it away; without this the 't' key
                // would be sent with focus on the other button.
                buttonToOpenURLByKey1Trigger.SetFocus();
                // 't' is the trigger that opens the URL; the resulting window is then taken,
                // checked, closed and left in the same order as after a click in BasicTest.
                buttonToOpenURLByKey1Trigger.SendKey("t");
                NewWindowPage newWindow = buttonToOpenURLByKey1Trigger.SwitchToNextWindow();
                string DecisionsURL = "https://vendor.example/";
                FrameworkUnitTestAssertion.Assert(buttonToOpenURLByKey1Trigger.IsURLContains(DecisionsURL), "Button to open decisions website : Expected URL - '" + DecisionsURL + "', Received URL - '" + newWindow.GetCurrentURL() + "'");
                newWindow.Close();
                buttonToOpenURLByKey1Trigger.SwitchBack();

                // Testing validation when no valid URL is given.
                buttonToOpenURLByKey2Trigger.SetFocus();
                // At this point no URL has been typed into the text box, and the assertion expects
                // 'r' to show the 'Please enter valid url.' message on this button.
                buttonToOpenURLByKey2Trigger.SendKey("r");
                FrameworkUnitTestAssertion.Assert(buttonToOpenURLByKey2Trigger.HasValidationWithMessage("Please enter valid url."),
                               "Open URL Key Trigger Button 2 does not have validation after pressing 'R' key.");
                // Typing the vendor address into the text box comes before the 'd' key and the
                // click, so the second button has an address to open when it is clicked.
                SilverTextBox.Text = "https://vendor.example/";
                buttonToOpenURLByKey2Trigger.SendKey("d");
                buttonToOpenURLByKey2Trigger.Click();
                newWindow = buttonToOpenURLByKey1Trigger.SwitchToNextWindow();
                // This is the last check of the test; the popup it reads is not closed.
                FrameworkUnitTestAssertion.Assert(buttonToOpenURLByKey2Trigger.IsURLContains(DecisionsURL), "Decisions website is not opened after clicking on key trigger button 2 : Expected URL - '" + DecisionsURL + "', Received URL - '" + newWindow.GetCurrentURL() + "'");
            });
        }


        /// <summary>
        /// Checks rule-driven visibility and enablement: both buttons start hidden and disabled,
        /// become visible and enabled once the two text boxes hold the values the rules accept, go
        /// back with other values, and a button on the next form takes its initial states from flow
        /// data mapped from this form.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // This flow ID is used only by this test.
                var runFlowPage = new RunFlowPage(driver, "45054eb2-a789-11e7-9bfa-902b34cef3f9");
                var submitButtonOpenURL1 = runFlowPage.GetComponentByID<SilverButtonOpenURL>("e105e301-e109-4111-891a-4a2dff72b167");
                var submitButtonOpenURL2 = runFlowPage.GetComponentByID<SilverButtonOpenURL>("b3059fda-da2c-42d4-b259-2fab2aaf93fb");
                var nextButton = runFlowPage.GetComponentByID<SilverButton>("35b21d03-37ff-462c-944a-ebf127a2db48");
                var textbox1 = runFlowPage.GetComponentByID<SilverTextBox>("df1bfa98-3976-492c-b4b7-43c5f6616052");
                var textbox2 = runFlowPage.GetComponentByID<SilverTextBox>("ceb86643-cdd3-4295-9f07-c558d464a8e1");
                // Both text boxes must load first, since every visibility and enablement change
                // asserted below is driven by their contents.
                FrameworkUnitTestAssertion.Assert(textbox1.IsLoaded, "Fail: SilverTextBox 1 is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(textbox2.IsLoaded, "Fail: SilverTextBox 2 is not loaded on the form");
                // The WithWait variants are used for every state check in this test, so a state
                // applied after the form renders can still be observed.
                FrameworkUnitTestAssertion.Assert(submitButtonOpenURL1.IsHiddenWithWait(), "'Open URL Button1' is visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(submitButtonOpenURL1.IsDisabledWithWait(), "Open URL Button1' is enabled when InitiallyEnabled is set to false.");
                FrameworkUnitTestAssertion.Assert(submitButtonOpenURL2.IsHiddenWithWait(), "'Open URL Button2' is visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(submitButtonOpenURL2.IsDisabledWithWait(), "'Previous Button2' is enabled when InitiallyEnabled is set to false.");
                // Worked case: 'samplecompany' in the first box and 'decisions' in the second are
                // the values that make the next four assertions pass, with both buttons visible
                // and enabled.
                textbox1.Text = "samplecompany";
                textbox2.Text = "decisions";

                // Asserting on Open URL Submit Button 1
                FrameworkUnitTestAssertion.Assert(submitButtonOpenURL1.IsVisibleWithWait(),
                    "'Open URL Button1' is not visible after entering valid value inside 'Textbox1'.");
                FrameworkUnitTestAssertion.Assert(submitButtonOpenURL1.IsEnabledWithWait(),
                    "'Open URL Button1' is not enabled after entering valid value inside 'Textbox1'.");

                // Asserting on Open URL Submit Button 2
                FrameworkUnitTestAssertion.Assert(submitButtonOpenURL2.IsVisibleWithWait(),
                    "'Open URL Button2' is not visible after entering valid value inside 'Textbox2'.");
                FrameworkUnitTestAssertion.Assert(submitButtonOpenURL2.IsEnabledWithWait(),
                    "'Open URL Button2' is not enabled after entering valid value inside 'Textbox2'.");
                // Only Button2 is clicked; Button1 is checked for state alone.
                submitButtonOpenURL2.Click();
                NewWindowPage newWindowPage = submitButtonOpenURL2.SwitchToNextWindow();
                string DecisionsURL = "https://vendor.example/";
                // What we're looking for is whether we are at the proper URL. 
                FrameworkUnitTestAssertion.Assert(submitButtonOpenURL2.IsURLContains(DecisionsURL), "Decisions website on click of open URL button2 : Expected URL - '" + DecisionsURL + "', Received URL - '" + newWindowPage.GetCurrentURL() + "'");
                newWindowPage.Close();
                // Here we need to switch back to the original window.
                submitButtonOpenURL2.SwitchBack();

                // Worked case: 'abc' and 'xyz' are values the rules do not accept, so both buttons
                // are expected to go back to hidden and disabled in the four assertions that
                // follow.
                textbox1.Text = "abc";
                textbox2.Text = "xyz";
                FrameworkUnitTestAssertion.Assert(submitButtonOpenURL1.IsHiddenWithWait(),
                    "'Open URL Button1' is visible when invalid value entered inside textebox1.");
                FrameworkUnitTestAssertion.Assert(submitButtonOpenURL1.IsDisabledWithWait(),
                    "Open URL Button1' is enabled when invalid value entered inside textebox1.");
                FrameworkUnitTestAssertion.Assert(submitButtonOpenURL2.IsHiddenWithWait(),
                    "'Open URL Button2' is visible when invalid value entered inside textebox2.");
                FrameworkUnitTestAssertion.Assert(submitButtonOpenURL2.IsDisabledWithWait(),
                    "'Open URL Button2' is enabled when invalid value entered inside textebox2.");
                // Clicking next submits the form, and WaitForFormSubmit has to finish before the
                // lookup below, because that component ID belongs to the next form and is looked
                // up through the same runFlowPage.
                nextButton.Click();
                runFlowPage.WaitForFormSubmit();
                var SubmitButtonOnTargetForm = runFlowPage.GetComponentByID<SilverButtonOpenURL>("35c9d624-2f1e-48c2-8022-72b8c46fe153");
                FrameworkUnitTestAssertion.Assert(SubmitButtonOnTargetForm.IsVisibleWithWait(),
                    "'Open URL Button On Second Form' is not visible when Initially Visible from flow data value is mapped as true from previous form.");
                FrameworkUnitTestAssertion.Assert(SubmitButtonOnTargetForm.IsEnabledWithWait(),
                    "'Open URL Button On Second Form' is not enabled when Initially Enabled from flow data value is mapped as true from previous form.");
            });
        }

        /// <summary>
        /// Checks fatal and warning validations on an open-URL button: both appear after the event
        /// button is clicked, each clears when its text box holds the accepted value, and the
        /// overridden yellow background stays in every state; a second form repeats the rules with
        /// one button per validation kind.
        /// </summary>
        [Test]
        public void ValidationRuleTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // This flow ID is used only by this test.
                var runFlowPage = new RunFlowPage(driver, "6a0cea1c-af5c-11e7-9bfa-902b34cef3f9");
                // Only this test waits for the portal spinner, so its component lookups start
                // after the spinner is gone.
                runFlowPage.WaitForPortalSpinner();
                //Checking if controls are loaded
                var inputTextBox = runFlowPage.GetComponentByID<SilverTextBox>("10acbc59-8010-4c51-8473-1e6e7f36e1c9");
                FrameworkUnitTestAssertion.Assert(inputTextBox.IsLoaded, "Fail: SilverTextBox as 'inputTextBox' is not loaded on the form");
                var outputTextBox = runFlowPage.GetComponentByID<SilverTextBox>("30447526-09f2-4e01-9c4d-d222a537d053");
                FrameworkUnitTestAssertion.Assert(outputTextBox.IsLoaded, "Fail: SilverTextBox as 'outputTextBox' is not loaded on the form");
                var showValidation = runFlowPage.GetComponentByID<SilverEventButton>("7d20cb40-2364-4e13-a99f-3e14c75dbed4");
                FrameworkUnitTestAssertion.Assert(showValidation.IsLoaded, "Fail: SilverEventButton is not loaded on the form");
                var openURLCheckingFataleAndWarning = runFlowPage.GetComponentByID<SilverButtonOpenURL>("5e127b3b-a2bc-43b0-ad31-556a463ddc2a");
                FrameworkUnitTestAssertion.Assert(openURLCheckingFataleAndWarning.IsLoaded, "Fail: SilverButtonOpenURL as 'openURLButton' is not loaded on the form");
                var colorCheckForOpenURL = runFlowPage.GetComponentByID<SilverButton>("643e914e-586d-4686-b4b8-25d8236b889a");
                // The overridden background, computed as rgba(255, 255, 0, 1), is asserted before
                // validation, after validations appear and after they clear, so validation styling
                // must not replace it.
                openURLCheckingFataleAndWarning.AssertButtonStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Override BackGround Color Property on openURLButton.");
                showValidation.Click();
                // GetAllIssues returns the tooltip messages as strings; exactly two are expected,
                // the fatal and the warning, and each is then matched by its full text.
                string[] AllValidations = openURLCheckingFataleAndWarning.GetAllIssues();
                FrameworkUnitTestAssertion.Assert(AllValidations.Length == 2, string.Format("Validation tool-tip on open URL button before entering any value in TextBox's: Expected - 2, Getting - {0}", AllValidations.Length));
                FrameworkUnitTestAssertion.Assert(AllValidations.Contains("Please enter decisions to avoid fatal validation."), "Fatal validation tool-tip is not present on open URL button.");
                FrameworkUnitTestAssertion.Assert(AllValidations.Contains("Enter samplecompany to avoid warning validation."), "Warning validation tool-tip is not present on open URL button.");
                openURLCheckingFataleAndWarning.AssertButtonStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Override BackGround Color Property after validation shown on openURLButton.");


                // Worked case: 'decisions' in the input box satisfies the fatal rule while 'abc'
                // in the output box still breaks the warning rule, so one issue remains and it is
                // the warning.
                inputTextBox.Text = "decisions";
                outputTextBox.Text = "abc";
                string[] AllValidation = openURLCheckingFataleAndWarning.GetAllIssues();
                FrameworkUnitTestAssertion.Assert(AllValidation.Length == 1, string.Format("Number of validation tool-tip on open URL button after entering valid text in input TextBox and invalid text in output TextBox: Expected - 1, Getting - {0}", AllValidation.Length));
                FrameworkUnitTestAssertion.Assert(!AllValidation.Contains("Please enter decisions to avoid fatal validation."), "Fatal validation tool-tip is still present on open URL button after entering valid text inside input TextBox.");
                FrameworkUnitTestAssertion.Assert(AllValidation.Contains("Enter samplecompany to avoid warning validation."), "Warning validation tool-tip is not present on open URL button after entering invalid text inside output TextBox.");

                // Swapped case: 'samplecompany' satisfies the warning rule and 'abc' breaks the
                // fatal one, so one fatal issue is expected and the warning text must be absent.
                outputTextBox.Text = "samplecompany";
                inputTextBox.Text = "abc";
                // This step reads validations through the Validation property, while the
                // surrounding steps call the button's own GetAllIssues.
                openURLCheckingFataleAndWarning.Validation.AssertFatalValidationsCount(1, string.Format("Number of validation tool-tip after entering valid text in output TextBox and invalid text in input TextBox: Expected - 0, Getting - {0}",
                    openURLCheckingFataleAndWarning.Validation.GetAllIssues().Count()));
                FrameworkUnitTestAssertion.Assert(openURLCheckingFataleAndWarning.Validation.HasValidationWithMessage("Please enter decisions to avoid fatal validation."),
                    "Fatal validation tool-tip is not present on open URL button after entering invalid text inside input textbox.");
                string[] AllValidations2 = openURLCheckingFataleAndWarning.GetAllIssues();
                FrameworkUnitTestAssertion.Assert(!AllValidations2.Contains("Enter samplecompany to avoid warning validation."), "Warning validation tool-tip is still present on open URL button after entering valid text inside output textbox.");


                // With 'decisions' in the input box and 'samplecompany' still in the output box,
                // both rules hold, so WaitUntilAllValidationsGone has to return true.
                inputTextBox.Text = "decisions";
                FrameworkUnitTestAssertion.Assert(openURLCheckingFataleAndWarning.WaitUntilAllValidationsGone(), "Validation is shown on openURLButton, even when all TextBox has correct value. ");
                openURLCheckingFataleAndWarning.AssertButtonStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Override BackGround Color Property after validation gone from openURLButton.");
                // This button submits to the second form; WaitForFormSubmit is awaited before the
                // second form's controls are looked up.
                colorCheckForOpenURL.Click();
                runFlowPage.WaitForFormSubmit();

                //Second form
                var googleOpenURLButton = runFlowPage.GetComponentByID<SilverButtonOpenURL>("dd974e5a-868e-4df9-9f47-07ed216a9f78");
                var decisionsOpenURLButton = runFlowPage.GetComponentByID<SilverButtonOpenURL>("a9877f3b-1b77-4a29-92c5-f4a665ff2512");
                FrameworkUnitTestAssertion.Assert(googleOpenURLButton.IsLoaded, "Fail: SilverButtonOpenURL as 'googleOpenURLButton' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(decisionsOpenURLButton.IsLoaded, "Fail: SilverButtonOpenURL as 'decisionsOpenURLButton' is not loaded on the form");
                var textbox1 = runFlowPage.GetComponentByID<SilverTextBox>("893a8979-cab3-4b18-88af-23ad999ad283");
                var textbox2 = runFlowPage.GetComponentByID<SilverTextBox>("405b26c1-d3fc-4c0f-b152-d6b280a90b27");
                FrameworkUnitTestAssertion.Assert(textbox1.IsLoaded, "Fail: SilverTextBox as 'textbox1' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(textbox2.IsLoaded, "Fail: SilverTextBox as 'textbox2' is not loaded on the form");
                // Worked case on the second form: 'abc' in textbox1 gives the first button one
                // fatal validation, and 'abc' in textbox2 gives the second button one warning
                // validation.
                textbox1.Text = "abc";
                string[] fatalOnSubmitOnTargetForm = googleOpenURLButton.GetAllFatalValidations();
                FrameworkUnitTestAssertion.Assert(fatalOnSubmitOnTargetForm.Length == 1, "No fatal validation present on 'GoogleOpenURLButton' after entering invalid value inside TextBox 1.");
                textbox2.Text = "abc";
                string[] warningOnSubmitOnTargetForm = decisionsOpenURLButton.GetAllWarningValidations();
                FrameworkUnitTestAssertion.Assert(warningOnSubmitOnTargetForm.Length == 1, "No warning validation present on 'decisionsOpenURLButton' after entering invalid value inside TextBox 2.");
                // Replacing the values with 'samplecompany' and 'decisions' satisfies both rules,
                // so both buttons are expected to lose all validations.
                textbox1.Text = "samplecompany";
                textbox2.Text = "decisions";
                FrameworkUnitTestAssertion.Assert(googleOpenURLButton.WaitUntilAllValidationsGone(), "Fatal validation present on 'GoogleOpenURLButton' after entering valid value inside TextBox 1.");
                FrameworkUnitTestAssertion.Assert(decisionsOpenURLButton.WaitUntilAllValidationsGone(), "Warning validation present on 'DecisionsOpenURLButton' after entering valid value inside TextBox 2.");
            });
        }

        /// <summary>
        /// Compares two open-URL buttons: one with a constant address and one whose address comes
        /// from the text box through flow data.
        /// </summary>
        [Test]
        public void DataConsumerTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // This flow ID is used only by this test.
                var runFlowPage = new RunFlowPage(driver, "1a666528-b018-11e7-9bfc-902b34cef3f9");
                var textBox = runFlowPage.GetComponentByID<SilverTextBox>("3205126b-66b5-41e3-ab1f-c970dcf48425");
                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: SilverTextBox is not loaded on the form");
                var silverButtonOpenURLConstant = runFlowPage.GetComponentByID<SilverButtonOpenURL>("f797b0cd-9321-4d03-aa25-7cca3de5afd9");
                var silverButtonOpenURLDataFlow = runFlowPage.GetComponentByID<SilverButtonOpenURL>("e5f233e4-3e47-412a-81e4-4e77c56c93d8");
                FrameworkUnitTestAssertion.Assert(silverButtonOpenURLConstant.IsLoaded, "Fail: SilverButtonOpenURL as 'constantValueOpenURLButton' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(silverButtonOpenURLDataFlow.IsLoaded, "Fail: SilverButtonOpenURL as 'usingDataFlowOpenURLButton' is not loaded on the form");
                // The text box is filled before either click, so the data-flow button already has
                // its address when clicked, while the constant button is still expected to open
                // the vendor address.
                textBox.Text = "https://twitter.com/";
                silverButtonOpenURLConstant.Click();
                NewWindowPage newWindow = silverButtonOpenURLConstant.SwitchToNextWindow();
                // This string feeds only the failure message; the check itself matches on the host
                // name alone.
                string DecisionsURL = "https://vendor.example/";
                // What we're looking for is whether we are at the proper URL. 
                FrameworkUnitTestAssertion.Assert(newWindow.IsURLContains("vendor.example"), "Decisions website is not opened after clicking on 'Constant Value Open URL Button' : Expected URL - '" + DecisionsURL + "', Received URL - '" + newWindow.GetCurrentURL() + "'");
                newWindow.Close();
                silverButtonOpenURLConstant.SwitchBack();
                silverButtonOpenURLDataFlow.Click();
                silverButtonOpenURLDataFlow.SwitchToNextWindow();
                DecisionsURL = "https://twitter.com/";
                // The address is read through the button after the switch, and this popup is not
                // closed before the test ends.
                FrameworkUnitTestAssertion.Assert(silverButtonOpenURLDataFlow.IsURLContains("twitter.com"), "Twitter website is not opened after clicking on 'Open URL Button Using Data Flow' : Expected URL - '" + DecisionsURL + "', Received URL - '" + silverButtonOpenURLDataFlow.GetCurrentURL() + "'");
            });
        }

        /// <summary>
        /// Reads computed styles of three buttons styled three ways: an explicit custom style, a
        /// custom style that uses the form font, and a CSS class.
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // Same flow and component IDs as WindowSizeAndTabbingTest.
                var runFlowPage = new RunFlowPage(driver, "b336eac9-affe-11e7-9bfc-902b34cef3f9");
                var customStyleOpenURLButton = runFlowPage.GetComponentByID<SilverButtonOpenURL>("7b1f57f4-c847-41a7-84b3-59c5de56140a");
                var usingFormFontOpenURLButton = runFlowPage.GetComponentByID<SilverButtonOpenURL>("58fedae3-055d-473c-8803-56fdbd628023");
                var usingCssClassOpenURLButton = runFlowPage.GetComponentByID<SilverButtonOpenURL>("b7e4fc50-7be6-4d53-9c95-dc1be1a7ce16");
                FrameworkUnitTestAssertion.Assert(customStyleOpenURLButton.IsLoaded, "Fail: SilverButtonOpenURL as 'customStyleOpenURLButton' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(usingFormFontOpenURLButton.IsLoaded, "Fail: SilverButtonOpenURL as 'usingFormFontOpenURLButton' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(usingCssClassOpenURLButton.IsLoaded, "Fail: SilverButtonOpenURL as 'usingCssClassOpenURLButton' is not loaded on the form");
                // Font family goes through HasFontFamily; the other properties go through
                // AssertButtonStyle with values in the browser's computed format, such as '16px'
                // sizes, '700' for bold and colors as rgba(r, g, b, a).
                FrameworkUnitTestAssertion.Assert(customStyleOpenURLButton.HasFontFamily("Courier New"), "Custom Style Open URL Button : font-family is not properly applied.");
                customStyleOpenURLButton.AssertButtonStyle("font-Size", "16px", "Custom Style Open URL Button font-size");
                customStyleOpenURLButton.AssertButtonStyle("color", "rgba(209, 140, 0, 1)", "Custom Style Open URL Button font-color");
                customStyleOpenURLButton.AssertButtonStyle("font-weight", "700", "Custom Style Open URL Button font-weight");
                customStyleOpenURLButton.AssertButtonStyle("text-decoration", "underline", "Custom Style Open URL Button text-decoration");
                customStyleOpenURLButton.AssertButtonStyle("font-style", "italic", "Custom Style Open URL Button font-style");
                // Expected colors are written in the rgba(r, g, b, a) form with spaces after
                // commas, the form the browser's computed style uses.
                customStyleOpenURLButton.AssertButtonStyle("background-color", "rgba(0, 112, 192, 1)", "Custom Style Open URL Button background-color");

                FrameworkUnitTestAssertion.Assert(usingFormFontOpenURLButton.HasFontFamily("Times New Roman"), "Custom Style Using Form Font On Open URL Button : Inavlid font-family is applied");
                usingFormFontOpenURLButton.AssertButtonStyle("font-Size", "20px", "Custom Style Using Form Font On Open URL Button font-size");
                usingFormFontOpenURLButton.AssertButtonStyle("color", "rgba(0, 114, 144, 1)", "Custom Style Using Form Font On Open URL Button font-color");
                usingFormFontOpenURLButton.AssertButtonStyle("background-color", "rgba(209, 237, 255, 1)", "Custom Style Using Form Font On Open URL Button background-color");
                usingFormFontOpenURLButton.AssertButtonStyle("font-weight", "700", "Custom Style Using Form Font On Open URL Button font-weight");
                usingFormFontOpenURLButton.AssertButtonStyle("text-decoration", "underline", "Custom Style Using Form Font On Open URL Button text-decoration");
                usingFormFontOpenURLButton.AssertButtonStyle("font-style", "italic", "Custom Style Using Form Font On Open URL Button font-style");
                // Borders are checked on the top side only, as separate width, style and color
                // properties; for this button the unfocused top border color is rgba(0, 129, 194,
                // 1).
                usingFormFontOpenURLButton.AssertButtonStyle("border-top-width", "1px", "Custom style using Form Font Open URL Button border-width");
                usingFormFontOpenURLButton.AssertButtonStyle("border-top-style", "solid", "Custom style Using Form Font Open URL Button border-style");
                usingFormFontOpenURLButton.AssertButtonStyle("border-top-color", "rgba(0, 129, 194, 1)", "Custom style Using Form Font Open URL Button border-color");

                // The CSS-class button is not checked for font family; its expectations add
                // text-transform uppercase, and its border color matches its background, both
                // rgba(42, 164, 235, 1).
                usingCssClassOpenURLButton.AssertButtonStyle("font-Size", "18px", "Custom style using CSS class Open URL Button font-size");
                usingCssClassOpenURLButton.AssertButtonStyle("font-weight", "700", "Custom style using CSS class Open URL Button font-weight");
                usingCssClassOpenURLButton.AssertButtonStyle("text-transform", "uppercase", "Custom style using CSS class Open URL Button text-transform");
                usingCssClassOpenURLButton.AssertButtonStyle("color", "rgba(255, 255, 255, 1)", "Custom style using CSS class Previous button font-color");
                usingCssClassOpenURLButton.AssertButtonStyle("background-color", "rgba(42, 164, 235, 1)", "Custom style using CSS class Open URL Button background-color");
                usingCssClassOpenURLButton.AssertButtonStyle("border-top-width", "1px", "Custom style using CSS class Open URL Button border-width");
                usingCssClassOpenURLButton.AssertButtonStyle("border-top-style", "solid", "Custom style using CSS class Open URL Button border-style");
                usingCssClassOpenURLButton.AssertButtonStyle("border-top-color", "rgba(42, 164, 235, 1)", "Custom style using CSS class Open URL Button border-color");
            });
        }

        /// <summary>
        /// Uses the DisplayAttributeTest flow to check keyboard focus: a focused button shows the
        /// focus border, and tab order runs from the custom-style button to the text box and then
        /// to the form-font button.
        /// </summary>
        [Test]
        public void WindowSizeAndTabbingTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                var runFlowPage = new RunFlowPage(driver, "b336eac9-affe-11e7-9bfc-902b34cef3f9");

                var customStyleOpenURLButton = runFlowPage.GetComponentByID<SilverButtonOpenURL>("7b1f57f4-c847-41a7-84b3-59c5de56140a");
                // Each control is asserted loaded right after its lookup, so a missing one fails
                // before any focus is moved.
                FrameworkUnitTestAssertion.Assert(customStyleOpenURLButton.IsLoaded, "Fail: SilverButtonOpenURL as 'customStyleOpenURLButton' is not loaded on the form");
                var usingFormFontOpenURLButton = runFlowPage.GetComponentByID<SilverButtonOpenURL>("58fedae3-055d-473c-8803-56fdbd628023");
                FrameworkUnitTestAssertion.Assert(usingFormFontOpenURLButton.IsLoaded, "Fail: SilverButtonOpenURL as 'usingFormFontOpenURLButton' is not loaded on the form");
                var usingCssClassOpenURLButton = runFlowPage.GetComponentByID<SilverButtonOpenURL>("b7e4fc50-7be6-4d53-9c95-dc1be1a7ce16");
                FrameworkUnitTestAssertion.Assert(usingCssClassOpenURLButton.IsLoaded, "Fail: SilverButtonOpenURL as 'usingCssClassOpenURLButton' is not loaded on the form");
                var textbox = runFlowPage.GetComponentByID<SilverTextBox>("925ef1af-20f8-4258-87e4-baf885e0f3df");
                FrameworkUnitTestAssertion.Assert(textbox.IsLoaded, "Fail: SilverTextBox is not loaded on the form");
                // Focus is placed on the first button directly so that the tab sequence below
                // starts from a known element.
                customStyleOpenURLButton.SetFocus();
                FrameworkUnitTestAssertion.Assert(customStyleOpenURLButton.IsActiveWithWait(), "'Custom Style Open URL Button' is not focused after setting focus on it.");
                // rgba(255, 172, 76, 1) is the focus border color expected on both buttons in this
                // test.
                customStyleOpenURLButton.AssertButtonStyle("border-top-color", "rgba(255, 172, 76, 1)", "'Custom Style Open URL Button' border-color after setting focus on it.");
                customStyleOpenURLButton.AssertButtonStyle("border-top-style", "solid", "'Custom Style Open URL Button' border-style after setting focus on it.");
                customStyleOpenURLButton.AssertButtonStyle("border-top-width", "1px", "'Custom Style Open URL Button' border-width after setting focus on it.");
                // Keys.Tab is the Selenium tab key; the next assertion expects the text box to
                // follow this button in tab order.
                customStyleOpenURLButton.SendKey(Keys.Tab);
                FrameworkUnitTestAssertion.Assert(textbox.IsActiveWithWait(), "TextBox is not focus after tabbing out from 'Custom Style Open URL Button.'");
                // Tabout moves on from the text box, and focus is expected on the form-font
                // button, so the CSS-class button is not between them in tab order.
                textbox.Tabout();
                FrameworkUnitTestAssertion.Assert(usingFormFontOpenURLButton.IsActiveWithWait(), "'Custom Style Using Form Font Open URL Button' is not focus after tabbing out from TextBox.");
                // Worked case: this button's top border is rgba(0, 129, 194, 1) in
                // DisplayAttributeTest, so matching rgba(255, 172, 76, 1) here shows the focus
                // style replaced it.
                usingFormFontOpenURLButton.AssertButtonStyle("border-top-color", "rgba(255, 172, 76, 1)", "'Custom Style Using Form Font Open URL Button' border-color after setting focus on it.");
                usingFormFontOpenURLButton.AssertButtonStyle("border-top-style", "solid", "'Custom Style Using Form Font Open URL Button' border-style after setting focus on it.");
                usingFormFontOpenURLButton.AssertButtonStyle("border-top-width", "1px", "'Custom Style Using Form Font Open URL Button' border-width after setting focus on it.");
            });
        }

        /// <summary>
        /// Opens the BasicTest flow under a different account and checks that the button marked for
        /// translation shows translated text while the other keeps its label 'Button'.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // The two extra arguments are an account name and a password, so this run signs in
                // as a different user than the tests that use the two-argument constructor.
                var runFlowPage = new RunFlowPage(driver, "d6f25ac3-a501-11e7-9bfa-902b34cef3f9", "TRANSLATION ACCOUNT", "<password>");
                var translatedOpenURLButton = runFlowPage.GetComponentByID<SilverButtonOpenURL>("d6380e46-97db-4e3c-9c25-778b3a97fb78");
                var notTranslatedOpenURLButton = runFlowPage.GetComponentByID<SilverButtonOpenURL>("94e691ba-ecd8-4ce9-8255-7a0f568f3c5c");
                FrameworkUnitTestAssertion.Assert(translatedOpenURLButton.IsLoaded,
                    "Fail: SilverButtonOpenURL with Translation property as true is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(notTranslatedOpenURLButton.IsLoaded,
                    "Fail: SilverButtonOpenURL with Translation property as true is not loaded on the form");

                // AssertUntilTextMatch keeps comparing until the label matches, so a label that
                // changes after the form renders can still pass; the second button is expected to
                // keep 'Button'.
                translatedOpenURLButton.AssertUntilTextMatch("knopka", "Fail: Control 'SilverButton' is expected to have translated text");
                notTranslatedOpenURLButton.AssertUntilTextMatch("Button", "Fail: Control 'SilverButton' is not expected to have translated text");
            });
        }

    }
}
