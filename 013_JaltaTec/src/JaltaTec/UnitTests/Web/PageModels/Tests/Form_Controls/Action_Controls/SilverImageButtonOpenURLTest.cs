/*
 * Browser tests for the image button that opens a URL, run through NUnit against live flow forms.
 * Each test passes a lambda to WebTestRunner.RunTest, opens a flow with RunFlowPage and looks up
 * controls by GUID with GetComponentByID. Tests that open a new window follow the same order:
 * click, SwitchToNextWindow, assert on the URL, Close, then SwitchBack so later steps act on the
 * form again. The tests cover absolute and relative targets, key triggers, visibility and
 * enablement rules, validation tooltips, URLs taken from constants or flow data, image sources,
 * focus styling and tab order.
 */
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
    /// <summary>
    /// Groups the fixture under the "Form Controls" / "Form Action Controls" category pair and
    /// inherits the shared setup from BaseUnitTest; every test here drives a real browser through
    /// the driver handed to its lambda.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Action Controls")]
    [TestFixture]
    public class SilverImageButtonOpenURLTest : BaseUnitTest
    {
        /// <summary>
        /// Checks two buttons on one form, one with an absolute target and one with a relative
        /// target. It also checks the semantic markup and help text of the first button, and checks
        /// that the relative target loads a working report page.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // All browser work sits inside the lambda, so the driver is only used within the scope
            // that RunTest provides.
            WebTestRunner.RunTest((driver) =>
            {
                var runFlowPage = new RunFlowPage(driver, "d6a0611d-b3ce-11e7-9bfc-902b34cef3f9");
                // The same button id is used again in KeyTriggersTest, so both tests depend on
                // this control staying on that form.
                var imageButton = runFlowPage.GetComponentByID<SilverImageButtonOpenURL>("7dc96eb8-1910-4268-ad02-52d0a2681552");
                FrameworkUnitTestAssertion.Assert(imageButton.IsLoaded, "Fail: SilverImageButtonOpenURL as 'absoluteURLImageButton' is not loaded on the form");
                var relativeUrlImageButton = runFlowPage.GetComponentByID<SilverImageButtonOpenURL>("536dd959-b93c-4bef-a949-248447467fa6");
                FrameworkUnitTestAssertion.Assert(relativeUrlImageButton.IsLoaded, "Fail: SilverImageButtonOpenURL as 'relativeURLImageButton' is not loaded on the form");
                // Waits for the button to be displayed before the semantic and help-message
                // checks, because those read the rendered element.
                imageButton.WaitUntil(imageButton.IsDisplayed);
                FrameworkUnitTestAssertion.Assert(imageButton.IsSemantic(), $"Fail: Silver Image Open URL button is not semantic control.");
                // The expected text comes from the shared WebTestConstants, so a change to the
                // form's help message must be made there too.
                FrameworkUnitTestAssertion.Assert(imageButton.HelpMessage == WebTestConstants.HelpMessage,
                    $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{imageButton.HelpMessage}'");

                // The click opens a second browser window, and SwitchToNextWindow moves the driver
                // into it so the URL check reads the new page and not the form.
                imageButton.Click();
                var newWindow = imageButton.SwitchToNextWindow();
                var expectedURL = "https://vendor.example/";
                FrameworkUnitTestAssertion.Assert(newWindow.IsURLContains(expectedURL), $"AbsoluteURLImageButton : Expected URL - '{expectedURL}', Received URL - '{newWindow.GetCurrentURL()}'");
                // Closes the new window before SwitchBack; if the order were reversed, the driver
                // would close the form's own window.
                newWindow.Close();
                imageButton.SwitchBack();

                relativeUrlImageButton.Click();
                newWindow = relativeUrlImageButton.SwitchToNextWindow();
                // The relative target resolves against the site root, so the expected value is
                // built from Helpers.GetBaseUrl() plus the folder path and query string. This
                // keeps the check working on any host the tests run against.
                expectedURL = Helpers.GetBaseUrl() + "/Primary/H/?FolderId=70381b25-c2cd-11e7-9c12-902b34b80ee3&pageName=AccountPage&ForceFormat=true&Chrome=TopBarOnly";
                FrameworkUnitTestAssertion.Assert(relativeUrlImageButton.IsURLContains(expectedURL), $"RelativeURLImageButton : Expected URL - '{expectedURL}', Received URL - '{newWindow.GetCurrentURL()}'");
                // The report viewer is looked up through newWindow, because it lives on the page
                // opened by the relative URL and not on the original form.
                var reportViewerPart = newWindow.GetComponentByID<ReportViewerPart>("e1d4f618-605a-40c8-a860-145c238cb5b4");
                // Switches the viewer to grid mode before the load checks, so that GridView refers
                // to a view that has been asked for.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "AccountPage report viewer part does not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Grid view of AccountPage report viewer does not loaded.");
            });
        }

        /// <summary>
        /// Checks keyboard shortcuts on two image buttons. One key moves focus to another control,
        /// one key opens the URL, one key raises a validation while the URL source is empty, and
        /// one key clears it once a URL is entered.
        /// </summary>
        [Test]
        public void KeyTriggersTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var runFlowPage = new RunFlowPage(driver, "d6a0611d-b3ce-11e7-9bfc-902b34cef3f9");
                var keyTriggerImage1 = runFlowPage.GetComponentByID<SilverImageButtonOpenURL>("41713e23-a499-4a86-b3b8-5ccfdf1b8057");
                FrameworkUnitTestAssertion.Assert(keyTriggerImage1.IsLoaded, "Fail: SilverImageButtonOpenURL as 'openUrlKeyTriggerImage1' is not loaded on the form");
                var keyTriggerImage2 = runFlowPage.GetComponentByID<SilverImageButtonOpenURL>("2841cce5-6dd8-408d-8bca-9a38b2075b3d");
                FrameworkUnitTestAssertion.Assert(keyTriggerImage2.IsLoaded, "Fail: SilverImageButtonOpenURL as 'openUrlKeyTriggerImage2' is not loaded on the form");
                // This is the absolute-URL button from BasicTest. Here it serves as the expected
                // focus target of the 'f' trigger.
                var openUrlbuttonTorsanix = runFlowPage.GetComponentByID<SilverImageButtonOpenURL>("7dc96eb8-1910-4268-ad02-52d0a2681552");
                FrameworkUnitTestAssertion.Assert(openUrlbuttonTorsanix.IsLoaded, "Fail: SilverImageButtonOpenURL as 'openTorsanixURLImageButton' is not loaded on the form");
                var textbox = runFlowPage.GetComponentByID<SilverTextBox>("ed67d16c-74d4-4e33-a672-0c51b0f06c1e");
                FrameworkUnitTestAssertion.Assert(textbox.IsLoaded, $"Fail: SilverTextBox is not loaded on the form");

                // The first trigger image must be displayed before SetFocus, or the focus call may
                // land before the element exists.
                keyTriggerImage1.WaitUntil(keyTriggerImage1.IsDisplayed);
                // Each key press is preceded by SetFocus and an active-element check, so the key
                // goes to the trigger image and not to whatever control last held focus.
                keyTriggerImage1.SetFocus();
                FrameworkUnitTestAssertion.Assert(keyTriggerImage1.IsActiveWithWait(), "SilverImageButtonOpenURL as 'openUrlKeyTriggerImage1' does not get focus.");
                keyTriggerImage1.SendKey("f");
                // After 'f', focus should have moved off the trigger image and onto the other
                // button; IsActiveWithWait polls for that change.
                FrameworkUnitTestAssertion.Assert(openUrlbuttonTorsanix.IsActiveWithWait(), "Image button to open URL is not focused after triggering 'f' key on Key Trigger Link 1.");

                // Focus is put back on the first trigger image, because the 'f' press moved it to
                // the other button.
                keyTriggerImage1.SetFocus();
                FrameworkUnitTestAssertion.Assert(keyTriggerImage1.IsActiveWithWait(), "SilverImageButtonOpenURL as 'openUrlKeyTriggerImage1' does not get focus.");
                // 't' on the same image opens the URL in a new window, which is checked and closed
                // the same way as a click.
                keyTriggerImage1.SendKey("t");
                var newWindow = keyTriggerImage1.SwitchToNextWindow();
                var expectedURL = "https://vendor.example/";
                FrameworkUnitTestAssertion.Assert(newWindow.IsURLContains(expectedURL), $"OpenTorsanixURLImageButton : Expected URL - '{expectedURL}', Received URL - '{openUrlbuttonTorsanix.GetCurrentURL()}'");
                newWindow.Close();
                keyTriggerImage1.SwitchBack();
                
                keyTriggerImage2.SetFocus();
                FrameworkUnitTestAssertion.Assert(keyTriggerImage2.IsActiveWithWait(), "SilverImageButtonOpenURL as 'openUrlKeyTriggerImage2' does not get focus.");
                // 'r' on the second image raises the "Please enter valid url." validation. At this
                // point the text box has not been filled, so the URL it would supply is empty.
                keyTriggerImage2.SendKey("r");
                FrameworkUnitTestAssertion.Assert(keyTriggerImage2.HasValidationWithMessage("Please enter valid url."), $"Open Url Key Trigger Image 2 does not have validation after pressing 'R' key.");
                // Filling the text box gives the second image a valid URL. The following 'd' key
                // and click then open that URL, and expectedURL still holds the value assigned for
                // the 't' check above.
                textbox.Text = "https://vendor.example/";
                keyTriggerImage2.SendKey("d");
                keyTriggerImage2.Click();
                newWindow = keyTriggerImage1.SwitchToNextWindow();
                FrameworkUnitTestAssertion.Assert(newWindow.IsURLContains(expectedURL), $"Torsanix website is not opened after clicking on key trigger image 2 : Expected URL - '{expectedURL}', Received URL - '{newWindow.GetCurrentURL()}'");
            });
        }

        /// <summary>
        /// Checks visibility and enablement rules on two image buttons. Both start hidden and
        /// disabled, become visible and enabled for specific text box values, and go back when the
        /// values change. The test then checks that the flags carry over to a button on the next
        /// form after submit.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // This test uses a different flow from the two tests above, so its control ids
                // belong to that flow's forms.
                var runFlowPage = new RunFlowPage(driver, "d6a060f3-b3ce-11e7-9bfc-902b34cef3f9");
                var openImage1 = runFlowPage.GetComponentByID<SilverImageButtonOpenURL>("b722e32f-f545-4dc3-9d36-b42e5b62ec82");
                var openImage2 = runFlowPage.GetComponentByID<SilverImageButtonOpenURL>("1d4449e7-6aea-4085-92c0-960cad1d4b50");
                var submitButton = runFlowPage.GetComponentByID<SilverButton>("35b21d03-37ff-462c-944a-ebf127a2db48");
                var textbox1 = runFlowPage.GetComponentByID<SilverTextBox>("df1bfa98-3976-492c-b4b7-43c5f6616052");
                var textbox2 = runFlowPage.GetComponentByID<SilverTextBox>("ceb86643-cdd3-4295-9f07-c558d464a8e1");
                FrameworkUnitTestAssertion.Assert(textbox1.IsLoaded, $"Fail: SilverTextBox as 'textbox1' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(textbox2.IsLoaded, $"Fail: SilverTextBox as 'textbox2' is not loaded on the form");

                // The *WithWait checks poll the page, so the assertions hold even if the rules are
                // applied shortly after the page loads.
                FrameworkUnitTestAssertion.Assert(openImage1.IsHiddenWithWait(), "'Open URL Image1' is visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(openImage1.IsDisabledWithWait(), "Open URL Image1' is enabled when InitiallyEnabled is set to false.");

                FrameworkUnitTestAssertion.Assert(openImage2.IsHiddenWithWait(), "'Open URL Image2' is visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(openImage2.IsDisabledWithWait(), $"'Previous Image2' is enabled when InitiallyEnabled is set to false.");

                // Only these specific values satisfy the visibility and enablement rules.
                // "northvale" drives the first image and "torsanix" drives the second, and any
                // other text, such as "abc" or "xyz" below, hides and disables them again.
                textbox1.Text = "northvale";
                textbox2.Text = "torsanix";

                // Visibility and enablement are asserted separately because each is driven by its
                // own rule. One could change without the other.
                FrameworkUnitTestAssertion.Assert(openImage1.IsVisibleWithWait(), "'Open URL Image1' is not visible after entering valid value inside 'Textbox1'.");
                FrameworkUnitTestAssertion.Assert(openImage1.IsEnabledWithWait(), "'Open URL Image1' is not enabled after entering valid value inside 'Textbox1'.");

                FrameworkUnitTestAssertion.Assert(openImage2.IsVisibleWithWait(), "'Open URL Image2' is not visible after entering valid value inside 'Textbox2'.");
                FrameworkUnitTestAssertion.Assert(openImage2.IsEnabledWithWait(), $"'Open URL Image2' is not enabled after entering valid value inside 'Textbox2'.");

                // Only the second image is clicked. The first image is only checked for its
                // visible and enabled state.
                openImage2.Click();
                var newWindow = openImage2.SwitchToNextWindow();
                var expectedURL = "https://vendor.example/";
                FrameworkUnitTestAssertion.Assert(newWindow.IsURLContains(expectedURL), $"Torsanix website on click of open url image2 : Expected URL - '{expectedURL}', Received URL - '{openImage2.GetCurrentURL()}'");
                newWindow.Close();
                openImage2.SwitchBack();

                textbox1.Text = "abc";
                textbox2.Text = "xyz";
                FrameworkUnitTestAssertion.Assert(openImage1.IsHiddenWithWait(), "'Open URL Image1' is visible when invalid value entered inside textebox1.");
                FrameworkUnitTestAssertion.Assert(openImage1.IsDisabledWithWait(), "Open URL Image1' is enabled when invalid value entered inside textebox1.");

                FrameworkUnitTestAssertion.Assert(openImage2.IsHiddenWithWait(), "'Open URL Image2' is visible when invalid value entered inside textebox2.");
                FrameworkUnitTestAssertion.Assert(openImage2.IsDisabledWithWait(), "'Open URL Image2' is enabled when invalid value entered inside textebox2.");

                // Submitting moves the flow to its next form, and WaitForFormSubmit must finish
                // before the lookup below. Otherwise the id would be searched for on the page that
                // is being replaced.
                submitButton.Click();
                runFlowPage.WaitForFormSubmit();
                // The failure messages tie this button's visible and enabled state to flow data
                // mapped from the previous form, not to rules on this form.
                var openImageOnSecondForm = runFlowPage.GetComponentByID<SilverImageButtonOpenURL>("3512f34b-d2fe-4a79-a574-a97611d7c67a");
                FrameworkUnitTestAssertion.Assert(openImageOnSecondForm.IsVisibleWithWait(), "'Open URL Image On Second Form' is not visible when Initially Visible from flow data value is mapped as true from previous form.");
                FrameworkUnitTestAssertion.Assert(openImageOnSecondForm.IsEnabledWithWait(), "'Open URL Image On Second Form' is not enabled when Initially Enabled from flow data value is mapped as true from previous form.");


            });
        }

        /// <summary>
        /// Checks validation tooltips on an open-URL image. One fatal rule and one warning rule
        /// each depend on a separate text box, and each is cleared on its own. After submit, a
        /// second form checks fatal and warning validations on separate buttons.
        /// </summary>
        [Test]
        public void ValidationRuleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var runFlowPage = new RunFlowPage(driver, "d6a060e6-b3ce-11e7-9bfc-902b34cef3f9");
                var inputTextbox = runFlowPage.GetComponentByID<SilverTextBox>("10acbc59-8010-4c51-8473-1e6e7f36e1c9");
                FrameworkUnitTestAssertion.Assert(inputTextbox.IsLoaded, $"Fail: SilverTextBox as 'inputTextBox' is not loaded on the form");
                var outputTextbox = runFlowPage.GetComponentByID<SilverTextBox>("30447526-09f2-4e01-9c4d-d222a537d053");
                FrameworkUnitTestAssertion.Assert(outputTextbox.IsLoaded, $"Fail: SilverTextBox as 'outputTextBox' is not loaded on the form");
                var eventButton = runFlowPage.GetComponentByID<SilverEventButton>("7d20cb40-2364-4e13-a99f-3e14c75dbed4");
                FrameworkUnitTestAssertion.Assert(eventButton.IsLoaded, $"Fail: SilverEventButton is not loaded on the form");
                var openURLImage = runFlowPage.GetComponentByID<SilverImageButtonOpenURL>("33909c87-d5ac-44d2-a6dd-2713a3a4adc4");
                FrameworkUnitTestAssertion.Assert(openURLImage.IsLoaded, $"Fail: SilverImageButtonOpenURL as 'openURLImage' is not loaded on the form");
                var submitButton = runFlowPage.GetComponentByID<SilverButton>("643e914e-586d-4686-b4b8-25d8236b889a");
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, $"Fail: SilverButton is not loaded on the form");

                // The event button is clicked first so that the validations are evaluated; the
                // count of two assumes both text boxes are still empty at this point.
                eventButton.Click();
                // GetAllIssues returns the tooltip texts as an array, so both the Length and the
                // exact message strings are checked against it.
                var validations = openURLImage.GetAllIssues();
                FrameworkUnitTestAssertion.Assert(validations.Length == 2, $"Validation tooltip on open url image before entering any value in textbox's: Expected - 2, Getting - {validations.Length}");
                FrameworkUnitTestAssertion.Assert(validations.Contains("Please enter torsanix to avoid fatal validation."),
                    $"Fatal validation tooltip is not present on open url image.");
                FrameworkUnitTestAssertion.Assert(validations.Contains("Enter northvale to avoid warning validation."),
                    $"Warning validation tooltip is not present on open url image.");

                // Trace: input set to the value the fatal rule expects and output left invalid, so
                // only the warning remains and the count drops from 2 to 1.
                inputTextbox.Text = "torsanix";
                outputTextbox.Text = "abc";
                validations = openURLImage.GetAllIssues();
                FrameworkUnitTestAssertion.Assert(validations.Length == 1, $"Number of validation tooltip on open url image after entering valid text in input textbox and invalid text in output textbox: Expected - 1, Getting - {validations.Length}");
                FrameworkUnitTestAssertion.Assert(!validations.Contains("Please enter torsanix to avoid fatal validation."),
                    $"Fatal validation tooltip is still present on open url image after entering valid text inside input textbox.");
                FrameworkUnitTestAssertion.Assert(validations.Contains("Enter northvale to avoid warning validation."),
                    $"Warning validation tooltip is not present on open url image after entering invalid text inside output textbox.");
                // Trace: the values are swapped, so the warning clears and the fatal comes back,
                // and the count stays at 1 but with the other message.
                outputTextbox.Text = "northvale";
                inputTextbox.Text = "abc";
                validations = openURLImage.GetAllIssues();
                FrameworkUnitTestAssertion.Assert(validations.Length == 1, $"Number of validation tooltips on open url image after entering valid text in output textbox and invalid text in input textbox: Expected - 0, Getting - {validations.Length}");
                FrameworkUnitTestAssertion.Assert(!validations.Contains("Enter northvale to avoid warning validation."),
                    $"Warning validation tooltip is still present on open url image after entering valid text inside output textbox.");
                FrameworkUnitTestAssertion.Assert(validations.Contains("Please enter torsanix to avoid fatal validation."),
                    $"Fatal validation tooltip is not present on open url image after entering invalid text inside input textbox.");

                // The submit goes ahead even though the fatal issue is still present on the first
                // form, and the second form's controls are looked up only after WaitForFormSubmit.
                submitButton.Click();
                runFlowPage.WaitForFormSubmit();
                var googleOpenURLImage = runFlowPage.GetComponentByID<SilverImageButtonOpenURL>("c84494d2-4a5d-4608-851c-74ded96a1ce4");
                var torsanixOpenURLImage = runFlowPage.GetComponentByID<SilverImageButtonOpenURL>("3f5217da-3992-4b1e-ac20-79e0e09925a1");
                FrameworkUnitTestAssertion.Assert(googleOpenURLImage.IsLoaded, $"Fail: SilverImageButtonOpenURL as 'googleOpenURLImage' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(torsanixOpenURLImage.IsLoaded, $"Fail: SilverImageButtonOpenURL as 'torsanixOpenURLImage' is not loaded on the form");
                var textbox1 = runFlowPage.GetComponentByID<SilverTextBox>("893a8979-cab3-4b18-88af-23ad999ad283");
                var textbox2 = runFlowPage.GetComponentByID<SilverTextBox>("405b26c1-d3fc-4c0f-b152-d6b280a90b27");

                FrameworkUnitTestAssertion.Assert(textbox1.IsLoaded, $"Fail: SilverTextBox as 'textbox1' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(textbox2.IsLoaded, $"Fail: SilverTextBox as 'textbox2' is not loaded on the form");

                // An invalid value in the first text box raises exactly one fatal validation on
                // the first image. GetAllFatalValidations counts only fatal issues, so a warning
                // would not change this count.
                textbox1.Text = "abc";
                var fatalValidations = googleOpenURLImage.GetAllFatalValidations();
                FrameworkUnitTestAssertion.Assert(fatalValidations.Length == 1, $"No fatal validation present on 'googleOpenURLImage' after entering invalid value inside textbox 1.");

                textbox2.Text = "abc";
                // The second text box drives a warning on the other image, counted through
                // GetAllWarningValidations.
                var warningValidations = torsanixOpenURLImage.GetAllWarningValidations();
                FrameworkUnitTestAssertion.Assert(warningValidations.Length == 1, $"No warning validation present on 'torsanixOpenURLImage' after entering invalid value inside textbox 2.");

                // Both boxes are set to the values their rules expect, and the waits below poll
                // until every validation on each image has gone.
                textbox1.Text = "northvale";
                textbox2.Text = "torsanix";

                FrameworkUnitTestAssertion.Assert(googleOpenURLImage.WaitUntilAllValidationsGone(), $"Fatal validation present on 'googleOpenURLImage' after entering valid value inside textbox 1.");
                FrameworkUnitTestAssertion.Assert(torsanixOpenURLImage.WaitUntilAllValidationsGone(), $"Warning validation present on 'torsanixOpenURLImage' after entering valid value inside textbox 2."); ;
            });
        }

        /// <summary>
        /// Checks that one image opens a fixed URL whatever the form holds, while another opens the
        /// URL supplied through flow data from the text box.
        /// </summary>
        [Test]
        public void DataConsumerTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var runFlowPage = new RunFlowPage(driver, "d6a0612c-b3ce-11e7-9bfc-902b34cef3f9");
                var inputTextbox = runFlowPage.GetComponentByID<SilverTextBox>("3205126b-66b5-41e3-ab1f-c970dcf48425");
                FrameworkUnitTestAssertion.Assert(inputTextbox.IsLoaded, $"Fail: SilverTextBox is not loaded on the form");
                var constantOpenURLImg = runFlowPage.GetComponentByID<SilverImageButtonOpenURL>("1b0fe506-a15c-49cc-90ed-1c2f4118ddb4");
                var dataFlowOpenURLImg = runFlowPage.GetComponentByID<SilverImageButtonOpenURL>("3726ccc8-a9ce-446e-a731-2ad8251eb3d6");
                FrameworkUnitTestAssertion.Assert(constantOpenURLImg.IsLoaded, $"Fail: SilverImageButtonOpenURL as 'constantValueOpenURLImage' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(dataFlowOpenURLImg.IsLoaded, $"Fail: SilverImageButtonOpenURL as 'usingDataFlowOpenURLImage' is not loaded on the form");

                // The text box is filled before either click. This way the constant button is
                // shown to ignore it, and the data-flow button can read it later.
                inputTextbox.Text = "https://twitter.com/";
                constantOpenURLImg.Click();
                var newWindow = constantOpenURLImg.SwitchToNextWindow();
                var expectedURL = "https://vendor.example/";
                // IsURLContains is given only the host fragment; expectedURL is used only in the
                // failure message.
                FrameworkUnitTestAssertion.Assert(newWindow.IsURLContains("vendor.example"), $"Torsanix website is not opened after clicking on 'Constant Value Open URL Image' : Expected URL - '{expectedURL}', Received URL - '{newWindow.GetCurrentURL()}'");
                newWindow.Close();
                constantOpenURLImg.SwitchBack();
                
                // This click opens the URL typed into the text box above, so changing that text
                // requires changing the host fragment checked next.
                dataFlowOpenURLImg.Click();
                newWindow = dataFlowOpenURLImg.SwitchToNextWindow();
                expectedURL = "https://twitter.com/";
                FrameworkUnitTestAssertion.Assert(newWindow.IsURLContains("twitter.com"), $"Twitter website is not opened after clicking on 'Using Data Flow Open URL Image' : Expected URL - '{expectedURL}', Received URL - '{newWindow.GetCurrentURL()}'");
            });
        }

        /// <summary>
        /// Checks each image source type on the open-URL button: file, external URL, image library,
        /// bad input and no input. It then checks the focus border styling and the tab order from
        /// one button to the next.
        /// </summary>
        [Test]
        public void ImageSourceAndTabbingTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var runFlowPage = new RunFlowPage(driver, "d6a06111-b3ce-11e7-9bfc-902b34cef3f9");
                var fromFileBtn = runFlowPage.GetComponentByID<SilverImageButtonOpenURL>("41ccbccd-53ef-48e8-9439-a4f8ed956880");
                var fromUrlBtn = runFlowPage.GetComponentByID<SilverImageButtonOpenURL>("54f58613-8636-4de0-88e1-4c77f4ca1629");
                var fromLibBtn = runFlowPage.GetComponentByID<SilverImageButtonOpenURL>("64ca2119-9c15-4733-9640-f5e4f6a6c1bc");
                var bdInputBtn = runFlowPage.GetComponentByID<SilverImageButtonOpenURL>("5dd8005e-25c2-4971-a37c-d274c0d3ad5a");
                var noInputBtn = runFlowPage.GetComponentByID<SilverImageButtonOpenURL>("a5ecc9ef-1009-498d-a6c8-0ae32eb36ee6");
                var submitBtn = runFlowPage.GetComponentByID<SilverButton>("d40c34ab-7c73-4034-a294-41db37615382");

                FrameworkUnitTestAssertion.Assert(fromFileBtn.IsLoaded, "'Image from File button' is not loaded on form the form.");
                FrameworkUnitTestAssertion.Assert(fromUrlBtn.IsLoaded, "'Image from url button' is not loaded on form the form.");
                FrameworkUnitTestAssertion.Assert(fromLibBtn.IsLoaded, "'Image from Library button' is not loaded on form the form.");
                // The bad-input button is only checked for loading; its image is not asserted
                // below.
                FrameworkUnitTestAssertion.Assert(bdInputBtn.IsLoaded, "'Image with bad input on URL' is not loaded on form the form.");
                FrameworkUnitTestAssertion.Assert(noInputBtn.IsLoaded, "'Image with no input' is not loaded on form the form.");

                // Only the start of the embedded data URI is kept, so HasImage needs to match on
                // this leading part and not on the whole source.
                var imgFromFileSource= "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAUAAAACECAYAAADhnvK8AAAJBUlEQVR42u3dy40ltxXGceVgByQH";
                // The false flag is used for full sources (the data URI and the absolute URL), and
                // true for the relative paths on the two checks below.
                FrameworkUnitTestAssertion.Assert(fromFileBtn.HasImage(imgFromFileSource, false), "Image from file is not loaded on image button.");
                FrameworkUnitTestAssertion.Assert(fromUrlBtn.HasImage("https://www.google.co.in/images/branding/googlelogo/2x/googlelogo_color_272x92dp.png", false), "Image from url is not loaded on image button.");
                FrameworkUnitTestAssertion.Assert(fromLibBtn.HasImage("Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.reporting_%7CAccount.png&width=48&height=48", true), "Image from library is not loaded on image button.");
                // With no image configured, the button is expected to show the built-in
                // placeholder image path.
                FrameworkUnitTestAssertion.Assert(noInputBtn.HasImage("Content/Images/image-no-image.png", true), "No input image is not loaded on image button.");

                // Focus is set directly before the style checks, because the asserted border
                // values are the focused appearance.
                fromFileBtn.SetFocus();
                FrameworkUnitTestAssertion.Assert(fromFileBtn.IsActiveWithWait(), "'Image from file button' is not focused after setting focus on it.");
                // All four border side colors are checked separately, as well as border style and
                // width. The same six checks are repeated for the second button after tabbing.
                fromFileBtn.AssertButtonStyle("border-top-color", "rgba(255, 172, 76, 1)", "'Image from file button' border-top-color after setting focus on it.");
                fromFileBtn.AssertButtonStyle("border-bottom-color", "rgba(255, 172, 76, 1)", "'Image from file button' border-bottom-color after setting focus on it.");
                fromFileBtn.AssertButtonStyle("border-left-color", "rgba(255, 172, 76, 1)", "'Image from file button' border-left-color after setting focus on it.");
                fromFileBtn.AssertButtonStyle("border-right-color", "rgba(255, 172, 76, 1)", "'Image from file button' border-right-color after setting focus on it.");
                fromFileBtn.AssertButtonStyle("border-style", "solid", "'Image from file button' outline-style after setting focus on it.");
                fromFileBtn.AssertButtonStyle("border-width", "1px", "'Image from file button' outline-width after setting focus on it.");

                // Tab from the first image lands on the submit button, so the form's tab order
                // puts submit between the file and URL buttons.
                fromFileBtn.SendKey(Keys.Tab);
                FrameworkUnitTestAssertion.Assert(submitBtn.IsActiveWithWait(), "Submit button does not get focus.");
                submitBtn.SendKey(Keys.Tab);
                // A second Tab from submit reaches the URL button, and its focus styling must
                // match the first button exactly.
                FrameworkUnitTestAssertion.Assert(fromUrlBtn.IsActiveWithWait(), "'Image from url button' is not focused after tabbing from 'Image from file button'.");
                fromUrlBtn.AssertButtonStyle("border-top-color", "rgba(255, 172, 76, 1)", "'Image from url button' border-top-color after setting focus on it.");
                fromUrlBtn.AssertButtonStyle("border-bottom-color", "rgba(255, 172, 76, 1)", "'Image from url button' border-bottom-color after setting focus on it.");
                fromUrlBtn.AssertButtonStyle("border-left-color", "rgba(255, 172, 76, 1)", "'Image from url button' border-left-color after setting focus on it.");
                fromUrlBtn.AssertButtonStyle("border-right-color", "rgba(255, 172, 76, 1)", "'Image from url button' border-right-color after setting focus on it.");
                fromUrlBtn.AssertButtonStyle("border-style", "solid", "'Image from url button' outline-style after setting focus on it.");
                fromUrlBtn.AssertButtonStyle("border-width", "1px", "'Image url file button' outline-width after setting focus on it.");
            });
        }
    }
}
