/*
 * Browser tests for the text area form control, each run inside WebTestRunner.RunTest with a
 * Selenium driver. Every test opens a flow page by its flow ID and waits for the portal spinner.
 * It then looks up controls by component ID, acts on them by typing, focusing, tabbing away,
 * clearing or clicking, and asserts on text, labels, validation, visibility or focus. Paired tests
 * for legacy form rules and active form flows open different flows but share one private helper,
 * so both flows must carry controls with the same component IDs. In BasicTest and PropertiesTest,
 * checks run through exceptionHolder.Execute sit above a closing exceptionHolder.Assert call, and
 * new checks of that kind belong above it too.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    /// <summary>
    /// The fixture has no fields, and each test builds its own RunFlowPage inside its own RunTest
    /// call, so no page or control object is shared between tests and they can run in any order.
    /// </summary>
    [FrameworkUnitTestCategory("Simple Form Controls")]
    [TestFixture]
    public class TextAreaCompositeControlTest : BaseUnitTest
    {
        /// <summary>
        /// Fills a form of text areas with several kinds of input, submits it, and checks that each
        /// value comes back unchanged on the page shown after the submit. Before typing anything,
        /// it submits once with the required area left empty to check required validation.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // PropertiesTest opens this same flow ID, so both tests depend on the layout of
                // one form.
                RunFlowPage flowPage = new RunFlowPage(driver, "39174758-3601-11eb-aa80-408d5c973c5c");
                // In every test the spinner wait comes before the first component lookup, so
                // controls are only looked up once the page has stopped loading.
                flowPage.WaitForPortalSpinner();

                // Each lookup is followed by an IsLoaded assertion, so a missing control fails the
                // test here with a message naming the variable, instead of failing later inside an
                // interaction.
                TextAreaCompositeControl alphabetTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("93681bc7-1423-4d07-8eba-a6433e285b21");
                FrameworkUnitTestAssertion.Assert(alphabetTextArea.IsLoaded, $"Fail: TextArea as 'alphabetTextArea' is not loaded on form");

                TextAreaCompositeControl numericValueTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("e040fded-69e1-411a-ad19-da570f3ccb0f");
                FrameworkUnitTestAssertion.Assert(numericValueTextArea.IsLoaded, $"Fail: TextArea as 'numericValueTextArea' is not loaded on form");

                TextAreaCompositeControl specialCharacterTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("bd4d8a9d-487a-49c5-b817-caaaccfa5cc7");
                FrameworkUnitTestAssertion.Assert(specialCharacterTextArea.IsLoaded, $"Fail: TextArea as 'specialCharacterTextArea' is not loaded on form");

                TextAreaCompositeControl alphanumericTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("6a6c72dd-7f7e-4401-9ba6-1c265650484c");
                FrameworkUnitTestAssertion.Assert(alphanumericTextArea.IsLoaded, $"Fail: TextArea as 'alphanumericTextArea' is not loaded on form");

                TextAreaCompositeControl staicInputTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("d3058eea-224e-48f6-8d4a-2df70a7b5c44");
                FrameworkUnitTestAssertion.Assert(staicInputTextArea.IsLoaded, $"Fail: TextArea as 'staicInputTextArea' is not loaded on form");

                TextAreaCompositeControl badInputTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("fba71430-8026-4fd5-a39c-9fadcae1de72");
                FrameworkUnitTestAssertion.Assert(badInputTextArea.IsLoaded, $"Fail: TextArea as 'badInputTextArea' is not loaded on form");

                // These four lookups are grouped before one IsLoaded check, which covers only
                // requiredInputTextArea; the other three are used without their own load check.
                TextAreaCompositeControl requiredInputTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("e0b9896e-2f19-436f-a9fa-78d724b11e7d");
                TextAreaCompositeControl helpTextTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("828fbc77-f983-4646-a5a5-e6fb1f1f98c8");
                // This component ID is the one PropertiesTest looks up as
                // textAreaWithInputMaskMask, and the next line's ID is its
                // textAreaWithGetRequiredFromDataAsTrue, so these two tests exercise the same
                // controls.
                TextAreaCompositeControl helpIconTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("f7dcb55e-335a-4936-85c9-69726f013081");
                TextAreaCompositeControl primaryIconTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("68abde40-0c91-496e-a6ad-b50ede0ab986");
                FrameworkUnitTestAssertion.Assert(requiredInputTextArea.IsLoaded, $"Fail: TextArea as 'requiredInputTextArea' is not loaded on form");
                // DataName is set on the page model before the first submit and before the
                // required-validation assertion that follows it.
                requiredInputTextArea.DataName = "requiredInput";

                ButtonCompositeControl submitButton = flowPage.GetComponentByID<ButtonCompositeControl>("965bcbc3-811e-433b-87d3-3bcb16fca815");
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, $"Fail: SilverButton' is not loaded on form");

                ExceptionHolder exceptionHolder = new ExceptionHolder();

                // The help message is compared by exact string equality with the shared
                // WebTestConstants value, and the failure message prints both sides.
                FrameworkUnitTestAssertion.Assert(alphabetTextArea.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{alphabetTextArea.HelpMessage}'");
                // Both the static input area and the help text area are expected to show "Hello
                // World" with no typing, so these checks must stay before any text is entered on
                // the form.
                staicInputTextArea.AssertUntilTextMatch("Hello World");
                staicInputTextArea.AssertLabelText("Static Input");
                helpTextTextArea.AssertUntilTextMatch("Hello World");
                helpTextTextArea.AssertLabelText("Text From Data Name");
                // This first submit happens while the required area is still empty. That empty
                // submit is what should raise the required validation checked two lines down, so
                // moving the typing above it would break the check.
                submitButton.Click();
                // Waiting for the submit to finish keeps the validation check from running against
                // the page before the submit has completed.
                flowPage.WaitForFormSubmit();
                requiredInputTextArea.AssertHasRequiredValidation();

                // The chained calls type "Lorem", a line break, then "Ipsum". This is why the
                // check after the submit expects the single string "Lorem\nIpsum".
                alphabetTextArea.AppendTextWithNewLine("Lorem").AppendText("Ipsum");
                // Filling the required area with "Hi" lets the second submit pass the required
                // check, and "Hi" is the value expected back afterwards.
                requiredInputTextArea.Text = "Hi";
                helpIconTextArea.Text = "Hello";
                // The numeric string is typed as text and compared as text after the submit, so
                // leading digits and length must survive unchanged: ten characters in, the same
                // ten expected out.
                numericValueTextArea.Text = "5550123456";
                primaryIconTextArea.Text = "decisions";
                // The C# escapes here are \" for a double quote and \\ for one backslash. Because
                // the same variable is used as the expected value after the submit, any edit to
                // this string changes both sides of the comparison together.
                string specialCharacters = "\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                specialCharacterTextArea.Text = specialCharacters;
                alphanumericTextArea.Text = "H1EL23OO";
                // Markup is typed as plain text and expected back character for character, so the
                // control must neither strip nor render the tags.
                badInputTextArea.Text = "<html><body></body></html>";
                // The second submit carries all the typed values, and WaitForFormSubmit must
                // finish before the areas are looked up again.
                submitButton.Click();
                flowPage.WaitForFormSubmit();
                ButtonCompositeControl reviewAndSubmitButton = flowPage.GetComponentByID<ButtonCompositeControl>("58076549-4af6-43b1-8160-7eb806ee5f54");

                // The same component IDs are looked up again after the submit rather than reusing
                // the earlier objects, so every value check below reads from the page shown after
                // submission.
                TextAreaCompositeControl alphabetTextAreaAfterSubmit = flowPage.GetComponentByID<TextAreaCompositeControl>("93681bc7-1423-4d07-8eba-a6433e285b21");
                FrameworkUnitTestAssertion.Assert(alphabetTextAreaAfterSubmit.IsLoaded, $"Fail: TextArea as 'alphabetTextAreaAfterSubmit' is not loaded on form");

                TextAreaCompositeControl numericValueTextAreaAfterSubmit = flowPage.GetComponentByID<TextAreaCompositeControl>("e040fded-69e1-411a-ad19-da570f3ccb0f");
                FrameworkUnitTestAssertion.Assert(numericValueTextAreaAfterSubmit.IsLoaded, $"Fail: TextArea as 'numericValueTextAreaAfterSubmit' is not loaded on form");

                TextAreaCompositeControl specialCharacterTextAreaAfterSubmit = flowPage.GetComponentByID<TextAreaCompositeControl>("bd4d8a9d-487a-49c5-b817-caaaccfa5cc7");
                FrameworkUnitTestAssertion.Assert(specialCharacterTextAreaAfterSubmit.IsLoaded, $"Fail: TextArea as 'specialCharacterTextAreaAfterSubmit' is not loaded on form");

                TextAreaCompositeControl alphanumericTextAreaAfterSubmit = flowPage.GetComponentByID<TextAreaCompositeControl>("6a6c72dd-7f7e-4401-9ba6-1c265650484c");
                FrameworkUnitTestAssertion.Assert(alphanumericTextAreaAfterSubmit.IsLoaded, $"Fail: TextArea as 'alphanumericTextAreaAfterSubmit' is not loaded on form");

                TextAreaCompositeControl staicInputTextAreaAfterSubmit = flowPage.GetComponentByID<TextAreaCompositeControl>("d3058eea-224e-48f6-8d4a-2df70a7b5c44");
                FrameworkUnitTestAssertion.Assert(staicInputTextAreaAfterSubmit.IsLoaded, $"Fail: TextArea as 'staicInputTextAreaAfterSubmit' is not loaded on form");

                TextAreaCompositeControl badInputTextAreaAfterSubmit = flowPage.GetComponentByID<TextAreaCompositeControl>("fba71430-8026-4fd5-a39c-9fadcae1de72");
                FrameworkUnitTestAssertion.Assert(badInputTextAreaAfterSubmit.IsLoaded, $"Fail: TextArea as 'badInputTextAreaAfterSubmit' is not loaded on form");

                TextAreaCompositeControl requiredInputTextAreaAfterSubmit = flowPage.GetComponentByID<TextAreaCompositeControl>("e0b9896e-2f19-436f-a9fa-78d724b11e7d");
                FrameworkUnitTestAssertion.Assert(requiredInputTextAreaAfterSubmit.IsLoaded, $"Fail: TextArea as 'requiredInputTextAreaAfterSubmit' is not loaded on form");

                // Equality is an exact ordinal string compare. The control must therefore report
                // one "\n" between the two words, and any other line-break form makes this check
                // fail.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(alphabetTextAreaAfterSubmit.Text == "Lorem\nIpsum", $"Incorrect mapping when passing alphabets on text area, Expected:'Lorem\nIpsum', Getting:{alphabetTextAreaAfterSubmit.Text}."));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(numericValueTextAreaAfterSubmit.Text == "5550123456", $"Incorrect mapping when passing numeric values on textArea, Expected:'5550123456', Getting:{numericValueTextAreaAfterSubmit.Text}."));
                // Comparing against the specialCharacters variable means that backslashes, quotes
                // and braces typed in must all come back exactly.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(specialCharacterTextAreaAfterSubmit.Text == specialCharacters, $"Incorrect mapping when passing alphabets on text area, Expected:'{specialCharacters}', Getting:'{specialCharacterTextAreaAfterSubmit.Text}'."));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(alphanumericTextAreaAfterSubmit.Text == "H1EL23OO", $"Incorrect mapping when passing alphanumeric value on text area, Expected:'H1EL23OO', Getting:{alphanumericTextAreaAfterSubmit.Text}."));
                // The static area was never typed into, so this checks that its prefilled value
                // survives the submit unchanged.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(staicInputTextAreaAfterSubmit.Text == "Hello World", $"Incorrect mapping when text area has static value on it, Expected:'Hello World', Getting:{staicInputTextAreaAfterSubmit.Text}."));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(badInputTextAreaAfterSubmit.Text == "<html><body></body></html>", $"Incorrect mapping when passing bad input on text area, Expected:'<html><body></body></html>', Getting:{badInputTextAreaAfterSubmit.Text}."));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(requiredInputTextAreaAfterSubmit.Text == "Hi", $"Incorrect mapping when passing value on text area which is required, Expected:'Hi', Getting:{requiredInputTextAreaAfterSubmit.Text}."));

                // The closing Assert comes after every Execute call above, so it is the last step
                // of the test and decides its final result for those checks.
                exceptionHolder.Assert();
            });
        }

        /// <summary>
        /// Checks behaviour set by control properties, such as required driven by data, watermark,
        /// input mask, visibility and editability, after clicking submit on an untouched form.
        /// </summary>
        [Test]
        public void PropertiesTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage flowPage = new RunFlowPage(driver, "39174758-3601-11eb-aa80-408d5c973c5c");
                flowPage.WaitForPortalSpinner();

                ExceptionHolder exceptionHolder = new ExceptionHolder();

                ButtonCompositeControl submitButton = flowPage.GetComponentByID<ButtonCompositeControl>("965bcbc3-811e-433b-87d3-3bcb16fca815");
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, $"Fail: SilverButton is not loaded on form");

                TextAreaCompositeControl textAreaWithGetRequiredFromDataAsTrue = flowPage.GetComponentByID<TextAreaCompositeControl>("68abde40-0c91-496e-a6ad-b50ede0ab986");
                FrameworkUnitTestAssertion.Assert(textAreaWithGetRequiredFromDataAsTrue.IsLoaded, $"Fail: TextArea as 'textAreaWithGetRequiredFromDataAsTrue' is not loaded on form");

                TextAreaCompositeControl textAreaWithGetRequiredFromDataAsFalse = flowPage.GetComponentByID<TextAreaCompositeControl>("5f1169fd-25f7-4354-8192-560537cd21bb");
                FrameworkUnitTestAssertion.Assert(textAreaWithGetRequiredFromDataAsFalse.IsLoaded, $"Fail: TextArea as 'textAreaWithGetRequiredFromDataAsFalse' is not loaded on form");

                TextAreaCompositeControl textAreaWithWatermark = flowPage.GetComponentByID<TextAreaCompositeControl>("e0da892d-ecb2-4e0f-9426-ca408e66a172");
                TextAreaCompositeControl textAreaWithInputMaskMask = flowPage.GetComponentByID<TextAreaCompositeControl>("f7dcb55e-335a-4936-85c9-69726f013081");
                TextAreaCompositeControl textAreaWithDefaultValue = flowPage.GetComponentByID<TextAreaCompositeControl>("e750756b-97a0-4b3b-afba-ef5a2e9ff7ab");
                TextAreaCompositeControl textAreaWithNullValue = flowPage.GetComponentByID<TextAreaCompositeControl>("ea8dcf3d-5cfa-480a-b262-3fa367437af5");
                TextAreaCompositeControl textAreaWithShowComponent = flowPage.GetComponentByID<TextAreaCompositeControl>("b8a999b0-eabf-4155-b488-945ff5f4e5c0");
                TextAreaCompositeControl textAreaWithNotEditable = flowPage.GetComponentByID<TextAreaCompositeControl>("787dafe3-f1c1-46d9-a276-29de34f9ace3");

                // Submit is clicked with nothing typed, which is what should bring up the required
                // and mask validations checked below. Unlike BasicTest, no WaitForFormSubmit
                // follows this click.
                submitButton.Click();

                // HasValidationWithMessage returns a value that Assert checks, while the two calls
                // after it assert on their own, so all three are wrapped in
                // exceptionHolder.Execute the same way.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textAreaWithGetRequiredFromDataAsTrue.HasValidationWithMessage("GetRequiredFromInputASTrue required"), "No validation is shown on text area when 'Get requried from data name' is true and required."));
                exceptionHolder.Execute(() => textAreaWithGetRequiredFromDataAsFalse.EnsureNoValidation());
                exceptionHolder.Execute(() => textAreaWithWatermark.AssertWatermark("Enter Address"));

                // This check and the state checks after it are not wrapped in
                // exceptionHolder.Execute, so a failure here stops the test before
                // exceptionHolder.Assert runs.
                textAreaWithInputMaskMask.AssertHasValidationWithMessage("Value cannot be null");

                // Expected states are visible for the show-component area, disabled for both the
                // not-editable and null-value areas, and hidden for the default-value area.
                textAreaWithShowComponent.EnsureControlIsVisible();
                textAreaWithNotEditable.EnsureControlIsDisabled();
                textAreaWithDefaultValue.EnsureControlIsHidden();
                textAreaWithNullValue.EnsureControlIsDisabled();

                exceptionHolder.Assert();
            });
        }

        /// <summary>
        /// Opens the flow built with legacy form rules and runs the shared data flow checks on it.
        /// </summary>
        [Test]
        public void DataFlowTestWithLegacyFormRules()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage flowPage = new RunFlowPage(driver, "fb96b04f-3624-11eb-aa80-408d5c973c5c");
                flowPage.WaitForPortalSpinner();
                DataFlowTest(flowPage);
            });
        }

        /// <summary>
        /// Same checks as the legacy variant, but against the flow built with active form flows.
        /// </summary>
        [Test]
        public void DataFlowTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage flowPage = new RunFlowPage(driver, "b185e767-3629-11eb-aa80-408d5c973c5c");
                flowPage.WaitForPortalSpinner();
                DataFlowTest(flowPage);
            });
        }

        /// <summary>
        /// Each target area shows the result of a data flow fired by one event on
        /// typeOneCharacterTextArea. The steps run in a fixed order: startup checks, then typing,
        /// tab out, focus and clear. Each event is checked right after the action that fires it,
        /// and the later events depend on the earlier ones having left "test" in the source area.
        /// </summary>
        private void DataFlowTest(RunFlowPage flowPage)
        {
            TextAreaCompositeControl dataflowAutoRunTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("40aff646-6b78-4504-828b-5989fc791f8e");
            TextAreaCompositeControl dataflowOnEnterTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("bc9c3eef-f3b4-4979-840d-0fdb8bc5e5a9");
            TextAreaCompositeControl dataflowOnExitTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("b85d8a3f-d1a0-4065-a56f-422c64df2d0b");
            TextAreaCompositeControl dataflowOnValueChangeTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("4906280f-dec3-4d3c-96d4-532b752a3f5a");
            TextAreaCompositeControl dataflowOnClearTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("848f75d8-7146-486e-be85-9a4846752805");
            TextAreaCompositeControl dataflowOnTimeOutTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("fc02e7ee-2474-4386-bd28-af519f3cf97a");
            TextAreaCompositeControl dataflowOnStartTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("9b48c045-ec2d-4dc0-bffd-30869424620d");
            TextAreaCompositeControl typeOneCharacterTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("bfc01b81-6d9f-466b-b837-87a2802534b6");

            // The startup and auto-run areas must show "Hello" before any interaction, so these
            // checks come first.
            dataflowOnStartTextArea.AssertUntilTextMatch("Hello");
            dataflowOnStartTextArea.AssertLabelText("Data Flow On Startup");
            // This is the only AssertUntilTextMatch call in the helper that passes a second
            // argument.
            dataflowAutoRunTextArea.AssertUntilTextMatch("Hello", 7);
            dataflowAutoRunTextArea.AssertLabelText("DataFlowAutoRun");

            // Typing "test" should fire both the value-change and stopped-typing flows, so both
            // areas are expected to show "test" afterwards.
            typeOneCharacterTextArea.Text = "test";
            dataflowOnValueChangeTextArea.AssertUntilTextMatch("test");
            dataflowOnValueChangeTextArea.AssertLabelText("DataFlowOnValueChange");
            dataflowOnTimeOutTextArea.AssertUntilTextMatch("test");
            dataflowOnTimeOutTextArea.AssertLabelText("DataFlowOnStoppedTyping");

            // Checking that the exit area is still empty before Tabout shows that the tab out, not
            // the earlier typing, is what fills it.
            dataflowOnExitTextArea.AssertUntilTextMatch(string.Empty);
            typeOneCharacterTextArea.Tabout();
            dataflowOnExitTextArea.AssertUntilTextMatch("test");
            dataflowOnExitTextArea.AssertLabelText("DataFlowOnExit");

            // Focus has just left the source area through Tabout, so SetFocus re-enters it. The
            // empty check beforehand ties the enter area's "test" to this focus event.
            dataflowOnEnterTextArea.AssertUntilTextMatch(string.Empty);
            typeOneCharacterTextArea.SetFocus();
            dataflowOnEnterTextArea.AssertUntilTextMatch("test");
            dataflowOnEnterTextArea.AssertLabelText("DataFlowOnEnter");

            // After clearing, the clear area is expected to show "Hello" rather than the "test"
            // that was typed, so this check tells the clear event apart from the earlier ones.
            typeOneCharacterTextArea.Clear();
            dataflowOnClearTextArea.AssertUntilTextMatch("Hello");
            dataflowOnClearTextArea.AssertLabelText("DataFlowOnClear");
        }

        /// <summary>
        /// Opens the legacy form rules flow and runs the shared validation checks with no extra
        /// load check.
        /// </summary>
        [Test]
        public void ValidationTestWithLegacyFormRules()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage flowPage = new RunFlowPage(driver, "7dfb678e-362d-11eb-aa80-408d5c973c5c");
                flowPage.WaitForPortalSpinner();
                ValidationTest(flowPage);
            });
        }

        /// <summary>
        /// The active form flows variant adds one check before the shared helper: a warning reading
        /// "Value is empty" must already be on a control when the page loads.
        /// </summary>
        [Test]
        public void ValidationTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage flowPage = new RunFlowPage(driver, "6c9d82ff-362f-11eb-aa80-408d5c973c5c");
                flowPage.WaitForPortalSpinner();
                TextAreaCompositeControl loadValidation = flowPage.GetComponentByID<TextAreaCompositeControl>("17af890a-6412-484d-8d92-fdc1f6f9d293");
                loadValidation.AssertHasWarningValidationWithMessage("Value is empty");
                ValidationTest(flowPage);
            });
        }

        /// <summary>
        /// Each area applies the same rule message, "Value should contain admin", but with a
        /// different trigger. The assertions check both that no message shows before the trigger
        /// and that it does show after it.
        /// </summary>
        private void ValidationTest(RunFlowPage flowPage)
        {
            TextAreaCompositeControl showValidationTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("a89bf278-444c-4d51-aa71-c8e03bcf503e");
            TextAreaCompositeControl showValidationFatalTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("254958c7-5f7c-473a-b34d-77112c5c29ab");
            TextAreaCompositeControl showValidationHasContentTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("4a832ff3-c9d0-4d4c-a1e0-34228a17ede4");
            TextAreaCompositeControl showValidationHasValueTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("5fb12f1a-49b1-4edf-b4d4-0f27bc67bae0");
            TextAreaCompositeControl showValidationIsDecisionsTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("f5e3dcb8-ae17-4d30-93f2-248ca170abde");
            TextAreaCompositeControl showValidationOnStartTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("a6bfc432-d789-4c4f-8869-4aa875705905");

            // This area must show the message at once as a fatal validation, with no interaction.
            showValidationTextArea.AssertHasFatalValidation();
            showValidationTextArea.AssertHasValidationWithMessage("Value should contain admin");

            // This area has no message until it receives focus.
            showValidationFatalTextArea.EnsureNoValidation();
            showValidationFatalTextArea.SetFocus();
            showValidationFatalTextArea.AssertHasValidationWithMessage("Value should contain admin");

            // Typing a value that lacks "admin" is not enough for this area; the message is
            // expected only after tabbing away.
            showValidationHasContentTextArea.EnsureNoValidation();
            showValidationHasContentTextArea.Text = "decisions";
            showValidationHasContentTextArea.EnsureNoValidation();
            showValidationHasContentTextArea.Tabout();
            showValidationHasContentTextArea.AssertHasValidationWithMessage("Value should contain admin");

            // This area shows the message as soon as a value without "admin" is typed.
            showValidationHasValueTextArea.EnsureNoValidation();
            showValidationHasValueTextArea.Text = "decisions";
            showValidationHasValueTextArea.AssertHasValidationWithMessage("Value should contain admin");

            // For this area, typing a value without "admin" still shows nothing; clearing the text
            // afterwards is what brings the message up.
            showValidationIsDecisionsTextArea.EnsureNoValidation();
            showValidationIsDecisionsTextArea.Text = "decisions";
            showValidationIsDecisionsTextArea.EnsureNoValidation();
            showValidationIsDecisionsTextArea.Clear();
            showValidationIsDecisionsTextArea.AssertHasValidationWithMessage("Value should contain admin");
        }

        /// <summary>
        /// Runs the shared visibility checks on the flow built with legacy form rules.
        /// </summary>
        [Test]
        public void VisibilityTestWithLegacyFormRules()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage flowPage = new RunFlowPage(driver, "09914329-3637-11eb-aa80-408d5c973c5c");
                flowPage.WaitForPortalSpinner();
                VisibilityTest(flowPage);
            });
        }

        /// <summary>
        /// Runs the same visibility checks on the flow built with active form flows.
        /// </summary>
        [Test]
        public void VisibilityTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage flowPage = new RunFlowPage(driver, "5c11c518-3638-11eb-aa80-408d5c973c5c");
                flowPage.WaitForPortalSpinner();
                VisibilityTest(flowPage);
            });
        }

        /// <summary>
        /// One driver area is focused, typed into, tabbed away from and cleared, and each of those
        /// steps should hide or disable a different area. The assertions are interleaved with the
        /// actions, so each check runs against the state right after the action before it.
        /// Reordering these lines would test a different state.
        /// </summary>
        private void VisibilityTest(RunFlowPage flowPage)
        {
            TextAreaCompositeControl isEmptyTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("6973dd9d-e9b6-4a87-bc22-d06cc1895c55");
            TextAreaCompositeControl hasValueTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("939767fa-6ce0-4476-83e9-53bd377d0394");
            TextAreaCompositeControl hasContentTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("138fee3b-1398-4f07-927f-82824c7f14f8");
            TextAreaCompositeControl isNullTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("2ad7df84-4fbe-4c7b-9ab1-4b2a3eb5908e");
            TextAreaCompositeControl isStringTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("3173f53a-f4a0-4b36-aa41-cbd8afda9583");
            TextAreaCompositeControl isDecisionsValueTextArea = flowPage.GetComponentByID<TextAreaCompositeControl>("f18b9135-60b9-4a93-9380-f38168e550d2");
            TextAreaCompositeControl whenTextAreaHasContentAndFocusAndTabAway = flowPage.GetComponentByID<TextAreaCompositeControl>("e8f5b4b3-bfc9-4567-9d97-e815ef8b9291");

            // The is-value area is expected to be disabled before any action on the driver area.
            isDecisionsValueTextArea.EnsureControlIsDisabled();
            // Focusing the empty driver area should hide isEmptyTextArea.
            whenTextAreaHasContentAndFocusAndTabAway.SetFocus();
            isEmptyTextArea.EnsureControlIsHidden();
            // Typing "a" gives the driver area content, which should hide hasContentTextArea and
            // disable isStringTextArea.
            whenTextAreaHasContentAndFocusAndTabAway.Text = "a";
            hasContentTextArea.EnsureControlIsHidden();
            isStringTextArea.EnsureControlIsDisabled();
            // Tabbing away commits the value, after which hasValueTextArea should be disabled.
            whenTextAreaHasContentAndFocusAndTabAway.Tabout();
            hasValueTextArea.EnsureControlIsDisabled();
            // Clearing the driver area leaves it empty again, which should hide isNullTextArea.
            whenTextAreaHasContentAndFocusAndTabAway.Clear();
            isNullTextArea.EnsureControlIsHidden();
        }

        /// <summary>
        /// Walks through five rounds of changing field values and then clicking the outcome button.
        /// Each round waits for the spinner, looks the outcome button up again by the same ID,
        /// clicks it, and waits again. The only explicit checks are the EnsureNoValidation calls
        /// between rounds.
        /// </summary>
        [Test]
        public void OutcomeRuleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage flowPage = new RunFlowPage(driver, "b9da84a3-394f-11eb-aa81-408d5c973c5c");
                flowPage.WaitForPortalSpinner();
                TextAreaCompositeControl tetsField = flowPage.GetComponentByID<TextAreaCompositeControl>("2c0ce5ed-c952-4acd-b250-91809117fb75");
                TextAreaCompositeControl validateField = flowPage.GetComponentByID<TextAreaCompositeControl>("570f320a-2315-4b1d-8b07-123c38b58639");
                TextAreaCompositeControl decisionsField = flowPage.GetComponentByID<TextAreaCompositeControl>("99fdc806-e773-4ad3-ba14-00ad820a4832");
                TextAreaCompositeControl slimitField = flowPage.GetComponentByID<TextAreaCompositeControl>("b495a971-b26d-4857-bead-ea795f3d89e5");
                TextAreaCompositeControl hideValidationField = flowPage.GetComponentByID<TextAreaCompositeControl>("10a020b1-8697-47c7-8948-7b35d1de3b8d");
                ButtonCompositeControl splitButton = flowPage.GetComponentByID<ButtonCompositeControl>("c2a76ac5-91bd-43d9-b5bd-3f433d3a4419");

                // Typing "admin", tabbing out and focusing back is the first round, and the
                // spinner wait lets any rule run before the button is fetched.
                tetsField.Text = "admin";
                tetsField.Tabout();
                tetsField.SetFocus();
                flowPage.WaitForPortalSpinner();
                // The button is fetched again before every click instead of reusing the earlier
                // object, so each click acts on the button as it exists after the latest spinner
                // wait.
                ButtonCompositeControl outcomeButton = flowPage.GetComponentByID<ButtonCompositeControl>("f06c8cf5-d24c-4c3c-9bb0-ce70158e6f18");
                outcomeButton.Click();
                flowPage.WaitForPortalSpinner();
                // A value without "admin" is typed into decisionsField while validateField is
                // checked for no validation; the value is then set to "admin" before the next
                // click.
                decisionsField.Text = "decisions";
                validateField.EnsureNoValidation();
                decisionsField.Text = "admin";
                flowPage.WaitForPortalSpinner();
                outcomeButton = flowPage.GetComponentByID<ButtonCompositeControl>("f06c8cf5-d24c-4c3c-9bb0-ce70158e6f18");
                outcomeButton.Click();
                flowPage.WaitForPortalSpinner();
                // Here validateField gets "admin" while decisionsField is checked for no
                // validation, then tabbing out commits the value before the wait.
                validateField.Text = "admin";
                decisionsField.EnsureNoValidation();
                validateField.Tabout();
                flowPage.WaitForPortalSpinner();
                outcomeButton = flowPage.GetComponentByID<ButtonCompositeControl>("f06c8cf5-d24c-4c3c-9bb0-ce70158e6f18");
                outcomeButton.Click();
                flowPage.WaitForPortalSpinner();
                // The hide-validation field follows the same pattern: first a value without
                // "admin" with no validation expected on validateField, then "admin".
                hideValidationField.Text = "decisions";
                validateField.EnsureNoValidation();
                hideValidationField.Text = "admin";
                flowPage.WaitForPortalSpinner();
                outcomeButton = flowPage.GetComponentByID<ButtonCompositeControl>("f06c8cf5-d24c-4c3c-9bb0-ce70158e6f18");
                outcomeButton.Click();
                flowPage.WaitForPortalSpinner();
                tetsField.Text = "admin";
                // slimitField is typed into and then cleared, so it ends empty for the last
                // outcome click.
                slimitField.Text = "a";
                slimitField.Clear();
                flowPage.WaitForPortalSpinner();
                outcomeButton = flowPage.GetComponentByID<ButtonCompositeControl>("f06c8cf5-d24c-4c3c-9bb0-ce70158e6f18");
                outcomeButton.Click();
                flowPage.WaitForPortalSpinner();
            });
        }

        /// <summary>
        /// Opens the same flow as OutcomeRuleTest and checks keyboard focus order. It expects
        /// tetsField to have focus on load, then decisionsField, validateField,
        /// hideValidationField, slimitField and the split button in turn. One more Tabout from the
        /// button should wrap focus back to tetsField. This order differs from the lookup order
        /// above it.
        /// </summary>
        [Test]
        public void TabbingTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage flowPage = new RunFlowPage(driver, "b9da84a3-394f-11eb-aa81-408d5c973c5c");
                flowPage.WaitForPortalSpinner();
                TextAreaCompositeControl tetsField = flowPage.GetComponentByID<TextAreaCompositeControl>("2c0ce5ed-c952-4acd-b250-91809117fb75");
                TextAreaCompositeControl validateField = flowPage.GetComponentByID<TextAreaCompositeControl>("570f320a-2315-4b1d-8b07-123c38b58639");
                TextAreaCompositeControl decisionsField = flowPage.GetComponentByID<TextAreaCompositeControl>("99fdc806-e773-4ad3-ba14-00ad820a4832");
                TextAreaCompositeControl slimitField = flowPage.GetComponentByID<TextAreaCompositeControl>("b495a971-b26d-4857-bead-ea795f3d89e5");
                TextAreaCompositeControl hideValidationField = flowPage.GetComponentByID<TextAreaCompositeControl>("10a020b1-8697-47c7-8948-7b35d1de3b8d");
                ButtonCompositeControl splitButton = flowPage.GetComponentByID<ButtonCompositeControl>("c2a76ac5-91bd-43d9-b5bd-3f433d3a4419");

                // No focusing action comes before this check, so tetsField is expected to be the
                // active element as soon as the spinner clears.
                tetsField.EnsureElementIsActive();
                tetsField.Tabout();
                decisionsField.EnsureElementIsActive();
                decisionsField.Tabout();
                validateField.EnsureElementIsActive();
                validateField.Tabout();
                hideValidationField.EnsureElementIsActive();
                hideValidationField.Tabout();
                slimitField.EnsureElementIsActive();
                slimitField.Tabout();
                splitButton.EnsureElementIsActive();
                splitButton.Tabout();
                // Checking tetsField again after the split button confirms that focus cycles back
                // to the first field rather than leaving the form.
                tetsField.EnsureElementIsActive();
                tetsField.Tabout();
            });
        }
    }
}
