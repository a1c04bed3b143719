/*
 * Selenium-driven UI tests for the scroll box layout control, run through the test framework's
 * category and fixture attributes. Each test hands a lambda to WebTestRunner.RunTest, which
 * supplies a RemoteWebDriver. The lambda opens a flow through RunFlow using a flow identifier,
 * looks up page-model components by their ID strings, drives them (typing, clicking, ticking) and
 * checks the outcome with FrameworkUnitTestAssertion. RunFlow and ValidationProvider are virtual,
 * so a derived fixture can substitute its own page type or validation provider; only
 * CustomValidationStyleTest uses ValidationProvider. Every test starts its own flow rather than
 * sharing page state with another test.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Validation;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using Welnotec.Components;
using TorveNor.Design.Properties;
using SilverButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverButton;
using SilverCheckBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverCheckBox;
using SilverLabel = JaltaTec.UnitTests.Web.PageModels.Controls.SilverLabel;
using SilverPreviousButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverPreviousButton;
using SilverTextBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverTextBox;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Layouts
{
    /// <summary>
    /// Contains test case related to SilverScrollBox.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Layouts")]
    [TestFixture]
    public class SilverScrollBoxTest : BaseUnitTest
    {
        /// <summary>
        /// Runs the specified flow.
        /// </summary>
        /// <param name="driver"> The driver. </param>
        /// <param name="id"> The identifier. </param>
        /// <returns> </returns>
        protected virtual BasePage RunFlow(RemoteWebDriver driver, string id) => new RunFlowPage(driver, id);

        /// <summary>
        /// Validation provider.
        /// </summary>
        /// <value>
        /// The validation provider.
        /// </value>
        protected virtual Func<ValidationParameters, IValidationProvider> ValidationProvider => (ValidationParameters validationParam) => new ValidationProvider(validationParam);

        /// <summary>
        /// Executes the basic test.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // The whole test body runs inside this callback, with the driver the runner passes in;
            // nothing is fetched outside it.
            WebTestRunner.RunTest((driver) =>
            {
                // RunFlow is virtual, so a subclass can return a different BasePage for this flow
                // ID without changing the test body.
                BasePage runFlow = RunFlow(driver, "18526725-cf16-11e9-97bd-902b34399dbf");

                // All components are resolved up front by their ID strings within the flow opened
                // above; the lookups depend on that flow having loaded.
                SilverScrollBox scrollPanel = runFlow.GetComponentByID<SilverScrollBox>("947a952a-e8b1-499d-b09d-13441d23028f");
                SilverScrollBox scrollableBox = runFlow.GetComponentByID<SilverScrollBox>("bf39105a-d517-43d5-8393-e87a3eae8b8b");
                SilverScrollBox scrollPanelWithFixedSize = runFlow.GetComponentByID<SilverScrollBox>("3a6f3166-5496-40a2-96d6-2f8466617584");
                SilverButton button = runFlow.GetComponentByID<SilverButton>("d55f020a-7d7e-4a15-8eca-396dad65f5ac");
                SilverCloseButton buttonsInsideScrollPanel = runFlow.GetComponentByID<SilverCloseButton>("4758430a-27a4-4f02-92bf-800e4bb01bac");

                //Validate scrollPanel with its original size 
                FrameworkUnitTestAssertion.Assert(scrollPanel.IsLoaded, $"Fail: scrollPanelWithFixedSize is not loaded on the form.");
                // Height and width are compared with == against the sizes named as "given" in the
                // failure messages, 150 high by 180 wide, so any rendered difference fails.
                FrameworkUnitTestAssertion.Assert(scrollPanel.Size.Height == 150, $"Fail: scrollPanel layout is not loaded in given height. Given height '150', loaded in height '{scrollPanel.Size.Height}'");
                FrameworkUnitTestAssertion.Assert(scrollPanel.Size.Width == 180, $"Fail: scrollPanel layout is not loaded in given width. Given width '180', loaded in width '{scrollPanel.Size.Width}'");

                //Validate size of control on scrollPanel container
                FrameworkUnitTestAssertion.Assert(buttonsInsideScrollPanel.Size.Width == 200, $"Fail: CloseButtons is not loaded in given width, when control's Fixed width is greater than scrollPanel layout's width. Expected '200' but getting '{buttonsInsideScrollPanel.Size.Width}'.");
                // The close button is expected at 200 wide by 220 high, larger than the 180 by 150
                // panel in both directions, which is the overflow case the following scrollbar
                // check relies on.
                FrameworkUnitTestAssertion.Assert(buttonsInsideScrollPanel.Size.Height == 220, $"Fail: CloseButtons is not loaded in given height, when control's Fixed height is greater than scrollPanel layout's height. Expected '220' but getting '{buttonsInsideScrollPanel.Size.Height}'.");
                // The scrollbar check is made on scrollableBox, a separate scroll box from
                // scrollPanel, and expects HasScrollBar to report true.
                FrameworkUnitTestAssertion.Assert(scrollableBox.HasScrollBar(), "Fail : Scrollbar is not displayed when control's size is greater than scrollPanel layout.");
                // The plain button must keep exactly 100 by 50; unlike the close button, it fits
                // within the 180 by 150 panel in both directions.
                FrameworkUnitTestAssertion.Assert(button.Size.Width == 100, $"Fail: Button is not loaded in given width, when control's Fixed width is greater than scrollPanel layout's width. Expected '100' but getting '{button.Size.Width}'.");
                FrameworkUnitTestAssertion.Assert(button.Size.Height == 50, $"Fail: Button is not loaded in given height, when control's Fixed height is greater than scrollPanel layout's height. Expected '50' but getting '{button.Size.Height}'.");

                // The help text is compared by string equality against the shared constant
                // WebTestConstants.HelpMessage, so the rendered text must match it exactly.
                FrameworkUnitTestAssertion.Assert(scrollPanel.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched on scroll panel container. Expected '{WebTestConstants.HelpMessage}' and actual is '{scrollPanel.HelpMessage}'");
            });
        }
        /// <summary>
        /// Controls the size test.
        /// </summary>
        [Test]
        public void ControlsSizeTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // This test uses its own flow, separate from the one in BasicTest.
                BasePage runFlow = RunFlow(driver, "02ecb39d-13ff-11e9-b150-e0d55e9239a6");

                SilverScrollBox scrollBox = runFlow.GetComponentByID<SilverScrollBox>("9efcc952-30a2-4621-9c3d-ab392d6e2e1d");
                // The scroll box must load before the label inside it is measured.
                FrameworkUnitTestAssertion.Assert(scrollBox.IsLoaded, $"Fail: scrollBox is not loaded on the form.");
                
                SilverLabel label = runFlow.GetComponentByID<SilverLabel>("2fe842c4-7395-4600-bf96-cef24b11e14b");
                
                //Validate allocated size of control.
                FrameworkUnitTestAssertion.Assert(label.IsLoaded, $"Fail: labelOnScrollBox is not loaded on the form.");
                // The label must render at exactly 70 high and 300 wide; the test does not check
                // how those figures relate to the scroll box's own size.
                FrameworkUnitTestAssertion.Assert(label.Size.Height ==70, $"Fail : Label on scrollBox does not rendered in given height, Expected '70' and Getting '{label.Size.Height}'.");
                FrameworkUnitTestAssertion.Assert(label.Size.Width == 300, $"Fail : Label on scrollBox does not rendered in given width, Expected '300' and Getting '{label.Size.Width}'.");
            });
        }
        /// <summary>
        /// Visibilities the rule test.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            // The flow spans two forms: the first tests rules driven by text boxes, the second
            // tests initial state and values carried over from the first form's check boxes.
            WebTestRunner.RunTest((driver) =>
            {
                BasePage runFlow = RunFlow(driver, "1852671c-cf16-11e9-97bd-902b34399dbf");

                SilverTextBox visibleTextBoxs = runFlow.GetComponentByID<SilverTextBox>("6f09b857-c24b-46c0-828c-7616b13b3864");
                SilverTextBox enableTextBox = runFlow.GetComponentByID<SilverTextBox>("e83a5daa-e7cb-4de8-8f23-ae11e6d06c61");
                SilverScrollBox scrollpanel = runFlow.GetComponentByID<SilverScrollBox>("c9f07141-7987-460e-9636-0bbdf5267da7");
                SilverButton makeVisibleButton = runFlow.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");

                //Validate Intial Visibility and Enable controls value of scrollpanel control on first from.
                FrameworkUnitTestAssertion.Assert(!scrollpanel.IsVisible(), $"Fail: scrollPanel control is still visible when InitiallyVisible is set to false.");
                // Initial state is checked with the plain IsVisible and IsDisabled calls; after an
                // input change, the test switches to the WithWait variants.
                FrameworkUnitTestAssertion.Assert(scrollpanel.IsDisabled(), $"Fail: scrollPanel control is still enable when InitiallyEnable is set to false.");
                
                // The text box must be loaded before its Text is set, since setting Text is what
                // triggers the visibility rule.
                FrameworkUnitTestAssertion.Assert(visibleTextBoxs.IsLoaded, $"Fail: visibleTextBox is not loaded on the form.");
                // Entering "visible" drives the rule that shows the scroll panel.
                visibleTextBoxs.Text = "visible";
                FrameworkUnitTestAssertion.Assert(scrollpanel.IsVisibleWithWait(), $"Fail: scrollPanel control is not visible, even after entering 'visible' text into visibleTextBox. ");
                // Becoming visible must not enable the panel; enabling is controlled separately by
                // the second text box.
                FrameworkUnitTestAssertion.Assert(scrollpanel.IsDisabled(), $"Fail: scrollPanel control get enabled after making scrollPanel visible.");
                // Entering "enable" drives the enabling rule, checked with the waiting variant
                // below.
                enableTextBox.Text = "enable";
                FrameworkUnitTestAssertion.Assert(scrollpanel.IsEnabledWithWait(), $"Fail: scrollPanel control is not enable, even after entering 'enable' text into disableTextBox. ");

                // The click takes the flow to the second form; WaitUntilSpinnerGone follows, so
                // component lookups run against the loaded form.
                makeVisibleButton.Click();
                runFlow.WaitUntilSpinnerGone();

                //Validate Intial Visibility and Enable controls value of scrollpanel control on Second from.
                SilverScrollBox disableScrollpanel = runFlow.GetComponentByID<SilverScrollBox>("c7681857-922a-40d5-8d4c-11e8c925cb74");
                // These two panels start with InitiallyVisible and InitiallyEnable set to false,
                // so they must be hidden and disabled before any values are passed in.
                SilverScrollBox hiddenScrollPanel = runFlow.GetComponentByID<SilverScrollBox>("0ca8df77-05bd-483d-9e8d-c3ecf35925eb");
                SilverPreviousButton prevButton = runFlow.GetComponentByID<SilverPreviousButton>("0556fbcf-b592-4630-9c0f-c41a45f03643");
                // hiddenScrollPanel is checked for being hidden and disableScrollpanel for being
                // disabled, one property each.
                FrameworkUnitTestAssertion.Assert(!hiddenScrollPanel.IsVisible(), $"Fail: HiddenScrollPanel control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(disableScrollpanel.IsDisabled(), $"Fail: DisableScrollPanel control is still enabled when InitiallyEnable is set to false.");

                //Validate value will pass on second form from first form's component.
                prevButton.Click();
                // After the previous button, the first form is shown again, and the spinner must
                // be gone before the check boxes are looked up.
                runFlow.WaitUntilSpinnerGone();
                // These check boxes on the first form supply the values that the second form's
                // panels use for visibility and enabling.
                SilverCheckBox visibleSilverCheckBox = runFlow.GetComponentByID<SilverCheckBox>("899aafb6-276e-455f-be4e-efbe8159ecba");
                SilverCheckBox enableSilverCheckBox = runFlow.GetComponentByID<SilverCheckBox>("ac320566-42fd-4bf0-ae5a-b7baa2320fc0");
                // The same component ID as makeVisibleButton is looked up again after returning to
                // the first form and used to move forward.
                SilverButton nextButton = runFlow.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");
                // Both check boxes must be loaded before their Value is set.
                FrameworkUnitTestAssertion.Assert(visibleSilverCheckBox.IsLoaded, $"Fail: visibleSilverCheckBox control is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(enableSilverCheckBox.IsLoaded, $"Fail: EnableSilverCheckBox control is not loaded on form.");

                // Both values are set to true before navigating, so the second form receives both
                // in one pass.
                visibleSilverCheckBox.Value = true;
                enableSilverCheckBox.Value = true;

                // Moving forward again reloads the second form, and the test waits for the spinner
                // before looking up its panels.
                nextButton.Click();
                runFlow.WaitUntilSpinnerGone();

                // The same two IDs used for disableScrollpanel and hiddenScrollPanel are fetched
                // again here rather than reusing those objects.
                SilverScrollBox enableScrollpanel = runFlow.GetComponentByID<SilverScrollBox>("c7681857-922a-40d5-8d4c-11e8c925cb74");
                SilverScrollBox visibleScrollPanel = runFlow.GetComponentByID<SilverScrollBox>("0ca8df77-05bd-483d-9e8d-c3ecf35925eb");
                // Both checks use the WithWait variants, because the panels' new state comes from
                // values passed from the first form.
                FrameworkUnitTestAssertion.Assert(visibleScrollPanel.IsVisibleWithWait(), $"Fail: HiddenScrollPanel control is not visible, even when we pass value to visibleSilverCheckBox on first form as true.");
                FrameworkUnitTestAssertion.Assert(enableScrollpanel.IsEnabledWithWait(), $"Fail: DisableScrollPanel control is not enabled, even when we pass value to EnableSilverCheckBox on first form as true.");
            });
        }
        /// <summary>
        /// Customs the validation style test.
        /// </summary>
        [Test]
        public void CustomValidationStyleTest()
        {
            // Each text box's rule is reported on its surrounding scroll box, not on the text box
            // itself; fatal and warning severities are tested separately.
            WebTestRunner.RunTest((driver) =>
            {
                // This flow holds a fatal pair and a warning pair, each made of a scroll box and a
                // text box.
                BasePage runFlow = RunFlow(driver, "18526728-cf16-11e9-97bd-902b34399dbf");

                SilverScrollBox fatalScrollBox = runFlow.GetComponentByID<SilverScrollBox>("142c9d38-6af2-4fa7-86af-b39a7abdc72b");
                // The validation object is built by the virtual ValidationProvider from the
                // component's own parameters, so a subclass can supply another provider.
                fatalScrollBox.Validation = ValidationProvider(fatalScrollBox.InitializeValidationParam());
                // The name is set because it is passed to HasValidationWithMessage below to
                // identify which component's message to match.
                fatalScrollBox.Name = "ScrollBox Fatal";

                SilverScrollBox warningScrollBox = runFlow.GetComponentByID<SilverScrollBox>("866e0dad-b19a-4c10-a6a9-3a87a836e3e6");
                warningScrollBox.Validation = ValidationProvider(warningScrollBox.InitializeValidationParam());
                warningScrollBox.Name = "ScrollBox Warning";

                SilverTextBox fatalTextBox = runFlow.GetComponentByID<SilverTextBox>("074ce182-8564-47a2-8cd7-59a1d1800426");
                // The text boxes also get a validation provider, so the test can check that they
                // show no validation of their own.
                fatalTextBox.Validation = ValidationProvider(fatalTextBox.InitializeValidationParam());

                SilverTextBox warningTextBox = runFlow.GetComponentByID<SilverTextBox>("bc589555-9e8b-4082-bbc1-6e8fc842e771");
                warningTextBox.Validation = ValidationProvider(warningTextBox.InitializeValidationParam());

                // Only fatalTextBox is checked for loading before the text is appended.
                FrameworkUnitTestAssertion.Assert(fatalTextBox.IsLoaded, $"Fail: fatalTextBox is not loaded on thr form.");

                //Validate Fatal validation
                fatalTextBox.AppendText("adm");
                // "adm" does not contain "admin", so the fatal rule breaks and its message is
                // expected on fatalScrollBox under the name "ScrollBox Fatal".
                FrameworkUnitTestAssertion.Assert(fatalScrollBox.HasValidationWithMessage("Fatal Validation Rule Broken: Textbox value should contain admin.", null, fatalScrollBox.Name), $"Fail: Tab container does not has validation with expected message.");
                // The broken rule must appear only on the container; the text box itself must
                // report no validations.
                FrameworkUnitTestAssertion.Assert(!fatalTextBox.HasValidations(), $"Fail: After triggering validation expected no validation on textbox, but validation is shown.");

                // AppendText adds to the existing text, so "adm" plus "in" gives "admin", which
                // satisfies the rule.
                fatalTextBox.AppendText("in");
                // WaitUntilAllValidationsGone is used rather than an immediate check, and must
                // return true once the message has cleared.
                FrameworkUnitTestAssertion.Assert(fatalScrollBox.WaitUntilAllValidationsGone(), $"Fail: After entering 'admin' into textbox, validation is still displayed on tab container layout.");

                //Validate Warning validation
                warningTextBox.AppendText("adm");
                // This mirrors the fatal case: "adm" breaks the warning rule, and the expected
                // message differs only in its "Warning" prefix and the container name.
                FrameworkUnitTestAssertion.Assert(warningScrollBox.HasValidationWithMessage("Warning Validation Rule Broken: Textbox value should contain admin.", null, warningScrollBox.Name), $"Fail: Tab container does not has validation with expected message.");
                // The warning, like the fatal message, must appear only on the container and not
                // on the text box.
                FrameworkUnitTestAssertion.Assert(!warningTextBox.HasValidations(), $"Fail: After triggering validation expected no validation on textbox, but validation is shown.");

                // Appending "in" again completes "admin" and should clear the warning from
                // warningScrollBox.
                warningTextBox.AppendText("in");
                FrameworkUnitTestAssertion.Assert(warningScrollBox.WaitUntilAllValidationsGone(), $"Fail: After entering 'admin' into textbox, validation is still displayed on tab container layout.");
            });
        }
        /// <summary>
        /// Displays the attribute test.
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Each scroll box in this flow is set up with a different display attribute, and
                // each is checked only for its own attribute.
                BasePage runFlow = RunFlow(driver, "18526722-cf16-11e9-97bd-902b34399dbf");

                SilverScrollBox styleHex = runFlow.GetComponentByID<SilverScrollBox>("84d3c3db-4201-48c9-bbf9-07fbdf1f87c1");
                SilverScrollBox styleNameRGBA = runFlow.GetComponentByID<SilverScrollBox>("f449e9fa-69bd-4128-ac31-8e70c7534e4b");
                SilverScrollBox notUseStyle = runFlow.GetComponentByID<SilverScrollBox>("19a272a2-137d-4b91-a510-c7e7752a6309");
                SilverScrollBox backgroundColor = runFlow.GetComponentByID<SilverScrollBox>("ea5bf1f0-0ef6-4748-bfb7-eefeba97f164");
                SilverScrollBox backgroundImageRight = runFlow.GetComponentByID<SilverScrollBox>("2e8c36d4-46e9-4f7d-a999-a3b96a0679db");
                SilverScrollBox backgroundImageMiddle = runFlow.GetComponentByID<SilverScrollBox>("e8e55d07-a72e-4243-9ba2-4a386021cff6");
                SilverScrollBox backgroundImageTop = runFlow.GetComponentByID<SilverScrollBox>("9d63e9f8-307f-4b8e-9cd0-720ba58641ee");
                SilverScrollBox backgroundImageStretch = runFlow.GetComponentByID<SilverScrollBox>("10fc4c64-3eaa-4462-a601-6d8d4f0435e8");
                
                // Expected CSS values are written in rgba notation, and AssertCssStyle compares
                // each against that exact string.
                styleHex.AssertCssStyle("background-color", "rgba(128, 0, 128, 1)", "Fail: Expected background-color is not applied on ScrollPanel layout via CSS class.");
                styleHex.AssertCssStyle("border-style", "solid", "Fail: Expected border-style is not applied on ScrollPanel layout via CSS class.");
                styleHex.AssertCssStyle("border-color", "rgba(0, 128, 0, 255)", "Fail: Expected border-color is not applied on ScrollPanel layout via CSS class.");
                styleHex.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on ScrollPanel layout via CSS class.");
                
                // This box is checked for border width, border color and corner radius, the last
                // through the border-radius property.
                styleNameRGBA.AssertCssStyle("border-width", "2px", "Fail: Given border width is not applied on ScrollPanel layout.");
                styleNameRGBA.AssertCssStyle("border-color", "rgba(128, 202, 255, 255)", "Fail: Given border color is not applied on ScrollPanel layout.");
                styleNameRGBA.AssertCssStyle("border-radius", "20px", "Fail: Given corner radius is not applied on ScrollPanel layout.");

                // With no style applied, the background is expected to be fully transparent, with
                // an alpha of 0.
                notUseStyle.AssertCssStyle("background-color", "rgba(255, 255, 255, 0)", "Fail: Expected transparent background is not applied on ScrollPanel layout.");

                // A plain background color is checked on its own box, separate from the styled
                // ones above.
                backgroundColor.AssertCssStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Given background color is not applied on ScrollPanel layout.");

                // Each background image box is checked for one horizontal and one vertical
                // alignment: Right with Middle here.
                backgroundImageRight.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Right, "Fail: Given background image is not horizontally aligned to given alignment.");
                backgroundImageRight.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Middle, "Fail: Given background image is not vertically aligned to given alignment.");

                // This box expects Center horizontally and Top vertically.
                backgroundImageMiddle.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Center, "Fail: Given background image is not horizontally aligned to given alignment.");
                backgroundImageMiddle.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Top, "Fail: Given background image is not vertically aligned to given alignment.");

                // This box passes LabelAlignment.Top to the horizontal check and Middle to the
                // vertical check.
                backgroundImageTop.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Top, "Fail: Given background image is not horizontally aligned to given alignment.");
                backgroundImageTop.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Middle, "Fail: Given background image is not vertically aligned to given alignment.");

                // A stretched image has no single alignment to compare, so it is checked with the
                // boolean IsBackgroundImageStretched instead.
                FrameworkUnitTestAssertion.Assert(backgroundImageStretch.IsBackgroundImageStretched(), "Fail: Given background image is not stretched.");
            });
        }
    }
}
