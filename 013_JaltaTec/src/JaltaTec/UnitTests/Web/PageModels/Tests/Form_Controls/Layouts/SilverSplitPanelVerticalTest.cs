/*
 * Runs browser UI tests against a vertical split panel layout. Each test opens a flow by ID
 * through RunFlow, looks up controls on the rendered page by fixed component IDs, drives some of
 * them and asserts size, visibility, enabled state, validation messages or CSS display attributes.
 * Every test body runs inside WebTestRunner.RunTest, which supplies the RemoteWebDriver the page
 * objects are built on. RunFlow and ValidationProvider are virtual, so a derived fixture can swap
 * the page type or the validation provider and reuse every test unchanged. The class holds no
 * fields, so tests share no state and each one starts its own flow.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Validation;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Layouts
{
    [FrameworkUnitTestCategoryAttribute("Form Controls", "Form Layouts")]
    [TestFixture]
    public class SilverSplitPanelVerticalTest : BaseUnitTest
    {
        /// <summary>
        /// Every test calls this first and does all component lookups through the BasePage it
        /// returns. Being virtual, an override can return another BasePage subtype for the same
        /// driver and flow ID without touching the test bodies.
        /// </summary>
        protected virtual BasePage RunFlow(RemoteWebDriver driver, String id) => new RunFlowPage(driver, id);


        /// <summary>
        /// Returns a factory rather than a provider. Each call wraps the given ValidationParameters
        /// in a new ValidationProvider, so every control in CustomValidationStyleTest ends up with
        /// its own provider built from its own parameters.
        /// </summary>
        protected virtual Func<ValidationParameters, IValidationProvider> ValidationProvider
        {
            get => validationParam => new ValidationProvider(validationParam);
        }

        /// <summary>
        /// Checks three panel variants on one form: a fixed-size panel, one with infinite width and
        /// one with infinite height. It also checks the heights of two fixed-height buttons placed
        /// inside panels and the help message on the fixed-size panel.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                BasePage page = RunFlow(driver, "bf60cd04-cee0-11e9-97bd-902b34399dbf");
                // This is the only test that waits for the portal spinner straight after opening
                // its flow, so every lookup and size read below follows that wait.
                page.WaitForPortalSpinner();

                SilverSplitPanelVertical control = page.GetComponentByID<SilverSplitPanelVertical>("d4bea13b-037a-454b-9f47-8ec2153b2e41");
                SilverSplitPanelVertical controlWithInfiniteWidth = page.GetComponentByID<SilverSplitPanelVertical>("30367980-eefb-46e2-923d-3eebeabc5b00");
                SilverSplitPanelVertical controlWithInfiniteHeight = page.GetComponentByID<SilverSplitPanelVertical>("d58e292c-7da3-4f80-ba63-04e770805767");

                SilverButton buttonWithHeightFixed = page.GetComponentByID<SilverButton>("55f4e83a-f9a8-4b6c-a04f-2c2e59e0fc47");
                SilverCloseButton closeButtonWithHeightFixed = page.GetComponentByID<SilverCloseButton>("4758430a-27a4-4f02-92bf-800e4bb01bac");

                FrameworkUnitTestAssertion.Assert(control.IsLoaded, "Fail: verticalSplitPanelWithFixedSize is not loaded on the form.");
                // Height and width are compared by exact equality, so a render that is off by a
                // single pixel from 150 by 180 fails the test.
                FrameworkUnitTestAssertion.Assert(control.Size.Height == 150, $"Fail: VerticalSplitPanel layout is not loaded in given height. Given height '150', loaded in height '{control.Size.Height}'");
                FrameworkUnitTestAssertion.Assert(control.Size.Width == 180, $"Fail: VerticalSplitPanel layout is not loaded in given width. Given width '180', loaded in width '{control.Size.Width}'");

                // Each variant is checked against its own expected panel size: 50 for the
                // fixed-size panel, 20 for infinite width and 60 for infinite height. How the size
                // is measured and compared is left to AssertPanelSize.
                control.AssertPanelSize(50);
                controlWithInfiniteWidth.AssertPanelSize(20);
                controlWithInfiniteHeight.AssertPanelSize(60);

                // The two buttons cover opposite cases named in the messages. With the control's
                // fixed height greater than the panel's height, the button is expected at 39. With
                // the fixed height less than the panel's, the close button is expected at 50.
                FrameworkUnitTestAssertion.Assert(buttonWithHeightFixed.Size.Height == 39, $"Fail: Height of button is not matching with expected height, when control's Fixed Height is greater than panels's height. Expected '39' but getting '{buttonWithHeightFixed.Size.Height}'.");
                FrameworkUnitTestAssertion.Assert(closeButtonWithHeightFixed.Size.Height == 50, $"Fail: Height of close button is not matching with expected height, when control's Fixed Height is less than panels's height. Expected '50' but getting '{closeButtonWithHeightFixed.Size.Height}'.");
                // This is a plain string equality against the shared WebTestConstants.HelpMessage,
                // so any difference in case or whitespace fails.
                FrameworkUnitTestAssertion.Assert(control.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched on Vertical SplitPanel container. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + control.HelpMessage + "'");
            });
        }

        /// <summary>
        /// Verifies that each cell of a split panel reports the same size as the control placed in
        /// it: a label in the top cell and a text area in the bottom cell.
        /// </summary>
        [Test]
        public void ControlsSizeTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                BasePage page = RunFlow(driver, "02ecb39d-13ff-11e9-b150-e0d55e9239a6");

                SilverSplitPanelVertical control = page.GetComponentByID<SilverSplitPanelVertical>("a374ab1f-d601-430b-9c30-fdcb0ae141a8");
                SilverLabel topLabel = page.GetComponentByID<SilverLabel>("2667106c-ca62-4cf2-bff2-aa5867974446");
                SilverTextArea bottomTextArea = page.GetComponentByID<SilverTextArea>("59d42dd8-8ac4-409b-b3b9-0da343799a61");

                FrameworkUnitTestAssertion.Assert(control.IsLoaded, "Fail: Split Panel Vertical is not loaded on the form.");
                // Both sides of the comparison are read from the rendered page. The child's Size
                // is passed in as the expected value for the named cell.
                control.AssertControlSize(VerticalCell.Top, topLabel.Size);
                control.AssertControlSize(VerticalCell.Bottom, bottomTextArea.Size);
            });
        }

        /// <summary>
        /// Walks visibility and enable rules across three stages. On the first form, typing into
        /// text boxes shows and then enables a panel. The set-value button moves to a second form
        /// whose panels start hidden or disabled. After going back, ticking two check boxes and
        /// moving forward again must leave those second-form panels visible and enabled.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                BasePage page = RunFlow(driver, "bf60ccfb-cee0-11e9-97bd-902b34399dbf");
                #region First form

                SilverTextBox visibleTextBox = page.GetComponentByID<SilverTextBox>("6f09b857-c24b-46c0-828c-7616b13b3864");
                SilverTextBox disableTextBox = page.GetComponentByID<SilverTextBox>("e83a5daa-e7cb-4de8-8f23-ae11e6d06c61");

                SilverSplitPanelVertical visibleVerticalSplitPanelWithVisibilityRule = page.GetComponentByID<SilverSplitPanelVertical>("6dd6c7e5-fae2-4e19-9b58-9e7f90b19e44");
                SilverSplitPanelVertical disableVerticalSplitPanelWithVisibilityRule = page.GetComponentByID<SilverSplitPanelVertical>("b139ba97-64c1-44e4-8c01-c0d973233bea");

                SilverButton setValueButton = page.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");

                // These on-load checks use the plain IsVisible and IsDisabled, while every check
                // made after an input uses the WithWait variants.
                FrameworkUnitTestAssertion.Assert(!visibleVerticalSplitPanelWithVisibilityRule.IsVisible(), "Fail: verticalSplitPanel control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(visibleVerticalSplitPanelWithVisibilityRule.IsDisabled(), "Fail: verticalSplitPanel control is still enable when InitiallyEnable is set to false.");

                FrameworkUnitTestAssertion.Assert(disableVerticalSplitPanelWithVisibilityRule.IsDisabled(), "VerticalSplitPanel control is still enable when Initially Enable is set to false.");

                FrameworkUnitTestAssertion.Assert(visibleTextBox.IsLoaded, "Fail: visibleTextBox control is not loaded on the form.");
                // Entering "visible" is the input the visibility rule reacts to. The next
                // assertion waits for the panel to appear rather than reading its state once.
                visibleTextBox.Text = "visible";

                FrameworkUnitTestAssertion.Assert(visibleVerticalSplitPanelWithVisibilityRule.IsVisibleWithWait(), "Fail: verticalSplitPanel control is not visible, even after entering 'visible' text into visibleTextBox. ");
                // Visibility and enablement are checked separately. Showing the panel must not
                // also enable it, so it has to still be disabled here.
                FrameworkUnitTestAssertion.Assert(visibleVerticalSplitPanelWithVisibilityRule.IsDisabled(), "Fail: verticalSplitPanel control get enabled after making verticalSplitPanel visible.");

                // The text entered into disableTextBox is checked against the same panel that was
                // just made visible. After "enable" it is expected to become enabled.
                disableTextBox.Text = "enable";
                FrameworkUnitTestAssertion.Assert(visibleVerticalSplitPanelWithVisibilityRule.IsEnabledWithWait(), "Fail: verticalSplitPanel control is not enable, even after entering 'enable' text into disableTextBox. ");

                #endregion

                #region Second form visibility rule

                // Clicking set-value and waiting for the spinner moves to the second form. The
                // second-form panels are looked up only after this wait.
                setValueButton.Click();
                page.WaitUntilSpinnerGone();

                SilverSplitPanelVertical visibleVerticalSplitPanelWithVisibilityRuleSecondForm = page.GetComponentByID<SilverSplitPanelVertical>("8ce52863-cae6-4063-b8b8-576e15352808");
                SilverSplitPanelVertical disableVerticalSplitPanelWithVisibilityRuleSecondForm = page.GetComponentByID<SilverSplitPanelVertical>("1e586859-c2e4-4668-99a0-5599daed535c");

                SilverPreviousButton previousButton = page.GetComponentByID<SilverPreviousButton>("0556fbcf-b592-4630-9c0f-c41a45f03643");

                // The second form is reached here without the check box values set below. In that
                // state, one panel must be hidden and the other disabled.
                FrameworkUnitTestAssertion.Assert(!disableVerticalSplitPanelWithVisibilityRuleSecondForm.IsVisible(), "Fail: HiddenVerticalSplitPanel control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(visibleVerticalSplitPanelWithVisibilityRuleSecondForm.IsDisabled(), "Fail: DisableVerticalSplitPanel control is still enabled when InitiallyEnable is set to false.");

                // Returns to the first form so the check boxes can be set before moving forward
                // again.
                previousButton.Click();
                page.WaitUntilSpinnerGone();

                #endregion

                #region Third form visibility rule

                SilverCheckBox visibleSilverCheckBox = page.GetComponentByID<SilverCheckBox>("899aafb6-276e-455f-be4e-efbe8159ecba");
                SilverCheckBox enableSilverCheckBox = page.GetComponentByID<SilverCheckBox>("ac320566-42fd-4bf0-ae5a-b7baa2320fc0");

                // The button is looked up again after going back rather than reusing the reference
                // obtained before the two navigations.
                setValueButton = page.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");

                FrameworkUnitTestAssertion.Assert(visibleSilverCheckBox.IsLoaded, "Fail: visibleSilverCheckBox control is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(enableSilverCheckBox.IsLoaded, "Fail: EnableSilverCheckBox control is not loaded on form.");

                // Both check boxes are set to true before the click. The assertion messages treat
                // these values as what the second-form rules react to.
                visibleSilverCheckBox.Value = true;
                enableSilverCheckBox.Value = true;

                setValueButton.Click();
                page.WaitUntilSpinnerGone();

                // Both panels are looked up again after the second navigation, and each is then
                // checked with a wait: one must now be visible and the other enabled.
                visibleVerticalSplitPanelWithVisibilityRuleSecondForm = page.GetComponentByID<SilverSplitPanelVertical>("8ce52863-cae6-4063-b8b8-576e15352808");
                disableVerticalSplitPanelWithVisibilityRuleSecondForm = page.GetComponentByID<SilverSplitPanelVertical>("1e586859-c2e4-4668-99a0-5599daed535c");

                FrameworkUnitTestAssertion.Assert(disableVerticalSplitPanelWithVisibilityRuleSecondForm.IsVisibleWithWait(), "Fail: HiddenVerticalSplitPanel control is not visible, even when we pass value to visibleSilverCheckBox on first form as true.");
                FrameworkUnitTestAssertion.Assert(visibleVerticalSplitPanelWithVisibilityRuleSecondForm.IsEnabledWithWait(), "Fail: DisableVerticalSplitPanel control is not enabled, even when we pass value to EnableSilverCheckBox on first form as true.");

                #endregion
            });
        }

        /// <summary>
        /// Runs the same sequence for a fatal rule and a warning rule, each with its own panel,
        /// text box and event button. On load the panel shows no validation. Clicking the event
        /// button puts the broken-rule message on the panel only. Typing "admin" and clicking again
        /// clears it.
        /// </summary>
        [Test]
        public void CustomValidationStyleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                BasePage page = RunFlow(driver, "bf60cd07-cee0-11e9-97bd-902b34399dbf");

                #region FATAL and WARNING message verification

                SilverSplitPanelVertical splitPanelLayoutFatal = page.GetComponentByID<SilverSplitPanelVertical>("f5715bde-ed4c-4c24-83bb-03c73618a87b");
                // Every control that is later asked about validations is given a provider built
                // from its own InitializeValidationParam result. This is the panel here, and the
                // text box and event button below.
                splitPanelLayoutFatal.Validation = ValidationProvider(splitPanelLayoutFatal.InitializeValidationParam());
                // The name set here is passed back as the third argument of
                // HasValidationWithMessage, so it has to stay in step with the lookup below.
                splitPanelLayoutFatal.Name = "SplitPanelVertical Fatal";

                SilverSplitPanelVertical splitPanelLayoutWarning = page.GetComponentByID<SilverSplitPanelVertical>("7083cc28-fa97-4920-96ab-8ca8fdce1ad8");
                splitPanelLayoutWarning.Validation = ValidationProvider(splitPanelLayoutWarning.InitializeValidationParam());
                splitPanelLayoutWarning.Name = "SplitPanelVertical Warning";

                SilverTextBox fatalValidationTextBox = page.GetComponentByID<SilverTextBox>("074ce182-8564-47a2-8cd7-59a1d1800426");
                fatalValidationTextBox.Validation = ValidationProvider(fatalValidationTextBox.InitializeValidationParam());

                SilverTextBox warningValidationTextBox = page.GetComponentByID<SilverTextBox>("bc589555-9e8b-4082-bbc1-6e8fc842e771");
                warningValidationTextBox.Validation = ValidationProvider(warningValidationTextBox.InitializeValidationParam());

                SilverEventButton fatalEventButton = page.GetComponentByID<SilverEventButton>("f9208b39-2a57-4fb8-ab45-bf5cd0828b56");
                fatalEventButton.Validation = ValidationProvider(fatalEventButton.InitializeValidationParam());

                SilverEventButton warningEventButton = page.GetComponentByID<SilverEventButton>("4769cee2-f6fc-4a9a-8997-f9bee06914c2");
                warningEventButton.Validation = ValidationProvider(warningEventButton.InitializeValidationParam());

                // The no-validation state is asserted before any click, so the message checked
                // next can only come from the event button.
                FrameworkUnitTestAssertion.Assert(splitPanelLayoutFatal.HasNoValidations(), "Fail: On load, expected no validation on verticalSplitPanel layout.");

                // The first click happens with the text box still in its initial state. The
                // message asserted below says the value should contain "admin".
                fatalEventButton.Click();
                FrameworkUnitTestAssertion.Assert(splitPanelLayoutFatal.HasValidationWithMessage("Fatal Validation Rule Broken: Textbox value should contain admin.", null, splitPanelLayoutFatal.Name), "Fail: VerticalSplitPanel layout does not has expected validation message.");

                // The broken rule has to show on the panel alone. The text box that holds the
                // value and the button that raised the event must both report none.
                FrameworkUnitTestAssertion.Assert(!fatalValidationTextBox.HasValidations(), "Fail: After clicking on event button, expected no validation on textbox, but validation is shown.");
                FrameworkUnitTestAssertion.Assert(!fatalEventButton.HasValidations(), "Fail: After clicking on event button, expected no validation on event button, but validation is shown.");

                // "admin" satisfies the rule. WaitUntilAllValidationsGone returns a bool that is
                // asserted, so a message that stays on the panel fails the test rather than
                // hanging it.
                fatalValidationTextBox.Text = "admin";
                fatalEventButton.Click();
                FrameworkUnitTestAssertion.Assert(splitPanelLayoutFatal.WaitUntilAllValidationsGone(), "Fail: After entering 'admin' into textbox and clicking on event button, validation is still displayed on verticalSplitPanel layout.");

                // The warning half repeats the fatal sequence step for step, using its own
                // controls and message text.
                FrameworkUnitTestAssertion.Assert(splitPanelLayoutWarning.HasNoValidations(), "Fail: On load, expected no validation on verticalSplitPanel layout.");

                warningEventButton.Click();
                FrameworkUnitTestAssertion.Assert(splitPanelLayoutWarning.HasValidationWithMessage("Warning Validation Rule Broken: Textbox value should contain admin.", null, splitPanelLayoutWarning.Name), "Fail: VerticalSplitPanel layout does not has expected validation message.");

                FrameworkUnitTestAssertion.Assert(!warningValidationTextBox.HasValidations(), "Fail: After clicking on event button, expected no validation on textbox, but validation is shown.");
                FrameworkUnitTestAssertion.Assert(!warningEventButton.HasValidations(), "Fail: After clicking on event button, expected no validation on event button, but validation is shown.");

                warningValidationTextBox.Text = "admin";
                warningEventButton.Click();
                FrameworkUnitTestAssertion.Assert(splitPanelLayoutWarning.WaitUntilAllValidationsGone(), "Fail: After entering 'admin' into textbox and clicking on event button, validation is still displayed on verticalSplitPanel layout.");

                #endregion
            });
        }

        /// <summary>
        /// Checks display attributes as CSS on split panels styled in different ways: a CSS class,
        /// border settings, a transparent and a set background colour, three background-image
        /// alignments and a stretched image.
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                BasePage page = RunFlow(driver, "bf60cd01-cee0-11e9-97bd-902b34399dbf");

                SilverSplitPanelVertical verticalSplitpaneWithCssStyling = page.GetComponentByID<SilverSplitPanelVertical>("06b9681e-51c5-4430-b670-eb8581e72de9");
                SilverSplitPanelVertical verticalSplitpaneWithCssBorderStyling = page.GetComponentByID<SilverSplitPanelVertical>("a450a3a1-13bd-4c4b-8973-d8036e4c46c3");

                SilverSplitPanelVertical verticalSplitpaneWithTransparentBackground = page.GetComponentByID<SilverSplitPanelVertical>("f69885c1-146f-4b88-a0a2-62587ca97906");
                SilverSplitPanelVertical verticalSplitpaneWithGivenBgColor = page.GetComponentByID<SilverSplitPanelVertical>("bfbd435f-40e5-4d5f-affd-df72fb90a360");

                SilverSplitPanelVertical verticalSplitpaneWithLeftTopAlignedBgImg = page.GetComponentByID<SilverSplitPanelVertical>("1eddaa78-18d0-4250-8e34-9b667e38aa86");
                SilverSplitPanelVertical verticalSplitpaneWithRightCenterAlignedBgImg = page.GetComponentByID<SilverSplitPanelVertical>("b7ecb4f0-eae3-468b-8348-0c0dd9b99cc0");
                SilverSplitPanelVertical verticalSplitpaneWithCenterBottomAlignedBgImg = page.GetComponentByID<SilverSplitPanelVertical>("fa9ca2b2-f503-4f76-8cda-2b3fe58e3eae");

                SilverSplitPanelVertical verticalSplitpaneWithStretchedBgImg = page.GetComponentByID<SilverSplitPanelVertical>("a4403de6-a313-47f4-9d94-5c6291c495da");

                // AssertCssStyle takes the CSS property name, the expected value string and a
                // failure message. Expected values are exact strings, so the colour format, its
                // spacing and its alpha value all have to match what the page reports.
                verticalSplitpaneWithCssStyling.AssertCssStyle("background-color", "rgba(128, 0, 128, 1)", "Fail: Expected background-color is not applied on SilverSplitPanelVertical layout via CSS class.");
                verticalSplitpaneWithCssStyling.AssertCssStyle("border-style", "solid", "Fail: Expected border-style is not applied on verticalSplitPanel layout via CSS class.");
                verticalSplitpaneWithCssStyling.AssertCssStyle("border-color", "rgba(0, 128, 0, 255)", "Fail: Expected border-color is not applied on verticalSplitPanel layout via CSS class.");
                verticalSplitpaneWithCssStyling.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on verticalSplitPanel layout via CSS class.");

                // This panel's border comes from its own border settings rather than a CSS class.
                // Width, colour and corner radius are each checked as a separate property.
                verticalSplitpaneWithCssBorderStyling.AssertCssStyle("border-width", "2px", "Fail: Given border width is not applied on verticalSplitPanel layout.");
                verticalSplitpaneWithCssBorderStyling.AssertCssStyle("border-color", "rgba(128, 202, 255, 255)", "Fail: Given border color is not applied on verticalSplitPanel layout.");
                verticalSplitpaneWithCssBorderStyling.AssertCssStyle("border-radius", "20px", "Fail: Given corner radius is not applied on verticalSplitPanel layout.");

                // A transparent background is expected as white with zero alpha rather than as the
                // keyword.
                verticalSplitpaneWithTransparentBackground.AssertCssStyle("background-color", "rgba(255, 255, 255, 0)", "Fail: Expected transparent background is not applied on verticalSplitPanel layout.");
                verticalSplitpaneWithGivenBgColor.AssertCssStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Given background color is not applied on verticalSplitPanel layout.");

                // Horizontal and vertical image alignment are asserted separately, using the
                // design enums. The three panels cover Left with Top, Right with Middle, and
                // Center with Bottom.
                verticalSplitpaneWithLeftTopAlignedBgImg.AssertHorizontalAlignedBackgroundImage(TorveNor.Design.Properties.LabelAlignment.Left, "Fail: Given background image is not vertically aligned to given alignment.");
                verticalSplitpaneWithLeftTopAlignedBgImg.AssertVerticalAlignedBackgroundImage(TorveNor.Design.Properties.LabelVerticalAlignment.Top, "Fail: Given background image is not vertically aligned to given alignment.");

                verticalSplitpaneWithRightCenterAlignedBgImg.AssertHorizontalAlignedBackgroundImage(TorveNor.Design.Properties.LabelAlignment.Right, "Fail: Given background image is not vertically aligned to given alignment.");
                verticalSplitpaneWithRightCenterAlignedBgImg.AssertVerticalAlignedBackgroundImage(TorveNor.Design.Properties.LabelVerticalAlignment.Middle, "Fail: Given background image is not vertically aligned to given alignment.");

                verticalSplitpaneWithCenterBottomAlignedBgImg.AssertHorizontalAlignedBackgroundImage(TorveNor.Design.Properties.LabelAlignment.Center, "Fail: Given background image is not vertically aligned to given alignment.");
                verticalSplitpaneWithCenterBottomAlignedBgImg.AssertVerticalAlignedBackgroundImage(TorveNor.Design.Properties.LabelVerticalAlignment.Bottom, "Fail: Given background image is not vertically aligned to given alignment.");

                // Stretching is checked as a yes-or-no result instead of a CSS value string.
                FrameworkUnitTestAssertion.Assert(verticalSplitpaneWithStretchedBgImg.IsBackgroundImageStretched(), "Fail: Given background image is not stretched.");
            });
        }

    }
}
