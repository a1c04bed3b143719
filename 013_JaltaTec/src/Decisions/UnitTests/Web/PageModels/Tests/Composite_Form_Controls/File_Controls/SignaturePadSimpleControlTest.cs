/*
 * Browser tests for the signature pad simple control, built on the same pattern as the other
 * simple-control tests: open a flow run page by its ID, wait for the portal spinner, fetch
 * components by fixed IDs and assert on them. BasicTest stays on one form and checks buttons and
 * validation. VisibilityRuleTest moves between two forms and fetches each form's controls again
 * after every WaitForFormSubmit.
 */
using JaltaTec.UnitTests;
namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls.File_Controls
{
    using JaltaTec.UnitTests.Web;
    using JaltaTec.UnitTests.Web.PageModels;
    using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls.File_Controls;
    using TorveNor.Utilities.FrameworkUnitTests;
    using NUnit.Framework;

    /// <summary>
    /// Unit tests for signature pad simple control.
    /// </summary>
    [FrameworkUnitTestCategory("Simple Form Controls")]
    [TestFixture]
    public class SignaturePadSimpleControlTest : BaseUnitTest
    {
        /// <summary>
        /// Basic tests for signature pad control with load, help message properties and validation.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // Uses two pads configured differently: one shows only the Clear button and the other
            // only the Undo button. Load is checked on the first pad and the help message on the
            // second, before the buttons are inspected.
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage pageModel = new RunFlowPage(driver, "f1dbecc7-8d60-11eb-9be2-0c9d9266b5e4");
                pageModel.WaitForPortalSpinner();
                var signatureComponentClear = pageModel.GetComponentByID<Controls.Composite_Form_Controls.SignaturePadSimpleControl>("4013e50f-dd1c-4ae4-b858-f3a76c2f5a0b");
                var signatureComponentUndo = pageModel.GetComponentByID<Controls.Composite_Form_Controls.SignaturePadSimpleControl>("1676060d-3493-442e-9b8e-e61d6afd4cb5");
                var nextButton = pageModel.GetComponentByID<Controls.Composite_Form_Controls.ButtonCompositeControl>("ac41bc8f-3d49-4e6c-bd36-b8d614c9a283");
                FrameworkUnitTestAssertion.Assert(signatureComponentClear.IsLoaded, "Fail: Signature pad simple control is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(signatureComponentUndo.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched on the signature pad control, Expected '{WebTestConstants.HelpMessage}' and actual is '{signatureComponentUndo.HelpMessage}'");
                // Each pad must show its own button and hide the other one, so all four
                // combinations are asserted, two positive and two negative.
                FrameworkUnitTestAssertion.Assert(signatureComponentClear.IsButtonDisplayed(Controls.Composite_Form_Controls.SignaturePadButton.Clear), "Fail: Clear button is not displayed when its 'Show Clear' property has value as true.");
                FrameworkUnitTestAssertion.Assert(signatureComponentUndo.IsButtonDisplayed(Controls.Composite_Form_Controls.SignaturePadButton.Undo), "Fail: Undo button is not displayed when its 'Show Undo' property has value as true.");
                FrameworkUnitTestAssertion.Assert(!signatureComponentClear.IsButtonDisplayed(Controls.Composite_Form_Controls.SignaturePadButton.Undo), "Fail: Undo button is not displayed when its 'Show Clear' property has value as false.");
                FrameworkUnitTestAssertion.Assert(!signatureComponentUndo.IsButtonDisplayed(Controls.Composite_Form_Controls.SignaturePadButton.Clear), "Fail: Clear button is not displayed when its 'Show Undo' property has value as false.");
                // Next is clicked with both pads empty and no WaitForFormSubmit follows; the test
                // expects the form to stay so the same pad objects can be checked. The Clear pad
                // is checked for required validation named "Signature Pad Input", and the Undo pad
                // for its overridden message.
                nextButton.Click();

                signatureComponentClear.AssertHasRequiredValidation("Signature Pad Input");
                signatureComponentUndo.AssertHasValidationWithMessage("Override required message");
            });
        }

        /// <summary>
        /// Visibility rule for signature pad simple control.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            // Follows the same sequence as the file upload visibility test, with the same IDs for
            // the text boxes, check boxes and navigation buttons. It reveals and enables a hidden
            // pad on the first form, then checks the initially hidden and disabled pads on the
            // second. Finally it returns, ticks the check boxes and expects both pads to be
            // visible and enabled.
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage pageModel = new RunFlowPage(driver, "30bd8110-8d67-11eb-9be2-0c9d9266b5e4");
                pageModel.WaitForPortalSpinner();
                var showTextBoxControl = pageModel.GetComponentByID<Controls.Composite_Form_Controls.TextBoxCompositeControl>("e0d78901-0c8e-4402-9f9e-17ea2ddb975f");
                var enableTextBoxControl = pageModel.GetComponentByID<Controls.Composite_Form_Controls.TextBoxCompositeControl>("5173314f-4a11-4c3a-a3d6-7ab7e5a4ef35");
                var visibileFalseSignatureComponent = pageModel.GetComponentByID<Controls.Composite_Form_Controls.SignaturePadSimpleControl>("bea08bb2-275f-41ca-a56a-ed380c16f062");
                var nextButton = pageModel.GetComponentByID<Controls.Composite_Form_Controls.ButtonCompositeControl>("05a8885c-4801-4769-8154-1b46a760c935");
                // The pad must start hidden, appear after 'show' is typed yet remain disabled, and
                // become enabled only after 'enable' goes into the second text box.
                FrameworkUnitTestAssertion.Assert(!visibileFalseSignatureComponent.IsVisible(), "Fail: signaturePad control is still visible when InitiallyVisible is set to false.");
                showTextBoxControl.Text = "show";
                FrameworkUnitTestAssertion.Assert(visibileFalseSignatureComponent.IsVisibleWithWait(), "Fail: signaturePad control is not visible via visibility rule, after entering 'show' text into showTextBox. ");
                FrameworkUnitTestAssertion.Assert(visibileFalseSignatureComponent.IsDisabled(), "Fail: signaturePad control gets enabled after making it visible.");
                enableTextBoxControl.Text = "enable";
                FrameworkUnitTestAssertion.Assert(visibileFalseSignatureComponent.IsEnabledWithWait(), "Fail: signaturePad control is not enable via visibility rule, after entering 'enable' text into enableTextBox.");
                // Waiting for the submit lets the following lookups find the second form's pads.
                nextButton.Click();
                pageModel.WaitForFormSubmit();

                var visibilityFalseComponent = pageModel.GetComponentByID<Controls.Composite_Form_Controls.SignaturePadSimpleControl>("52c7eb4f-0e15-486f-aa5f-88439e6f2e20");
                var enableFalseComponent = pageModel.GetComponentByID<Controls.Composite_Form_Controls.SignaturePadSimpleControl>("33d31dfe-e516-4d44-bf02-421c46b87df7");
                var previousButton = pageModel.GetComponentByID<Controls.Composite_Form_Controls.ButtonCompositeControl>("0105ce5b-fff8-4fcc-957f-adcbdda696b0");
                // Initial state on the second form: one pad hidden, the other disabled.
                FrameworkUnitTestAssertion.Assert(!visibilityFalseComponent.IsVisible(), "Fail: signaturePad control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(enableFalseComponent.IsDisabled(), "Fail: signaturePad control is still enabled when InitiallyEnable is set to false.");
                // Returns to the first form, where the two check boxes set the visible and enable
                // flow data used by the second form.
                previousButton.Click();
                pageModel.WaitForFormSubmit();

                var enableVisibleTrueCheckBoxControl = pageModel.GetComponentByID<Controls.Composite_Form_Controls.CheckBoxCompositeControl>("16283f05-3d4f-4120-a7a1-66325ad20c29");
                var enableEnableTrueCheckBoxControl = pageModel.GetComponentByID<Controls.Composite_Form_Controls.CheckBoxCompositeControl>("ebcc850b-28f9-4da4-a399-bb5d051af119");
                // Next is fetched again rather than reused, because the page has been submitted
                // twice since the first lookup.
                nextButton = pageModel.GetComponentByID<Controls.Composite_Form_Controls.ButtonCompositeControl>("05a8885c-4801-4769-8154-1b46a760c935");
                enableVisibleTrueCheckBoxControl.Value = true;
                enableEnableTrueCheckBoxControl.Value = true;
                nextButton.Click();
                pageModel.WaitForFormSubmit();

                // After the second visit, the same two pads are fetched afresh and must now be
                // visible and enabled, checked with the waiting variants.
                visibilityFalseComponent = pageModel.GetComponentByID<Controls.Composite_Form_Controls.SignaturePadSimpleControl>("52c7eb4f-0e15-486f-aa5f-88439e6f2e20");
                enableFalseComponent = pageModel.GetComponentByID<Controls.Composite_Form_Controls.SignaturePadSimpleControl>("33d31dfe-e516-4d44-bf02-421c46b87df7");
                FrameworkUnitTestAssertion.Assert(visibilityFalseComponent.IsVisibleWithWait(), "Fail: signaturePad control is not visible, even when passing value as true to its Visible Flow Data.");
                FrameworkUnitTestAssertion.Assert(enableFalseComponent.IsEnabledWithWait(), "Fail: signaturePad control is not enabled, even when passing value as true to its Enable Flow Data.");
            });
        }
    }
}
