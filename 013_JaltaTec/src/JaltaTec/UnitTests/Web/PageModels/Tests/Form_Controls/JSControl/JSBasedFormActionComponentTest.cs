/*
 * Browser-driven NUnit tests for the JS-based form action component. Each test passes a lambda to
 * WebTestRunner.RunTest, which supplies a WebDriver; a RunFlowPage wraps that driver, opens a flow
 * by ID, finds components by their IDs and waits for form submits. The assertions then read what
 * the browser shows. The first test covers validation, captions, help text, tab order, CSS and
 * value mapping across a submit. The second covers the initial visible and enabled state and the
 * rules that change it, on the same form and on the next one. The third covers key-press triggers.
 * Component references are always fetched again after a submit or a Previous click, because the
 * page has moved to another form.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.JSControl
{
    /// <summary>
    /// Tags the fixture with two category names, passed to the framework's test category attribute
    /// as one array.
    /// </summary>
    [FrameworkUnitTestCategory(new[] { "Form Controls", "Form JSControls" })]
    [TestFixture]
    public class JSBasedFormActionComponentTest : BaseUnitTest
    {
        // The steps build on each other. Validation must clear before the submit, and the
        // tab-order checks assume focus starts on the data component, so reordering blocks can
        // change what each assertion sees.
        [Test]
        public void BasicPropertyTest()
        {
            // Every page action inside the lambda goes through the driver that RunTest passes in.
            WebTestRunner.RunTest(driver =>
            {
                // The component IDs used below must belong to forms of the flow opened by this
                // flow ID, or the lookups will not find them.
                var runPage = new RunFlowPage(driver, "387080c0-b0d4-11e8-b116-e0d55e9239a6");

                // Each component is checked with IsLoaded right after lookup, so a missing control
                // fails with a message that names it rather than failing later in an unrelated
                // step.
                var jsDataComponent = runPage.GetComponentByID<JSBasedFormDataComponent>("b002faf2-5984-492a-ad62-9692f9b6c7c8");
                FrameworkUnitTestAssertion.Assert(jsDataComponent.IsLoaded, "Fail: jsDataComponent is not loaded on form");

                var jsActionComponent = runPage.GetComponentByID<JSBasedFormActionComponent>("de3fe488-7253-4852-b23d-537ec57d3729");
                FrameworkUnitTestAssertion.Assert(jsActionComponent.IsLoaded, "Fail: jsActionComponent is not loaded on form");

                var jsStyledActionComponent = runPage.GetComponentByID<JSBasedFormActionComponent>("3e8f0a43-99ae-4442-8436-810325b07d84");
                FrameworkUnitTestAssertion.Assert(jsStyledActionComponent.IsLoaded, "Fail: jsStyledActionComponent is not loaded on form");

                var requiredTextBox = runPage.GetComponentByID<SilverTextBox>("43471d87-81c3-4aca-a916-11a37923f49f");
                FrameworkUnitTestAssertion.Assert(requiredTextBox.IsLoaded, "Fail: requiredTextBox is not loaded on form");

                var optionalTextBox = runPage.GetComponentByID<SilverTextBox>("aecd9ec1-6593-4761-ad34-39627595f4ca");
                FrameworkUnitTestAssertion.Assert(optionalTextBox.IsLoaded, "Fail: optionalTextBox is not loaded on form");

                var notUsedTextBox = runPage.GetComponentByID<SilverTextBox>("3d85e010-cce6-418b-ac56-475d4d3bf075");
                FrameworkUnitTestAssertion.Assert(notUsedTextBox.IsLoaded, "Fail: notUsedTextBox is not loaded on form");

                // The event button is looked up but not asserted as loaded. It is used only later,
                // to make the page re-check after the data component changes.
                var silverEventButton = runPage.GetComponentByID<SilverEventButton>("74c0a5c6-27de-404a-997b-3f54114f726f");
       
                // Before any input, the required validation must show both on the text box and on
                // the styled action component. Both checks pass the same validation name, so the
                // action component reflects the text box's required state.
                FrameworkUnitTestAssertion.Assert(requiredTextBox.HasRequiredValidation("ReqiuredTextBox"),
                    "Fail: Run Rule Assuming Outcome, required validation is not shown on requiredTextBox on form load.");
                FrameworkUnitTestAssertion.Assert(jsStyledActionComponent.HasRequiredValidation("ReqiuredTextBox"),
                    "Fail: Run Rule Assuming Outcome, required validation is not shown on jsStyledActionComponent on form load.");

                // Typing into the required box must clear the validation on both controls. The
                // waiting form of the check is used so the page has time to update after the text
                // changes.
                requiredTextBox.Text = "Required TextBox";

                FrameworkUnitTestAssertion.Assert(jsStyledActionComponent.WaitUntilAllValidationsGone(),
                    "Fail: Required validation is still shown on jsStyledActionComponent, after giving value to requiredTextBox.");
                FrameworkUnitTestAssertion.Assert(requiredTextBox.WaitUntilAllValidationsGone(), 
                    "Fail: Required validation is still shown on requiredTextBox, after giving value to it.");

                // The captions are compared exactly, including case, so 'OutCome' in the second
                // expected string must stay as written.
                FrameworkUnitTestAssertion.Assert(jsActionComponent.Text == "JSActionButton Outcome", 
                    $"Fail: Given text on jsActionComponent is not matching with expected, given as 'JSActionButton Outcome', but getting '{jsActionComponent.Text}'.");
                FrameworkUnitTestAssertion.Assert(jsStyledActionComponent.Text == "JSStyledActionButton OutCome", 
                    $"Fail: Given text on jsActionComponent is not matching with expected, given as 'JSStyledActionButton OutCome', but getting '{jsStyledActionComponent.Text}'.");

                // Clicking the plain action component runs a validation rule on the data
                // component. The same broken-rule message must then appear both on the data
                // component and on the clicked action component.
                jsActionComponent.Click();

                FrameworkUnitTestAssertion.Assert(jsDataComponent.HasValidationWithMessage("Validation Rule Broken : JS Data Control Should contain 'admin'."), 
                    "Fail: Validation is not shown on jsDataComponent, after clicking on jsActionComponent to trigger validation rule.");
                FrameworkUnitTestAssertion.Assert(jsActionComponent.HasValidationWithMessage("Validation Rule Broken : JS Data Control Should contain 'admin'."),
                    "Fail: Validation is not shown on jsActionComponent, after clicking on jsActionComponent to trigger validation rule..");

                // Setting the text to 'admin' satisfies the rule, and the event-button click makes
                // the page re-check. After that, both validations must disappear, which is why the
                // click comes before the two waits.
                jsDataComponent.Text = "admin";

                silverEventButton.Click();

                FrameworkUnitTestAssertion.Assert(jsDataComponent.WaitUntilAllValidationsGone(),
                    "Fail: Validation is still shown on jsDataComponent, even after passing correct value to it.");
                FrameworkUnitTestAssertion.Assert(jsActionComponent.WaitUntilAllValidationsGone(),
                    "Fail: Validation is still shown on jsActionComponent, even after passing correct value to jsDataComponent.");

                // The help message is compared with a shared constant, so changing that constant
                // changes what this check expects.
                FrameworkUnitTestAssertion.Assert(jsActionComponent.HelpMessage == WebTestConstants.HelpMessage, 
                    $"Fail: Help message on jsDataComponentWithHelpMessage does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{jsActionComponent.HelpMessage}'");

                // The tab-order checks chain through four controls: data component, then action
                // component, then styled action component, then the unused text box. Each Tab is
                // sent to the control that the previous assertion showed has focus.
                jsDataComponent.SetFocus();
                FrameworkUnitTestAssertion.Assert(jsDataComponent.IsActive(), 
                    "Fail: jsDataComponent does not have focus after setting focus on it.");

                jsDataComponent.SendKey(OpenQA.Selenium.Keys.Tab);
                FrameworkUnitTestAssertion.Assert(jsActionComponent.IsActive(), 
                    "Fail: jsActionComponent does not get focused, after tabbing out from jsDataComponent.");

                jsActionComponent.SendKey(OpenQA.Selenium.Keys.Tab);
                FrameworkUnitTestAssertion.Assert(jsStyledActionComponent.IsActive(), 
                    "Fail: jsStyledActionComponent does not get focused, after tabbing out from jsActionComponent.");

                jsStyledActionComponent.SendKey(OpenQA.Selenium.Keys.Tab);
                FrameworkUnitTestAssertion.Assert(notUsedTextBox.IsActive(), 
                    "Fail: notUsedTextBox does not get focused, after tabbing out from jsStyledActionComponent.");

                // The font family is checked through its own helper. The other properties go
                // through AssertStyle, which takes a CSS property name, the expected value as the
                // browser reports it (colours in rgba form) and a failure message.
                FrameworkUnitTestAssertion.Assert(jsStyledActionComponent.HasFontFamily("Roboto"),
                    "Fail: Expected font-family is not applied on jsStyledActionComponent, when styled using Css");
                jsStyledActionComponent.AssertStyle("font-size", "16px",
                    "Fail: Expected font-size is not applied on jsStyledActionComponent, when styled using Css");
                jsStyledActionComponent.AssertStyle("color", "rgba(0, 128, 0, 1)",
                    "Fail: Expected color is not applied on jsStyledActionComponent, when styled using Css");
                jsStyledActionComponent.AssertStyle("background-color", "rgba(255, 192, 203, 1)",
                    "Fail: Expected background-color is not applied on jsStyledActionComponent, when styled using Css");
                jsStyledActionComponent.AssertStyle("border-color", "rgba(255, 255, 0, 255)",
                    "Fail: Expected border-color is not applied on jsStyledActionComponent, when styled using Css");
                jsStyledActionComponent.AssertStyle("border-style", "solid",
                    "Fail: Expected border-style is not applied on jsStyledActionComponent, when styled using Css");
                jsStyledActionComponent.AssertStyle("border-width", "2px",
                    "Fail: Expected border-width is not applied on jsStyledActionComponent, when styled using Css");
                jsStyledActionComponent.AssertStyle("border-radius", "20px",
                    "Fail: Expected border-radius is not applied on jsStyledActionComponent, when styled using Css");
                jsStyledActionComponent.AssertStyle("padding", "3px",
                    "Fail: Expected padding is not applied on jsStyledActionComponent, when styled using Css");
                jsStyledActionComponent.AssertStyle("margin-left", "5px",
                    "Fail: Expected margin-left is not applied on jsStyledActionComponent, when styled using Css");

                // Both optional boxes get values before the submit so the next form can show which
                // values were mapped across and which were not.
                optionalTextBox.Text = "Optional TextBox";
                notUsedTextBox.Text = "Not Used TextBox";

                // Clicking the styled action component submits the form. WaitForFormSubmit must
                // finish before any component of the next form is looked up.
                jsStyledActionComponent.Click();
                runPage.WaitForFormSubmit();

                // The text boxes are fetched again with the same IDs, because the earlier
                // references belong to the form that was just submitted.
                var nextPageSilverButton = runPage.GetComponentByID<SilverButton>("ebd5cd2c-9c56-431b-afda-0cc8890c6ee1");
                requiredTextBox = runPage.GetComponentByID<SilverTextBox>("43471d87-81c3-4aca-a916-11a37923f49f");
                optionalTextBox = runPage.GetComponentByID<SilverTextBox>("aecd9ec1-6593-4761-ad34-39627595f4ca");
                notUsedTextBox = runPage.GetComponentByID<SilverTextBox>("3d85e010-cce6-418b-ac56-475d4d3bf075");

                // The required and optional values must carry over unchanged. The unused box must
                // arrive empty, so the mapping covers only the first two boxes.
                FrameworkUnitTestAssertion.Assert(requiredTextBox.Text == "Required TextBox", 
                    "Fail: requiredTextBox does not have text that mapped from first form, expected as 'Required TextBox', but getting '" + requiredTextBox.Text + "' . ");

                FrameworkUnitTestAssertion.Assert(optionalTextBox.Text == "Optional TextBox",
                    "Fail: optionalTextBox does not have text that mapped from first form, expected as 'Optional TextBox', but getting '" + optionalTextBox.Text + "' . ");

                FrameworkUnitTestAssertion.Assert(notUsedTextBox.Text == "",
                    "Fail: notUsedTextBox does not have text that mapped from first form, expected as empty, but getting '" + notUsedTextBox.Text + "' . ");
            });
        }

        // Covers the initial visible and enabled state of JS-based components and the rules that
        // change it. On the first form, text entry drives the changes; on the next form, the state
        // follows checkboxes set on the first form before the submit.
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The expected states below depend on the InitiallyVisible and InitiallyEnable
                // settings and rules held by the flow opened with this ID.
                var runPage = new RunFlowPage(driver, "c2c0e3c3-b0e5-11e8-b116-e0d55e9239a6");

                var textBoxToMakeJsActionControlVisible = runPage.GetComponentByID<SilverTextBox>("cc959a60-ca0b-410b-a7d4-d61f54e7b892");
                var textBoxToMakeJsActionControlEnable = runPage.GetComponentByID<SilverTextBox>("1c45fd47-6c74-498e-ac84-c536f071a06c");

                FrameworkUnitTestAssertion.Assert(textBoxToMakeJsActionControlVisible.IsLoaded, "Fail: textBoxToMakeJsActionControlVisible is not loaded on form");
                FrameworkUnitTestAssertion.Assert(textBoxToMakeJsActionControlEnable.IsLoaded, "Fail: textBoxToMakeJsActionControlEnable is not loaded on form");

                // Both controls here are looked up as JSBasedFormDataComponent, so the visibility
                // and enabled checks use that type's helpers.
                var hiddenJsActionComponent = runPage.GetComponentByID<JSBasedFormDataComponent>("5169e00e-00e3-4ccc-92b3-34cba78c0931");
                var disableJsActionComponent = runPage.GetComponentByID<JSBasedFormDataComponent>("a7d54b66-7c37-4206-aab2-d2b869b5bb5c");
                var silverButton = runPage.GetComponentByID<SilverButton>("a50ae401-d35a-4258-b818-d1360fa9660f");

                FrameworkUnitTestAssertion.Assert(textBoxToMakeJsActionControlVisible.IsLoaded, "Fail: textBoxToMakeJsActionControlVisible is not loaded on the form");

                // The hidden component must be invisible at load. Typing 'show' into the first
                // text box must make it appear, and the waiting check gives the rule time to
                // apply.
                FrameworkUnitTestAssertion.Assert(!hiddenJsActionComponent.IsVisible(), 
                    "Fail: hiddenJsActionComponent control is still visible when InitiallyVisible is set to false.");
                textBoxToMakeJsActionControlVisible.Text = "show";
                FrameworkUnitTestAssertion.Assert(hiddenJsActionComponent.IsVisibleWithWait(), 
                    "Fail: hiddenJsActionComponent control is not visible, even after entering 'show' text into textBoxToMakeJsActionControlVisible. ");

                // The same pattern applies to the enabled state. The component starts disabled,
                // and typing 'enable' must enable it.
                FrameworkUnitTestAssertion.Assert(disableJsActionComponent.IsDisabled(), 
                    "Fail: disableJsActionComponent control is still enable when InitiallyEnable is set to false.");
                textBoxToMakeJsActionControlEnable.Text = "enable";
                FrameworkUnitTestAssertion.Assert(disableJsActionComponent.IsEnabledWithWait(), 
                    "Fail: disableJsActionComponent control is not enable, even after entering 'enable' text into textBoxToMakeJsActionControlEnable. ");

                // Submitting moves to the next form. No checkbox has been set yet, so the next
                // form shows the default states.
                silverButton.Click();
                runPage.WaitForFormSubmit();

                var hiddenJsDataComponentOnNextForm = runPage.GetComponentByID<JSBasedFormDataComponent>("783c034e-8b13-4161-9b6e-cb579b59b328");
                var disableJsDataComponentNextForm = runPage.GetComponentByID<JSBasedFormDataComponent>("bab05e83-86bd-41c1-9949-87e4180467a9");
                var visibleAndEnableJsDataComponentNextForm = runPage.GetComponentByID<JSBasedFormDataComponent>("19b5b151-4eab-4505-b5ab-7c416ec5e1fa");
                var previousButton = runPage.GetComponentByID<SilverPreviousButton>("c5ee2534-26c1-491d-b860-d1d197919689");

                // The always-visible component must be visible and enabled. It is the reference
                // that both settings are honoured on this form.
                FrameworkUnitTestAssertion.Assert(visibleAndEnableJsDataComponentNextForm.IsLoaded, "Fail: visibleAndEnableJsDataComponent is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(visibleAndEnableJsDataComponentNextForm.IsVisible(), 
                    "Fail: visibleAndEnableJsDataComponentNextForm control is not visible when InitiallyVisible is set to true.");
                FrameworkUnitTestAssertion.Assert(!visibleAndEnableJsDataComponentNextForm.IsDisabled(), 
                    "Fail: visibleAndEnableJsDataComponentNextForm control is not enable  when InitiallyEnable is set to false.");

                // With both checkboxes left unset on the first form, these two components keep
                // their initial hidden and disabled states.
                FrameworkUnitTestAssertion.Assert(!hiddenJsDataComponentOnNextForm.IsVisible(), 
                    "Fail: hiddenJsDataComponentOnNextForm control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(disableJsDataComponentNextForm.IsDisabled(), 
                    "Fail: disableJsDataComponentNextForm control is still enabled when InitiallyEnable is set to false.");

                // The Previous button returns to the first form, so the checkboxes, and later the
                // submit button, are looked up again on that form.
                previousButton.Click();
                runPage.WaitForFormSubmit();

                var checkBoxToMakeControlVisibleOnNextForm = runPage.GetComponentByID<SilverCheckBox>("b03bf8ae-3b9a-45ad-82bf-5a971bdfa078");
                var checkBoxToMakeControlEnableOnNextForm = runPage.GetComponentByID<SilverCheckBox>("1250d439-a8a7-4f21-b192-723ec957347c");

                FrameworkUnitTestAssertion.Assert(checkBoxToMakeControlVisibleOnNextForm.IsLoaded, "Fail: checkBoxToMakeControlVisibleOnNextForm is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(checkBoxToMakeControlEnableOnNextForm.IsLoaded, "Fail: checkBoxToMakeControlEnableOnNextForm is not loaded on the form.");

                // The submit button reference is refreshed because the earlier one was taken
                // before the page moved forward and back.
                silverButton = runPage.GetComponentByID<SilverButton>("a50ae401-d35a-4258-b818-d1360fa9660f");
                // Setting both checkboxes to true and submitting must make the two initially
                // hidden or disabled components visible and enabled on the next form.
                checkBoxToMakeControlVisibleOnNextForm.Value = true;
                checkBoxToMakeControlEnableOnNextForm.Value = true;
                silverButton.Click();
                runPage.WaitForFormSubmit();

                // The components are fetched again because a new submit has loaded the next form a
                // second time.
                hiddenJsDataComponentOnNextForm = runPage.GetComponentByID<JSBasedFormDataComponent>("783c034e-8b13-4161-9b6e-cb579b59b328");
                disableJsDataComponentNextForm = runPage.GetComponentByID<JSBasedFormDataComponent>("bab05e83-86bd-41c1-9949-87e4180467a9");

                FrameworkUnitTestAssertion.Assert(hiddenJsDataComponentOnNextForm.IsVisibleWithWait(), 
                    "Fail: hiddenJsDataComponentOnNextForm control is not visible, even when we pass value to checkBoxToMakeControlVisibleOnNextForm on first form as true.");
                FrameworkUnitTestAssertion.Assert(disableJsDataComponentNextForm.IsEnabledWithWait(),
                    "Fail: disableJsDataComponentNextForm control is not enabled, even when we pass value to checkBoxToMakeControlEnableOnNextForm on first form as true.");
            });
        }

        // Each numeric keypad key drives one trigger kind, as the failure messages name them: 4
        // runs validation, 2 runs a dataflow, 3 moves focus to a control, and 1 runs the action
        // that ends the flow.
        [Test]
        public void KeyTriggerTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runPage = new RunFlowPage(driver, "3baa6aed-b0e3-11e8-b116-e0d55e9239a6");
 
                // The form holds a submit button that is looked up here but not clicked. The keys
                // below drive every step.
                var jsDataComponent = runPage.GetComponentByID<JSBasedFormDataComponent>("a648fc6d-df7a-4542-b274-49cc9de89bb9");
                var jsActionComponent = runPage.GetComponentByID<JSBasedFormActionComponent>("cde910f6-cc66-420b-b902-660559354371");
                var silverButton = runPage.GetComponentByID<SilverButton>("8e1d80ad-6155-489d-aa37-5b249019daaa");

                FrameworkUnitTestAssertion.Assert(jsDataComponent.IsLoaded, "Fail: JsDataComponent is not loaded on form");
                FrameworkUnitTestAssertion.Assert(jsActionComponent.IsLoaded, "Fail: JsActionComponent is not loaded on form");

                // Focus is placed on the action component and confirmed before each key press, so
                // the key goes to a focused form.
                jsActionComponent.SetFocus();
                FrameworkUnitTestAssertion.Assert(jsActionComponent.IsActiveWithWait(), "Fail: JsActionComponent does not have focus.");
                // NumberPad4 must cause the data component to show the broken-rule message about
                // 'admin'.
                jsActionComponent.SendKey(OpenQA.Selenium.Keys.NumberPad4);
                FrameworkUnitTestAssertion.Assert(jsDataComponent.HasValidationWithMessage("Validation Rule Broken : Js DataControl should contain 'admin'."), 
                    " Fail: KeyTrigger - Run Validation, JsDataComponent control does not have validation after pressing key 'NumberPad4'.");

                jsActionComponent.SetFocus();
                FrameworkUnitTestAssertion.Assert(jsActionComponent.IsActiveWithWait(), "Fail: JsActionComponent does not have focus.");
                // NumberPad2 runs the dataflow. AssertUntilTextMatch keeps checking until the data
                // component's text becomes 'admin' or the check fails with the given message.
                jsDataComponent.SendKey(OpenQA.Selenium.Keys.NumberPad2);
                jsDataComponent.AssertUntilTextMatch("admin", 
                    " Fail: KeyTrigger - Run DataFlow , Text of JsDataComponent is not matching with text expected, after running dataflow by pressing key 'NumberPad2'.");

                // NumberPad3 must move focus onto the data component, checked with a wait since
                // the focus change follows the key press.
                jsDataComponent.SendKey(OpenQA.Selenium.Keys.NumberPad3);
                FrameworkUnitTestAssertion.Assert(jsDataComponent.IsActiveWithWait(), 
                    "Fail: KeyTrigger - Goto Control, JsDataComponent control does not get focused, even after setting focus on it by preesing key 'NumberPad3'.");

                // Focus is put back on the action component before the final key, as in the
                // earlier steps.
                jsActionComponent.SetFocus();
                FrameworkUnitTestAssertion.Assert(jsActionComponent.IsActiveWithWait(), 
                    "Fail: JsActionComponent control does not get focused, even after setting focus on it, after going to silverButton control");

                // NumberPad1 runs the action that completes the flow. The wait must finish before
                // the completion dialog is read.
                jsDataComponent.SendKey(OpenQA.Selenium.Keys.NumberPad1);
                runPage.WaitForFormSubmit();

                // The dialog is built from the run page after the submit, and its message must
                // equal 'Flow Completed' exactly.
                var flowCompleteDialog = new FlowCompleteDialog(runPage);
                FrameworkUnitTestAssertion.Assert(flowCompleteDialog.Message == "Flow Completed", 
                    " On Flow completed dialog which displayed, after triggering action by pressing key 'NumberPad1', Flow complete message does not matched. Expected 'Flow Completed' and actual is '" + flowCompleteDialog.Message + "'");
            });
        }
    }
}
