/*
 * Three browser tests that drive a running flow form through Selenium and check how multi-select
 * dropdowns behave under validation rules, visibility rules and enable/disable rules. Each test
 * passes a lambda to WebTestRunner.RunTest. The lambda opens a RunFlowPage by flow ID, looks up
 * controls by component ID, and then alternates user actions (click, select, remove, type) with
 * assertions. Most checks use the "WithWait" queries, because the rules run in the browser after
 * an action and the expected state may not be there yet. Each assertion carries its own failure
 * message, so the test stops at the first expectation that does not hold.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;

namespace JaltaTec.UnitTests.Web.PageModels
{
    namespace Tests.Form_Controls.List_Controls
    {
        [FrameworkUnitTestCategory("Form Controls", "Form List Controls")]
        [TestFixture]
        public partial class SilverMultiSelectDropdownWebTest : BaseUnitTest
        {
            /// <summary>
            /// Checks custom validation on five multi-select dropdowns and one button. The
            /// validation only shows after the button is clicked. It then has to clear on the two
            /// break-level dropdowns once an accepted item is selected in each.
            /// </summary>
            [Test]
            public void CustomValidationSettingsTest()
            {
                // RunTest supplies the Selenium driver to the lambda. The ignoreJsErrors argument
                // after the lambda is false here, as it is in every test in this class.
                WebTestRunner.RunTest(driver =>
                {
                    // The string is the ID of the flow to open. Every component ID looked up below
                    // must belong to a form on that flow.
                    RunFlowPage page = new RunFlowPage(driver, "0e5a9aa1-ed7f-11e8-b39c-902b34b816c8");

                    // Each dropdown is fetched once before any action. The references are reused
                    // for the whole test, because this test never submits the form.
                    SilverMultiSelectDropdown breakLevelMultiSelectDropdown1 = page.GetComponentByID<SilverMultiSelectDropdown>("f9dd7f9e-a249-4391-9bd8-fbe68ea2e202");
                    SilverMultiSelectDropdown warningLevelMultiSelectDropdown1 = page.GetComponentByID<SilverMultiSelectDropdown>("33dc2ff6-ff2f-4610-8d6a-2212a4e4e5e7");
                    SilverMultiSelectDropdown breakLevelMultiSelectDropdown2 = page.GetComponentByID<SilverMultiSelectDropdown>("a67f14f7-7bcd-4959-be1b-8344191d8798");
                    SilverMultiSelectDropdown breakLevelMultiSelectDropdown3 = page.GetComponentByID<SilverMultiSelectDropdown>("0c7a753c-cdac-438f-a892-bd621986fa63");
                    SilverMultiSelectDropdown warningLevelMultiSelectDropdown2 = page.GetComponentByID<SilverMultiSelectDropdown>("0acbdff9-9494-41ac-8d5c-80a53e857a99");
                    // The button is fetched as a SilverButton because the test clicks it and also
                    // checks a validation message on the button itself.
                    SilverButton button = page.GetComponentByID<SilverButton>("ec5534a9-3679-4b8b-b55f-afae40c917cc");

                    // The click comes before any validation check, because the assertions below
                    // expect the failing-rule messages to appear only once the button has been
                    // pressed.
                    button.Click();

                    // HasValidationWithMessage matches the exact message text. Each failing
                    // control is expected to show this same text, so a change to the rule's
                    // message breaks every one of these assertions.
                    FrameworkUnitTestAssertion.Assert(breakLevelMultiSelectDropdown1.HasValidationWithMessage("Selected Item Should Contains UK / India"),
                                                          "Fail: Validation on multiselect drop down labelled as 'Break Level Validation On MultiSelect Drop Down(Outline - Surround & Display - Icon and Text)' does not appear even validation rule failed");

                    FrameworkUnitTestAssertion.Assert(breakLevelMultiSelectDropdown2.HasValidationWithMessage("Selected Item Should Contains UK / India"),
                                                          "Fail: Validation on multiselect drop down labelled as 'Break Level Validation On MultiSelect Drop Down(Outline - Off & Display - Text)' does not appear even validation rule failed");

                    FrameworkUnitTestAssertion.Assert(breakLevelMultiSelectDropdown1.HasValidationWithMessage("Selected Item Should Contains UK / India"),
                                                          "Fail: Validation on multiselect drop down labelled as 'Break Level Validation On MultiSelect Drop Down(Outline - Surround & Display - Icon and Text)' does not appear even validation rule failed");

                    // A warning-level dropdown is expected to show the same message as the
                    // break-level ones after the click.
                    FrameworkUnitTestAssertion.Assert(warningLevelMultiSelectDropdown2.HasValidationWithMessage("Selected Item Should Contains UK / India"),
                                                          "Fail: Validation on multiselect drop down labelled as 'Warning Level Validation On MultiSelect Drop Down(Outline - Surround & Display - Icon and Text)' does not appear even validation rule failed");

                    // The button is expected to carry the same validation text as the dropdowns
                    // once the rule fails.
                    FrameworkUnitTestAssertion.Assert(button.HasValidationWithMessage("Selected Item Should Contains UK / India"),
                                                         "Fail: Validation on button does not appear even validation rule failed");

                    // AssertCustomValidation compares the rendered validation against an outline
                    // mode, a display mode and two CSS rgba colour strings. The strings must match
                    // the browser's computed rgba format exactly, spaces included.
                    breakLevelMultiSelectDropdown1.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(255, 0, 0, 1)", "rgba(255, 255, 0, 1)");

                    // This warning-level dropdown is the only one checked with Underline outline
                    // and icon-only display. It shares its colour pair with the second
                    // warning-level dropdown.
                    warningLevelMultiSelectDropdown1.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Icon, "rgba(0, 112, 192, 1)", "rgba(188, 255, 219, 1)");

                    // With the outline set to Off, only the Text display and the two colours are
                    // expected to differ from the surround cases.
                    breakLevelMultiSelectDropdown2.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.Text, "rgba(0, 0, 0, 1)", "rgba(93, 212, 255, 1)");

                    // The third break-level dropdown is expected to render like the first one,
                    // with the same outline, display and colours.
                    breakLevelMultiSelectDropdown3.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(255, 0, 0, 1)", "rgba(255, 255, 0, 1)");

                    warningLevelMultiSelectDropdown2.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(0, 112, 192, 1)", "rgba(188, 255, 219, 1)");
                    
                    // Selecting "India" in the first dropdown and "UK" in the third satisfies the
                    // message's condition for those two controls only. The second break-level
                    // dropdown and both warning-level dropdowns are left failing.
                    breakLevelMultiSelectDropdown1.SelectItems("India");
                    breakLevelMultiSelectDropdown3.SelectItems("UK");

                    // This waits for the validation to clear rather than checking at once, because
                    // the rule reruns in the browser after the selection.
                    FrameworkUnitTestAssertion.Assert(breakLevelMultiSelectDropdown1.WaitUntilAllValidationsGone(),
                                                          "Fail: Validation should get remove from multiselect drop down if rule run with correct value.");

                    // Besides the error clearing, a positive message is expected to replace it on
                    // this dropdown.
                    FrameworkUnitTestAssertion.Assert(breakLevelMultiSelectDropdown1.HasValidMessage("Multiselect drop down value is valid"),
                                                 "Fail: Valid validation message on multi select drop down labelled as 'Break Level MultiSelect Drop Down At Control Level' does not found after sending valid value to it.");

                    // The same two-step check, error gone and then valid message shown, is
                    // repeated for the third dropdown after "UK" is selected.
                    FrameworkUnitTestAssertion.Assert(breakLevelMultiSelectDropdown3.WaitUntilAllValidationsGone(),
                                                        "Fail: Validation should get remove from multiselect drop down if rule run with correct value.");

                    FrameworkUnitTestAssertion.Assert(breakLevelMultiSelectDropdown3.HasValidMessage("Multiselect drop down value is valid"),
                                                  "Fail: Valid validation message on multi select drop down labelled as 'Break Level MultiSelect Drop Down At Form Level' does not found after sending valid value to it.");

                },ignoreJsErrors:false);
            }          

            /// <summary>
            /// Checks visibility rules, and after a form submit, enable/disable rules, on
            /// multi-select dropdowns. The rules are driven by value-type and complex-type sources
            /// and evaluated at startup, on value change and on trigger. The test ends by checking
            /// a dropdown enabled by a text box value and its scroll position while disabled.
            /// </summary>
            [Test]
            public void VisibilityRuleTest()
            {
                // This test runs both forms of the flow in one browser session. The state after
                // the submit step depends on everything done before it.
                WebTestRunner.RunTest(driver =>
                {
                    // This flow ID opens the first form. The second form is reached only by
                    // submitting it.
                    RunFlowPage page = new RunFlowPage(driver, "3bd1d3d7-a774-11e7-9c02-902b34b41aa4");

                    // The "AtStartup" dropdowns act as sources. Selecting or removing items in
                    // them is what makes the dependent dropdowns change state later in the test.
                    SilverMultiSelectDropdown multiSelectDropdownAtStartup = page.GetComponentByID<SilverMultiSelectDropdown>("6f77d3c3-47b9-4c17-806e-521c6d49a6b5");
                    SilverMultiSelectDropdown multiSelectDropdownOnValueChange = page.GetComponentByID<SilverMultiSelectDropdown>("db88d36d-131c-485c-8c07-7234f6f0b1d0");
                    SilverMultiSelectDropdown multiSelectDropdownOnTrigger = page.GetComponentByID<SilverMultiSelectDropdown>("76231adc-e4e1-4b27-9cb8-fbf2fabc0817");
                    // This dropdown is checked right after the page loads, before any user action.
                    SilverMultiSelectDropdown multiSelectDropdownValueTypeAtStartup = page.GetComponentByID<SilverMultiSelectDropdown>("e5a766ef-a157-4277-a0cf-228c8528383e");
                    SilverMultiSelectDropdown multiSelectDropdownComplexTypeAtStartup = page.GetComponentByID<SilverMultiSelectDropdown>("d0356de6-a8b1-4135-bcbe-4a28b53fa417");
                    SilverMultiSelectDropdown multiSelectDropdownComplexTypeOnValueChange = page.GetComponentByID<SilverMultiSelectDropdown>("77004c0c-ed6a-4784-a0e6-77347d951260");
                    SilverMultiSelectDropdown multiSelectDropdownComplexTypeOnTrigger = page.GetComponentByID<SilverMultiSelectDropdown>("840bcdb2-d417-46e8-b1da-4da5d0de2247");
                    SilverMultiSelectDropdown multiSelectDropdownComplexType = page.GetComponentByID<SilverMultiSelectDropdown>("351a48bd-589c-4386-aa0e-4d3a875754d0");
                    SilverButton submitButton = page.GetComponentByID<SilverButton>("968b4cf9-277c-41b1-8416-035167c65f43");

                    // The value-type startup rule must have made this dropdown visible without any
                    // interaction.
                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownValueTypeAtStartup.IsVisibleWithWait(),
                                                      "Fail: Value Type AtStartup multi select drop down not visible after rule run AtStartup.");

                    // Removing "Toyota Vios" from the source dropdown has to hide both dependent
                    // dropdowns, the one on value change and the one on trigger.
                    multiSelectDropdownAtStartup.RemoveItems("Toyota Vios");

                    // This waits for the hide because the rule runs only after the removal is
                    // processed in the browser.
                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnValueChange.IsHiddenWithWait(),
                                                      "Fail: Value Type OnValueChange multi select drop down is still visible after rule run OnValueChange.");

                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnTrigger.IsHiddenWithWait(),
                                                      "Fail: Value Type OnTrigger multi select drop down is still visible after rule run OnTrigger.");

                    // Selecting "Skoda Kodiaq" in the same source reverses the previous step, and
                    // both dependents must become visible again.
                    multiSelectDropdownAtStartup.SelectItems("Skoda Kodiaq");

                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnValueChange.IsVisibleWithWait(),
                                                      "Fail: Value Type OnValueChange multi select drop down is still hidden after rule run OnValueChange.");

                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnTrigger.IsVisibleWithWait(),
                                                      "Fail: Value Type OnTrigger multi select drop down is still hidden after rule run OnTrigger.");

                    // The complex-type startup rule is expected to leave this dropdown hidden. It
                    // is checked before its source is changed.
                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownComplexType.IsHiddenWithWait(),
                                                      "Fail: Complex type AtStartup multi select drop down complex Type visible after rule run AtStartup.");

                    // The complex-type source follows the same pattern with its own items.
                    // Removing "Ducati" hides its dependents, and selecting "Yamaha" below shows
                    // them again.
                    multiSelectDropdownComplexTypeAtStartup.RemoveItems("Ducati");

                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownComplexTypeOnValueChange.IsHiddenWithWait(),
                                                      "Fail: Complex type OnValueChange multi select drop down complex Type is still visible after rule run OnValueChange.");

                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownComplexTypeOnTrigger.IsHiddenWithWait(),
                                                      "Fail: Complex type OnTrigger multi select drop down complex Type is still visible after rule run OnTrigger.");

                    multiSelectDropdownComplexTypeAtStartup.SelectItems("Yamaha");

                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownComplexTypeOnValueChange.IsVisibleWithWait(),
                                                      "Fail: Complex type OnValueChange multi select drop down complex Type is still hidden after rule run OnValueChange.");

                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownComplexTypeOnTrigger.IsVisibleWithWait(),
                                                      "Fail: Complex type OnTrigger multi select drop down complex Type is still hidden after rule run OnTrigger.");
                    // These four dropdowns are looked up only at this point, and only their
                    // initial enabled or visible state is asserted. The failure messages describe
                    // that state as coming from flow input values.
                    SilverMultiSelectDropdown multiSelectDropdownComplexTypeOnValueChangeEnableDisable = page.GetComponentByID<SilverMultiSelectDropdown>("fca830b7-f1e8-49cc-9705-2715c1ab6a55");
                    SilverMultiSelectDropdown multiSelectDropdownValueTypeAtStartupEnableDisable = page.GetComponentByID<SilverMultiSelectDropdown>("079ae9f9-9f46-4773-9416-a4719fd7017b");
                    SilverMultiSelectDropdown multiSelectDropdownComplexTypeOnEnableAtStartUp = page.GetComponentByID<SilverMultiSelectDropdown>("355e23bb-1edb-4a1f-becb-e9e02f757e3e");
                    SilverMultiSelectDropdown multiSelectDropdownValueTypeOnTriggerEnableDisable = page.GetComponentByID<SilverMultiSelectDropdown>("79144fad-45a4-4424-a86a-72b7acfb3f55");

                    // The enabled check and the disabled check below use different waits on
                    // purpose. Each dropdown is expected to settle into its own startup state.
                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownValueTypeAtStartupEnableDisable.IsEnabledWithWait(),
                                                      "Fail : Given true to its FlowInput then also multiSelectDropdownEnableFromFlowData is disabled on form ");

                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownComplexTypeOnEnableAtStartUp.IsHiddenWithWait(),
                           "Fail : Given false to its FlowInput then also multiSelectDropdownHiddenFromFlowData is displayed on form ");

                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownValueTypeOnTriggerEnableDisable.IsDisabledWithWait(),
                                                     "Fail : Given false to its FlowInput then also multiSelectDropdownDisableFromFlowData is enabled on form ");

                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownComplexTypeOnValueChangeEnableDisable.IsVisibleWithWait(),
                                                      "Fail : Given true to its FlowInput then also multiSelectDropdownVisibleFromFlowData is not visible on form ");

                    // Submitting moves the flow to the next form. Every component reference taken
                    // before this point belongs to the form being left.
                    submitButton.Click();

                    // This blocks until the submit finishes, so the lookups that follow find
                    // controls on the new form.
                    page.WaitForFormSubmit();

                    // Every component is looked up again by the same IDs. The checks after the
                    // submit then use the controls on the page as it stands now, not the
                    // references obtained before submission.
                    multiSelectDropdownAtStartup = page.GetComponentByID<SilverMultiSelectDropdown>("6f77d3c3-47b9-4c17-806e-521c6d49a6b5");
                    multiSelectDropdownOnValueChange = page.GetComponentByID<SilverMultiSelectDropdown>("db88d36d-131c-485c-8c07-7234f6f0b1d0");
                    multiSelectDropdownOnTrigger = page.GetComponentByID<SilverMultiSelectDropdown>("76231adc-e4e1-4b27-9cb8-fbf2fabc0817");
                    multiSelectDropdownValueTypeAtStartup = page.GetComponentByID<SilverMultiSelectDropdown>("e5a766ef-a157-4277-a0cf-228c8528383e");
                    multiSelectDropdownComplexTypeAtStartup = page.GetComponentByID<SilverMultiSelectDropdown>("d0356de6-a8b1-4135-bcbe-4a28b53fa417");
                    multiSelectDropdownComplexTypeOnValueChange = page.GetComponentByID<SilverMultiSelectDropdown>("77004c0c-ed6a-4784-a0e6-77347d951260");
                    multiSelectDropdownComplexTypeOnTrigger = page.GetComponentByID<SilverMultiSelectDropdown>("840bcdb2-d417-46e8-b1da-4da5d0de2247");
                    multiSelectDropdownComplexType = page.GetComponentByID<SilverMultiSelectDropdown>("351a48bd-589c-4386-aa0e-4d3a875754d0");
                    submitButton = page.GetComponentByID<SilverButton>("968b4cf9-277c-41b1-8416-035167c65f43");


                    // On this form the same sources drive enabling and disabling instead of
                    // showing and hiding. The startup assertions therefore check the disabled
                    // state.
                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownValueTypeAtStartup.IsDisabledWithWait(),
                                                      "Fail: Value Type AtStartup multi select drop down not visible after rule run AtStartup.");

                    // Removing "Maruti Suzuki Ignis" from the source must disable both value-type
                    // dependents. Re-selecting "Skoda Kodiaq" must enable them again.
                    multiSelectDropdownAtStartup.RemoveItems("Maruti Suzuki Ignis");

                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnValueChange.IsDisabledWithWait(),
                                                      "Fail: Value Type OnValueChange multi select drop down is still enable after rule run OnValueChange.");

                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnTrigger.IsDisabledWithWait(),
                                                      "Fail: Value Type OnTrigger multi select drop down is still enable after rule run OnTrigger.");

                    multiSelectDropdownAtStartup.SelectItems("Skoda Kodiaq");

                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnValueChange.IsEnabledWithWait(),
                                                      "Fail: Value Type OnValueChange multi select drop down is still disabled after rule run OnValueChange.");

                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnTrigger.IsEnabledWithWait(),
                                                      "Fail: Value Type OnTrigger multi select drop down is still disabled after rule run OnTrigger.");

                    // This dropdown has to start disabled and become enabled only after "Yamaha"
                    // is selected in the complex-type source.
                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownComplexType.IsDisabledWithWait(),
                                                      "Fail: Complex type AtStartup multi select drop down complex Type is enabled after rule run AtStartup.");

                    // Selecting "Yamaha" here is followed by remove, select and remove again. Each
                    // toggle flips the dependents between disabled and enabled, so the order of
                    // these calls determines the state every later assertion expects.
                    multiSelectDropdownComplexTypeAtStartup.SelectItems("Yamaha");
                    
                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownComplexType.IsEnabledWithWait(),
                                                "Fail: Complex type AtStartup multi select drop down complex Type is disabled after rule run AtStartup.");
                   
                    // After this removal both complex-type dependents must go back to disabled.
                    multiSelectDropdownComplexTypeAtStartup.RemoveItems("Yamaha");

                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownComplexTypeOnValueChange.IsDisabledWithWait(),
                                                      "Fail: Complex type OnValueChange multi select drop down complex Type is still enabled after rule run OnValueChange.");

                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownComplexTypeOnTrigger.IsDisabledWithWait(),
                                                      "Fail: Complex type OnTrigger multi select drop down complex Type is still enabled after rule run OnTrigger.");

                    // Selecting "Yamaha" again must re-enable both dependents.
                    multiSelectDropdownComplexTypeAtStartup.SelectItems("Yamaha");

                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownComplexTypeOnValueChange.IsEnabledWithWait(),
                                                      "Fail: Complex type OnValueChange multi select drop down complex Type is still disabled after rule run OnValueChange.");

                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownComplexTypeOnTrigger.IsEnabledWithWait(),
                                                      "Fail: Complex type OnTrigger multi select drop down complex Type is still disabled after rule run OnTrigger.");

                    // The last removal leaves both dependents disabled. The colour checks below
                    // rely on that state.
                    multiSelectDropdownComplexTypeAtStartup.RemoveItems("Yamaha");

                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownComplexTypeOnValueChange.IsDisabledWithWait(),
                                                      "Fail: Complex type OnValueChange multi select drop down complex Type is still enabled after rule run OnValueChange.");
                    // A CSS property of this dropdown's text box is read while it is disabled. The
                    // value must equal the given rgba string exactly, which here has alpha 0.
                    multiSelectDropdownComplexTypeOnValueChange.AssertMultiSelectDropdownTextbox("color", "rgba(255, 255, 255, 0)",
                        "Fail: Expected color of multiSelectDropdownComplexTypeOnValueChangeEnableDisable as transparent(rgba(255, 255, 255, 0))");

                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownComplexTypeOnTrigger.IsDisabledWithWait(),
                                                      "Fail: Complex type OnTrigger multi select drop down complex Type is still enabled after rule run OnTrigger.");
                    // The on-trigger dependent is disabled at this point too, but its text box
                    // colour is expected to be opaque rgba(0, 0, 0, 1). That is a different value
                    // from the value-change dependent above.
                    multiSelectDropdownComplexTypeOnTrigger.AssertMultiSelectDropdownTextbox("color", "rgba(0, 0, 0, 1)",
                                                     "Fail: Expected css property - color of multiSelectDropdownComplexTypeOnTriggerEnableDisable as rgba(0, 0, 0, 1))");
                    // This dropdown and the search text box take part only in the final steps:
                    // enabling through typed text, then scrolling while disabled.
                    SilverMultiSelectDropdown disabledMultiSelectDropdown = page.GetComponentByID<SilverMultiSelectDropdown>("d8f488a9-410d-43f7-b22d-2082ea317e60");
                    SilverTextBox searchTextBox = page.GetComponentByID<SilverTextBox>("7dc2e434-b0af-423b-9a70-28b09fd41872");

                    // This uses IsDisabled without a wait, so the dropdown must already be
                    // disabled when this line runs.
                    FrameworkUnitTestAssertion.Assert(disabledMultiSelectDropdown.IsDisabled(),
                                                      "Fail: SilverMultiSelectDropdown is not not initially disabled, even after passing value as false to its initially enable property.");

                    // Typing "Admin" must satisfy the rule that enables the dropdown. The shorter
                    // text "ad" typed later must not.
                    searchTextBox.Text = "Admin";

                    FrameworkUnitTestAssertion.Assert(disabledMultiSelectDropdown.IsEnabledWithWait(),
                                                      "Fail: SilverMultiSelectDropdown is not not getting enabled via visibility rule, when entering correct value inside textbox.");

                    // Only "JK" is selected by this test. The assertion below also expects "UP"
                    // and "MP", so those two must already be selected before this step.
                    disabledMultiSelectDropdown.SelectItems("JK");

                    // IsItemsSelected is given all three items. The check fails if any of them is
                    // not reported as selected.
                    FrameworkUnitTestAssertion.Assert(disabledMultiSelectDropdown.IsItemsSelected("UP", "MP", "JK"),
                                                      "Fail: Not getting expected item as selected of disabledMultiSelectDropdown, expected selected item as 'UP','MP','JK' .");

                    // The scroll position must still be 0 after the selection. string.Format calls
                    // GetTopScrollPosition again when the message is built, so the message shows a
                    // second reading, not necessarily the one that was compared.
                    FrameworkUnitTestAssertion.Assert(disabledMultiSelectDropdown.GetTopScrollPosition() == 0,
                                                      string.Format("Fail: Top scroll position of disabledMultiSelectDropdown is not matching when selecting an item from drop downlist, expected '0' but getting '{0}'", disabledMultiSelectDropdown.GetTopScrollPosition()));

                    // Changing the text to "ad" has to disable the dropdown again while "JK" stays
                    // selected. The hover and scroll check below depends on that.
                    searchTextBox.Text = "ad";

                    FrameworkUnitTestAssertion.Assert(disabledMultiSelectDropdown.IsDisabledWithWait(),
                                                     "Fail: SilverMultiSelectDropdown is not not getting disabled via visibility rule, when entering wrong value inside textbox.");

                    // Hovering over the selected "JK" item is done while the dropdown is disabled.
                    disabledMultiSelectDropdown.HoverOnSelectedItem("JK");

                    // The dropdown is expected to have scrolled to exactly 38 after the hover. The
                    // message again reads the position a second time for its text.
                    FrameworkUnitTestAssertion.Assert(disabledMultiSelectDropdown.GetTopScrollPosition() == 38,
                                                     string.Format("Fail: Top scroll position of MultiSelectDropdown is not matching when scolling on it when its disabled, expected '38' but getting '{0}'", disabledMultiSelectDropdown.GetTopScrollPosition()));

                }, ignoreJsErrors: false);
            }

            /// <summary>
            /// Checks the same kinds of rules as VisibilityRuleTest, but on a flow whose rules read
            /// form input data. The test has no submit step, and each source dropdown is changed
            /// only once.
            /// </summary>
            [Test]
            public void VisibilityRuleUsingFormInputData()
            {
                // Everything runs on the single form opened here, so each component is looked up
                // only once.
                WebTestRunner.RunTest(driver =>
                {
                    // This flow ID differs from the one in VisibilityRuleTest. The component IDs
                    // below are resolved against this flow's form.
                    RunFlowPage page = new RunFlowPage(driver, "9ff82f50-a80d-11e7-9c02-902b34b41aa4");

                    // Several component IDs match those used in VisibilityRuleTest, but the
                    // variable names here give them different roles. What each must do is set only
                    // by the assertions in this test.
                    SilverMultiSelectDropdown multiSelectDropdownAtStartupUsingFormInputData = page.GetComponentByID<SilverMultiSelectDropdown>("6f77d3c3-47b9-4c17-806e-521c6d49a6b5");
                    SilverMultiSelectDropdown multiSelectDropdownOnValueChangeUsingFormInputData = page.GetComponentByID<SilverMultiSelectDropdown>("76231adc-e4e1-4b27-9cb8-fbf2fabc0817");
                    SilverMultiSelectDropdown multiSelectDropdownOnTriggerUsingFormInputData = page.GetComponentByID<SilverMultiSelectDropdown>("e5a766ef-a157-4277-a0cf-228c8528383e");
                    SilverMultiSelectDropdown multiSelectDropdownComplexTypeAtStartupUsingFormInputData = page.GetComponentByID<SilverMultiSelectDropdown>("d0356de6-a8b1-4135-bcbe-4a28b53fa417");
                    SilverMultiSelectDropdown multiSelectDropdownComplexTypeOnTriggerUsingFormInputData = page.GetComponentByID<SilverMultiSelectDropdown>("840bcdb2-d417-46e8-b1da-4da5d0de2247");
                    SilverMultiSelectDropdown multiSelectDropdownComplexTypeUsingFormInputData = page.GetComponentByID<SilverMultiSelectDropdown>("351a48bd-589c-4386-aa0e-4d3a875754d0");
                    
                    // Before any interaction, the startup rule must have disabled this dropdown.
                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnTriggerUsingFormInputData.IsDisabledWithWait(),
                                                      "Fail: Value type visibility rule AtStartup using forminputdata. " +
                                                      "Multi select drop down not disabled after rule run AtStartup.");

                    // Selecting "Maruti Suzuki Ignis" in the value-type source must make the
                    // dependent dropdown visible.
                    multiSelectDropdownAtStartupUsingFormInputData.SelectItems("Maruti Suzuki Ignis");
                    
                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnValueChangeUsingFormInputData.IsVisibleWithWait(),
                                                      "Fail: Value type visibility rule OnTrigger using forminputdata. " +
                                                      "Multi select drop down is still visible after rule run OnTrigger.");

                    // Both conditions are combined with && and must hold for the assertion to
                    // pass. If the visibility wait returns false, the enabled wait is never
                    // called.
                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownComplexTypeUsingFormInputData.IsVisibleWithWait() && multiSelectDropdownComplexTypeUsingFormInputData.IsEnabledWithWait(),
                                                      "Fail: Complex type visibility rule AtStartup using forminputdata. " +
                                                      "Multi select drop down of complex Type is hidden/disabled after rule run AtStartup.");

                    // Selecting "Honda" in the complex-type source is the only change made to it.
                    // The assertion below checks that this disables the on-trigger dependent.
                    multiSelectDropdownComplexTypeAtStartupUsingFormInputData.SelectItems("Honda");
                    
                    // This is the last check in the class. The dependent must end disabled after
                    // the "Honda" selection.
                    FrameworkUnitTestAssertion.Assert(multiSelectDropdownComplexTypeOnTriggerUsingFormInputData.IsDisabledWithWait(),
                                                      "Fail: Complex type visibility rule OnTrigger using forminputdata. " +
                                                      "Multi select drop down complex Type is still enable after rule run OnTrigger.");
                }, ignoreJsErrors: false);
            }

          
        }             
      }
}
