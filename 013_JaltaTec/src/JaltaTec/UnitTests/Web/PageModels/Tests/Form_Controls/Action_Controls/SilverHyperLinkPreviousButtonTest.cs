/*
 * Drives a running web flow through a browser driver to check the previous-form hyperlink control.
 * It covers going back between forms, keyboard shortcuts, visibility and enabled rules, validation
 * tooltips, styling and translated text. Each test passes a lambda to WebTestRunner.RunTest, opens
 * a flow page by its id, looks up controls on the current form by component id, and checks them
 * with FrameworkUnitTestAssertion. To reach a second form, a test clicks a submit button or sends
 * a key, waits for the submit, then looks up that form's controls by their own ids. The class has
 * no fields, so the tests share no state.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using Welnotec.Components;
using SeleniumExtras.WaitHelpers;
using System.Linq;
using OpenQA.Selenium.Support.Extensions;
using TorveNor;
using TorveNor.Design.Properties;
using SilverButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverButton;
using SilverEventButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverEventButton;
using SilverHyperLinkPreviousButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverHyperLinkPreviousButton;
using SilverTextBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverTextBox;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
    /// <summary>
    /// The category attribute files these tests under form action controls. The fixture has no
    /// setup of its own, and each test builds its own RunFlowPage inside its lambda.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Action Controls")]
    [TestFixture]
    public class SilverHyperLinkPreviousButtonTest : BaseUnitTest
    {
        /// <summary>
        /// Test method to verify perform action on previous link when validation available.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // The whole scenario runs inside the lambda, and the driver it receives is the only
            // handle used to build the flow page.
            WebTestRunner.RunTest(driver =>
            {
                // This flow has at least two forms. The first holds the previous link and a submit
                // button, and the second holds another previous link that leads back.
                var flowTest = new RunFlowPage(driver, "e5326612-adac-11e7-9bfa-902b34cef3f9");

                // Controls are found by component id rather than by text. The same id is used
                // again later to find this link once the first form is shown anew.
                var previousLink = flowTest.GetComponentByID<SilverHyperLinkPreviousButton>("a93f47e6-3826-48a4-802e-5cd5792a70f0");
                // Checking IsLoaded first means a missing control fails with a clear message
                // before any visibility or click checks run against it.
                FrameworkUnitTestAssertion.Assert(previousLink.IsLoaded, $"Fail: SilverHyperLinkPreviousButton as 'previousLink' is not loaded on the form.");

                var submitButton = flowTest.GetComponentByID<SilverButton>("a8930e54-c7cd-4d99-a312-96a4d43c576f");
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, $"Fail: {nameof(SilverButton)} as 'submitButton' is not loaded on the form.");

                // Visibility is checked apart from loading: a control can be loaded into the form
                // and still not be shown.
                FrameworkUnitTestAssertion.Assert(previousLink.IsVisible(), "'Previous link on first form' is not visible on basic test form1.");

                FrameworkUnitTestAssertion.Assert(previousLink.IsSemantic(), "Fail: Silver button control is not semantic control.");

                // The help message must equal the shared constant exactly, and the failure text
                // reports both the expected and the actual value.
                FrameworkUnitTestAssertion.Assert(previousLink.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{previousLink.HelpMessage}'");

                // Clicking submit moves the flow to the second form. WaitForFormSubmit holds the
                // test until that is done, so the second form's link can be looked up next.
                submitButton.Click();
                flowTest.WaitForFormSubmit();

                // The link on the second form has a different id from the first form's link, even
                // though both are previous links.
                var previousLinkOnSecondForm = flowTest.GetComponentByID<SilverHyperLinkPreviousButton>("04d1e9af-ca61-41e5-94fb-4263648a8a68");
                FrameworkUnitTestAssertion.Assert(previousLinkOnSecondForm.IsLoaded, "Fail: SilverHyperLinkPreviousButton as 'previousLinkOnSecondForm' is not loaded on the second form.");

                FrameworkUnitTestAssertion.Assert(previousLinkOnSecondForm.IsVisible(), "'Previous link on second form' is not visible on basic test form2.");

                // Clicking the second form's previous link returns the flow to the first form,
                // which is where the first link's id is looked up again below.
                previousLinkOnSecondForm.Click();

                // The old previousLink object belongs to the form as first rendered, so a new one
                // is fetched by the same id after coming back.
                previousLink = flowTest.GetComponentByID<SilverHyperLinkPreviousButton>("a93f47e6-3826-48a4-802e-5cd5792a70f0");
                FrameworkUnitTestAssertion.Assert(previousLink.IsLoaded, $"Fail: SilverHyperLinkPreviousButton as '{nameof(SilverHyperLinkPreviousButton)}' is not loaded on the first form.");

                //On Page Load and form rerender, reinitialize the objects
                FrameworkUnitTestAssertion.Assert(previousLink.IsVisible(), "'Previous link on first form' is not visible on basic test form1 after coming back from basic test form2.");

                // The first form has no form before it. Clicking previous here does not navigate
                // and instead raises a flow run error.
                previousLink.Click();

                // The error dialog is found by its title, and its message text is then read out
                // for comparison.
                var errorDialog = new ErrorDialog(flowTest, "Flow Run Error");
                string errorMsg = errorDialog.GetErrorMessage();
                // The match is exact string equality, so any change to the error wording on the
                // server side makes this test fail.
                string expectedErrorMsg = "There is no previous form step";
                FrameworkUnitTestAssertion.Assert(errorMsg == expectedErrorMsg, $"Fail: Not getting expected error message when clicking on previous" +
                    $" link when no previous form available, expected message as '{expectedErrorMsg}' but getting {errorMsg}");
            });
        }

        /// <summary>
        /// Test method to verify shortcut keys of previous link
        /// </summary>
        [Test]
        public void KeyTriggersTest()
        {
            // This test uses the same flow as BasicTest and sends single keys to the link. Each
            // key's effect is then judged by validations, textbox values, focus or navigation.
            WebTestRunner.RunTest(driver =>
            {
                var flow = new RunFlowPage(driver, "e5326612-adac-11e7-9bfa-902b34cef3f9");

                // The input and output textboxes are how the d key's effect is seen. After d, the
                // output is expected to hold the input's value.
                var inputTextbox = flow.GetComponentByID<SilverTextBox>("227a9eb8-71a0-4aab-9e46-ef88976330e2");
                var outputTextbox = flow.GetComponentByID<SilverTextBox>("2797f69f-324e-41e9-a4a5-4c8f52203f5e");
                FrameworkUnitTestAssertion.Assert(inputTextbox.IsLoaded, "Fail: TextBox as 'inputTextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(outputTextbox.IsLoaded, "Fail: TextBoxas 'outputTextBox' is not loaded on the form");

                var previousLink = flow.GetComponentByID<SilverHyperLinkPreviousButton>("a93f47e6-3826-48a4-802e-5cd5792a70f0");
                FrameworkUnitTestAssertion.Assert(previousLink.IsLoaded, $"Fail: {nameof(SilverHyperLinkPreviousButton)} as 'previousLink' is not loaded on the form.");

                var submitButton = flow.GetComponentByID<SilverButton>("a8930e54-c7cd-4d99-a312-96a4d43c576f");
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, $"Fail: {nameof(SilverButton)} as 'submitButton' is not loaded on the form.");

                // Focus is set on the link before each key is sent, so the key reaches the link's
                // own key handling rather than some other control.
                previousLink.SetFocus();
                // With the input textbox still empty, the r key must leave at least one fatal
                // validation on the link. The count only has to be non-zero, not a set number.
                previousLink.SendKey("r");
                FrameworkUnitTestAssertion.Assert(previousLink.GetAllFatalValidations().Length != 0, "Previous link does not have validation after triggering R key.");

                // Giving the input textbox a value first is what lets the later d key clear the
                // fatal validations.
                inputTextbox.Text = "decisions";

                previousLink.SetFocus();
                // After d, no fatal validations may remain, and the output textbox must hold the
                // same text as the input. With the input set to "decisions", the output must read
                // "decisions" too.
                previousLink.SendKey("d");
                FrameworkUnitTestAssertion.Assert(previousLink.GetAllFatalValidations().Length == 0, "previous link still have validation after triggering d key.");
                FrameworkUnitTestAssertion.Assert(inputTextbox.Text == outputTextbox.Text, $"Textbox's value does not matched after tring d key on previous link. Textbox1: {inputTextbox.Text} and Textbox2: {outputTextbox.Text}");

                // The f key is expected to move focus to the submit button, and IsActive checks
                // that the submit button is the focused element.
                previousLink.SendKey("f");
                FrameworkUnitTestAssertion.Assert(submitButton.IsActive(), "Submit Button is not focused after triggering f key on previos link.");

                // Focus is put back on the link because the f key moved it to the submit button.
                // The t key must go to the link.
                previousLink.SetFocus();
                // The t key submits the form, and WaitForFormSubmit blocks until the second form
                // is up.
                previousLink.SendKey("t");
                flow.WaitForFormSubmit();

                // The second form's link is checked with a waiting visibility call, so the test
                // tolerates the time the new form takes to render.
                var secondFormPreviousLink = flow.GetComponentByID<SilverHyperLinkPreviousButton>("04d1e9af-ca61-41e5-94fb-4263648a8a68");
                FrameworkUnitTestAssertion.Assert(secondFormPreviousLink.IsVisibleWithWait(), "'Previous link on second form' is not visible on basic test flow after triggering 'Right Key' on link button on form 1.");
            });
        }

        /// <summary>
        /// Test method to verify visibility rules of previous link
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            // This test uses a different flow. Its first form has two previous links whose
            // visibility and enabled state follow textbox rules, and its second form has a link
            // whose initial state comes from flow data.
            WebTestRunner.RunTest(driver =>
            {
                var flow = new RunFlowPage(driver, "e5326628-adac-11e7-9bfa-902b34cef3f9");

                // Both links are fetched before their checks. Their loaded state is never
                // asserted, and their first checks are hidden and disabled.
                var previousLink1 = flow.GetComponentByID<SilverHyperLinkPreviousButton>("5dd60d7c-f99f-4b8e-8ebf-23f3be928f94");
                var previousLink2 = flow.GetComponentByID<SilverHyperLinkPreviousButton>("ce7dbe6f-3b3f-4877-8d28-e59597668f66");
                // The submit button is used only at the end, to move to the second form.
                var submitButton = flow.GetComponentByID<SilverButton>("9eb3aa4d-a2bc-4cd5-970c-7b8464989b8c");
                var textbox1 = flow.GetComponentByID<SilverTextBox>("4e1114d5-bc99-45da-8e81-261fc901e329");
                var textbox2 = flow.GetComponentByID<SilverTextBox>("07d00f92-d3b8-47e9-b9bf-6cbfa72c4a3b");

                FrameworkUnitTestAssertion.Assert(textbox1.IsLoaded, "Fail: TextBox as 'textbox1' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(textbox2.IsLoaded, "Fail: TextBox as 'textbox2' is not loaded on the form");

                // The WithWait checks give the page time to apply its rules. Before any text is
                // entered, both links must be hidden and disabled.
                FrameworkUnitTestAssertion.Assert(previousLink1.IsHiddenWithWait(), "'Previous Link1' is visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(previousLink1.IsDisabledWithWait(), "Previous Link1' is enabled when InitiallyEnabled is set to false.");

                FrameworkUnitTestAssertion.Assert(previousLink2.IsHiddenWithWait(), "'Previous Link2' is visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(previousLink2.IsDisabledWithWait(), "'Previous Link2' is enabled when InitiallyEnabled is set to false.");

                // Each link's rules depend on its own textbox matching a specific value:
                // "dalrovel" for the first and "decisions" for the second. Any other text, such as
                // "abc" or "xyz" below, must hide and disable the link again.
                textbox1.Text = "dalrovel";
                // Both textboxes are filled before either link is checked, so each link is judged
                // only after both values have been entered.
                textbox2.Text = "decisions";

                // Entering the matching values must make each link both visible and enabled.
                // Visibility and enabled state are checked as separate rules.
                FrameworkUnitTestAssertion.Assert(previousLink1.IsVisibleWithWait(), "'Previous Link1' is not visible after entering valid value inside 'Textbox1'.");
                FrameworkUnitTestAssertion.Assert(previousLink1.IsEnabledWithWait(), "'Previous Link1' is not enabled after entering valid value inside 'Textbox1'.");

                FrameworkUnitTestAssertion.Assert(previousLink2.IsVisibleWithWait(), "'Previous Link2' is not visible after entering valid value inside 'Textbox2'.");
                FrameworkUnitTestAssertion.Assert(previousLink2.IsEnabledWithWait(), "'Previous Link2' is not enabled after entering valid value inside 'Textbox2'.");

                // Values that do not match reverse the change. Each link goes back to hidden and
                // disabled, which shows that the rules are re-evaluated on every change and do not
                // just fire once.
                textbox1.Text = "abc";
                textbox2.Text = "xyz";

                FrameworkUnitTestAssertion.Assert(previousLink1.IsHiddenWithWait(), "'Previous Link1' is visible when invalid value entered inside textebox1.");
                FrameworkUnitTestAssertion.Assert(previousLink1.IsDisabledWithWait(), "Previous Link1' is enabled when invalid value entered inside textebox1.");

                FrameworkUnitTestAssertion.Assert(previousLink2.IsHiddenWithWait(), "'Previous Link2' is visible when invalid value entered inside textebox2.");
                FrameworkUnitTestAssertion.Assert(previousLink2.IsDisabledWithWait(), "'Previous Link2' is enabled when invalid value entered inside textebox2.");

                // The form is submitted while the textboxes hold the values that do not match. The
                // second form's link state then depends only on the flow data mapped across.
                submitButton.Click();
                flow.WaitForFormSubmit();

                // This link lives on the second form, so it can only be looked up after the submit
                // wait has returned.
                var previousLink3 = flow.GetComponentByID<SilverHyperLinkPreviousButton>("dd06d99f-3c63-418c-ab0e-a89ca666cb48");
                FrameworkUnitTestAssertion.Assert(previousLink3.IsLoaded, $"Fail: {nameof(SilverHyperLinkPreviousButton)} as 'previousLinkOnSecondForm' is not loaded on the second form.");

                // Visible and enabled are expected here because the second form's initial values
                // are mapped as true from the previous form.
                FrameworkUnitTestAssertion.Assert(previousLink3.IsVisibleWithWait(), $"'Previous link On Second Form' is not visible when Initially Visible from flow data value is mapped as true from previous form.");
                FrameworkUnitTestAssertion.Assert(previousLink3.IsEnabledWithWait(), $"'Previous link On Second Form' is not enabled when Initially Enabled from flow data value is mapped as true from previous form.");
            });
        }

        /// <summary>
        /// Test method to verify validations on previous link
        /// </summary>
        [Test]
        public void ValidationRuleTest()
        {
            // This test counts and reads the validation messages shown on previous links across
            // two forms of the same flow as BasicTest.
            WebTestRunner.RunTest(driver =>
            {
                var flow = new RunFlowPage(driver, "e5326612-adac-11e7-9bfa-902b34cef3f9");

                var inputTextbox = flow.GetComponentByID<SilverTextBox>("227a9eb8-71a0-4aab-9e46-ef88976330e2");
                var outputTextbox = flow.GetComponentByID<SilverTextBox>("2797f69f-324e-41e9-a4a5-4c8f52203f5e");
                FrameworkUnitTestAssertion.Assert(inputTextbox.IsLoaded, "Fail: TextBox as 'inputTextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(outputTextbox.IsLoaded, "Fail: TextBoxas 'outputTextBox' is not loaded on the form");

                // The event button runs the validation that fills the link's issue list. Its click
                // comes before the first GetAllIssues call.
                var eventButton = flow.GetComponentByID<SilverEventButton>("2902486f-2ae5-456d-8ef5-7366f42f6385");
                FrameworkUnitTestAssertion.Assert(eventButton.IsLoaded, $"Fail: {nameof(SilverEventButton)} as 'eventButton' is not loaded on the form");

                var previousLink1 = flow.GetComponentByID<SilverHyperLinkPreviousButton>("a93f47e6-3826-48a4-802e-5cd5792a70f0");
                FrameworkUnitTestAssertion.Assert(previousLink1.IsLoaded, $"Fail: {nameof(SilverHyperLinkPreviousButton)} as 'previousLink' is not loaded on the form");

                // This submit button is not checked for loading. It is used only to move to the
                // second form once the first form's checks are done.
                var submitButton = flow.GetComponentByID<SilverButton>("a8930e54-c7cd-4d99-a312-96a4d43c576f");

                // Here 2 validations will come - One for fatal validation from runtime because input textbox is empty and one static validation for text message
                eventButton.Click();
                // GetAllIssues returns fatal and warning messages together. The following checks
                // therefore use Contains on the message text, not any fixed position in the array.
                string[] issues = previousLink1.GetAllIssues();
                FrameworkUnitTestAssertion.Assert(issues.Length == 2, $"Validation tooltip on previous link before entering any value in textbox's: Expected - 2, Getting - {issues.Length}");
                FrameworkUnitTestAssertion.Assert(issues.Contains("Please enter valid text in output text box."), "Fatal validation tooltip is not present on previous link.");
                FrameworkUnitTestAssertion.Assert(issues.Contains("Please enter valid text in input text box."), "Warning validation tooltip is not present on previous link.");

                // Input "decisions" satisfies the input rule and output "abc" breaks the output
                // rule. Of the two messages, only the output one should remain, so the count drops
                // from 2 to 1.
                inputTextbox.Text = "decisions";
                outputTextbox.Text = "abc";

                string[] issues1 = previousLink1.GetAllIssues();
                FrameworkUnitTestAssertion.Assert(issues1.Length == 1, $"Number of validation tooltip on previous link after entering valid text in input textbox and invalid text in output textbox: Expected - 1, Getting - {issues1.Length}");
                FrameworkUnitTestAssertion.Assert(issues1.Contains("Please enter valid text in output text box."), "Fatal validation tooltip is not present on previous link after entering invalid text inside output textbox.");
                FrameworkUnitTestAssertion.Assert(!issues1.Contains("Please enter valid text in input text box."), "Warning validation tooltip is still present on previous link after entering valid text inside input textbox.");

                // The values are swapped. Output "decisions" now passes and input "abc" fails, so
                // only the input text box message is left and the count stays at 1.
                outputTextbox.Text = "decisions";
                inputTextbox.Text = "abc";
                string[] issues2 = previousLink1.GetAllIssues();
                // The assertion requires exactly one issue, the one from the input textbox rule.
                FrameworkUnitTestAssertion.Assert(issues2.Length == 1, $"Number of validation tooltips on previous link after entering valid text in output textbox: Expected - 0, Getting - {issues2.Length}");
                FrameworkUnitTestAssertion.Assert(issues2.Contains("Please enter valid text in input text box."), "Warning validation tooltip is not present on previous link after entering invalid text inside input textbox.");
                FrameworkUnitTestAssertion.Assert(!issues2.Contains("Please enter valid text in output text box."), "Fatal validation tooltip is still present on previous link after entering valid text inside output textbox.");

                // Submitting moves to the second form. There, each of two links carries just one
                // severity of validation, tied to its own textbox.
                submitButton.Click();
                flow.WaitForFormSubmit();

                // On the second form, previousLink2 is checked for fatal validations only and
                // previousLink3 for warning validations only.
                var previousLink2 = flow.GetComponentByID<SilverHyperLinkPreviousButton>("04d1e9af-ca61-41e5-94fb-4263648a8a68");
                var previousLink3 = flow.GetComponentByID<SilverHyperLinkPreviousButton>("02444988-0854-40f3-b752-9eafc8f87e5a");
                FrameworkUnitTestAssertion.Assert(previousLink2.IsLoaded, $"Fail: {nameof(SilverHyperLinkPreviousButton)} as 'previousLink1' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(previousLink3.IsLoaded, $"Fail: {nameof(SilverHyperLinkPreviousButton)} as 'previousLink2' is not loaded on the form.");

                var inputTextbox2 = flow.GetComponentByID<SilverTextBox>("f24a9a53-c424-40b2-bff1-9bdfc87331fc");
                var outputTextbox2 = flow.GetComponentByID<SilverTextBox>("0a46c0a3-5ba6-4f98-ad33-de458e54a71b");
                FrameworkUnitTestAssertion.Assert(inputTextbox2.IsLoaded, $"Fail: {nameof(SilverTextBox)} as 'textbox1' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(outputTextbox2.IsLoaded, $"Fail: {nameof(SilverTextBox)} as 'textbox2' is not loaded on the form");

                // The value "abc" in the second form's input textbox must give exactly one fatal
                // validation on previousLink2.
                inputTextbox2.Text = "abc";
                string[] issues3 = previousLink2.GetAllFatalValidations();
                FrameworkUnitTestAssertion.Assert(issues3.Length == 1, $"No fatal validation present on previous link 1 after entring invalid value inside textbox 1.");

                // The value "abc" in the output textbox must give exactly one warning validation
                // on previousLink3.
                outputTextbox2.Text = "abc";
                string[] issues4 = previousLink3.GetAllWarningValidations();
                FrameworkUnitTestAssertion.Assert(issues4.Length == 1, $"No warning validation present on previous link 2 after entring invalid value inside textbox 2.");

                // "decisions" and "dalrovel" are the values these rules accept; both links must
                // end with no issues of their own severity.
                inputTextbox2.Text = "decisions";
                // After these accepted values are entered, both the fatal list on previousLink2
                // and the warning list on previousLink3 must be empty.
                outputTextbox2.Text = "dalrovel";

                string[] issues5 = previousLink2.GetAllFatalValidations();
                FrameworkUnitTestAssertion.Assert(issues5.Length == 0, $"Fatal validation present on previous link 1 after entring valid value inside textbox 1.");

                string[] issues6 = previousLink3.GetAllWarningValidations();
                FrameworkUnitTestAssertion.Assert(issues6.Length == 0, $"Warning validation present on previous link 2 after entring valid value inside textbox 2.");
            });
        }

        /// <summary>
        /// Test method to check custom styling on previous link
        /// </summary>
        [Test]
        public void CustomStyleTest()
        {
            // This test checks computed styles on three links that get their look from different
            // sources. After submitting, it checks how three more links show their underline on
            // hover.
            WebTestRunner.RunTest(driver =>
            {
                // The style flow and the translation flow share this flow id. What each test sees
                // depends on the controls it looks up and on the account it runs under.
                var flow = new RunFlowPage(driver, "e5326642-adac-11e7-9bfa-902b34cef3f9");

                // The three links get their look from their own custom style, from the form's
                // font, and from a CSS class.
                var customStyleLink = flow.GetComponentByID<SilverHyperLinkPreviousButton>("135e1f9d-be38-49e5-a0ed-02209509399c");
                var usingFormFontLink = flow.GetComponentByID<SilverHyperLinkPreviousButton>("7b02b3b7-078f-469a-ad24-724dba9976a9");
                var usingCssClassLink = flow.GetComponentByID<SilverHyperLinkPreviousButton>("3e322c41-3e75-4541-9352-18ff7af27b10");

                FrameworkUnitTestAssertion.Assert(customStyleLink.IsLoaded, $"Fail: {nameof(SilverHyperLinkPreviousButton)} as 'customStyleLink' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(usingFormFontLink.IsLoaded, $"Fail: {nameof(SilverHyperLinkPreviousButton)} as 'usingFormFontLink' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(usingCssClassLink.IsLoaded, $"Fail: {nameof(SilverHyperLinkPreviousButton)} as 'usingCssClassLink' is not loaded on the form");

                var submitButton = flow.GetComponentByID<SilverButton>("4158dd74-5c93-4741-92f3-ab9f14892706");

                // Font family is checked through HasFontFamily instead of an exact style string,
                // since the computed family value can list more than one font name.
                FrameworkUnitTestAssertion.Assert(customStyleLink.HasFontFamily("courier new"), "Custom Style Link : font-family is not properly applied.");

                // The expected values are written the way a browser reports computed CSS: sizes in
                // px, weights as numbers such as "700", and colors in rgba form.
                customStyleLink.AssertButtonStyle("font-Size", "20px", "Custom Style Link font-size");
                customStyleLink.AssertButtonStyle("color", "rgba(178, 34, 34, 1)", "Custom Style Link font-color");
                customStyleLink.AssertButtonStyle("font-weight", "700", "Custom Style Link font-weight");
                customStyleLink.AssertButtonStyle("text-decoration", "underline", "Custom Style Link text-decoration");
                customStyleLink.AssertButtonStyle("font-style", "italic", "Custom Style Link font-style");

                FrameworkUnitTestAssertion.Assert(usingFormFontLink.HasFontFamily("times new roman"), $"Custom Style using form font link : font-family is not properly applied");

                usingFormFontLink.AssertButtonStyle("font-Size", "15px", "Custom style using form font link font-size");
                usingFormFontLink.AssertButtonStyle("font-weight", "700", "Custom style using form font link font-weight");
                usingFormFontLink.AssertButtonStyle("text-decoration", "underline", "Custom style using form font link text-decoration");
                usingFormFontLink.AssertButtonStyle("font-style", "italic", "Custom style using form font link font-style");

                // The CSS-class link is also checked for text transform, background and border.
                // The border is checked through its top side only.
                usingCssClassLink.AssertButtonStyle("font-Size", "18px", "Custom style using css class link font-size");
                usingCssClassLink.AssertButtonStyle("font-weight", "700", "Custom style using css class link font-weight");
                usingCssClassLink.AssertButtonStyle("text-transform", "uppercase", "Custom style using css class link text-transform");
                usingCssClassLink.AssertButtonStyle("color", "rgba(255, 255, 255, 1)", "Custom style using css class link font-color");
                usingCssClassLink.AssertButtonStyle("background-color", "rgba(42, 164, 235, 1)", "Custom style using css class link background-color");
                usingCssClassLink.AssertButtonStyle("border-top-width", "1px", "Custom style using css class link border-width");
                usingCssClassLink.AssertButtonStyle("border-top-style", "solid", "Custom style using css class link border-style");
                usingCssClassLink.AssertButtonStyle("border-top-color", "rgba(42, 164, 235, 1)", "Custom style using css class link border-color");

                // Each link is set to a different vertical alignment, so a mix-up between links
                // shows up as a wrong alignment.
                customStyleLink.AssertVerticalAlignmet(LabelVerticalAlignment.Top);
                usingFormFontLink.AssertVerticalAlignmet(LabelVerticalAlignment.Middle);
                usingCssClassLink.AssertVerticalAlignmet(LabelVerticalAlignment.Bottom);

                // The horizontal alignments differ for each link too: center, right and left.
                customStyleLink.AssertHorizontalAlignmet(LabelAlignment.Center);
                usingFormFontLink.AssertHorizontalAlignmet(LabelAlignment.Right);
                usingCssClassLink.AssertHorizontalAlignmet(LabelAlignment.Left);
                // This submit click is the only way into the second form. There the three
                // underline links are looked up by their own ids.
                submitButton.Click();

                // According to their failure messages, these three links show an underline always,
                // only on hover, or never.
                var previousLink1 = flow.GetComponentByID<SilverHyperLinkPreviousButton>("36354ef9-5f3f-4481-b1ee-7c1a64ee197a");
                var previousLink2 = flow.GetComponentByID<SilverHyperLinkPreviousButton>("8da68d42-d435-47bd-be98-2d4ad23d80ae");
                var previousLink3 = flow.GetComponentByID<SilverHyperLinkPreviousButton>("44357005-2b30-42e3-8ae3-6a08a7fe2733");

                FrameworkUnitTestAssertion.Assert(previousLink1.IsLoaded, $"Fail: {nameof(SilverHyperLinkPreviousButton)} as 'alwaysShowUnderlineLink' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(previousLink2.IsLoaded, $"Fail: {nameof(SilverHyperLinkPreviousButton)} as 'onHoverShowUnderlineLink' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(previousLink3.IsLoaded, $"Fail: {nameof(SilverHyperLinkPreviousButton)} as 'neverShowUnderlineLink' is not loaded on the form");

                // The expected text holds escaped quotes and backslashes. C# turns \" into a quote
                // and \\ into one backslash, so the browser must show those literal characters.
                previousLink1.AssertUntilTextMatch("AlwaysShowUnderlineLink \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.", "Fail: Given text with special character is not displayed on previous link.");
                previousLink1.AssertButtonStyle("text-decoration", "underline", "Text-decoration of control with property 'Show Underline as Always' does not match");

                // A link set to always underline must keep its underline after the mouse is moved
                // over it.
                previousLink1.Hover();
                previousLink1.AssertButtonStyle("text-decoration", "underline", "After hovering text-decoration of control with property 'Show Underline as Always' does not match");

                // A link set to underline on hover starts with text decoration "none" and must
                // show "underline" after Hover.
                previousLink2.AssertButtonStyle("text-decoration", "none", "Text-decoration of control with property 'Show Underline as OnHover' does not match");

                previousLink2.Hover();
                previousLink2.AssertButtonStyle("text-decoration", "underline", "After hovering text-decoration of control with property 'Show Underline as OnHover' does not match");

                // A link set never to underline must show "none" both before and after hovering.
                previousLink3.AssertButtonStyle("text-decoration", "none", "Text-decoration of control with property 'Show Underline as None' does not match");

                previousLink3.Hover();
                previousLink3.AssertButtonStyle("text-decoration", "none", "After hovering text-decoration of control with property 'Show Underline as None' does not match");

                // Clicking the first underline link is a previous-link click from the second form,
                // which returns the flow to the first form.
                previousLink1.Click();

                // As in BasicTest, the first form's link is fetched again by its id after going
                // back, not reused from before the submit.
                customStyleLink = flow.GetComponentByID<SilverHyperLinkPreviousButton>("135e1f9d-be38-49e5-a0ed-02209509399c");
            });
        }

        /// <summary>
        /// Test method to if translation is working properly.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            // This test checks that a link's text is shown in translated form only where a
            // translation applies.
            WebTestRunner.RunTest(driver =>
            {
                // The flow is opened with an account name and a password. The run uses that
                // account's settings, which decide whether translation applies.
                var flow = new RunFlowPage(driver, "e5326642-adac-11e7-9bfa-902b34cef3f9", "TRANSLATION ACCOUNT", "<translation-account-password>");

                // One link is expected to show translated text and the other its plain text.
                var linkTranslated = flow.GetComponentByID<SilverHyperLinkPreviousButton>("69da50d4-2b9f-4e2d-8557-7c35a67e3754");
                var linkNotTranslated = flow.GetComponentByID<SilverHyperLinkPreviousButton>("76ba26c8-71de-4a25-8098-5c455f86f8ad");

                FrameworkUnitTestAssertion.Assert(linkTranslated.IsLoaded, $"Fail: {nameof(SilverHyperLinkPreviousButton)} as 'linkTranslated' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(linkNotTranslated.IsLoaded, $"Fail: {nameof(SilverHyperLinkPreviousButton)} as 'linkNotTranslated' is not loaded on the form");

                // The link with a translation must show exactly the expected translated text.
                linkTranslated.AssertUntilTextMatch("Ssylka", $"Fail: Control '{nameof(SilverHyperLinkPreviousButton)}' is expected to have translated text");
                // The other link must keep its plain text "Link", which shows that translation
                // touches only the controls it is set up for.
                linkNotTranslated.AssertUntilTextMatch("Link", $"Fail: Control '{nameof(SilverHyperLinkPreviousButton)}' is not expected to have translated text");
            });
        }
    }
}
