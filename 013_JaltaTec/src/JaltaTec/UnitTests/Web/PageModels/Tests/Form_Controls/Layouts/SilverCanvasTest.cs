/*
 * Browser tests for a canvas layout component. Each test starts a flow by id on a remote web
 * driver, looks up the components on the rendered form by their ids, and asserts on canvas
 * geometry, visibility and enable rules, custom validation messages and display styling. All five
 * tests open their flow through the virtual RunFlow hook, and the validation test also uses the
 * virtual ValidationProvider hook, so a subclass can swap the page type or the provider without
 * editing the test bodies. Steps inside a test depend on their order: input is entered before the
 * click that runs a rule or validation, and component handles are looked up again after each form
 * navigation.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Validation;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using Welnotec.Components;
using System;
using TorveNor.Design.Properties;
using SilverButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverButton;
using SilverCheckBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverCheckBox;
using SilverEventButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverEventButton;
using SilverPreviousButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverPreviousButton;
using SilverTextBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverTextBox;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Layouts
{
    /// <summary>
    /// The fixture inherits from BaseUnitTest, and its category attribute files these tests under
    /// "Form Controls" and "Form Layouts".
    /// </summary>
    [TestFixture]
    [FrameworkUnitTestCategory("Form Controls", "Form Layouts")]
    public class SilverCanvasTest : BaseUnitTest
    {

        /// <summary>
        /// Gets the Validation Provider
        /// For run flows its' default value is <see cref="ValidationProvider"/>
        /// </summary>
        protected virtual Func<ValidationParameters, IValidationProvider> ValidationProvider
        {
            // Each read of this property returns a new delegate, and each call of that delegate
            // builds a fresh ValidationProvider from the parameters it is given. Components
            // therefore never share a provider instance.
            get
            {
                // The delegate takes the parameters that a component produces through
                // InitializeValidationParam and wraps them in the default provider.
                return (ValidationParameters validationParam) => new ValidationProvider(validationParam);
            }
        }

        /// <summary>
        /// RunFlow for for Flows to Run
        /// </summary>
        protected virtual BasePage RunFlow(RemoteWebDriver driver, string id)
        {
            // By default a RunFlowPage is returned. The tests use only BasePage members such as
            // GetComponentByID and WaitUntilSpinnerGone, so an override may return any BasePage
            // subtype.
            return new RunFlowPage(driver, id);
        }

        [Test]
        public void ControlsSizeTest()
        {
            // The test body is a lambda that the runner invokes with the driver, so every page
            // lookup below happens inside that call.
            WebTestRunner.RunTest((driver) =>
            {
                BasePage flow = this.RunFlow(driver, "02ecb39d-13ff-11e9-b150-e0d55e9239a6");

                // These ids must match the components in the flow's form design. If the flow is
                // redesigned and the ids change, the lookups stop resolving.
                SilverCanvas silverCanvas = flow.GetComponentByID<SilverCanvas>("96befdad-ce06-4519-bfba-a155a20defb5");
                SilverButton testControl = flow.GetComponentByID<SilverButton>("0e83a03e-d3cb-4d8e-a571-86bb59816a30");

                // Presence on the canvas is asserted before any geometry check. A missing button
                // then fails with this message rather than on a later property read.
                FrameworkUnitTestAssertion.Assert(silverCanvas.IsControlPresentOnCanvas(testControl.ComponentId, 5), "Fail :Expected button to be present on the canvas, but it is not present.");
                // The offsets are compared as strings that include the unit. The check passes only
                // for exactly "40px" here and "56px" on the next line.
                FrameworkUnitTestAssertion.Assert(testControl.TopOffset == "40px", $"Fail : Button on canvas does not rendered in given Top offset, Expected '40px' and Getting '{testControl.TopOffset}'.");
                FrameworkUnitTestAssertion.Assert(testControl.LeftOffset == "56px", $"Fail : Button on canvas does not rendered in given Left offset, Expected '56px' and Getting '{testControl.LeftOffset}'.");
                // The size is compared numerically: height 80 and width 200 must match exactly,
                // with no tolerance.
                FrameworkUnitTestAssertion.Assert(testControl.Size.Height == 80, $"Fail : Button on canvas does not rendered in given height, Expected '80' and Getting '{testControl.Size.Height}'.");
                FrameworkUnitTestAssertion.Assert(testControl.Size.Width == 200, $"Fail : Button on canvas does not rendered in given width, Expected '200' and Getting '{testControl.Size.Width}'.");
                // The scrollbar check comes last. It relies on the button's configured size being
                // larger than the canvas, as the failure message states, so resizing either one in
                // the flow changes this outcome.
                FrameworkUnitTestAssertion.Assert(silverCanvas.HasScrollBar(), "Fail : Scrollbar is not displayed on canvas, after having control's size greater then canvas size.");
            });
        }


        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Each test opens its own flow id, so the tests do not depend on one another's
                // page state.
                BasePage flow = this.RunFlow(driver, "ac4702b1-cb14-11e9-97ba-902b34399dbf");

                SilverCanvas silverCanvas = flow.GetComponentByID<SilverCanvas>("3692de08-e91b-4ff7-ace9-e2500df1cdc1");

                // Loading is checked first so that the size and help message reads below run
                // against a rendered canvas.
                FrameworkUnitTestAssertion.Assert(silverCanvas.IsLoaded, "Fail: Vertical Stack is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(silverCanvas.Size.Height == 150, $"Fail: Canvas layout is not loaded in given height. Given height '150', loaded in height '{silverCanvas.Size.Height}'");
                FrameworkUnitTestAssertion.Assert(silverCanvas.Size.Width == 180, $"Fail: Canvas layout is not loaded in given width. Given width '180', loaded in width '{silverCanvas.Size.Width}'");
                // The help text is compared with the shared constant WebTestConstants.HelpMessage,
                // so the flow's configured help message must equal that value.
                FrameworkUnitTestAssertion.Assert(silverCanvas.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched on canvas layout. Expected '{WebTestConstants.HelpMessage}' and actual is '{silverCanvas.HelpMessage}'");
            });
        }


        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                BasePage flow = this.RunFlow(driver, "e6bcdbf3-cb17-11e9-97ba-902b34399dbf");

                SilverTextBox visibleTextBox = flow.GetComponentByID<SilverTextBox>("6f09b857-c24b-46c0-828c-7616b13b3864");
                SilverTextBox enableTextBox = flow.GetComponentByID<SilverTextBox>("e83a5daa-e7cb-4de8-8f23-ae11e6d06c61");
                SilverCanvas visibilityRuleSilverCanvas = flow.GetComponentByID<SilverCanvas>("6d18e99b-5630-4a86-bd96-c7ae845b5ca2");
                SilverButton eventButton = flow.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");

                // These first checks record the state at load: the canvas starts hidden and
                // disabled before any rule input exists.
                FrameworkUnitTestAssertion.Assert(!visibilityRuleSilverCanvas.IsVisible(), "Fail: SilverCanvas control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(visibilityRuleSilverCanvas.IsDisabled(), "Fail: SilverCanvas control is still enable when InitiallyEnable is set to false.");
                FrameworkUnitTestAssertion.Assert(visibleTextBox.IsLoaded, "Fail: Text box is not loaded on the form.");

                // Typing "visible" is meant to satisfy the visibility rule. The waiting variant is
                // used from here on because the state is expected to change after input, while the
                // immediate checks above only cover load-time state.
                visibleTextBox.Text = "visible";
                FrameworkUnitTestAssertion.Assert(visibilityRuleSilverCanvas.IsVisibleWithWait(), "Fail: SilverCanvas control is not visible, even after entering 'visible' text into visibleTextBox. ");
                // Visibility and enablement are checked separately: showing the canvas must not
                // also enable it.
                FrameworkUnitTestAssertion.Assert(visibilityRuleSilverCanvas.IsDisabled(), "Fail: SilverCanvas control get enabled after making SilverCanvas visible.");

                // A second text box drives the enable rule; entering "enable" is expected to turn
                // the canvas on.
                enableTextBox.Text = "enable";
                FrameworkUnitTestAssertion.Assert(visibilityRuleSilverCanvas.IsEnabledWithWait(), "Fail: SilverCanvas control is not enable, even after entering 'enable' text into disableTextBox. ");

                // to enable/disable applied visibility on canvas
                eventButton.Click();
                // The click moves to the next form, and the test waits for the spinner to clear so
                // the lookups below find that form's components.
                flow.WaitUntilSpinnerGone();

                // The canvases on the second form are expected to start disabled or hidden,
                // matching their initial settings.
                SilverCanvas silverCanvas = flow.GetComponentByID<SilverCanvas>("d8209904-c957-44cf-a64f-0ce20c240aef");
                SilverCanvas hiddenSilverCanvas = flow.GetComponentByID<SilverCanvas>("1b0c8127-3699-4bd0-b03d-e66b403c32d3");
                SilverPreviousButton previousButton = flow.GetComponentByID<SilverPreviousButton>("0556fbcf-b592-4630-9c0f-c41a45f03643");

                FrameworkUnitTestAssertion.Assert(!hiddenSilverCanvas.IsVisible(), "Fail: HiddenSilverCanvas control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(silverCanvas.IsDisabled(), "Fail: DisableSilverCanvas control is still enabled when InitiallyEnable is set to false.");

                // back to first form
                previousButton.Click();
                // The previous button returns to the first form. The wait again comes before any
                // lookup on that form.
                flow.WaitUntilSpinnerGone();

                // The components are fetched again after the round trip. The button below has the
                // same id as eventButton, but a new handle is taken so the click targets the form
                // as it is now rendered.
                SilverCheckBox visibilityCheckBox = flow.GetComponentByID<SilverCheckBox>("899aafb6-276e-455f-be4e-efbe8159ecba");
                SilverCheckBox enableCheckBox = flow.GetComponentByID<SilverCheckBox>("ac320566-42fd-4bf0-ae5a-b7baa2320fc0");
                SilverButton eventButton2 = flow.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");

                FrameworkUnitTestAssertion.Assert(visibilityCheckBox.IsLoaded, "Fail: visibleSilverCheckBox control is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(enableCheckBox.IsLoaded, "Fail: EnableSilverCheckBox control is not loaded on form.");

                // Both checkboxes are set to true on the first form. The assertions below expect
                // the second-form canvases to follow these values once the event button is clicked
                // again.
                visibilityCheckBox.Value = true;
                enableCheckBox.Value = true;

                // to enable/disable applied visibility on canvas
                eventButton2.Click();
                flow.WaitUntilSpinnerGone();

                // These ids are the same as silverCanvas and hiddenSilverCanvas above. They are
                // looked up again after the second navigation.
                SilverCanvas silverCanvas2 = flow.GetComponentByID<SilverCanvas>("d8209904-c957-44cf-a64f-0ce20c240aef");
                SilverCanvas hiddenSilverCanvas2 = flow.GetComponentByID<SilverCanvas>("1b0c8127-3699-4bd0-b03d-e66b403c32d3");

                // This mirrors the earlier second-form checks with the opposite expectation: the
                // hidden canvas is now shown and the disabled canvas is now enabled.
                FrameworkUnitTestAssertion.Assert(hiddenSilverCanvas2.IsVisibleWithWait(), "Fail: HiddenSilverCanvas control is not visible, even when we pass value to visibleSilverCheckBox on first form as true.");
                FrameworkUnitTestAssertion.Assert(silverCanvas2.IsEnabledWithWait(), "Fail: DisableSilverCanvas control is not enabled, even when we pass value to EnableSilverCheckBox on first form as true.");
            });
        }

        [Test]
        public void CustomValidationStyleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                BasePage flow = this.RunFlow(driver, "4323d875-cb19-11e9-97ba-902b34399dbf");

                SilverCanvas customErrorCanvas = flow.GetComponentByID<SilverCanvas>("eb8c5a91-226e-4435-b96e-e3b26bb27e05");
                // Each component gets its own provider from the ValidationProvider hook, built
                // from that component's own parameters. This lets a subclass change how validation
                // is read without touching this sequence.
                customErrorCanvas.Validation = this.ValidationProvider(customErrorCanvas.InitializeValidationParam());
                // The name assigned here is passed later as controlName to
                // HasValidationWithMessage, so the expected message is matched against this name.
                customErrorCanvas.Name = "Canvas Fatal";

                SilverCanvas customWarningCanvas = flow.GetComponentByID<SilverCanvas>("770df900-28ff-4a8e-a3d6-4c6d44a77ede");
                customWarningCanvas.Validation = this.ValidationProvider(customWarningCanvas.InitializeValidationParam());
                customWarningCanvas.Name = "Canvas Warning";

                SilverTextBox customErrorTextBox = flow.GetComponentByID<SilverTextBox>("074ce182-8564-47a2-8cd7-59a1d1800426");
                customErrorTextBox.Validation = this.ValidationProvider(customErrorTextBox.InitializeValidationParam());

                SilverTextBox customWarningTextBox = flow.GetComponentByID<SilverTextBox>("bc589555-9e8b-4082-bbc1-6e8fc842e771");
                customWarningTextBox.Validation = this.ValidationProvider(customWarningTextBox.InitializeValidationParam());

                SilverEventButton customErrorEventButton = flow.GetComponentByID<SilverEventButton>("f9208b39-2a57-4fb8-ab45-bf5cd0828b56");
                customErrorEventButton.Validation = this.ValidationProvider(customErrorEventButton.InitializeValidationParam());

                SilverEventButton customWarningEventButton = flow.GetComponentByID<SilverEventButton>("4769cee2-f6fc-4a9a-8997-f9bee06914c2");
                customWarningEventButton.Validation = this.ValidationProvider(customWarningEventButton.InitializeValidationParam());

                // The baseline is that no validation is shown on the canvas before anything is
                // clicked.
                FrameworkUnitTestAssertion.Assert(customErrorCanvas.HasNoValidations(), "Fail: On load, expected no validation on canvas layout.");

                customErrorEventButton.Click();
                // Clicking while the text box is empty breaks the fatal rule. The message must
                // appear on the canvas, while the text box and the button stay free of
                // validations, which shows the rule is reported on the layout.
                FrameworkUnitTestAssertion.Assert(customErrorCanvas.HasValidationWithMessage("Fatal Validation Rule Broken: Textbox value should contain admin.", controlName: customErrorCanvas.Name), "Fail: Canvas layout does not has expected validation message.");
                FrameworkUnitTestAssertion.Assert(!customErrorTextBox.HasValidations(), "Fail: After clicking on event button, expected no validation on textbox, but validation is shown.");
                FrameworkUnitTestAssertion.Assert(!customErrorEventButton.HasValidations(), "Fail: After clicking on event button, expected no validation on event button, but validation is shown.");

                // Entering "admin" satisfies the rule. The second click re-runs validation, and
                // the canvas must then clear every message.
                customErrorTextBox.Text = "admin";
                customErrorEventButton.Click();
                FrameworkUnitTestAssertion.Assert(customErrorCanvas.WaitUntilAllValidationsGone(), "Fail: After entering 'admin' into textbox and clicking on event button, validation is still displayed on canvas layout.");

                // The same sequence is repeated for the warning-level rule, using its own canvas,
                // text box and button.
                FrameworkUnitTestAssertion.Assert(customWarningCanvas.HasNoValidations(), "Fail: On load, expected no validation on canvas layout.");

                customWarningEventButton.Click();
                FrameworkUnitTestAssertion.Assert(customWarningCanvas.HasValidationWithMessage("Warning Validation Rule Broken: Textbox value should contain admin.", controlName: customWarningCanvas.Name), "Fail: Canvas layout does not has expected validation message.");
                FrameworkUnitTestAssertion.Assert(!customWarningTextBox.HasValidations(), "Fail: After clicking on event button, expected no validation on textbox, but validation is shown.");
                FrameworkUnitTestAssertion.Assert(!customWarningEventButton.HasValidations(), "Fail: After clicking on event button, expected no validation on event button, but validation is shown.");
                customWarningTextBox.Text = "admin";
                customWarningEventButton.Click();
                FrameworkUnitTestAssertion.Assert(customWarningCanvas.WaitUntilAllValidationsGone(), "Fail: After entering 'admin' into textbox and clicking on event button, validation is still displayed on canvas layout.");
            });
        }

        [Test]
        public void DisplayAttributeTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The flow is held as the BasePage that RunFlow returns, so only BasePage members
                // are used on it.
                var flow = RunFlow(driver, "2f7960b7-cb1f-11e9-97ba-902b34399dbf");

                // Each canvas below shows one display setting, and each is checked only for the
                // properties tied to that setting.
                SilverCanvas cssClassCanvas = flow.GetComponentByID<SilverCanvas>("dea9a78d-6cc9-42d1-921c-4df0f187525f");
                SilverCanvas borderCanvas = flow.GetComponentByID<SilverCanvas>("28e7dc4a-773e-4a6d-b874-de689ff2e4bf");
                SilverCanvas transparentCanvas = flow.GetComponentByID<SilverCanvas>("2725af2e-fcef-4b2a-8561-ef7d206cf558");
                SilverCanvas backgroundColorCanvas = flow.GetComponentByID<SilverCanvas>("f1f36c28-7670-4906-ad6c-1297a7f2b3ad");
                SilverCanvas backgroundImageRightBottomAlignedCanvas = flow.GetComponentByID<SilverCanvas>("162971af-c21d-4008-8170-b312a92c0383");
                SilverCanvas backgroundImageLeftCenterAlignedCanvas = flow.GetComponentByID<SilverCanvas>("f0d69e19-acf4-4bf9-8b3a-2dce8a1fcb4f");
                SilverCanvas backgroundImageCenterTopAlignedCanvas = flow.GetComponentByID<SilverCanvas>("c16d6e71-e270-4a53-ade4-02a0b1468796");
                SilverCanvas stretchBackgroundImageCanvas = flow.GetComponentByID<SilverCanvas>("95550af3-13b4-4cd4-9f0d-9182bee97750");

                // These four properties come from a CSS class rather than from per-control
                // settings. Colours are given in rgba notation, with the alpha written as each
                // expectation states.
                cssClassCanvas.AssertCssStyle("background-color", "rgba(128, 0, 128, 1)", $"Fail: Expected background-color is not applied on canvas layout via CSS class.");
                cssClassCanvas.AssertCssStyle("border-style", "solid", $"Fail: Expected border-style is not applied on canvas layout via CSS class.");
                cssClassCanvas.AssertCssStyle("border-color", "rgba(0, 128, 0, 255)", $"Fail: Expected border-color is not applied on canvas layout via CSS class.");
                cssClassCanvas.AssertCssStyle("border-width", "2px", $"Fail: Expected border-width is not applied on canvas layout via CSS class.");

                // The border canvas is checked for width, colour and corner radius, where the
                // corner radius appears as border-radius.
                borderCanvas.AssertCssStyle("border-width", "2px", "Fail: Given border width is not applied on canvas layout.");
                borderCanvas.AssertCssStyle("border-color", "rgba(0, 176, 240, 255)", "Fail: Given border color is not applied on canvas layout.");
                borderCanvas.AssertCssStyle("border-radius", "20px", "Fail: Given corner radius is not applied on canvas layout.");
                // Transparency is expressed as white with an alpha of 0.
                transparentCanvas.AssertCssStyle("background-color", "rgba(255, 255, 255, 0)", "Fail: Expected transparent background is not applied on canvas layout.");
                backgroundColorCanvas.AssertCssStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Given background color is not applied on canvas layout.");

                // Each aligned-image canvas is checked on both axes: right with bottom here, left
                // with middle next, then center with top.
                backgroundImageRightBottomAlignedCanvas.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Right, "Fail: Given background image is not horizontally aligned to given alignment.");
                backgroundImageRightBottomAlignedCanvas.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Bottom, "Fail: Given background image is not vertically aligned to given alignment.");

                backgroundImageLeftCenterAlignedCanvas.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Left, "Fail: Given background image is not horizontally aligned to given alignment.");
                backgroundImageLeftCenterAlignedCanvas.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Middle, "Fail: Given background image is not vertically aligned to given alignment.");

                backgroundImageCenterTopAlignedCanvas.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Center, "Fail: Given background image is not horizontally aligned to given alignment.");
                backgroundImageCenterTopAlignedCanvas.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Top, "Fail: Given background image is not vertically aligned to given alignment.");

                // The stretched image uses its own helper instead of the alignment checks above.
                FrameworkUnitTestAssertion.Assert(stretchBackgroundImageCanvas.IsBackgroundImageStretched(), "Fail: Given background image is not stretched.");
            });
        }
    }
}
