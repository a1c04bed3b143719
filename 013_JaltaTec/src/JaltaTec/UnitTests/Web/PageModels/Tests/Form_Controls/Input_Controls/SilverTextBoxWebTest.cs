/*
 * Drives a form text box control through a browser and checks how it handles input, properties,
 * rules, triggers, data flows, translation and flow inputs. Each test hands a lambda to
 * WebTestRunner.RunTest, opens a flow as a page model, looks controls up by fixed IDs, types or
 * clicks, then asserts on text, visibility, focus, CSS and validation messages. Tests that come in
 * Legacy Form Rules and Active Form Flows pairs differ only in the flow ID they open and share one
 * private helper that takes the opened page. The virtual members let a subclass swap the page
 * type, the validation provider and the expected default border color. Steps inside a test rely on
 * the form state left by earlier steps, so their order matters.
 */
using System;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;


namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    /// <summary>
    /// Web tests for SilverTextbox control.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Input Controls")]
    [TestFixture]
    public class SilverTextBoxWebTest : BaseUnitTest
    {
        /// <summary>
        /// Factory for the page model of a running flow, built from the driver and a flow ID. Every
        /// test that opens a flow through this method gets whatever page type an override returns,
        /// but RunAssumingOutcomeTestWithActiveFormFlows builds a RunFlowPage directly and the flow
        /// input and translation tests use HomePage, so those three are not affected by an
        /// override.
        /// </summary>
        protected virtual BasePage RunFlow(RemoteWebDriver driver, string id)
        {
            // The result is typed as BasePage, so callers rely only on BasePage members such as
            // GetComponentByID, WaitUntilSpinnerGone, WaitForPortalSpinner and WaitUntil; a
            // subclass page must keep those working for the helpers below.
            return new RunFlowPage(driver, id);
        }

        /// <summary>
        /// Returns a delegate rather than a provider: callers invoke it with the result of a
        /// control's InitializeValidationParam() and assign the provider to that control's
        /// Validation property. Only controls given a provider this way are the ones whose
        /// validation is asserted by message, warnings or valid message later in the tests.
        /// </summary>
        protected virtual Func<Validation.ValidationParameters, Validation.IValidationProvider> ValidationProvider
        {
            get
            {
                // Each invocation of the delegate creates a separate provider for the one control
                // whose parameters are passed in, so no validation state is shared between two
                // controls. The getter also builds a new lambda each time it is read.
                return (validationParam) => new Validation.ValidationProvider(validationParam);
            }
        }

        /// <summary>
        /// Expected CSS border color of a text box with no validation outline, written in the
        /// rgba(r, g, b, a) form that the tests compare against. It is passed to
        /// AssertTextInputStyle in ValidationRule and to AssertCustomValidation in
        /// CustomValidation, so a subclass whose theme draws a different default border overrides
        /// this one value instead of editing each assertion.
        /// </summary>
        protected virtual string DefaultBorderColor
        {
            get
            {
                // Mid gray with an alpha of 1, meaning fully opaque; the exact spacing after each
                // comma is part of the expected string.
                return "rgba(128, 128, 128, 1)";
            }
        }

        /// <summary>
        /// Basic test for SilverTextbox. Validates text input and checks the values of the textboxes
        /// after clicking the next button.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // All browser work happens inside the lambda; the runner supplies the RemoteWebDriver
            // that RunFlow needs to open the flow.
            WebTestRunner
                .RunTest(
                    (driver) =>
                    {
                        // Typed into one box and later compared with the same constant after
                        // submit, so the round trip must preserve every quote, backslash, brace
                        // and repeated symbol exactly. The braces inside are harmless in the
                        // failure message below because the constant is passed as a format
                        // argument, not as the format string.
                        const string SpecialCharacterText = "\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";

                        // Same flow ID as PropertiesTest, so both tests drive the same first form
                        // and share its control IDs.
                        var page = RunFlow(driver, "e6922f02-9d1f-11e7-9c05-902b34b3f4ae");
                        // The ID looked up here is looked up again after submit as
                        // alphabetTextBoxAfterFormSubmit, and also appears as alphabetTextBox in
                        // PropertiesTest and ValidationRule; the variable name differs but the
                        // control is the same.
                        var tooltipControl = page.GetComponentByID<SilverTextBox>("53b84b78-6c59-42ad-a12f-937fcb898821");
                        var numericValueTextBox = page.GetComponentByID<SilverTextBox>("bb48ff97-baf4-4ecd-9bc0-2cc0bdc85cc4");
                        var specialCharacterTextBox = page.GetComponentByID<SilverTextBox>("2033277d-6db3-45af-b1d8-4fe8807ab3b9");
                        var alphanumericTextBox = page.GetComponentByID<SilverTextBox>("9394655d-0919-49c6-848d-bf9670eaa111");
                        var staicInputTextBox = page.GetComponentByID<SilverTextBox>("0a9bd508-c1e1-430f-ba2d-8a7051e06e1d");
                        var badInputTextBox = page.GetComponentByID<SilverTextBox>("5979aacb-aea3-4610-9b22-33248259ee5a");
                        var requiredInputTextBox = page.GetComponentByID<SilverTextBox>("24f98673-4075-4a71-aeff-f8adcf91b00d");
                        var nextButton = page.GetComponentByID<SilverButton>("bcc204a7-1d2d-4d82-8ab5-e1dfdfe0a98f");
                        var customCSSTextBox = page.GetComponentByID<SilverTextBox>("2f2b3a34-9296-4dfa-97e1-850b1458d687");
                        var firstDataNameTextBox = page.GetComponentByID<SilverTextBox>("f02ed52b-55c8-400e-b089-e2f6b592721f");
                        var secondDataNameTextBox = page.GetComponentByID<SilverTextBox>("6519a6d2-ac28-46e3-b015-491ac9b5243e");

                        // Only assertions passed to Execute are deferred; the direct
                        // FrameworkUnitTestAssertion.Assert calls before the submit are not routed
                        // through the holder.
                        var exceptionHolder = new ExceptionHolder();

                        // Assert if help message is displayed.
                        FrameworkUnitTestAssertion.Assert(tooltipControl.HelpMessage == WebTestConstants.HelpMessage,
                            "Fail: Help message does not matched. Expected '{0}' and actual is '{1}'", WebTestConstants.HelpMessage,
                            tooltipControl.HelpMessage);

                        // Assert if textBox is loaded on Basic Test Form.
                        FrameworkUnitTestAssertion.Assert(requiredInputTextBox.IsLoaded, "Fail: requiredInputTextBox is not loaded on form.");

                        // Set values to textBoxes on Basic Test form.
                        requiredInputTextBox.Text = "Hi";
                        // Expected again unchanged after the submit under the same control ID,
                        // which is how the test checks that this box keeps alphabetic text with a
                        // space.
                        tooltipControl.Text = "Bluefield Solutions";
                        // A ten digit string; it is compared as text after submit, so leading
                        // characters and length must survive the form mapping unchanged.
                        numericValueTextBox.Text = "5550100123";
                        // Sends the mixed symbol constant so the later comparison can check that
                        // no character was escaped, dropped or reinterpreted.
                        specialCharacterTextBox.Text = SpecialCharacterText;
                        // Letters and digits interleaved; the expected value after submit is the
                        // identical string.
                        alphanumericTextBox.Text = "H1EL23OO";
                        // Markup is entered as plain text and the post-submit assertion expects it
                        // back character for character, so any filtering of tags would fail the
                        // check.
                        badInputTextBox.Text = "<html><body></body></html>";
                        // The value matters less than the box: this control carries custom CSS,
                        // and the test checks that styling does not change the mapped text.
                        customCSSTextBox.Text = "CSS";
                        // First of two boxes that share a data name; the assertion below waits for
                        // the second box to show this text, proving the binding from first to
                        // second.
                        firstDataNameTextBox.Text = "Decisions";

                        // Assert if the execution of the One-way binding triggered
                        // when changing the applicable textboxes on Basic Test form.
                        secondDataNameTextBox.AssertUntilTextMatch(
                            firstDataNameTextBox.Text,
                            "Fail: After entering text in 'firstTextboxWithSameDataName', given text should display in 'secondTextboxWithSameDataName'.",
                            TimeSpan.FromSeconds(1));

                        // Assert if the execution of the other One-way binding triggered
                        // when changing the applicable textboxes on Basic Test form
                        secondDataNameTextBox.Text = "Bluefield Solutions";
                        // Reverse direction of the binding: the second box was just changed, so
                        // the first must follow within the one-second limit passed here, otherwise
                        // the failure message is raised.
                        firstDataNameTextBox.AssertUntilTextMatch(
                            secondDataNameTextBox.Text,
                            "Fail: After entering text in 'secondTextboxWithSameDataName', given text should display in 'firstTextboxWithSameDataName'.",
                            TimeSpan.FromSeconds(1));

                        // Submitting moves to the next form; everything after this reads controls
                        // from the new form.
                        nextButton.Click();
                        // Waiting for the spinner before the lookups below keeps GetComponentByID
                        // from running against the form that is being replaced.
                        page.WaitUntilSpinnerGone();

                        // Check textbox values after form submit
                        var messageLabel = page.GetComponentByID<SilverLabel>("b69e5eec-830a-45c0-b3a1-b9ba5ecf9109");
                        // Controls are looked up again after submit instead of reusing the objects
                        // from before it. Most IDs match the first form's IDs, so the next form is
                        // expected to reuse those controls, while the two same-data-name boxes at
                        // the end use different IDs.
                        var alphabetTextBoxAfterFormSubmit = page.GetComponentByID<SilverTextBox>("53b84b78-6c59-42ad-a12f-937fcb898821");
                        var numericValueTextBoxAfterFormSubmit = page.GetComponentByID<SilverTextBox>("bb48ff97-baf4-4ecd-9bc0-2cc0bdc85cc4");
                        var specialCharacterTextBoxAfterFormSubmit = page.GetComponentByID<SilverTextBox>("2033277d-6db3-45af-b1d8-4fe8807ab3b9");
                        var alphanumericTextBoxAfterFormSubmit = page.GetComponentByID<SilverTextBox>("9394655d-0919-49c6-848d-bf9670eaa111");
                        var staicInputTextBoxAfterFormSubmit = page.GetComponentByID<SilverTextBox>("0a9bd508-c1e1-430f-ba2d-8a7051e06e1d");
                        var badInputTextBoxAfterFormSubmit = page.GetComponentByID<SilverTextBox>("5979aacb-aea3-4610-9b22-33248259ee5a");
                        var customCSSTextBoxAfterFormSubmit = page.GetComponentByID<SilverTextBox>("2f2b3a34-9296-4dfa-97e1-850b1458d687");
                        var requiredInputTextBoxAfterFormSubmit = page.GetComponentByID<SilverTextBox>("24f98673-4075-4a71-aeff-f8adcf91b00d");
                        // Unlike the other post-submit lookups, these two IDs differ from the
                        // first form's same-data-name boxes; both must still hold the last value
                        // typed, which was typed into the second box before submit.
                        var firstTextBoxWithSameDataNameFormSubmit = page.GetComponentByID<SilverTextBox>("b2beb139-3068-49c8-ac28-3ade19cd07c8");
                        var secondTextBoxWithSameDataNameFormSubmit = page.GetComponentByID<SilverTextBox>("ba8d4fdb-155a-4f73-9fca-222db2463662");

                        // Assert if alphabetTextBox accept only alphabet input characters
                        exceptionHolder.Execute(() =>
                            FrameworkUnitTestAssertion.Assert(alphabetTextBoxAfterFormSubmit.Text == "Bluefield Solutions",
                            "Incorrect mapping when passing alphabets on textbox, Expected:'Bluefield Solutions', Getting:{0}.", alphabetTextBoxAfterFormSubmit.Text));

                        // Assert if numericValueTextBox accept only numeric digit input characters
                        exceptionHolder.Execute(() =>
                            FrameworkUnitTestAssertion.Assert(numericValueTextBoxAfterFormSubmit.Text == "5550100123",
                            "Incorrect mapping when passing numeric values on textbox, Expected:'5550100123', Getting:{0}.", numericValueTextBoxAfterFormSubmit.Text));

                        // Assert if specialCharacterTextBox accepts any alphanumeric + special characters
                        exceptionHolder.Execute(() =>
                            FrameworkUnitTestAssertion.Assert(specialCharacterTextBoxAfterFormSubmit.Text == SpecialCharacterText,
                            "Incorrect mapping when passing alphabets on textbox, Expected:'{0}', Getting:'{1}'.",
                            SpecialCharacterText, specialCharacterTextBoxAfterFormSubmit.Text));

                        // Assert if alphanumericTextBox accept only numeric digit as well as alphabet input charaters
                        exceptionHolder.Execute(() =>
                            FrameworkUnitTestAssertion.Assert(alphanumericTextBoxAfterFormSubmit.Text == "H1EL23OO",
                            "Incorrect mapping when passing alphanumeric value on textbox, Expected:'H1EL23OO', Getting:{0}.", alphanumericTextBoxAfterFormSubmit.Text));

                        // Assert if staicInputTextBox accepts static input value and doesn't allows any changes into it
                        exceptionHolder.Execute(() =>
                            FrameworkUnitTestAssertion.Assert(staicInputTextBoxAfterFormSubmit.Text == "Static Input",
                            "Incorrect mapping when textbox has static value on it, Expected:'Static Input', Getting:{0}.", staicInputTextBoxAfterFormSubmit.Text));

                        // Assert if badInputTextBox display string value without filtering of html tags
                        exceptionHolder.Execute(() =>
                            FrameworkUnitTestAssertion.Assert(badInputTextBoxAfterFormSubmit.Text == "<html><body></body></html>",
                            "Incorrect mapping when passing bad input on textbox, Expected:'<html><body></body></html>', Getting:{0}.", badInputTextBoxAfterFormSubmit.Text));

                        // Assert if customCSSTextBox display value with custom css property applied on it.
                        exceptionHolder.Execute(() =>
                            FrameworkUnitTestAssertion.Assert(customCSSTextBoxAfterFormSubmit.Text == "CSS",
                            "Incorrect mapping when passing value on textbox which has custom CSS applied on it, Expected:'CSS', Getting:{0}.", customCSSTextBoxAfterFormSubmit.Text));

                        // Assert if requiredInputTextBox display value applied on it.
                        exceptionHolder.Execute(() =>
                            FrameworkUnitTestAssertion.Assert(requiredInputTextBoxAfterFormSubmit.Text == "Hi",
                            "Incorrect mapping when passing value on textbox which is required, Expected:'Hi', Getting:{0}.", requiredInputTextBoxAfterFormSubmit.Text));

                        // Assert if firstTextBoxWithSameDataNameFormSubmit and secondTextBoxWithSameDataNameFormSubmit display value applied on it.
                        exceptionHolder.Execute(() =>
                            FrameworkUnitTestAssertion.Assert(firstTextBoxWithSameDataNameFormSubmit.Text == "Bluefield Solutions",
                            "Incorrect mapping when two textboxes have same data name, Expected: 'Bluefield Solutions', Getting: " + firstTextBoxWithSameDataNameFormSubmit.Text + "."));

                        // Checked separately from the first box so that a failure names which of
                        // the two boxes lost the shared value; both failures are deferred to the
                        // holder.
                        exceptionHolder.Execute(() =>
                            FrameworkUnitTestAssertion.Assert(secondTextBoxWithSameDataNameFormSubmit.Text == "Bluefield Solutions",
                            "Incorrect mapping when two textboxes have same data name, Expected: 'Bluefield Solutions', Getting: " + secondTextBoxWithSameDataNameFormSubmit.Text + "."));

                        // Throw combined exception of all failed assertions
                        exceptionHolder.Assert();
                    });
        }

        /// <summary>
        /// Test for SilverTextbox properties. Properties tested: DataName,Enable,Hide,Text,Watermark,CSSClass,Required,Warnings,
        /// LabelAttributes,MaximumCharacters.
        /// </summary>
        [Test]
        public virtual void PropertiesTest()
        {
            // Every check of properties, flow-input visibility, label styling, CSS, max length and
            // tab order runs in one browser session, so each step depends on the form state the
            // previous step left.
            WebTestRunner
               .RunTest(
                   (driver) =>
                   {
                       // Opens the same flow as BasicTest, so control IDs below match that test's
                       // IDs where the controls are shared.
                       var page = RunFlow(driver, "e6922f02-9d1f-11e7-9c05-902b34b3f4ae");

                       // Looked up only for the last tab-order check, where focus is expected to
                       // land on it after tabbing out of the next button.
                       var alphabetTextBox = page.GetComponentByID<SilverTextBox>("53b84b78-6c59-42ad-a12f-937fcb898821");
                       var numericValueTextBox = page.GetComponentByID<SilverTextBox>("bb48ff97-baf4-4ecd-9bc0-2cc0bdc85cc4");
                       // Name is assigned before the validation provider is built and is later
                       // passed to HasValidationWithMessage as the expected label; each control in
                       // this class that gets a provider follows the same name-then-provider
                       // order.
                       numericValueTextBox.Name = "NumericValueTextBox [TextBox]";
                       // The provider is needed because the required-message check below queries
                       // this control's validation.
                       numericValueTextBox.Validation = ValidationProvider(numericValueTextBox.InitializeValidationParam());

                       var alphanumericTextBox = page.GetComponentByID<SilverTextBox>("9394655d-0919-49c6-848d-bf9670eaa111");
                       // Gets a provider but no Name, because the only check made on it is
                       // HasNoValidations, which does not need a label.
                       alphanumericTextBox.Validation = ValidationProvider(alphanumericTextBox.InitializeValidationParam());

                       // Has a maximum character limit on the form; the later step types one
                       // character more than the expected result.
                       var maxCharacterTextBox = page.GetComponentByID<SilverTextBox>("d3b1eab9-5851-4d57-aa2b-3c07d31b8d2e");

                       var initiallyDisabledTextBox = page.GetComponentByID<SilverTextBox>("b700fea2-eac2-4b5f-b0d0-c90df1079837");
                       var initiallyHiddenTextBox = page.GetComponentByID<SilverTextBox>("efdc0962-53f1-409c-a025-f9d49585bd7d");
                       var customCSSTextBox = page.GetComponentByID<SilverTextBox>("2f2b3a34-9296-4dfa-97e1-850b1458d687");
                       var customLabelAttributesTextBox = page.GetComponentByID<SilverTextBox>("4deb1b8b-e6b1-4430-9fc6-d7d1cc5fdb73");
                       var watermarkTextBox = page.GetComponentByID<SilverTextBox>("a21b26f4-fc43-46cc-b375-4cfaf4e154ff");

                       // Needs DataName, Name and a provider because HasRequiredValidation is
                       // later called with both the data name and the name.
                       var requiredInputTextBox = page.GetComponentByID<SilverTextBox>("24f98673-4075-4a71-aeff-f8adcf91b00d");
                       requiredInputTextBox.DataName = "RequiredInputTextBox";
                       requiredInputTextBox.Name = "RequiredInputTextBox [TextBox]";
                       requiredInputTextBox.Validation = ValidationProvider(requiredInputTextBox.InitializeValidationParam());

                       var nextButton = page.GetComponentByID<SilverButton>("bcc204a7-1d2d-4d82-8ab5-e1dfdfe0a98f");

                       // Collects the deferred checks; the flow-input checks, the required check
                       // and the next-button load check are plain asserts and are not added to it.
                       var exceptionHolder = new ExceptionHolder();

                       // Assert if next button is loaded on form.
                       FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded, "Fail: nextButton is not loaded on form.");

                       // Click on next button which validates required property for controls
                       nextButton.Click();
                       // Waiting here gives the form time to show required validations before they
                       // are queried.
                       page.WaitUntilSpinnerGone();

                       // Assert if textbox has validation.
                       exceptionHolder.Execute(() =>
                           FrameworkUnitTestAssertion.Assert(
                           numericValueTextBox.HasValidationWithMessage(
                               "NumericValueTextBox required", null, numericValueTextBox.Name),
                           "No validation is shown on text box when 'Get requried from data name' is true and required."));

                       // The partner of the previous check: with the same data-name based required
                       // setting but an optional field, this box must show no validation at all.
                       exceptionHolder.Execute(() =>
                           FrameworkUnitTestAssertion.Assert(
                           alphanumericTextBox.HasNoValidations(),
                           "Validation is shown on text box when 'Get requried from data name' is true and optional."));

                       // Section tesing visibility flow input settings.
                       var textBoxVisibleFromFlowData = page.GetComponentByID<SilverTextBox>("bb9afd57-49d7-45a4-8078-2884ba363a99");
                       // These four boxes take enabled and visible state from flow input values;
                       // their checks are immediate asserts, so a wrong flow input stops the test
                       // before the remaining property checks run.
                       var textBoxEnableFromFlowData = page.GetComponentByID<SilverTextBox>("e7afaa8d-02a5-4a10-abff-3c741f40800c");
                       var textBoxHiddenFromFlowData = page.GetComponentByID<SilverTextBox>("15ded02d-2251-4343-b955-cfece12910a9");
                       var textBoxDisableFromFlowData = page.GetComponentByID<SilverTextBox>("db3d555b-619b-480e-8561-5a0f9defb62b");

                       // Enable-from-flow box must not be disabled when its flow input is true.
                       FrameworkUnitTestAssertion.Assert(
                           !textBoxEnableFromFlowData.IsDisabled(),
                           "Fail : Given true to its FlowInput then also textBoxEnableFromFlowData is disabled on form ");

                       // Hidden-from-flow box must not be visible when its flow input is false.
                       FrameworkUnitTestAssertion.Assert(
                           !textBoxHiddenFromFlowData.IsVisible(),
                           "Fail : Given false to its FlowInput then also textBoxHiddenFromFlowData is displayed on form ");

                       // Disable-from-flow box must be disabled when its flow input is false.
                       FrameworkUnitTestAssertion.Assert(
                           textBoxDisableFromFlowData.IsDisabled(),
                           "Fail : Given false to its FlowInput then also textBoxDisableFromFlowData is enabled on form ");

                       // Visible-from-flow box must be visible when its flow input is true.
                       FrameworkUnitTestAssertion.Assert(
                           textBoxVisibleFromFlowData.IsVisible(),
                           "Fail : Given true to its FlowInput then also textBoxVisibleFromFlowData is not visible on form ");

                       // Assert if textbox is initially disabled as it is set while drag and drop controls on form.
                       exceptionHolder.Execute(() =>
                           FrameworkUnitTestAssertion.Assert(
                           initiallyDisabledTextBox.IsDisabled(),
                           "Initially disabled textbox is enabled."));

                       // Assert if textbox is initially hidden as it is set while drag and drop controls on form.
                       exceptionHolder.Execute(() =>
                           FrameworkUnitTestAssertion.Assert(
                           !initiallyHiddenTextBox.IsVisible(),
                           "Initially hidden textbox is visible."));

                       // Assert watermark applied as custom property on textbox control.
                       exceptionHolder.Execute(() =>
                           FrameworkUnitTestAssertion.Assert(
                           watermarkTextBox.GetTextInputAttribute("placeholder") == "Watermark Text Box",
                           "Invalid watermark on textbox, Expected:'Watermark Text Box', Getting:{0}.", watermarkTextBox.GetTextInputAttribute("placeholder")));

                       // Assert if label attributes applied on textbox get visible on it.
                       exceptionHolder.Execute(() =>
                           FrameworkUnitTestAssertion.Assert(
                           customLabelAttributesTextBox.GetTextInputCSSValue("font-size") == "12px",
                            "Invalid custom label attribute- font size, Expected:'12px', Getting:{0}.", customLabelAttributesTextBox.GetTextInputCSSValue("font-size")));

                       // Compared by case-insensitive substring because a computed font-family can
                       // be a comma separated list with fallbacks; any list that contains the font
                       // passes.
                       exceptionHolder.Execute(() =>
                           FrameworkUnitTestAssertion.Assert(
                           customLabelAttributesTextBox.GetTextInputCSSValue("font-family").IndexOf("Comic Sans MS", StringComparison.OrdinalIgnoreCase) != -1,
                           "Invalid custom label attribute- font family, Expected:'Comic Sans', Getting:{0}.", customLabelAttributesTextBox.GetTextInputCSSValue("font-family")));

                       // Colors go through WebElementHelper.AssertColorOfElement instead of string
                       // equality, and the boolean is computed before Execute; only the message
                       // argument reads the CSS value again.
                       var isColorMatched = WebElementHelper.AssertColorOfElement(customLabelAttributesTextBox.GetTextInputCSSValue("color"), "rgb(255, 0, 0)");
                       exceptionHolder.Execute(() =>
                           FrameworkUnitTestAssertion.Assert(
                           isColorMatched,
                           "Invalid custom label attribute - color, Expected:'rgb(255, 0, 0)', Getting:{0}.", customLabelAttributesTextBox.GetTextInputCSSValue("color")));

                       // Click on next button which validates required property for controls
                       nextButton.Click();
                       // Second click on next; the first click's required validations are still
                       // being checked, so the required-box assertion follows only after this
                       // wait.
                       page.WaitUntilSpinnerGone();

                       // Assert if required validation have FieldRequiredMessage and datanamelabel append to it
                       FrameworkUnitTestAssertion.Assert(requiredInputTextBox.HasRequiredValidation(requiredInputTextBox.DataName, requiredInputTextBox.Name),
                           "No required validation on textbox which has required outcome scenarios as true.");

                       // Set values to textBoxes on Basic Test form.
                       maxCharacterTextBox.Text = "55501001230";
                       // Filling the numeric, required and custom CSS boxes clears the earlier
                       // required-field state before the styling and focus checks.
                       numericValueTextBox.Text = "5550100123";
                       requiredInputTextBox.Text = "Hi";
                       customCSSTextBox.Text = "CSS";

                       // Check textbox values after form submit.
                       // Assert if textbox does not accept input more than given maximum characters property value.
                       exceptionHolder.Execute(() =>
                           FrameworkUnitTestAssertion.Assert(
                           maxCharacterTextBox.Text == "5550100123",
                           "Max charactacer given on textbox is not working., Expected:'5550100123', Getting:{0}.", maxCharacterTextBox.Text));

                       // Assert if custom CSS applied on textbox accept custom border properties.
                       exceptionHolder.Execute(() =>
                           FrameworkUnitTestAssertion.Assert(
                           customCSSTextBox.GetTextInputCSSValue("border-left-width") == "3px",
                           "Invalid custom CSS - left border, Expected:'3px', Getting:{0}.", customCSSTextBox.GetTextInputCSSValue("border-left-width")));

                       // Substring match, case-insensitive, for the same fallback-list reason as
                       // the label font check above.
                       exceptionHolder.Execute(() =>
                           FrameworkUnitTestAssertion.Assert(
                           customCSSTextBox.GetTextInputCSSValue("font-family").IndexOf("chiller", StringComparison.OrdinalIgnoreCase) != -1,
                           "Invalid custom CSS - font family, Expected:'chiller', Getting:{0}.", customCSSTextBox.GetTextInputCSSValue("font-family")));

                       // Same helper-based color comparison as the label color, here for the left
                       // border of the custom CSS box.
                       var isCSSColorMatched = WebElementHelper.AssertColorOfElement(customCSSTextBox.GetTextInputCSSValue("border-left-color"), "rgb(255, 192, 203)");
                       exceptionHolder.Execute(() =>
                           FrameworkUnitTestAssertion.Assert(
                           isCSSColorMatched,
                           "Invalid custom CSS - border-left-color, Expected:'rgb(255, 192, 203)', Getting:{0}.", customCSSTextBox.GetTextInputCSSValue("border-left-color")));

                        // Accepts either a keyword containing "bold" in any case or the numeric
                        // weight 700, since a browser may report font-weight either way.
                        exceptionHolder.Execute(() =>
                            FrameworkUnitTestAssertion.Assert(
                            customCSSTextBox.GetTextInputCSSValue("font-weight").IndexOf("Bold", StringComparison.OrdinalIgnoreCase) != -1 ||
                            customCSSTextBox.GetTextInputCSSValue("font-weight").Equals("700"),
                            "Invalid custom CSS - font weight, Expected:'Bold or 700', Getting:{0}.", customCSSTextBox.GetTextInputCSSValue("font-weight")));

                       // Set focus on required textbox and tab out from it.
                       requiredInputTextBox.SetFocus();
                       // Tabbing out must move focus to the next button, as the next two deferred
                       // checks expect.
                       requiredInputTextBox.Tabout();

                       // Validate focus moved from textbox to next button
                       exceptionHolder.Execute(() =>
                               FrameworkUnitTestAssertion.Assert(
                               !requiredInputTextBox.IsActive(),
                               "Focus should be lost from requiredInputTextBox when clicked on tab."));

                       // The next button must be the focused element after one Tab from the
                       // required box.
                       exceptionHolder.Execute(() =>
                               FrameworkUnitTestAssertion.Assert(
                               nextButton.IsActive(),
                               "Next button is not focused after tabbing out from TextBox."));

                       // Tab out from next button and validate active focus
                       nextButton.Tabout();
                       // First confirms the button lost focus, then that the first text box gained
                       // it.
                       exceptionHolder.Execute(() =>
                               FrameworkUnitTestAssertion.Assert(
                               !nextButton.IsActive(),
                               "Next button is still focused after tabbing out from it"));

                       // alphabetTextBox was looked up at the start only for this check; the tab
                       // order must lead from the next button to it.
                       exceptionHolder.Execute(() =>
                               FrameworkUnitTestAssertion.Assert(
                               alphabetTextBox.IsActive(),
                               "TextBox is not focused after tabbing out from button control."));

                       // Throw combined exception of all failed assertions
                       exceptionHolder.Assert();
                   });
        }

        /// <summary>
        /// This tests in-depth flow input from form/flow as well as Run Flow Control output pass into
        /// Form input after executing it through Run Flow Control in Legacy Form Rules.
        /// </summary>
        [Test]
        public void DataFlowTestWithLegacyFormRules()
        {
            // Legacy Form Rules variant of the data flow test; it differs from the Active Form
            // Flows variant only in the flow ID opened.
            WebTestRunner
               .RunTest(
                   (driver) =>
                   {
                       // Opens the legacy-rules flow; DataFlow then reads every control by ID, so
                       // both flows must use the same control IDs.
                       var page = RunFlow(driver, "f53cbdb6-9ec4-11e7-9c05-902b34b3f4ae");
                       // All assertions live in the shared helper.
                       DataFlow(page);
                   });
        }

        /// <summary>
        /// This tests in-depth flow input from form/flow as well as Run Flow Control output pass into
        /// Form input after executing it through Run Flow Control in Active Form Flows.
        /// </summary>
        [Test]
        public void DataFlowTestWithActiveFormFlows()
        {
            // Active Form Flows variant; same helper, different flow.
            WebTestRunner
               .RunTest(
                   (driver) =>
                   {
                       // The flow ID is the only difference from the legacy variant.
                       var page = RunFlow(driver, "6036168b-8535-11ea-9cc1-902b34b3f4ae");
                       // Shared helper runs the same steps against this flow.
                       DataFlow(page);
                   });
        }

        /// <summary>
        /// Walks three forms in order: the first checks each data flow trigger and the run counter,
        /// the second checks two boxes sharing a data name, the third checks a flow that writes
        /// back into the box that triggered it. Deferred checks go to the holder, while the counter
        /// and form three checks are plain asserts that stop the helper at once.
        /// </summary>
        private void DataFlow(BasePage flowPage)
        {
            // Holds the deferred failures until the final exceptionHolder.Assert at the end of the
            // helper.
            var exceptionHolder = new ExceptionHolder();
            // Typing into this box drives boxes 3 to 8; most later cases change or leave it in a
            // state the next case depends on.
            var textBox1WhichTriggersDataFlow = flowPage.GetComponentByID<SilverTextBox>("a610bb2e-ae7c-4f1c-b075-7a8f1715c625");
            var textBox2WhichGetsValueByDataFlowAtStartUp = flowPage.GetComponentByID<SilverTextBox>("9f6800c4-fd85-437a-863e-f1baae158565");
            var textBox3GetValueOnEnterAction = flowPage.GetComponentByID<SilverTextBox>("59d90553-5916-446b-b401-4c9471a203e7");
            var textBox4GetValueOnTypingStops = flowPage.GetComponentByID<SilverTextBox>("b278b864-cea7-478a-8bea-736f58723c39");
            var textBox5GetValueOnValueChange = flowPage.GetComponentByID<SilverTextBox>("9813949d-c7e7-4565-a3df-b59475007457");
            var textBox6GetValueOnRunOnValueChange = flowPage.GetComponentByID<SilverTextBox>("bb08a466-8143-4620-a588-eac74db844dd");
            var textBox7GetValueOnExcitAction = flowPage.GetComponentByID<SilverTextBox>("8b6e632c-c799-415c-8cb0-39916b6de8fa");
            var textBox8GetValueOnClearAction = flowPage.GetComponentByID<SilverTextBox>("98aaf14a-7bf0-4d29-b0eb-3f469f8ec9d5");
            var textBox9GetValueByTriggerAction = flowPage.GetComponentByID<SilverTextBox>("b811ffcd-b231-46a4-8ea0-35d7ff530998");
            // A label, not a text box, is the target of the trigger-key case, so its text is read
            // through SilverLabel.
            var textBox10GetValueByValueChangeTrigger = flowPage.GetComponentByID<SilverLabel>("eea3cd82-ac8a-4e1e-82e7-7714fc7602dd");
            var doneButton3 = flowPage.GetComponentByID<SilverButton>("3d933b04-40b5-4d7c-980d-4ebc6b2e61bc");
            // Looked up as a text box although named dataTable; it receives box 2's value on
            // change and is compared as text in case 8.
            var dataTable = flowPage.GetComponentByID<SilverTextBox>("36b92f4c-bc3d-43a8-bd96-ecb1dab21525");
            // The run counter counts how many times the flow run by box 2's value change executed;
            // case 8 reads it after each edit.
            var runCounter = flowPage.GetComponentByID<SilverNumberSpinner>("c92ceaec-52ea-42d8-aca4-c5e1b6025179");

            // Case 1: When providing value from data flow when form gets load
            // Assert if textbox value matched with data table value.
            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(
                    textBox2WhichGetsValueByDataFlowAtStartUp.Text == "Hello",
                        "Run At Startup data flow not working on text box 2, Expected:'{0}', Getting:{1}.",
                        "Hello", textBox2WhichGetsValueByDataFlowAtStartUp.Text));

            // Box 2 must also have focus once the start-up data flow fills it.
            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(
                    textBox2WhichGetsValueByDataFlowAtStartUp.IsActiveWithWait(),
                        "Text Box with tab index 1 does not get focus on form load when data populate via data flow at startup"));

            // Set focus on textbox which triggers data flow on value change event.
            textBox1WhichTriggersDataFlow.SetFocus();
            // Focus is moved to box 1 before the trigger cases, so the enter trigger fires on it.
            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(
                    textBox1WhichTriggersDataFlow.IsActiveWithWait(), "Text Box does not get focus"));

            // Case 2: When Data Flow - Trigger At Enter
            // Assert data Flow - Trigger At Enter functionality
            textBox3GetValueOnEnterAction.AssertUntilTextMatch("Hello", "Data flow not working when Trigger is Enter only.", TimeSpan.FromSeconds(5));

            // Case 3: When Data Flow - Trigger At Typing Stops
            // Assert data Flow - Trigger At Typing Stops functionality
            textBox4GetValueOnTypingStops.AssertUntilTextMatch("Hello", "AutoRun data flow not working on text box 4.", TimeSpan.FromSeconds(7));

            // Case 4: When Data Flow - Trigger At Value Change
            // Assert data Flow - Trigger At Value Change functionality with and without entering text in textbox
            textBox1WhichTriggersDataFlow.AssertUntilTextMatch("Hello", "Fail: textBox1WhichTriggersDataFlow not have initial value");

            // Boxes 5 and 6 must still be empty before box 1 changes; otherwise the later checks
            // could pass from stale values.
            FrameworkUnitTestAssertion.Assert(
             textBox5GetValueOnValueChange.Text == "", "Fail: expected textBox5WhichGetsValueViaDataFlowWhenTriggersIsValueChange should be empty, but it has value '{0}'", textBox5GetValueOnValueChange.Text);

            FrameworkUnitTestAssertion.Assert(
             textBox6GetValueOnRunOnValueChange.Text == "", "Fail: expected textBox6WhichGetsValueByDataFlowRunOnValueChange should be empty, but it has value '{0}'", textBox6GetValueOnRunOnValueChange.Text);

            // The change from "Hello" to "Hi" is what fires the value-change and
            // run-on-value-change flows checked next.
            textBox1WhichTriggersDataFlow.Text = "Hi";
            textBox5GetValueOnValueChange.AssertUntilTextMatch(
                "Hi", "Data Flow - Trigger At ValueChange not working on Text Box 5.", TimeSpan.FromSeconds(5));

            // Both value-change boxes get five seconds to receive "Hi".
            textBox6GetValueOnRunOnValueChange.AssertUntilTextMatch(
                "Hi", "Run On Value Change data flow not working on text box 6.", TimeSpan.FromSeconds(5));

            // Case 5: When Data Flow - Trigger At Exit
            // Assert data Flow - Trigger At Exit functionality.
            textBox1WhichTriggersDataFlow.Tabout();
            // Tabbing out of box 1 fires the exit trigger; box 7 then receives the current value
            // "Hi".
            textBox7GetValueOnExcitAction.AssertUntilTextMatch("Hi", "Data flow not working when Trigger is Exit only.", TimeSpan.FromSeconds(5));

            // Case 6: When Data Flow - Trigger At Clear
            // Assert data Flow - Trigger At Clear functionality.
            textBox1WhichTriggersDataFlow.Text = Keys.Control + "A" + Keys.Delete;
            // Ctrl+A then Delete was just sent to box 1, emptying it; the clear trigger is
            // expected to fill box 8 with "Hello", not with the cleared value.
            textBox8GetValueOnClearAction.AssertUntilTextMatch(
                "Hello", "Data Flow - Trigger At Clear not working when clearing text using delete button. Text Box 8 does value does not match.", TimeSpan.FromSeconds(5));

            // Case 7: Data Flow - Trigger By Tirgger Key
            // Assert data Flow - Trigger By Tirgger Key functionality.
            textBox9GetValueByTriggerAction.Text = "Decisions";
            // Tabbing out after typing into box 9 fires the trigger key action that updates the
            // label.
            textBox9GetValueByTriggerAction.Tabout();
            // The label receives the exact text typed into box 9.
            textBox10GetValueByValueChangeTrigger.AssertUntilTextMatch("Decisions", "Value does not update on label via data flow.");

            // Case 8: Assert sharing of data and further execution of flow with data which changes its value.
            // First run of the flow
            FrameworkUnitTestAssertion.Assert(
                             dataTable.Text == "Hello", "Fail: 'TB-01' expected to receive value '{0}' from 'TextBox 2' on value change trigger", "Hello");

            // Read once, without waiting: only the start-up run has happened so far, so the count
            // is 1.
            FrameworkUnitTestAssertion.Assert(runCounter.ValueAsInt == 1, "Fail: Data Flow runs counter' expected to have 1 count, Data flow did run, Value change event is not triggered even when new value provided is not same");

            // Second run with same input value
            textBox2WhichGetsValueByDataFlowAtStartUp.AppendText(Keys.Control + "a");
            // Retypes the value box 2 already holds, so the counter must stay at 1. Trace: start
            // 1, same "Hello" 1, "Hi" 2, same "Hi" 2, "Hello" 3, edit on the target box 3.
            textBox2WhichGetsValueByDataFlowAtStartUp.AppendText("Hello");
            // The target still shows "Hello"; only the counter shows whether the flow reran.
            dataTable.AssertUntilTextMatch("Hello", "Fail: 'TB-01' expected to receive value 'Hello' from 'TextBox 2' on value change trigger");

            // IsIntValueMatched is used from here on instead of ValueAsInt, so these counter reads
            // go through the number spinner's own matching method.
            FrameworkUnitTestAssertion.Assert(runCounter.IsIntValueMatched(1), "Fail: Data Flow runs counter' expected to have 1 count, Data flow did not run and Value change event is not triggered even when new value provided is not same");

            // Third run with new text and data flow executes here
            textBox2WhichGetsValueByDataFlowAtStartUp.AppendText(Keys.Control + "a");
            // New value "Hi" differs from "Hello", so the flow runs a second time.
            textBox2WhichGetsValueByDataFlowAtStartUp.AppendText("Hi");
            dataTable.AssertUntilTextMatch("Hi", "Fail: 'TB-01' expected to receive value 'Hi' from 'TextBox 2' on value change trigger");

            // Count must now be 2.
            FrameworkUnitTestAssertion.Assert(runCounter.IsIntValueMatched(2), "Fail: Data Flow runs counter' expected to have 2 count, Data flow did not run and Value change event is not triggered even when new value provided is not same");

            // Fourth run again with same value executes data flow again
            textBox2WhichGetsValueByDataFlowAtStartUp.AppendText(Keys.Control + "a");
            // Same value "Hi" again; no run is expected.
            textBox2WhichGetsValueByDataFlowAtStartUp.AppendText("Hi");
            dataTable.AssertUntilTextMatch("Hi", "Fail: 'TB-01' expected to receive value 'Hi' from 'TextBox 2' on value change trigger");

            // Count stays at 2 because the value did not change.
            FrameworkUnitTestAssertion.Assert(runCounter.IsIntValueMatched(2), "Fail: Data Flow runs counter' expected to have 2 count, Data flow did run and Value change event is triggered even when new value provided is same");

            // Fifth run again with new value executes data flow which updates data table value
            textBox2WhichGetsValueByDataFlowAtStartUp.AppendText(Keys.Control + "a");
            // Switching back to "Hello" is a change, so the flow runs a third time.
            textBox2WhichGetsValueByDataFlowAtStartUp.AppendText("Hello");
            dataTable.AssertUntilTextMatch("Hello", "Fail: 'TB-01' expected to receive value 'Hello' from 'TextBox 2' on value change trigger");

            // Count must reach 3.
            FrameworkUnitTestAssertion.Assert(runCounter.IsIntValueMatched(3), "Fail: Data Flow runs counter' expected to have 3 count, Data flow did not run and Value change event is not triggered even when new value provided is not same");

            // Sixth run on same edit box do not executes the data flow
            dataTable.AppendText(Keys.Control + "a");
            // Editing the target box directly must not run the flow, whose trigger is box 2's
            // value change.
            dataTable.AppendText("Hello");
            // Count stays at 3 after editing the target box.
            FrameworkUnitTestAssertion.Assert(runCounter.IsIntValueMatched(3), "Fail: Data Flow runs counter' expected to have 3 count, Data flow did run and Value change event is triggered even when new value provided is same");

            // Moves to the second form; the controls below belong to it.
            doneButton3.Click();
            // Waiting avoids looking up form two's controls while form one is still showing.
            flowPage.WaitUntilSpinnerGone();

            // Both boxes share one data name, so a value set in one should appear in the other.
            var firstTextBoxWithSameDataName = flowPage.GetComponentByID<SilverTextBox>("e4f1286b-6d72-45d7-87f2-f53624548c21");
            var secondTextBoxWithSameDataName = flowPage.GetComponentByID<SilverTextBox>("15521a1b-f8cf-4a87-82b2-a15e8d8b8c06");
            // Empty at load, and filled by a data flow triggered from the shared-name boxes.
            var thirdTextBoxWhichUpdatesViaDataFlow = flowPage.GetComponentByID<SilverTextBox>("cede0d95-eadb-44bd-8315-2ac80939762c");
            var nextBtnFormSecond = flowPage.GetComponentByID<SilverButton>("a477b123-656e-47e0-a233-14c73d4e570f");
            // Case 9: Data Flow same data name search scenarios

            // Assert if textboxes are loaded on second form.
            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(
                    firstTextBoxWithSameDataName.IsLoaded, "Fail: On Form 2: First text box is not loaded on form load"));

            // Each box's load is checked separately so the failure names which one is missing.
            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(
                    secondTextBoxWithSameDataName.IsLoaded, "Fail: On Form 2: Second text box is not loaded on form load"));

            // Third box load check, also deferred.
            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(
                    thirdTextBoxWhichUpdatesViaDataFlow.IsLoaded, "Fail: On Form 2: Third text box is not loaded on form load"));

            // Assert if both textboxes have constant Value 'Hello'.
            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(
                    firstTextBoxWithSameDataName.Text == "Hello" &&
                    firstTextBoxWithSameDataName.Text == secondTextBoxWithSameDataName.Text,
                    "Fail: On Form 2: Value on both TextBox 1 and 2 does not match, when both textboxes has same data name. Expected constant value: 'Hello', value On First TextBox:'{0}' and Value On Second TextBox:{1}.",
                    firstTextBoxWithSameDataName.Text,
                    secondTextBoxWithSameDataName.Text));

            // Assert if TextBox 3 is expected to be empty on form load
            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(
                    thirdTextBoxWhichUpdatesViaDataFlow.Text == "", "Fail: On Form 2: TextBox 3 is expected to be empty on form load, but it has value '{0}'.", thirdTextBoxWhichUpdatesViaDataFlow.Text));

            // Typing into the first shared-name box must reach both the second box and, through
            // the data flow, the third box.
            firstTextBoxWithSameDataName.Text = "Hi";

            // Assert data  One-way binding functionality on fields having same data name.
            exceptionHolder.Execute(() =>
                secondTextBoxWithSameDataName.AssertUntilTextMatch(
                    "Hi", "Fail: On Form 2: TextBox 2 does not get updated when changing value on the TextBox 1 when both have same input data name."));

            // Assert data one way binding functionality.
            exceptionHolder.Execute(() =>
                thirdTextBoxWhichUpdatesViaDataFlow.AssertUntilTextMatch(
                    "Hi", "Fail: On Form 2: TextBox 3 does not get updated value via data flow" +
                    ", which gets trigger via TextBox 1 and 2 value change event where TextBox 1 and 2 have same input data name"));

            // Moves to the third form.
            nextBtnFormSecond.Click();
            // Waiting keeps the lookups below on form three.
            flowPage.WaitUntilSpinnerGone();

            // This box triggers a flow that writes back into the same box, with runs counted by
            // the number box.
            var textBoxWithDataName3 = flowPage.GetComponentByID<SilverTextBox>("41be192a-8699-4cf8-9dbd-0cc41f5b04d2");
            // A SilverNumberBox, unlike the SilverNumberSpinner counter on the first form.
            var runCounterNumberBox3 = flowPage.GetComponentByID<SilverNumberBox>("22c233b2-12b4-440c-b5cf-f1cd096eb12c");

            // Assert control values before executing One-way binding functionality.
            FrameworkUnitTestAssertion.Assert(
                textBoxWithDataName3.IsLoaded, "Fail: On Form 3: TextBox is not loaded on form load");

            // Form three checks are plain asserts; the first failure stops the helper before
            // exceptionHolder.Assert runs.
            FrameworkUnitTestAssertion.Assert(
                runCounterNumberBox3.IsLoaded, "Fail: On Form 3: NumberBox is not loaded on form load");

            // The box must start empty so the first typed value is a change.
            FrameworkUnitTestAssertion.Assert(
                textBoxWithDataName3.Text == string.Empty,
                "Fail: On Form 3: TextBox does not match on form load. Expected empty TextBox but value On TextBox is: '{0}'.", textBoxWithDataName3.Text);

            // The count starts at 0; the message shows the number box's text.
            FrameworkUnitTestAssertion.Assert(
                runCounterNumberBox3.ValueAsInt == 0,
                "Fail: On Form 3: NumberBox does not match on form load. Expected value is zero but value On NumberBox is: {0}",
                runCounterNumberBox3.Text);

            // Set the value inside textBox which has One-way binding functionality between them.
            textBoxWithDataName3.Text = "Hello";

            // Assert trigger and output(running flow) value of control with data flow, after changing text on textbox.
            FrameworkUnitTestAssertion.Assert(
                runCounterNumberBox3.IsIntValueMatched(1, TimeSpan.FromSeconds(10)), "Fail: On Form 3: NumberBox does not match after executing data flow one time. Expected value is: '1' but value On NumberBox is: {0}",
                runCounterNumberBox3.Text);

            // After the flow writes back, the box must still show the value typed.
            textBoxWithDataName3.AssertUntilTextMatch(
                "Hello", "Fail: On Form 3: TextBox value does not match after the execution of the data flow, which gets trigger via TextBox value change event and update the same TextBox");

            // Assert if data flow can be triggered again and pass output value of the flow again to run flow control.
            textBoxWithDataName3.Text = "Hi";
            // The second wait also gets ten seconds.
            FrameworkUnitTestAssertion.Assert(
                runCounterNumberBox3.IsIntValueMatched(2, TimeSpan.FromSeconds(10)), "Fail: On Form 3: NumberBox does not match after executing data flow second time. Expected value is: '2' but value On NumberBox is: {0}",
                runCounterNumberBox3.Text);

            // Write-back check after the second run.
            textBoxWithDataName3.AssertUntilTextMatch(
                "Hi", "Fail: On Form 3: TextBox value does not match after the execution of the data flow, which gets trigger via TextBox value change event and update the same TextBox");

            // Assert if data flow does not get executed when entered same data as exist on textbox (wihtout using tabbing outside the control).
            textBoxWithDataName3.Text = "Hi";
            // Same expected count as before: an extra run would raise it to 3.
            FrameworkUnitTestAssertion.Assert(
                runCounterNumberBox3.IsIntValueMatched(2, TimeSpan.FromSeconds(10)), "Fail: On Form 3: NumberBox does not match. Data flow gets executed when providing the same text which is not expected. Expected value is: '2' but value On NumberBox is: {0}",
                runCounterNumberBox3.Text);

            // The box still holds "Hi".
            textBoxWithDataName3.AssertUntilTextMatch(
                "Hi", "Fail: On Form 3: TextBox value does not match after the execution of the data flow, which gets trigger via TextBox value change event and update the same TextBox");

            // Assert if numbericbox get the focus after set focus on it.
            runCounterNumberBox3.SetFocus();
            // IsActiveWithWait is used because focus can settle after the call returns.
            FrameworkUnitTestAssertion.Assert(
                runCounterNumberBox3.IsActiveWithWait(), "Fail: On Form 3: NumberBox does not get active when setting focus on it.");

            // Reports every deferred failure from the first two forms; the plain asserts after the
            // second form's checks run before this line.
            exceptionHolder.Assert();
        }

        /// <summary>
        /// Test for VisibilityRules of TextBox control. It checks whether textboxes gets hide when the visibility and flow input conditions are not met.
        /// </summary>
        [Test]
        public void VisibilityRuleTestWithLegacyFormRules()
        {
            // Legacy Form Rules variant of the visibility rule test.
            WebTestRunner
               .RunTest(
                   (driver) =>
                   {
                       // Opens the legacy flow; VisibilityRules looks up the same IDs on either
                       // flow.
                       var page = RunFlow(driver, "b887adcb-9f87-11e7-9c05-902b34b3f4ae");
                       // All checks live in the shared helper.
                       VisibilityRules(page);
                   });
        }

        /// <summary>
        /// Test for VisibilityRules of TextBox control. It checks whether textboxes gets hide when the visibility and flow input conditions are not met.
        /// </summary>
        [Test]
        public void VisibilityRuleTestWithActiveFormFlows()
        {
            // Active Form Flows variant of the same test.
            WebTestRunner
               .RunTest(
                   (driver) =>
                   {
                       // Only the flow ID differs from the legacy variant.
                       var page = RunFlow(driver, "d8628c47-8539-11ea-9cc1-902b34b3f4ae");
                       // Runs the shared checks against this flow.
                       VisibilityRules(page);
                   });
        }

        /// <summary>
        /// Walks three forms: the first checks enable and visibility rules per trigger and styling
        /// of disabled boxes, the second checks controls hidden via a data flow, the third checks
        /// that hidden controls still pass their values on. No ExceptionHolder is used, so the
        /// first failure stops the helper.
        /// </summary>
        private void VisibilityRules(BasePage flowPage)
        {
            var textBox1WhichTriggersRule = flowPage.GetComponentByID<SilverTextBox>("aeb6859c-bc69-4519-8be8-a736691fe2bc");
            var textBox2WhichGetsVisibleOnTrigger = flowPage.GetComponentByID<SilverTextBox>("26c4f0f0-2812-4798-a1f6-616c0768e847");
            var textBox3GetEnableDisableWhenTriggerIsValueChange = flowPage.GetComponentByID<SilverTextBox>("72b0949d-15a8-4ef2-b14a-f9e4c92e78b3");
            var textBox4GetEnableDisableTriggerWhenStoppedTyping = flowPage.GetComponentByID<SilverTextBox>("7fa7434e-f707-4ed6-b175-f9b41a985651");
            var textBox5GetEnableDisableOnExitAction = flowPage.GetComponentByID<SilverTextBox>("e16785ae-ec87-472a-8cdb-5a4dfff175e8");
            var textBox6GetEnableDisableOnRunOnValueChange = flowPage.GetComponentByID<SilverTextBox>("174fb91e-d89a-47e2-a732-b8d8feb3880a");
            var textBox7GetVisibileStoppedTypingTrigger = flowPage.GetComponentByID<SilverTextBox>("fa36f537-815a-46d3-b7de-fb1300682c24");
            var textBox8GetVisibilteOnValueChangeTrigger = flowPage.GetComponentByID<SilverTextBox>("f9418bd6-2ed3-4a73-a8ee-fcff6364659b");
            var textBox9GetVisibilityOnExitTrigger = flowPage.GetComponentByID<SilverTextBox>("3385ee2c-563b-4a63-b2b4-7dc1c4b31d95");
            var textBox10GetVisibileOnRunOnValueChangeTrigger = flowPage.GetComponentByID<SilverTextBox>("4ef40277-69b2-4178-a733-425576404d95");
            var textBox11GetVisibilityFromDataFlow = flowPage.GetComponentByID<SilverTextBox>("de979360-9ecb-418a-83f7-b0ef3e901d20");
            // doneButton is reassigned after the first form because the second form has its own
            // done button with a different ID.
            var doneButton = flowPage.GetComponentByID<SilverButton>("90fa3bc3-d030-45a4-a43c-7f6f64e2191c");
            var consumerTextBox = flowPage.GetComponentByID<SilverTextBox>("b570f54c-198d-47dd-b35b-1d812818e756");
            var producerTextBox = flowPage.GetComponentByID<SilverTextBox>("514aa86b-9cea-439d-8c28-e1db36e4c2ef");

            // Guards the rest: every rule below is driven by this box's value.
            FrameworkUnitTestAssertion.Assert(textBox1WhichTriggersRule.IsLoaded,
                "Fail: textBox1WhichTriggersRule is not loaded on form.");

            // "admin" is the value that makes the rules pass; value-change and typing-stopped
            // boxes react without leaving the field.
            textBox1WhichTriggersRule.Text = "admin";
            // Each check gets a two-second limit for the rule to apply.
            FrameworkUnitTestAssertion.Assert(
                textBox8GetVisibilteOnValueChangeTrigger.IsVisibleWithWait(TimeSpan.FromSeconds(2)),
                    "Text Box 8 is expected to get visible when rule get trigger on value change, but it is hidden.");

            // Value-change trigger enables box 3.
            FrameworkUnitTestAssertion.Assert(
                textBox3GetEnableDisableWhenTriggerIsValueChange.IsEnabledWithWait(TimeSpan.FromSeconds(2)),
                    "Text Box 3 is expected to get enable when rule get trigger on value change, but it is disabled");

            // Typing-stopped trigger enables box 4.
            FrameworkUnitTestAssertion.Assert(
                textBox4GetEnableDisableTriggerWhenStoppedTyping.IsEnabledWithWait(TimeSpan.FromSeconds(2)),
                    "Text Box 4 is expected to get enable when rule get trigger when typing stopped, but it is disabled");

            // Box 9 is also expected visible at this point, before any tab out.
            FrameworkUnitTestAssertion.Assert(
                textBox9GetVisibilityOnExitTrigger.IsVisibleWithWait(TimeSpan.FromSeconds(2)),
               "Text Box 9 is expected to get visible when rule get trigger when typing stopped, but it is hidden.");

            // Focus is set and checked first so that the Tab below leaves box 1 and fires its exit
            // rules.
            textBox1WhichTriggersRule.SetFocus();
            FrameworkUnitTestAssertion.Assert(
                textBox1WhichTriggersRule.IsActiveWithWait(),
                    "Text box 1 does not get focus when setting focus on it.");
            // Tabbing out fires the exit-triggered rules checked next.
            textBox1WhichTriggersRule.Tabout();

            // Exit-triggered enable gets four seconds, twice the other limits.
            FrameworkUnitTestAssertion.Assert(
                textBox5GetEnableDisableOnExitAction.IsEnabledWithWait(TimeSpan.FromSeconds(4)),
                    "Text Box 5 is expected to get enable when rule get trigger on exit, but it is disabled");

            // Box 10 becomes visible after the exit.
            FrameworkUnitTestAssertion.Assert(
                textBox10GetVisibileOnRunOnValueChangeTrigger.IsVisibleWithWait(TimeSpan.FromSeconds(2)),
                    "Text Box 10 is expected to get visible when rule get trigger on exit, but it is hidden.");

            // Run-on-value-change enable of box 6.
            FrameworkUnitTestAssertion.Assert(
                textBox6GetEnableDisableOnRunOnValueChange.IsEnabledWithWait(TimeSpan.FromSeconds(2)),
                    "Text Box 6 is expected to get enable when rule run on value change, but it is disabled");

            // Box 11's visibility comes from a data flow result.
            FrameworkUnitTestAssertion.Assert(
                textBox11GetVisibilityFromDataFlow.IsVisibleWithWait(TimeSpan.FromSeconds(2)),
                    "Text Box 11 is expected to get visible when rule run on value change, but it is hidden.");

            // A single Backspace leaves box 1 holding something other than "admin", so every rule
            // now evaluates false and the checks below expect disabled or hidden boxes.
            textBox1WhichTriggersRule.Text = Keys.Backspace;

            // Value-change rule disables box 3 again.
            FrameworkUnitTestAssertion.Assert(
                textBox3GetEnableDisableWhenTriggerIsValueChange.IsDisabledWithWait(TimeSpan.FromSeconds(2)),
                    "Text Box 3 is expected to get disable for incorrect values when rule get trigger on value change, but it is enabled");

            // Negated wait: box 8 must be hidden.
            FrameworkUnitTestAssertion.Assert(
                !textBox8GetVisibilteOnValueChangeTrigger.IsVisibleWithWait(TimeSpan.FromSeconds(2)),
                    "Text Box 8 is expected to get hide for incorrect values when rule get trigger on value change, but it is visible.");

            // Typing-stopped rule disables box 4.
            FrameworkUnitTestAssertion.Assert(
                textBox4GetEnableDisableTriggerWhenStoppedTyping.IsDisabledWithWait(TimeSpan.FromSeconds(2)),
                    "Text Box 4 is expected to get disable for incorrect values when rule get trigger when typing stopped, but it is enabled");

            // Box 9 hides again.
            FrameworkUnitTestAssertion.Assert(
                !textBox9GetVisibilityOnExitTrigger.IsVisibleWithWait(TimeSpan.FromSeconds(2)),
                    "Text Box 9 is expected to get hide for incorrect values when rule get trigger when typing stopped, but it is visible.");

            // Box 6 disables again.
            FrameworkUnitTestAssertion.Assert(
                textBox6GetEnableDisableOnRunOnValueChange.IsDisabledWithWait(TimeSpan.FromSeconds(2)),
                    "Text Box 6 is expected to get disable for incorrect values when rule run on value change, but it is enabled");

            // Box 11 hides again.
            FrameworkUnitTestAssertion.Assert(
                !textBox11GetVisibilityFromDataFlow.IsVisibleWithWait(TimeSpan.FromSeconds(2)),
                    "Text Box 11 is expected to get hide for incorrect values when rule run on value change, but it is visible.");

            // Exit rules only reevaluate on leaving the field, so a second tab out is needed for
            // boxes 5 and 10.
            textBox1WhichTriggersRule.Tabout();

            // Box 5 disables after the exit.
            FrameworkUnitTestAssertion.Assert(
                textBox5GetEnableDisableOnExitAction.IsDisabledWithWait(TimeSpan.FromSeconds(2)),
                    "Text Box 5 is expected to get disable for incorrect values when rule get trigger on exit, but it is enabled");

            // Box 10 hides after the exit.
            FrameworkUnitTestAssertion.Assert(
                !textBox10GetVisibileOnRunOnValueChangeTrigger.IsVisibleWithWait(TimeSpan.FromSeconds(2)),
                    "Text Box 10 is expected to get hide for incorrect values when rule get trigger on exit, but it is visible.");

            // Box 3 is disabled now; its setting hides the value while disabled.
            FrameworkUnitTestAssertion.Assert(
                textBox3GetEnableDisableWhenTriggerIsValueChange.IsValueHiddenWhenControlIsDisabled(),
                    "Fail: Textbox value is displayed when control is disabled even after 'HideValueWhenControlIsDisabled' set as true");

            // The hidden value is checked through the text color: alpha 0 makes the text fully
            // transparent.
            textBox3GetEnableDisableWhenTriggerIsValueChange
            .AssertTextInputStyle("color", "rgba(255, 255, 255, 0)", "Fail: Expected color of textBox3GetEnableDisableWhenTriggerIsValueChange as transparent(rgba(255, 255, 255, 0))");

            // One-way binding on disabled control
            producerTextBox.Text = "Decisions";
            // The message concatenates the current text once when it is built, not when the check
            // fails.
            textBox3GetEnableDisableWhenTriggerIsValueChange
                .AssertUntilTextMatch(
                    "Decisions",
                        "textBox3GetEnableDisableWhenTriggerIsValueChange does not have expected value when it is disabled, after passing from textBoxProducer . Expected value as: 'Decisions' Getting:'" +
                            textBox3GetEnableDisableWhenTriggerIsValueChange.Text + "'");

            // The consumer receives the value through the disabled box 3.
            consumerTextBox.AssertUntilTextMatch(
                    "Decisions",
                        "textBoxConsumer does not have expected value, after passing from textBox3GetEnableDisableWhenTriggerIsValueChange which is" +
                            " disabled. Expected value as: 'Decisions' Getting:'" + consumerTextBox.Text + "'");

            // Test control css when enabled
            textBox4GetEnableDisableTriggerWhenStoppedTyping
               .AssertTextInputStyle("color", "rgba(0, 0, 0, 1)", "Fail: Expected css property - color of textBox4GetEnableDisableTriggerWhenStoppedTyping as rgba(0, 0, 0, 1))");

            // Moves to the second form; the controls below are looked up only after the wait.
            doneButton.Click();
            // Waits before looking up the second form.
            flowPage.WaitUntilSpinnerGone();

            var producerTextBox2 = flowPage.GetComponentByID<SilverTextBox>("114d0843-89e7-46a9-a354-2c96d9c209fe");
            var textBoxWhichVisibilityGetModifiedByTextBox1 = flowPage.GetComponentByID<SilverTextBox>("f0d40201-d374-41d0-91b1-a324a5f4856c");
            var textBoxWhichVisibilityGetModifiedByFlowToTextBox1 = flowPage.GetComponentByID<SilverTextBox>("500606c6-c604-407d-b03f-01dacf5a7950");
            var textBoxWhichGetModifiedInitiallyVisible = flowPage.GetComponentByID<SilverTextBox>("16841009-b6fa-4cb4-9ba6-e4ec43648a08");
            var textBoxWhichGetModifiedInitiallyHidden = flowPage.GetComponentByID<SilverTextBox>("719fff5e-334d-49fb-910d-6d907536609a");
            var textBoxWhichGetModifiedInitiallyVisibleControlToTextBox = flowPage.GetComponentByID<SilverTextBox>("36a6bfea-3700-4c86-bc54-2bce7a4fb68b");
            // Reuses the variable for the second form's done button.
            doneButton = flowPage.GetComponentByID<SilverButton>("6fbcff7c-1e6b-414d-8680-7554fc93769a");

            // Starts visible; the data flow below is what hides it.
            FrameworkUnitTestAssertion.Assert(
                textBoxWhichGetModifiedInitiallyHidden.IsVisibleWithWait(), "Text Box which gets hidden via data flow is expected to be visible on form load, but it is hidden.");

            // Typing the trigger value runs the data flow whose result makes the visibility rules
            // hide both boxes checked next.
            producerTextBox2.Text = "decisions";
            // Four seconds allows for the data flow plus the rule.
            FrameworkUnitTestAssertion.Assert(
                textBoxWhichGetModifiedInitiallyHidden.IsHiddenWithWait(TimeSpan.FromSeconds(4)),
                    "Text Box which gets value via data flow and as per visiblity rule applied on it is expected to get hidden, but it is visible.");
            // Second box hidden by the same data flow result.
            FrameworkUnitTestAssertion.Assert(
                textBoxWhichGetModifiedInitiallyVisibleControlToTextBox.IsHiddenWithWait(TimeSpan.FromSeconds(4)),
                    "Text Box which gets value via data flow and as per visiblity rule applied on it is expected to get hidden, but it is visible.");

            // Submits the second form so the third form can show what the hidden controls sent on.
            doneButton.Click();
            // Waits for the third form before the lookups.
            flowPage.WaitUntilSpinnerGone();

            var textBoxWithConstantValue = flowPage.GetComponentByID<SilverTextBox>("e3f651d3-2e61-4ee3-b6ff-e916f27fb531");
            var textBoxWithConstantValueFromFlow = flowPage.GetComponentByID<SilverTextBox>("eb78eed8-12be-4015-b8cd-92a976d956bd");
            var initiallyHiddenTextBox = flowPage.GetComponentByID<SilverTextBox>("3c3636a8-1d55-4391-b5d7-166fb3276b42");
            var initiallyVisibleTextBox = flowPage.GetComponentByID<SilverTextBox>("876c95b8-f7dc-46fc-b136-aa3908fa0b11");
            var doneButtonFormFive = flowPage.GetComponentByID<SilverButton>("cdc262ce-f13a-47c2-95cc-c50ea7d65e67");

            // Assert control values after passing activated control output values when it was initially hidden or visible on form Six.
            FrameworkUnitTestAssertion.Assert(textBoxWithConstantValue.Text == "Hello",
                "Initally hidden control with constant value does not sends its output value to next form. Textbox value does not match, Expected:'{0}' and Actual:'{1}'.", "Hello",
                textBoxWithConstantValue.Text);

            // A control hidden from flow data sends its constant value.
            FrameworkUnitTestAssertion.Assert(textBoxWithConstantValueFromFlow.Text == "Hola",
                "Initally hidden control from flow data with constant value does not sends its output value to next form. Textbox value does not match, Expected:'{0}' and Actual:'{1}'.", "Hola",
                textBoxWithConstantValueFromFlow.Text);

            // A control initially hidden still passes on the data-flow value typed on the second
            // form.
            FrameworkUnitTestAssertion.Assert(initiallyHiddenTextBox.Text == "decisions",
                "Initally hidden control which gets value via data flow does not sends its output value to next form. Textbox value does not match, Expected:'{0}' and Actual:'{1}'.", "decisions",
                initiallyHiddenTextBox.Text);

            // A control that started visible and was hidden by the rule still passes on that
            // value.
            FrameworkUnitTestAssertion.Assert(initiallyVisibleTextBox.Text == "decisions",
                "Initally visible control which gets value via data flow and gets hidden does not sends its output value to next form. Textbox value does not match, Expected:'{0}' and Actual:'{1}'.", "decisions",
                initiallyVisibleTextBox.Text);
        }

        /// <summary>
        /// This test tests whethter the mentioned outcome rule executes for the textbox events.
        /// </summary>
        [Test]
        public void OutcomeRuleTestWithLegacyFormRules()
        {
            // Legacy Form Rules variant of the outcome rule test.
            WebTestRunner
               .RunTest(
                    (driver) =>
                    {
                        // Opens the legacy flow.
                        var page = RunFlow(driver, "ae41a2c4-a1c2-11e7-9c05-902b34b3f4ae");
                        // Shared checks for both variants.
                        OutcomeRule(page);
                    });
        }

        /// <summary>
        /// This test tests whethter the mentioned outcome rule executes for the textbox events.
        /// </summary>
        [Test]
        public void OutcomeRuleTestWithActiveFormFlows()
        {
            // Active Form Flows variant.
            WebTestRunner
               .RunTest(
                    (driver) =>
                    {
                        // Only the flow ID differs.
                        var page = RunFlow(driver, "1eb4a42d-8539-11ea-9cc1-902b34b3f4ae");
                        // Runs the same outcome steps.
                        OutcomeRule(page);
                    });
        }

        /// <summary>
        /// Each step fires an outcome rule through a different trigger, which leaves the form;
        /// clicking the previous button returns to the form where the next trigger box is tested.
        /// The previous button is looked up again after each navigation because the page changes
        /// every time.
        /// </summary>
        private void OutcomeRule(BasePage flowPage)
        {
            var nextButton = flowPage.GetComponentByID<SilverButton>("426daf3f-9628-4640-bc08-f5c126421eac");
            // Box whose value change fires the first outcome rule.
            var textBoxWhichTriggersOutcomeRule = flowPage.GetComponentByID<SilverTextBox>("03064644-1e23-49ff-ad0a-02153b1b0617");

            // Assert if textbox which trigger  outcome rule is loaded on form.
            FrameworkUnitTestAssertion.Assert(textBoxWhichTriggersOutcomeRule.IsLoaded,
                "Fail: Textbox which triggers outcome rule on value change event is not loaded on form.");

            // The value "admin" satisfies the outcome rule and the form leaves.
            textBoxWhichTriggersOutcomeRule.Text = "admin";
            // Waits for the navigation to finish before the previous button lookup.
            flowPage.WaitUntilSpinnerGone();

            // The previous button only appears after the outcome navigated away; the same ID is
            // used at every step.
            var previousBtn = flowPage.GetComponentByID<SilverPreviousButton>("064bcf51-98cc-4a44-be05-dc56a96350ee");
            FrameworkUnitTestAssertion.Assert(previousBtn.IsLoaded, "Fail: Previous button not loaded");
            // Returns to the form that holds the next trigger box.
            previousBtn.Click();
            flowPage.WaitUntilSpinnerGone();

            // Box whose focus event fires the outcome rule.
            var textBoxWhichTriggersOutcomeRuleByFocusEvent = flowPage.GetComponentByID<SilverTextBox>("09b639a9-9851-441d-9cff-8218d5d3d626");

            // Assert if textbox which trigger  outcome rule is loaded on form.
            FrameworkUnitTestAssertion.Assert(textBoxWhichTriggersOutcomeRuleByFocusEvent.IsLoaded,
                "Fail: Textbox which triggers outcome rule on focus event is not loaded on form.");

            // Setting focus alone fires this rule, with no typing.
            textBoxWhichTriggersOutcomeRuleByFocusEvent.SetFocus();
            flowPage.WaitUntilSpinnerGone();

            // Fresh lookup: the previous object belonged to an earlier page.
            previousBtn = flowPage.GetComponentByID<SilverPreviousButton>("064bcf51-98cc-4a44-be05-dc56a96350ee");
            FrameworkUnitTestAssertion.Assert(previousBtn.IsLoaded, "Fail: Previous button not loaded");
            previousBtn.Click();
            flowPage.WaitUntilSpinnerGone();

            // Checking outcome rule by clicking on typing stops action.
            var textBoxWhichTriggersOutcomeRuleByTypingStopsEvent = flowPage.GetComponentByID<SilverTextBox>("5d6fd0d4-94e8-4936-852e-b1fce909e5b0");

            // Assert if textbox which trigger  outcome rule is loaded on form.
            FrameworkUnitTestAssertion.Assert(textBoxWhichTriggersOutcomeRuleByTypingStopsEvent.IsLoaded,
                "Fail: Textbox which triggers outcome rule on stop typing event is not loaded on form.");

            // Typing-stopped trigger fires after "admin" is typed.
            textBoxWhichTriggersOutcomeRuleByTypingStopsEvent.Text = "admin";
            flowPage.WaitUntilSpinnerGone();

            // Same return step as before.
            previousBtn = flowPage.GetComponentByID<SilverPreviousButton>("064bcf51-98cc-4a44-be05-dc56a96350ee");
            FrameworkUnitTestAssertion.Assert(previousBtn.IsLoaded, "Fail: Previous button not loaded");
            previousBtn.Click();
            flowPage.WaitUntilSpinnerGone();

            // Checking outcome rule by clicking on exit action.
            textBoxWhichTriggersOutcomeRule = flowPage.GetComponentByID<SilverTextBox>("006a0696-6607-4ee1-b638-675dc40ba002");

            // Assert if textbox which trigger  outcome rule is loaded on form.
            FrameworkUnitTestAssertion.Assert(textBoxWhichTriggersOutcomeRule.IsLoaded,
               "Fail: Textbox which triggers outcome rule on exit event is not loaded on form.");

            // Focus then Tab fires the exit trigger with no value typed.
            textBoxWhichTriggersOutcomeRule.SetFocus();
            textBoxWhichTriggersOutcomeRule.Tabout();
            flowPage.WaitUntilSpinnerGone();

            // Same return step.
            previousBtn = flowPage.GetComponentByID<SilverPreviousButton>("064bcf51-98cc-4a44-be05-dc56a96350ee");
            FrameworkUnitTestAssertion.Assert(previousBtn.IsLoaded, "Fail: Previous button not loaded");
            previousBtn.Click();
            flowPage.WaitUntilSpinnerGone();

            // Checking outcome rule by clicking on clear action.
            textBoxWhichTriggersOutcomeRule = flowPage.GetComponentByID<SilverTextBox>("59d672b3-b8ee-45c8-9994-342164f1e980");

            // Assert if textbox which trigger  outcome rule is loaded on form.
            FrameworkUnitTestAssertion.Assert(textBoxWhichTriggersOutcomeRule.IsLoaded,
               "Fail: Textbox which triggers outcome rule on clear event is not loaded on form.");

            // Backspace empties the box, which fires the clear trigger.
            textBoxWhichTriggersOutcomeRule.Text = Keys.Backspace;
            flowPage.WaitUntilSpinnerGone();

            // Same return step.
            previousBtn = flowPage.GetComponentByID<SilverPreviousButton>("064bcf51-98cc-4a44-be05-dc56a96350ee");
            FrameworkUnitTestAssertion.Assert(previousBtn.IsLoaded, "Fail: Previous button not loaded");
            previousBtn.Click();
            flowPage.WaitUntilSpinnerGone();

            // Checking outcome rule by clicking on Run On Value Change(Typing Stops Action).
            textBoxWhichTriggersOutcomeRule = flowPage.GetComponentByID<SilverTextBox>("01e47090-d2ee-43e7-97d1-9a19840ec16a");

            // Assert if textbox which trigger  outcome rule is loaded on form.
            FrameworkUnitTestAssertion.Assert(textBoxWhichTriggersOutcomeRule.IsLoaded,
               "Fail: Textbox which triggers outcome rule on run rule on value change event is not loaded on form.");

            // Last step: run-on-value-change trigger.
            textBoxWhichTriggersOutcomeRule.Text = "admin";
            flowPage.WaitUntilSpinnerGone();

            // Here the previous button is only waited for, not clicked; its appearance is the
            // proof that the outcome ran.
            previousBtn = flowPage.GetComponentByID<SilverPreviousButton>("064bcf51-98cc-4a44-be05-dc56a96350ee");
            FrameworkUnitTestAssertion.Assert(
                previousBtn.IsVisibleWithWait(), "Outcome rule does not execute when Run Rule On Value Change is true.");
        }

        /// <summary>
        /// Validation of Validation Rule of SilverTextbox
        /// </summary>
        [Test]
        public void ValidationRuleTestWithLegacyFormRules()
        {
            // Legacy Form Rules variant of the validation rule test.
            WebTestRunner
               .RunTest(
                   (driver) =>
                   {
                       var page = RunFlow(driver, "cdaf80e2-a29c-11e7-9c06-902b34b3f4ae");
                       // Waits for the spinner before running the helper, unlike the data flow and
                       // visibility variants.
                       page.WaitUntilSpinnerGone();
                       // Shared validation checks.
                       ValidationRule(page);
                   });
        }

        /// <summary>
        /// Validation of Validation Rule of SilverTextbox
        /// </summary>
        [Test]
        public void ValidationRuleTestWithActiveFormFlows()
        {
            // Active Form Flows variant.
            WebTestRunner
               .RunTest(
                   (driver) =>
                   {
                       var page = RunFlow(driver, "feb9dfb6-8bae-11ea-9cc3-902b34b3f4ae");
                       // Same wait as the legacy variant.
                       page.WaitUntilSpinnerGone();
                       // Runs the same checks.
                       ValidationRule(page);
                   });
        }

        /// <summary>
        /// Covers start-up validation, default border styling, required and minimum-length
        /// messages, each rule trigger type with broken then fixed values, warning styling,
        /// hide-by-default rules and the final submit. Controls are named and given providers first
        /// because their validation is queried by label.
        /// </summary>
        private void ValidationRule(BasePage flowPage)
        {
            var exceptionHolder = new ExceptionHolder();

            // The submit button is clicked twice: once to reach the second set of checks, and
            // again at the end.
            var button = flowPage.GetComponentByID<SilverButton>("f7c67d0f-b096-44cf-8ebe-c7453e1aff4f");
            var textBoxWhichTriggersRuleOnValueChange = flowPage.GetComponentByID<SilverTextBox>("34a736ba-ca0a-4fb5-a4e1-77e8bdb4ae66");
            // Each rule box gets a name used as the expected label in HasValidationWithMessage,
            // then a provider built from its own parameters.
            textBoxWhichTriggersRuleOnValueChange.Name = "TextBoxTriggersRuleOnValueChange [TextBox]";
            textBoxWhichTriggersRuleOnValueChange.Validation = ValidationProvider(textBoxWhichTriggersRuleOnValueChange.InitializeValidationParam());

            var textBoxWhichTriggersRuleOnFocus = flowPage.GetComponentByID<SilverTextBox>("0aa21dd7-a6aa-46b5-b416-18db3b93deb9");
            textBoxWhichTriggersRuleOnFocus.Name = "TextBoxTriggersRuleOnFocus [TextBox]";
            textBoxWhichTriggersRuleOnFocus.Validation = ValidationProvider(textBoxWhichTriggersRuleOnFocus.InitializeValidationParam());

            var textBoxWhichTriggersRuleWhenTypingStopped = flowPage.GetComponentByID<SilverTextBox>("ed755c4a-ab05-4ce8-8d35-6df137c9270b");
            textBoxWhichTriggersRuleWhenTypingStopped.Name = "TextBoxTriggersRuleWhenStoppedTyping [TextBox]";
            textBoxWhichTriggersRuleWhenTypingStopped.Validation = ValidationProvider(textBoxWhichTriggersRuleWhenTypingStopped.InitializeValidationParam());

            var textBoxWhichTriggersRuleOnFocusOut = flowPage.GetComponentByID<SilverTextBox>("7f91da6c-3bb4-441a-b8b5-ba88264bacfa");
            textBoxWhichTriggersRuleOnFocusOut.Name = "TextBoxTriggersRuleOnFoucsOut [TextBox]";
            textBoxWhichTriggersRuleOnFocusOut.Validation = ValidationProvider(textBoxWhichTriggersRuleOnFocusOut.InitializeValidationParam());

            var textBoxWhichTriggersRuleOnClear = flowPage.GetComponentByID<SilverTextBox>("7d08bf34-5a57-40eb-afdd-9e19bd51058e");
            textBoxWhichTriggersRuleOnClear.Name = "TextBoxTriggersRuleWhenValueIsCleared [TextBox]";
            textBoxWhichTriggersRuleOnClear.Validation = ValidationProvider(textBoxWhichTriggersRuleOnClear.InitializeValidationParam());

            var textBoxRunsRuleOnValueChange = flowPage.GetComponentByID<SilverTextBox>("db48eaff-646e-4fa9-8df9-ef1988c6babb");
            textBoxRunsRuleOnValueChange.Name = "TextBoxTriggersOutcomeRuleWhenRunOnValueChangeIsTrue [TextBox]";
            textBoxRunsRuleOnValueChange.Validation = ValidationProvider(textBoxRunsRuleOnValueChange.InitializeValidationParam());

            var textBoxWithWarningAndRuleRunOnStartup = flowPage.GetComponentByID<SilverTextBox>("1382cb50-538e-44f2-950f-323818454b58");
            textBoxWithWarningAndRuleRunOnStartup.Name = "TextBoxTriggersRuleRunRuleAtStartUp [TextBox]";
            textBoxWithWarningAndRuleRunOnStartup.Validation = ValidationProvider(textBoxWithWarningAndRuleRunOnStartup.InitializeValidationParam());

            // The name is the generic label for this box; the expected message is the overridden
            // required message.
            var textBoxWithOverrideRequiredMessageProperty = flowPage.GetComponentByID<SilverTextBox>("359ab71b-15c3-488b-ade4-e9e3bdd7bf55");
            textBoxWithOverrideRequiredMessageProperty.Name = "TextBox [TextBox]";
            textBoxWithOverrideRequiredMessageProperty.Validation = ValidationProvider(textBoxWithOverrideRequiredMessageProperty.InitializeValidationParam());

            // Minimum-length box; its message names the minimum of five.
            var textBoxtWithMinimumRequiredCharacters = flowPage.GetComponentByID<SilverTextBox>("9cb889df-bfd5-45ce-ad11-fd0cd67e72f2");
            textBoxtWithMinimumRequiredCharacters.Name = "MinimumNumberOfcharacters [TextBox]";
            textBoxtWithMinimumRequiredCharacters.Validation = ValidationProvider(textBoxtWithMinimumRequiredCharacters.InitializeValidationParam());

            var textBoxValidation = flowPage.GetComponentByID<SilverTextBox>("16679ebd-b063-4810-a57b-08f9bea49071");
            textBoxValidation.Name = "TextboxValidation [TextBox]";
            textBoxValidation.Validation = ValidationProvider(textBoxValidation.InitializeValidationParam());

            var textBoxAndButtonWhichgetsHidden = flowPage.GetComponentByID<SilverTextBox>("4a5fa4f5-4142-48f7-b8a9-8e113d1a3dac");
            // A canvas also gets a provider so its fatal validations can be queried alongside the
            // text box.
            var key14Canvas = flowPage.GetComponentByID<SilverCanvas>("469e07f1-222a-438f-9a1d-52fb9e6f2810");
            key14Canvas.Name = "Canvas";
            key14Canvas.Validation = ValidationProvider(key14Canvas.InitializeValidationParam());

            // Checked with a plain assert, so the helper stops if the first form is not shown.
            FrameworkUnitTestAssertion.Assert(textBoxValidation.IsLoaded, "Fail: textBoxValidation is not loaded on form.");
            // "Hello" breaks the rule, so both the box and the canvas show validation.
            textBoxValidation.Text = "Hello";

            // Section checking behaviour on run at startup and scenario 19.
            // Assert if validation shown on form load when rule get broken.
            FrameworkUnitTestAssertion.Assert(textBoxValidation.HasValidationWithMessage(
                 "Validation Rule Broken", null, textBoxValidation.Name),
            "Validation is not shown though rule evaluates false when rule trigger is set to Enter");

            // The canvas reflects the same broken rule as a fatal validation.
            FrameworkUnitTestAssertion.Assert(key14Canvas.HasFatalValidations(),
                "Validation is not shown though rule evaluates false when rule trigger is set to Enter");

            // Twelve style checks, style, color and width per side, pin this box's border to a one
            // pixel solid line in the default color before any rule changes it.
            textBoxAndButtonWhichgetsHidden.AssertTextInputStyle("border-top-style", "solid", "Top Border Style applied on text box does not match.");
            textBoxAndButtonWhichgetsHidden.AssertTextInputStyle("border-top-color", this.DefaultBorderColor, "Top Border Color applied on text box does not match.");
            textBoxAndButtonWhichgetsHidden.AssertTextInputStyle("border-top-width", "1px", "Top Border Width applied on text box does not match.");
            textBoxAndButtonWhichgetsHidden.AssertTextInputStyle("border-bottom-style", "solid", "Bottom Border Style applied on text box does not match.");
            textBoxAndButtonWhichgetsHidden.AssertTextInputStyle("border-bottom-color", this.DefaultBorderColor, "Bottom Border Color applied on text box does not match.");
            textBoxAndButtonWhichgetsHidden.AssertTextInputStyle("border-bottom-width", "1px", "Bottom Border Width applied on text box does not match.");
            textBoxAndButtonWhichgetsHidden.AssertTextInputStyle("border-left-style", "solid", "Left Border Style applied on text box does not match.");
            textBoxAndButtonWhichgetsHidden.AssertTextInputStyle("border-left-color", this.DefaultBorderColor, "Left Border Color applied on text box does not match.");
            textBoxAndButtonWhichgetsHidden.AssertTextInputStyle("border-left-width", "1px", "Left Border Width applied on text box does not match.");
            textBoxAndButtonWhichgetsHidden.AssertTextInputStyle("border-right-style", "solid", "Right Border Style applied on text box does not match.");
            textBoxAndButtonWhichgetsHidden.AssertTextInputStyle("border-right-color", this.DefaultBorderColor, "Right Border Color applied on text box does not match.");
            textBoxAndButtonWhichgetsHidden.AssertTextInputStyle("border-right-width", "1px", "Right Border Width applied on text box does not match.");

            // Setting "admin" in both boxes satisfies the rule, so the canvas and the validation
            // box clear.
            textBoxAndButtonWhichgetsHidden.Text = "admin";
            textBoxValidation.Text = "admin";
            // Canvas validation cleared.
            FrameworkUnitTestAssertion.Assert(key14Canvas.HasNoValidations(),
                "Validation is displayed though rule evaluates true when rule trigger is set to Value Changed");
            // Box validation cleared.
            FrameworkUnitTestAssertion.Assert(textBoxValidation.HasNoValidations(),
                "Validation is displayed though rule evaluates true when rule trigger is set to Value Changed");

            // The click moves on to the form with the required and minimum-length boxes.
            button.Click();
            // Waits before looking up validations on the new form.
            flowPage.WaitUntilSpinnerGone();

            // validation check for textbox required message
            FrameworkUnitTestAssertion.Assert(textBoxWithOverrideRequiredMessageProperty.IsLoaded,
                "Fail: textBoxWithOverrideRequiredMessageProperty is not loaded on form when clicked on button.");
            // The box is empty, so its overridden required message must show.
            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(textBoxWithOverrideRequiredMessageProperty.HasValidationWithMessage(
                "Testing Override Required Message", null, textBoxWithOverrideRequiredMessageProperty.Name),
                "Default required Message is not getting override with given required Message "));

            // Filling the box removes the required validation.
            textBoxWithOverrideRequiredMessageProperty.Text = "Testing";
            // Plain assert; a lingering validation stops the helper.
            FrameworkUnitTestAssertion.Assert(textBoxWithOverrideRequiredMessageProperty.HasNoValidations(),
                "Fail: Fatal validation still visible on textBoxWithOverrideRequiredMessageProperty ");

            // validation check for textbox minimum characters required message
            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(textBoxtWithMinimumRequiredCharacters.HasValidationWithMessage(
                "'MinimumNumberOfcharacters' must have minimum 5 characters.", null, textBoxtWithMinimumRequiredCharacters.Name),
                "Fail : minimum characters required message is not shown"));

            // "Testing" has seven characters, at least the five required, so the minimum-length
            // validation must clear.
            textBoxtWithMinimumRequiredCharacters.Text = "Testing";
            // Plain assert after entering enough characters.
            FrameworkUnitTestAssertion.Assert(textBoxtWithMinimumRequiredCharacters.HasNoValidations(),
                "Fail: Fatal validation still visible on textBoxtWithMinimumRequiredCharacters");


            // Case 1: Assert  Trigger Type applied on text box and its behaviour
            // Case 1: Trigger - Run On Value Change
            // Assert executes of rule on value change event
            textBoxWhichTriggersRuleOnValueChange.Text = "ad";
            // Plain assert; the styling checks below are deferred.
            FrameworkUnitTestAssertion.Assert(textBoxWhichTriggersRuleOnValueChange.HasValidationWithMessage(
                "Validation Rule Broken", null, textBoxWhichTriggersRuleOnValueChange.Name),
                "Validation is not shown though rule evaluates false when rule trigger is set to Value Changed");

            // Fatal break level styling: each border side and the background use fixed rgba
            // strings, compared by exact equality.
            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(textBoxWhichTriggersRuleOnValueChange.GetTextInputCSSValue("border-left-color") == "rgba(0, 67, 200, 1)",
                "Custom Validation Style - Surrounded Border - Border Left Color applied on text box does not match for break level as fatal, Expected:'rgba(0, 67, 200, 1)', Getting:{0}.", textBoxWhichTriggersRuleOnValueChange.GetTextInputCSSValue("border-left-color")));

            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(textBoxWhichTriggersRuleOnValueChange.GetTextInputCSSValue("border-top-color") == "rgba(0, 67, 200, 1)",
                "Custom Validation Style - Surrounded Border - Border Top Color applied on text box does not match for break level as fatal, Expected:'rgba(0, 67, 200, 1)', Getting:{0}.", textBoxWhichTriggersRuleOnValueChange.GetTextInputCSSValue("border-Top-color")));

            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(textBoxWhichTriggersRuleOnValueChange.GetTextInputCSSValue("border-right-color") == "rgba(0, 67, 200, 1)",
                "Custom Validation Style - Surrounded Border - Border Right Color applied on text box does not match for break level as fatal, Expected:'rgba(0, 67, 200, 1)', Getting:{0}.", textBoxWhichTriggersRuleOnValueChange.GetTextInputCSSValue("border-right-color")));

            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(textBoxWhichTriggersRuleOnValueChange.GetTextInputCSSValue("border-bottom-color") == "rgba(0, 67, 200, 1)",
                "Custom Validation Style - Surrounded Border - Border Bottom Color applied on text box does not match for break level as fatal, Expected:'rgba(0, 67, 200, 1)', Getting:{0}.", textBoxWhichTriggersRuleOnValueChange.GetTextInputCSSValue("border-bottom-color")));

            // Background color for a fatal break.
            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(textBoxWhichTriggersRuleOnValueChange.GetTextInputCSSValue("background-color") == "rgba(227, 209, 241, 1)",
                "Custom Validation Style - For break level as fatal background color does not match, Expected:'rgba(227, 209, 241, 1)', Getting:{0}.", textBoxWhichTriggersRuleOnValueChange.GetTextInputCSSValue("background-color")));

            // "admin" satisfies the rule and the validation clears.
            textBoxWhichTriggersRuleOnValueChange.Text = "admin";
            FrameworkUnitTestAssertion.Assert(textBoxWhichTriggersRuleOnValueChange.HasNoValidations(),
                "Validation is displayed though rule evaluates true when rule trigger is set to Value Changed");

            // Case 2 : Trigger - Run When Focus Is Set
            // Assert executes of rule when on focus acyion
            textBoxWhichTriggersRuleOnFocus.SetFocus();
            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(
                textBoxWhichTriggersRuleOnFocus.HasValidationWithMessage("Validation Rule Broken", null,
                textBoxWhichTriggersRuleOnFocus.Name),
                "Validation is not shown though rule evaluates false when rule trigger is set to Enter"));

            // Typing "admin" with a Tab leaves the box, and setting focus again reruns the rule
            // with the valid value.
            textBoxWhichTriggersRuleOnFocus.Text = "admin" + Keys.Tab;
            textBoxWhichTriggersRuleOnFocus.SetFocus();
            // Rule reran on focus with the valid value.
            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(textBoxWhichTriggersRuleOnFocus.HasNoValidations(),
                "Validation is displayed though rule evaluates true when rule trigger is set to Enter"));

            // Case 3 : Trigger - Run When Stoped Typing
            // Assert executes of rule when typeing stops
            textBoxWhichTriggersRuleWhenTypingStopped.Text = "ad";
            // Deferred check for the broken rule.
            exceptionHolder.Execute((() =>
                FrameworkUnitTestAssertion.Assert(textBoxWhichTriggersRuleWhenTypingStopped
                .HasValidationWithMessage("Validation Rule Broken", null,
                textBoxWhichTriggersRuleWhenTypingStopped.Name),
                "Validation is not shown though rule evaluates false when rule trigger is set to Stopped Typing")));

            // Valid value clears the typing-stopped rule.
            textBoxWhichTriggersRuleWhenTypingStopped.Text = "admin";
            exceptionHolder.Execute((() =>
                FrameworkUnitTestAssertion.Assert(textBoxWhichTriggersRuleWhenTypingStopped.HasNoValidations(),
                "Validation is displayed though rule evaluates true when rule trigger is set to Stopped Typing")));

            // Case 4 : When Trigger - Run When Exit Action Is Performed
            // Assert validation shows up on textbox after rule is executed on exit action
            textBoxWhichTriggersRuleOnFocusOut.SetFocus();
            // Leaving the field fires the exit rule.
            textBoxWhichTriggersRuleOnFocusOut.Tabout();
            // Deferred check for the broken exit rule.
            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(textBoxWhichTriggersRuleOnFocusOut.HasValidationWithMessage(
                "Validation Rule Broken", null,
                textBoxWhichTriggersRuleOnFocusOut.Name),
                "Validation is not shown though rule evaluates false when rule trigger is set to is Exit"));

            // Entering the valid value and tabbing out again reruns the exit rule.
            textBoxWhichTriggersRuleOnFocusOut.Text = "admin";
            // The second Tab triggers the rerun.
            textBoxWhichTriggersRuleOnFocusOut.Tabout();
            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(textBoxWhichTriggersRuleOnFocusOut.HasNoValidations(),
                "Validation is displayed though rule evaluates true when rule trigger is set to Exit"));

            // Case 5: Assert execution of rule when Trigger - Clear Action Is Performed
            textBoxWhichTriggersRuleOnClear.Text = Keys.Clear;
            // Any validation counts here; no message is checked.
            exceptionHolder.Execute((() =>
                FrameworkUnitTestAssertion.Assert(textBoxWhichTriggersRuleOnClear.HasValidations(),
                "Validation is not shown though rule evaluates false when rule trigger is set to Clear")));

            // This rule runs only on clear, so typing the valid value leaves the earlier
            // validation in place; the assertion expects validations still shown.
            textBoxWhichTriggersRuleOnClear.Text = "admin";
            exceptionHolder.Execute((() =>
                FrameworkUnitTestAssertion.Assert(textBoxWhichTriggersRuleOnClear.HasValidations(),
                "Validation is gets hidden when provding correct value and when rule trigger is set to Clear")));

            // Case 6 : Assert outcome rule executes when Run on value change is true.
            textBoxRunsRuleOnValueChange.Text = "ad";
            // Deferred check that the broken rule shows.
            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(textBoxRunsRuleOnValueChange.
                HasValidationWithMessage("Validation Rule Broken", null, textBoxRunsRuleOnValueChange.Name),
                "Validation is not shown though rule evaluates false when rule trigger is set to Run On Value Change"));

            // The valid value clears it.
            textBoxRunsRuleOnValueChange.Text = "admin";
            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(textBoxRunsRuleOnValueChange.HasNoValidations(),
                "Validation is displayed though rule evaluates true when rule trigger is set to Run On Value Change"));

            // Case 7 : Assert outcome rule executes on form load when Run At Startup is true.
            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(textBoxWithWarningAndRuleRunOnStartup.GetAllWarningValidations().Any(a => a.Contains("Validation Rule Broken")),
                "Warning Validation is not shown on form load, when run rule at startup is true."));

            // Warning level styling uses the same border and background colors as the fatal case
            // above.
            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(textBoxWithWarningAndRuleRunOnStartup.GetTextInputCSSValue("border-left-color") == "rgba(0, 67, 200, 1)",
                "Custom Validation Style - Surrounded Border - Border Left Color applied on text box does not match for break level as warning, Expected:'rgba(0, 67, 200, 1)', Getting:{0}.", textBoxWithWarningAndRuleRunOnStartup.GetTextInputCSSValue("border-left-color")));

            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(textBoxWithWarningAndRuleRunOnStartup.GetTextInputCSSValue("border-top-color") == "rgba(0, 67, 200, 1)",
                "Custom Validation Style - Surrounded Border - Border Top Color applied on text box does not match for break level as warning, Expected:'rgba(0, 67, 200, 1)', Getting:{0}.", textBoxWithWarningAndRuleRunOnStartup.GetTextInputCSSValue("border-Top-color")));

            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(textBoxWithWarningAndRuleRunOnStartup.GetTextInputCSSValue("border-right-color") == "rgba(0, 67, 200, 1)",
                "Custom Validation Style - Surrounded Border - Border Right Color applied on text box does not match for break level as warning, Expected:'rgba(0, 67, 200, 1)', Getting:{0}.", textBoxWithWarningAndRuleRunOnStartup.GetTextInputCSSValue("border-right-color")));

            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(textBoxWithWarningAndRuleRunOnStartup.GetTextInputCSSValue("border-bottom-color") == "rgba(0, 67, 200, 1)",
                "Custom Validation Style - Surrounded Border - Border Bottom Color applied on text box does not match for break level as warning, Expected:'rgba(0, 67, 200, 1)', Getting:{0}.", textBoxWithWarningAndRuleRunOnStartup.GetTextInputCSSValue("border-bottom-color")));

            // Background color for a warning break.
            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(textBoxWithWarningAndRuleRunOnStartup.GetTextInputCSSValue("background-color") == "rgba(227, 209, 241, 1)",
                "Custom Validation Style - For break level as warning background color does not match, Expected:'rgba(227, 209, 241, 1)', Getting:{0}.", textBoxWithWarningAndRuleRunOnStartup.GetTextInputCSSValue("background-color")));

            // The valid value clears the warning.
            textBoxWithWarningAndRuleRunOnStartup.Text = "admin";
            exceptionHolder.Execute(() =>
                FrameworkUnitTestAssertion.Assert(textBoxWithWarningAndRuleRunOnStartup.HasNoValidations(),
                "Warning Validation is displayed though rule evaluates true, when rule run at startup"));

            // Case 8: Checks Hide When Validation Rules Is After The Outcome Rules.
            var textBoxWhichGetsVisibleThroughOutcomeRule = flowPage.GetComponentByID<SilverTextBox>("287ab1e6-5ffb-4fbd-903f-fe2b62d7e05e");
            var textBoxWhichGetsHiddenByValidation = flowPage.GetComponentByID<SilverTextBox>("0c294605-7344-4c1e-9983-fdf433788d8f");
            var checkBoxForControlHideDefaultTest = flowPage.GetComponentByID<SilverCheckBox>("10069553-2268-4398-84b1-ec898ab48bb9");

            // Hidden despite its required outcome rule.
            FrameworkUnitTestAssertion.Assert(
                textBoxWhichGetsVisibleThroughOutcomeRule.IsHiddenWithWait(),
                "Textbox control with required outcome does not obey the initially visible false on form.");

            // Hidden despite the rule validation applied on it.
            FrameworkUnitTestAssertion.Assert(
                textBoxWhichGetsHiddenByValidation.IsHiddenWithWait(),
                "Textbox control with validation applied on it by rule does not obey the initially visible false on form.");

            // Checking the box satisfies the last requirement on this form, so the button's
            // validations can clear.
            checkBoxForControlHideDefaultTest.Value = true;
            // The click waits for the button's validations to disappear first, so the submit is
            // not blocked.
            button.WaitUntilAllValidationsGone();
            // Submits this form.
            button.Click();
            // Waits before looking up the next form.
            flowPage.WaitUntilSpinnerGone();

            // Same ID as the first box of the basic form, so the submit reached that form.
            var alphabetTextBox = flowPage.GetComponentByID<SilverTextBox>("53b84b78-6c59-42ad-a12f-937fcb898821");
            // A failed load check stops the helper.
            FrameworkUnitTestAssertion.Assert(
                alphabetTextBox.IsLoaded,
                "Textbox which takes only alphabets not loaded on 'Basic Test Form' inside 'SilverTextbox' folder");

            // Reports the deferred failures from all the trigger and styling cases.
            exceptionHolder.Assert();
        }

        /// <summary>
        /// Test the Custom Validation(ValidationDisplay, ValidationOutline) created on Textbox via rules.
        /// </summary>
        [Test]
        public void CustomValidationTestWithLegacyFormRules()
        {
            // Legacy Form Rules variant of the custom validation test.
            WebTestRunner
               .RunTest(
                   (driver) =>
                   {
                       var page = RunFlow(driver, "9b853d8b-168f-11ea-9c52-e0d55e923878");
                       // Waits on the portal spinner instead of WaitUntilSpinnerGone before the
                       // helper runs.
                       page.WaitForPortalSpinner();
                       // Shared custom validation checks.
                       CustomValidation(page);
                   });
        }

        /// <summary>
        /// Test the Custom Validation(ValidationDisplay, ValidationOutline) created on Textbox via rules.
        /// </summary>
        [Test]
        public void CustomValidationTestWithActiveFormFlows()
        {
            // Active Form Flows variant.
            WebTestRunner
               .RunTest(
                   (driver) =>
                   {
                       var page = RunFlow(driver, "670dcaa2-b478-11ea-9cda-902b34b3f4ae");
                       // Same portal wait as the legacy variant.
                       page.WaitForPortalSpinner();
                       // Runs the same checks.
                       CustomValidation(page);
                   });
        }

        /// <summary>
        /// Checks validation outline, display mode and colors for fatal and warning levels set at
        /// form or control level, then the valid-message colors after correct input. Every check is
        /// a plain assert, so the first failure stops the helper.
        /// </summary>
        private void CustomValidation(BasePage flowPage)
        {
            // Each box is named, given a provider and checked for load before the next one is set
            // up.
            var fatalLevelTextBoxWithUnderlineAtFormLevel = flowPage.GetComponentByID<SilverTextBox>("860e0319-f448-4f6e-8dd8-9c0cd117c452");
            fatalLevelTextBoxWithUnderlineAtFormLevel.Name = "BreakLevelTextBoxAtFormLevel [TextBox]";
            fatalLevelTextBoxWithUnderlineAtFormLevel.Validation = ValidationProvider(fatalLevelTextBoxWithUnderlineAtFormLevel.InitializeValidationParam());
            FrameworkUnitTestAssertion.Assert(fatalLevelTextBoxWithUnderlineAtFormLevel.IsLoaded, "Fail: 'fatalLevelTextBoxWithNoUnderlineAtFormLevel' is not loaded on form.");

            var warningLevelTextBoxWithUnderlineAtFormLevel = flowPage.GetComponentByID<SilverTextBox>("9e1be20e-e1d3-4656-8676-9857b91742c2");
            warningLevelTextBoxWithUnderlineAtFormLevel.Name = "WarningLevelTextBoxAtFormLevel [TextBox]";
            warningLevelTextBoxWithUnderlineAtFormLevel.Validation = ValidationProvider(warningLevelTextBoxWithUnderlineAtFormLevel.InitializeValidationParam());
            FrameworkUnitTestAssertion.Assert(warningLevelTextBoxWithUnderlineAtFormLevel.IsLoaded, "Fail: 'warningLevelTextBoxWithNoUnderlineAtFormLevel' is not loaded on form.");

            var warningLevelTextBoxWithNoUnderlineAtFormLevel = flowPage.GetComponentByID<SilverTextBox>("bb8e4830-0269-4b90-a004-ded43c2e0588");
            warningLevelTextBoxWithNoUnderlineAtFormLevel.Name = "WarningLevelTextBoxAtControlLevel [TextBox]";
            warningLevelTextBoxWithNoUnderlineAtFormLevel.Validation = ValidationProvider(warningLevelTextBoxWithNoUnderlineAtFormLevel.InitializeValidationParam());
            FrameworkUnitTestAssertion.Assert(warningLevelTextBoxWithNoUnderlineAtFormLevel.IsLoaded, "Fail: 'warningLevelTextBoxWithUnderlineAtControlLevel' is not loaded on form.");

            var fatalLevelTextBoxWithUnderlineAtControlLevel = flowPage.GetComponentByID<SilverTextBox>("c257931b-fcab-4d32-9d48-4a5f9d6400cb");
            fatalLevelTextBoxWithUnderlineAtControlLevel.Name = "BreakLevelTextBoxAtControlLevel [TextBox]";
            fatalLevelTextBoxWithUnderlineAtControlLevel.Validation = ValidationProvider(fatalLevelTextBoxWithUnderlineAtControlLevel.InitializeValidationParam());
            FrameworkUnitTestAssertion.Assert(fatalLevelTextBoxWithUnderlineAtControlLevel.IsLoaded, "Fail: 'fatalLevelTextBoxWithNoUnderlineAtControlLevel' is not loaded on form.");

            // Valid-message boxes: one shows its valid message only once filled in, the other at
            // start-up.
            var validMessageAtFormlevel = flowPage.GetComponentByID<SilverTextBox>("2b13b7ec-7bdf-4d39-9a9d-486a16be0578");
            var validMessageAtControllevel = flowPage.GetComponentByID<SilverTextBox>("d7097901-eb3f-41fd-8c63-03056d6abdd7");
            validMessageAtFormlevel.Name = "ValidMessageTextBoxAtFormLevel [TextBox]";
            validMessageAtControllevel.Name = "ValidMessageTextBoxAtControlLevel [TextBox]";
            validMessageAtFormlevel.Validation = ValidationProvider(validMessageAtFormlevel.InitializeValidationParam());
            validMessageAtControllevel.Validation = ValidationProvider(validMessageAtControllevel.InitializeValidationParam());

            FrameworkUnitTestAssertion.Assert(validMessageAtFormlevel.IsLoaded, "Fail: 'validMessageAtFormlevel' is not loaded on form.");
            FrameworkUnitTestAssertion.Assert(validMessageAtControllevel.IsLoaded, "Fail: 'validMessageAtControllevel' is not loaded on form.");

            // Negated with a five second wait: the form-level box must not show its valid message
            // while empty.
            FrameworkUnitTestAssertion.Assert(
                !validMessageAtFormlevel.HasValidMessage("This is valid", TimeSpan.FromSeconds(5), validMessageAtFormlevel.Name),
                    "Fail: Text-box labeled 'ValidMessageTextBoxAtFormLevel' is having valid message at form start up even when " +
                    "'Only Show Valid Message When FilledIn' custom validation property set to ON.");

            // The control-level box must show its valid message at start-up.
            FrameworkUnitTestAssertion.Assert(
                validMessageAtControllevel.HasValidMessage("This is valid", null, validMessageAtControllevel.Name),
                    "Fail: Text-box labeled 'ValidMessageTextBoxAtControlLevel' is expected " +
                    "have valid message at form start up");

            // The button also gets a name and provider so its own rule validation can be checked.
            var nextButton = flowPage.GetComponentByID<SilverButton>("d870167b-cdb3-45bc-a4e5-a4dd1fe0477e");

            FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded, "Fail: 'Done' button is not loaded on form.");
            nextButton.Name = "Button";
            nextButton.Validation = ValidationProvider(nextButton.InitializeValidationParam());
            // Clicking runs the rules with empty boxes, so each box and the button show the broken
            // rule.
            nextButton.Click();
            // Waits for the validations to appear before the checks.
            flowPage.WaitUntilSpinnerGone();

            // Case 1:
            FrameworkUnitTestAssertion.Assert(fatalLevelTextBoxWithUnderlineAtFormLevel.HasValidationWithMessage(
                "Validation Rule Broken", null, fatalLevelTextBoxWithUnderlineAtFormLevel.Name),
                "Fail: Validation on Textbox labelled as 'BreakLevelTextBoxAtFormLevel' does not appear even validation rule failed");

            FrameworkUnitTestAssertion.Assert(warningLevelTextBoxWithUnderlineAtFormLevel.HasValidationWithMessage(
                "Validation Rule Broken", null, warningLevelTextBoxWithUnderlineAtFormLevel.Name),
                "Fail: Validation on Textbox labelled as 'WarningLevelTextBoxAtFormLevel' does not appear even validation rule failed");

            // Case 2
            FrameworkUnitTestAssertion.Assert(fatalLevelTextBoxWithUnderlineAtControlLevel.HasValidationWithMessage(
                "Validation Rule Broken", null, fatalLevelTextBoxWithUnderlineAtControlLevel.Name),
                "Fail: Validation on Textbox labelled as 'BreakLevelTextBoxAtControlLevel' does not apppear even validation rule failed");

            // Case 3
            FrameworkUnitTestAssertion.Assert(nextButton.HasValidationWithMessage(
                "Validation Rule Broken", null, nextButton.Name),
                "Validation on button control doen not appear even validation rule failed");

            // Case 1 - Assert custom validation ie can not set border, can display text and set shown label color.
            fatalLevelTextBoxWithUnderlineAtFormLevel.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.Text, this.DefaultBorderColor, "rgba(199, 162, 227, 1)");
            // Arguments are outline, display mode, expected border color and expected label color;
            // boxes with outline Off keep the default border, while the underline box shows a red
            // border.
            warningLevelTextBoxWithUnderlineAtFormLevel.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.Text, this.DefaultBorderColor, "rgba(255, 230, 153, 1)");
            // Underline outline, icon display.
            warningLevelTextBoxWithNoUnderlineAtFormLevel.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Icon, "rgba(255, 0, 0, 1)", "rgba(255, 255, 0, 1)");
            // Icon and text display, default border.
            fatalLevelTextBoxWithUnderlineAtControlLevel.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.IconAndText, this.DefaultBorderColor, "rgba(0, 176, 240, 1)");

            // Input correct value
            fatalLevelTextBoxWithUnderlineAtFormLevel.Text = "admin";
            // Each box gets the valid value and a Tab so its rule reruns and clears.
            fatalLevelTextBoxWithUnderlineAtFormLevel.Tabout();
            warningLevelTextBoxWithUnderlineAtFormLevel.Text = "admin";
            // Same for the warning box.
            warningLevelTextBoxWithUnderlineAtFormLevel.Tabout();
            warningLevelTextBoxWithNoUnderlineAtFormLevel.Text = "admin";
            // Same for the underline warning box.
            warningLevelTextBoxWithNoUnderlineAtFormLevel.Tabout();
            fatalLevelTextBoxWithUnderlineAtControlLevel.Text = "admin";
            // Same for the control-level fatal box.
            fatalLevelTextBoxWithUnderlineAtControlLevel.Tabout();

            // Case 1 - Assert if validation hidden after entering correct value
            FrameworkUnitTestAssertion.Assert(
                fatalLevelTextBoxWithUnderlineAtFormLevel.WaitUntilAllValidationsGone(),
                "Fail: Validation should get remove from textbox if rule run with correct input value.");
            // After validations clear, a separate valid message must appear on the same box.
            FrameworkUnitTestAssertion.Assert(fatalLevelTextBoxWithUnderlineAtFormLevel.HasValidMessage("Textbox value is valid", null, fatalLevelTextBoxWithUnderlineAtFormLevel.Name),
                "Fail : Valid validation message on Textbox labelled as 'Fatal Level TextBox At Form Level' does not found after sending valid value to it.");

            // Control-level fatal box clears and shows its valid message.
            FrameworkUnitTestAssertion.Assert(
                fatalLevelTextBoxWithUnderlineAtControlLevel.WaitUntilAllValidationsGone(),
                "Fail: Validation should get remove from textbox if rule run with correct input value.");
            // Valid message on the control-level box.
            FrameworkUnitTestAssertion.Assert(fatalLevelTextBoxWithUnderlineAtControlLevel.HasValidMessage("Textbox value is valid", null, fatalLevelTextBoxWithUnderlineAtControlLevel.Name),
            "Fail:  Valid validation message on Textbox labelled as 'Fatal Level TextBox At Control Level' does not found after sending valid value to it.");

            // Warning box clears and shows its valid message.
            FrameworkUnitTestAssertion.Assert(
                warningLevelTextBoxWithUnderlineAtFormLevel.WaitUntilAllValidationsGone(),
                "Fail: Validation should get remove from textbox if rule run with correct input value.");
            // Valid message on the warning box.
            FrameworkUnitTestAssertion.Assert(warningLevelTextBoxWithUnderlineAtFormLevel.HasValidMessage("Textbox value is valid", null, warningLevelTextBoxWithUnderlineAtFormLevel.Name),
            "Fail:  Valid validation message on Textbox labelled as 'Warning Level TextBox At Form Level' does not found after sending valid value to it.");

            // Case 1 - Assert custom validation ie can not set border, can display text and set shown label color.
            fatalLevelTextBoxWithUnderlineAtFormLevel.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.Text, this.DefaultBorderColor, "rgba(55, 255, 146, 1)");
            // Every label turns the same valid color; the underline box's border changes to a
            // different color than in the broken state.
            warningLevelTextBoxWithUnderlineAtFormLevel.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.Text, this.DefaultBorderColor, "rgba(55, 255, 146, 1)");
            // Underline border color differs here.
            warningLevelTextBoxWithNoUnderlineAtFormLevel.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Icon, "rgba(112, 48, 160, 1)", "rgba(55, 255, 146, 1)");
            // Control-level box with the valid color.
            fatalLevelTextBoxWithUnderlineAtControlLevel.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.IconAndText, this.DefaultBorderColor, "rgba(55, 255, 146, 1)");

            // The button's validations must clear before the submit; the argument is passed
            // through to the provider as given.
            nextButton.Validation.WaitUntilAllValidationsGone(5);
            // Submits to the next form.
            nextButton.Click();
            // Waits before the lookup below.
            flowPage.WaitUntilSpinnerGone();

            // Assert valid validation message is shown on form start up on the next form.
            var validMessageTextBox = flowPage.GetComponentByID<SilverTextBox>("1624236a-bfbf-4823-8d95-e1917d3cb0f0");
            // Named and given a provider so its valid message can be queried by label.
            validMessageTextBox.Name = "ValidMessageTextBox [TextBox]";
            validMessageTextBox.Validation = ValidationProvider(validMessageTextBox.InitializeValidationParam());

            FrameworkUnitTestAssertion.Assert(validMessageTextBox.IsLoaded, "Fail: 'validMessageAtFormlevelFilledInON' is not loaded on form.");
            // This form's box shows its valid message at start-up.
            FrameworkUnitTestAssertion.Assert(
                validMessageTextBox.HasValidMessage("This is valid", null, validMessageTextBox.Name),
                    "Fail: Text-box labeled 'ValidMessageTextBoxAtFormLevel' is expected " +
                    "have valid message at form start up");
        }

        /// <summary>
        /// Test to check the execution of rule when Run Assuming Outcome is passed as false and
        /// provides validation message saying inputs should not be empty and rules should get cleared
        /// when entering input value(s) in the require field.
        /// </summary>
        [Test]
        public void RunAssumingOutcomeTestWithActiveFormFlows()
        {
            // Active Form Flows only; there is no legacy variant of this test.
            WebTestRunner
               .RunTest(
                   (driver) =>
                   {
                       // Built directly rather than through RunFlow, so an override of RunFlow
                       // does not change this test.
                       var runFlowPage = new RunFlowPage(driver, "6e4336ef-8dfd-11ea-9cc3-902b34b3f4ae");
                       // Waits on the portal spinner before the lookups.
                       runFlowPage.WaitForPortalSpinner();
                       var textBoxWithRule = runFlowPage.GetComponentByID<SilverTextBox>("6536d562-47f8-4d96-aeec-9d4ead2057d9");

                       // Assert if textbox which trigger  outcome rule is loaded on form.
                       FrameworkUnitTestAssertion.Assert(textBoxWithRule.IsLoaded, "Fail: TextBox not loaded on form");

                       var runRuleButton = runFlowPage.GetComponentByID<SilverButton>("d1ee6c04-b1e6-4d90-93ad-613aecea7e90");
                       // Load check for the button before its validation is read.
                       FrameworkUnitTestAssertion.Assert(runRuleButton.IsLoaded, "Fail: Button not loaded on form");

                       // Both the text box and the button must show the same required message on
                       // load; the nulls leave the other two arguments unset.
                       FrameworkUnitTestAssertion.Assert(textBoxWithRule.HasValidationWithMessage(
                           "'TextBox' must be specified", null, null),
                           "Fail: Validation is not shown on the textbox. 'Run Assuming Outcome' does not work.");
                       // The button carries the same message.
                       FrameworkUnitTestAssertion.Assert(runRuleButton.HasValidationWithMessage(
                           "'TextBox' must be specified", null, null),
                           "Fail: Validation is not shown on the button. 'Run Assuming Outcome' does not work.");

                       // Entering any value satisfies the required rule.
                       textBoxWithRule.Text = "Hello";

                       // Both validations must disappear after the text box is filled.
                       FrameworkUnitTestAssertion.Assert(textBoxWithRule.WaitUntilAllValidationsGone(),
                           "Fail: Validation should get remove from textbox after providing input on it.");
                       // Button validation cleared.
                       FrameworkUnitTestAssertion.Assert(runRuleButton.WaitUntilAllValidationsGone(),
                           "Fail: Validation should get remove from button after providing input on textbox.");
                   });
        }

        /// <summary>
        /// Test the Trigger created on Textbox w.r.t. Series of Event.
        /// </summary>
        [Test]
        public void TriggersTest()
        {
            // One box carries several triggers keyed to different typed characters; each case
            // appends one key sequence and checks the action that key fires.
            WebTestRunner
                .RunTest(
                    (driver) =>
                    {
                        var page = RunFlow(driver, "7bd7abd6-9f67-11e7-9c05-902b34b3f4ae");
                        var exceptionHolder = new ExceptionHolder();
                        var triggerAppliedTextBox = page.GetComponentByID<SilverTextBox>("8d1fafbc-d5f3-47ac-b71f-5f19602c172e");
                        // DataName, Name and a provider are set so validation messages can be
                        // matched by label.
                        triggerAppliedTextBox.DataName = "TriggersAppliedTextBox";
                        triggerAppliedTextBox.Name = "TriggersAppliedTextBox [TextBox]";
                        triggerAppliedTextBox.Validation = ValidationProvider(triggerAppliedTextBox.InitializeValidationParam());

                        // Receives its value from a data flow run by a trigger.
                        var textBox2WhichGetsValueViaDataFlow = page.GetComponentByID<SilverTextBox>("8789d4e3-58bb-4a4e-91ae-326ea12b9cfe");
                        textBox2WhichGetsValueViaDataFlow.Name = "TextBox2-GetsValueByDataFlowViaTriggerKey [TextBox]";
                        textBox2WhichGetsValueViaDataFlow.Validation = ValidationProvider(textBox2WhichGetsValueViaDataFlow.InitializeValidationParam());

                        var eventTriggerButton = page.GetComponentByID<SilverButton>("b6dd3b45-a9cc-43d5-91ae-f930a599a246");
                        var doneButton = page.GetComponentByID<SilverButton>("a2f7146e-8ad2-4830-8bdc-50f08b591c9b");

                        // Assert if the textbox is loaded
                        FrameworkUnitTestAssertion.Assert(triggerAppliedTextBox.IsLoaded,
                           "Fail: triggerAppliedTextBox is not loaded on form.");

                        // Case 1: Apply Trigger Type After Validation Rule executes
                        triggerAppliedTextBox.SetFocus();
                        // Focus is set twice; the second SetFocus returns the control so
                        // AppendText can type into it.
                        triggerAppliedTextBox.SetFocus().AppendText("J");

                        // The appended key fires a run-validation trigger, which breaks the rule.
                        exceptionHolder.Execute(() =>
                        FrameworkUnitTestAssertion.Assert(
                            triggerAppliedTextBox.HasValidationWithMessage(
                            "Validation Rule Broken", null, triggerAppliedTextBox.Name),
                            "Trigger Type - RunValidation not working. Fatal validation was expected on Text Box 1 'triggerAppliedTextBox' but no validation found."));

                        // Case 2: Assert data validation when trigger raised created on text box with RunValidation Type.
                        triggerAppliedTextBox.SetFocus().AppendText("H");

                        // The second key fires the event button, whose action shows validation on
                        // box 2.
                        exceptionHolder.Execute(() =>
                        FrameworkUnitTestAssertion.Assert(
                            textBox2WhichGetsValueViaDataFlow.
                            HasValidationWithMessage(
                            "Validation Rule Broken", null, textBox2WhichGetsValueViaDataFlow.Name),
                             "Trigger Type - TriggerAction not working.Validation on Text Box was expected when Event button get triggered."));

                        // Case 3: Assert goto control action raised by trigger created on text box.
                        triggerAppliedTextBox.SetFocus().AppendText("decisions");
                        // After the text is appended, the box must show exactly that text within
                        // two seconds.
                        triggerAppliedTextBox.AssertUntilTextMatch("decisions", "Trigger Type - GoToControl not working on text box.", TimeSpan.FromSeconds(2));

                        // Case 4: Assert focus on control of GoToControl action
                        triggerAppliedTextBox.SetFocus().AppendText("L");
                        // Waits up to two seconds for focus to move to the done button before
                        // asserting it.
                        page.WaitUntil(() => doneButton.IsActive(), TimeSpan.FromSeconds(2));
                        // Deferred check that focus moved.
                        exceptionHolder.Execute(() =>
                        FrameworkUnitTestAssertion.Assert(
                            doneButton.IsActive(),
                            "Trigger Type - GoToControl not working. Done button is expected to get focus."));

                        // Case 5: Assert ReRun flow action raised by trigger created on text box.
                        triggerAppliedTextBox.SetFocus().AppendText("K");
                        // Another key reruns the data flow, which fills box 2.
                        textBox2WhichGetsValueViaDataFlow.AssertUntilTextMatch("decisions", "Trigger Type - RunDataFlow not working on text box. Expected data from DataFlow is :'decisions' but ", TimeSpan.FromSeconds(2));

                        // Throw combined exception of all failed assertions
                        exceptionHolder.Assert();
                    });
        }

        /// <summary>
        /// Complex scenarios including visibility rule on control which provide data and run flow. Along with rule
        /// set on textbox which gets value from it.
        /// </summary>
        [Test]
        public void ComplexScenariosTest()
        {
            // One session: a visibility rule reveals box 2, whose input then feeds a trigger, a
            // data flow and a box carrying both a validation rule and an outcome rule.
            WebTestRunner
                .RunTest(
                    (driver) =>
                    {
                        // Opens the complex scenarios flow.
                        var page = RunFlow(driver, "e996784b-a2be-11e7-9c06-902b34b3f4ae");
                        var textBox1WhichTriggersVisibiltyRule = page.GetComponentByID<SilverTextBox>("34ca46c0-c620-4c54-8e52-b0320fd5165b");
                        var textBox2WhichGetsVisibleControl = page.GetComponentByID<SilverTextBox>("8510ac08-417b-4985-a0a9-cd83629d7f9e");
                        var textBox3GetValueByDataFlowAndHasValidationAndOutcomeRule = page.GetComponentByID<SilverTextBox>("297b2e23-3a62-4064-a7a1-bb8314c37a35");
                        // Named and given a provider so its broken-rule message can be matched.
                        textBox3GetValueByDataFlowAndHasValidationAndOutcomeRule.Name = "TextBox3GetValueByDataFlowAndHasValidation&OutcomeRule [TextBox]";
                        textBox3GetValueByDataFlowAndHasValidationAndOutcomeRule.Validation = ValidationProvider(textBox3GetValueByDataFlowAndHasValidationAndOutcomeRule.InitializeValidationParam());
                        var textBox4WhichGetsDataFlowValue = page.GetComponentByID<SilverTextBox>("ed2a6fed-d6a7-4b21-8d94-7be8e1c8a936");

                        // Plain assert; every later step depends on this box.
                        FrameworkUnitTestAssertion.Assert(textBox1WhichTriggersVisibiltyRule.IsLoaded,
                            "Fail: textBox1WhichTriggersVisibiltyRule is not loaded on form.");

                        // "admin" makes the visibility rule show box 2.
                        textBox1WhichTriggersVisibiltyRule.Text = "admin";

                        // Five seconds for the rule to show box 2.
                        FrameworkUnitTestAssertion.Assert(
                            textBox2WhichGetsVisibleControl.IsVisibleWithWait(TimeSpan.FromSeconds(5)),
                            "Text Box is expected to get visible when rule evaluates true, but it is hidden.");

                        // Assert visible control outupt can be sent to other control via data flow.
                        textBox2WhichGetsVisibleControl.Text = "Wave";

                        // SetFocus On tabIndex 4 control.
                        textBox2WhichGetsVisibleControl.SetFocus().AppendText("D");

                        // Case 9: Ensure trigger gets run even for controls which gets visible by visibility rule.
                        textBox4WhichGetsDataFlowValue.AssertUntilTextMatch(
                            "Wave",
                            "Trigger-Run Data Flow does not work when applied on textbox which get visible by rule, Expected:Wave",
                            TimeSpan.FromSeconds(5));

                        // The same value reaches box 3 through the data flow.
                        textBox3GetValueByDataFlowAndHasValidationAndOutcomeRule.AssertUntilTextMatch(
                            "Wave",
                            "Data flow not working. Text Box 3 does not get value when input was given on textbox which get visible by rule, Expected:Wave",
                            TimeSpan.FromSeconds(5));

                        // The value delivered does not satisfy box 3's rule, so its validation
                        // shows.
                        FrameworkUnitTestAssertion.Assert(
                            textBox3GetValueByDataFlowAndHasValidationAndOutcomeRule.
                            HasValidationWithMessage("Validation Rule Broken", null, textBox3GetValueByDataFlowAndHasValidationAndOutcomeRule.Name),
                            "Warning Validation is not shown on Text Box 3 which gets value via data flow from Text Box which gets visible via visibility rule");

                        // Assert if outcome rule executed.
                        textBox3GetValueByDataFlowAndHasValidationAndOutcomeRule.Text = "admin";
                        // Waits for the navigation before the lookup.
                        page.WaitUntilSpinnerGone();

                        // Same ID as the previous button in OutcomeRule, typed here as
                        // SilverButton; its appearance proves the outcome ran.
                        var backtoHome = page.GetComponentByID<SilverButton>("064bcf51-98cc-4a44-be05-dc56a96350ee");
                        // Visible within three seconds.
                        FrameworkUnitTestAssertion.Assert(backtoHome.IsVisibleWithWait(TimeSpan.FromSeconds(3)),
                            "Outcome rule not executed.");
                    });
        }

        /// <summary>
        /// Test case to check in-depth support flow input provided on activity. Form is retrieved from
        /// form generation path for Sliver textbox.
        /// </summary>
        [Test]
        public void FlowInputMappingTest()
        {
            // Starts from a portal page rather than RunFlow: finds the flow by name in a report
            // grid, runs it, fills the flow input dialog, then checks the values on the form
            // before and after submit.
            WebTestRunner
                .RunTest(
                    (driver) =>
                    {
                        // Opens the portal page by its ID and view name.
                        var homePage = new HomePage(driver, "bb8d3192-9c5b-11e7-b72d-9cb6d0e06c46", "List");
                        // Waits up to five seconds for the portal.
                        homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                        // The report part that lists the flows.
                        var reportVeiwerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                        // Grid mode is set so rows can be acted on by name.
                        reportVeiwerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                        // Waits for the grid to refresh.
                        reportVeiwerPart.WaitUntilSpinnerGone();

                        var testFlowName = "FlowInputMappingOnTextboxControl";
                        // Runs the flow found by its name in the grid.
                        reportVeiwerPart.ReportViewer.GridView.ExecuteActionForRow(testFlowName, "Run Flow");
                        // Waits for the input dialog.
                        homePage.WaitForPortalSpinner();

                        // Input the required input parameters.
                        var flowInputDialog = new FlowInputDialog(homePage);
                        // Clears the editor before setting text so the value is not appended to
                        // any default.
                        var StringEditorArg = flowInputDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                        StringEditorArg.Clear();
                        // Value expected later in the text box.
                        StringEditorArg.Text = "Decisions";

                        // A fixed value, with seconds at zero, is both entered and expected.
                        var dateTime = new DateTime(2008, 1, 1, 5, 20, 0);
                        // Editor for the date time input.
                        var inputDateEditor = flowInputDialog.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("Date Time Input");
                        // The same DateTime object is compared against the picker later, so the
                        // entered and expected values cannot drift apart.
                        inputDateEditor.SelectDateTimeFromCalendar(dateTime, true);
                        // Runs the flow with the inputs.
                        flowInputDialog.Run();

                        // Assert the values after flow is executed
                        homePage.WaitUntilSpinnerGone();
                        // The form opens as a dialog on the portal page.
                        var subformDialog = new FormDialog(homePage);

                        // Text box fed from the name input.
                        var dtInputTextboxOnForm = subformDialog.GetComponentByID<SilverTextBox>("e20d0e11-295a-46d9-a781-e6488ba43cb1");
                        // Picker fed from the date time input.
                        var dateTimeControl = subformDialog.GetComponentByID<SilverDateTimePicker>("88faa76c-8d13-47b6-b30e-323f3c6a34c4");

                        var nextButton = subformDialog.GetComponentByID<SilverButton>("23595010-9527-48c2-9faa-df8da5131cd0");

                        // The name input reaches the text box.
                        FrameworkUnitTestAssertion.Assert(
                            dtInputTextboxOnForm.Text == "Decisions",
                            "Fail: Textbox value does not matched. Expected is 'Decisions' and actual is '{0}'.",
                            dtInputTextboxOnForm.Text);

                        // The message is formatted up front with string.Format, so the value is
                        // read when the assertion is built.
                        FrameworkUnitTestAssertion.Assert(dateTimeControl.DateControl.HasDateTimeValue(dateTime),
                           string.Format("DateTime value does not get saved when selecting using calendar for StartDate editor." +
                               "Expected:'{0}' Getting:'{1}'", dateTime, dateTimeControl.DateControl.Value));

                        // Submit the form and check the values again.
                        nextButton.Click();
                        // Waits for the submit rather than the spinner, since the same dialog
                        // shows the form again.
                        subformDialog.WaitForFormSubmit();

                        // Fresh lookups after submit; the same IDs are expected on the reloaded
                        // form.
                        dtInputTextboxOnForm = subformDialog.GetComponentByID<SilverTextBox>("e20d0e11-295a-46d9-a781-e6488ba43cb1");
                        dateTimeControl = subformDialog.GetComponentByID<SilverDateTimePicker>("88faa76c-8d13-47b6-b30e-323f3c6a34c4");

                        nextButton = subformDialog.GetComponentByID<SilverButton>("23595010-9527-48c2-9faa-df8da5131cd0");

                        // Values must survive the submit unchanged.
                        FrameworkUnitTestAssertion.Assert(
                            dtInputTextboxOnForm.Text == "Decisions",
                            "Fail: Textbox value does not matched. Expected is 'Decisions' and actual is '{0}'.",
                            dtInputTextboxOnForm.Text);

                        // Date value after submit, checked against the same DateTime.
                        FrameworkUnitTestAssertion.Assert(dateTimeControl.DateControl.HasDateTimeValue(dateTime),
                            string.Format("DateTime value does not get saved when selecting using calendar for StartDate editor." +
                               "Expected:'{0}' Getting:'{1}'", dateTime, dateTimeControl.DateControl.Value));
                    });
        }

        /// <summary>
        /// Test for Localization. Text should translated based on Language Locale provided. This is tested only for Watermark property of textbox.
        /// For DBType of translation, Translation Account Id and Language Locale passed as params while executing flow.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            // Runs the flow with translation parameters and checks that only the box marked for
            // translation changes its watermark.
            WebTestRunner
                .RunTest(
                    (driver) =>
                    {
                        // The two extra arguments are passed through to the page as given.
                        var homePage = new HomePage(
                            driver, "bb8d3192-9c5b-11e7-b72d-9cb6d0e06c46",
                            "List", "TRANSLATION ACCOUNT", "decisions");

                        // Same five second portal wait as the flow input test.
                        homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                        var reportVeiwerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                        reportVeiwerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                        // Waits for the grid.
                        reportVeiwerPart.WaitUntilSpinnerGone();

                        var testFlowName = "SilverTextBoxControlBasicTestFlow";
                        // Runs the basic test flow found by name in the grid.
                        reportVeiwerPart.ReportViewer.GridView.ExecuteActionForRow(testFlowName, "Run Flow");

                        // Finds the dialog by its translated title string and the
                        // .ui-dialog-content selector.
                        var subformDialog = new FormDialog(homePage, "Osnovnaya forma", ".ui-dialog-content");

                        // Assert watermark applied as custom property on textbox control.
                        var textBox = subformDialog.GetComponentByID<SilverTextBox>("fc56042b-4984-45b0-84e8-6bb17b6f31f3");
                        // Box with no translation.
                        var textBoxNoTrans = subformDialog.GetComponentByID<SilverTextBox>("311b92be-1f5b-4427-86fe-cdea3501a6ae");

                        // The translated box's watermark must equal the translated string.
                        FrameworkUnitTestAssertion.Assert(
                           textBox.Watermark == "Perevod",
                           "Fail: Control 'SilverTextBox' is expected to have translated text, Expected: 'Perevod', Actual: " + textBox.Watermark);

                        // The untranslated box keeps its original watermark text.
                        FrameworkUnitTestAssertion.Assert(
                           textBoxNoTrans.Watermark == "Translation",
                           "Fail: Control 'SilverTextBox' is not expected to have translated text, Expected: 'Translation', Actual: " + textBoxNoTrans.Watermark);
                    });
        }
    }
}
