/*
 * Drives a list control on running flow forms through a browser and checks how it selects,
 * validates, styles, shows, hides and passes on values. Each NUnit test hands its steps to
 * WebTestRunner.RunTest as a lambda that receives the driver. The lambda opens a RunFlowPage by
 * form ID, looks up components by component ID, then mixes selections, clicks and
 * FrameworkUnitTestAssertion checks. WaitForFormSubmit moves the flow to the next form, and
 * components are then looked up again, often under the same IDs, so later checks read the next
 * form. Two tests first change shared state, a new account or the portal time format, and undo it
 * in a finally block.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using System.Globalization;
using System.Linq;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Portal;
using JaltaTec.UnitTests.Tests.Utilities;


namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    /// <summary>
    /// The category attribute files the fixture under a form-controls group and a list-controls
    /// subgroup. TestFixture makes NUnit pick up the [Test] methods below. None of the methods
    /// share fields: every component, button and page object lives only inside one test's lambda,
    /// so the tests do not depend on one another's order.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form List Controls")]
    [TestFixture]
    public class SilverListWebTest : BaseUnitTest
    {
        /// <summary>
        /// Fills one form and clicks its button twice. The first click is made while one required
        /// list is still empty, so the form stays put and shows that list's required message. The
        /// second click, made once that list has a value, submits. The test then looks up the same
        /// component IDs on the next form and checks that each selection, and one untouched
        /// default, arrived there.
        /// </summary>
        [Test]
        public void SingleSelectBasicTest()
        {
            // Everything the test does runs inside this lambda with the driver RunTest supplies.
            // The page and component objects created here are local to the lambda and are not
            // reused by any other test.
            WebTestRunner.RunTest(driver =>
            {
                // bug 39879 and 40261
                var silverListRunFlowPage = new RunFlowPage(driver, "56fa758d-a8f7-11e7-9c02-902b34b41aa4"); //BasicTestForm
                // Controls are found by component ID, not by label or position. Several of these
                // IDs are looked up a second time after the submit below, and that second lookup
                // is how the test reaches the values mapped onto the next form.
                var staticSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("cc1dd0a0-d499-463d-813a-7d023e5e6b08"); 
                // This list is never given a selection on this form. After the submit its
                // counterpart must still show its default item, which shows that an untouched
                // default is passed on like a chosen value.
                var staticSilverListWithDefaultSelectedItem = silverListRunFlowPage.GetComponentByID<SilverList>("2df13e9d-dd6f-4d37-ba28-4a5b6c4c7535"); 
                var datetimeSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("00d33abe-594a-4a7e-97f2-5b31d3a748cc"); 
                var decimalSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("2c175321-8b65-4902-9551-7b0660c322ee");; 
                // Left empty until after the first button click, so that click has a
                // required-field failure to show on this list.
                var RequiredOutcomeScenarioSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("60fe9745-61df-4681-8141-5e9fbc7090a8");
                var initiallyEnableFalseSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("61f0b3d0-26b0-40c2-aebf-d95c2ecf8aa2");
                var initiallyVisibleFalseSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("3ba8e90a-bf79-4ebe-ab45-0632cfb02140");
                // The two complex-type lists are chosen by an item's display text below. On the
                // next form the same display text must show as selected, so the check covers the
                // whole path from item object to mapped value.
                var complexTypeOutputOnlySilverList = silverListRunFlowPage.GetComponentByID<SilverList>("cda2c51f-de1d-49ad-84f4-b6a3e5fcd930");
                var complexTypeOutputMemberOnlySilverList = silverListRunFlowPage.GetComponentByID<SilverList>("0dda6cab-2e5b-495c-9d39-d424e3c30d6f");
                // These two lists take part only in the computed style checks further down. No
                // selection is made on either of them in this test.
                SilverList ExternalCssClassSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("ac718539-e69b-4f45-8673-0d5298b08ac2");
                SilverList CutomsFormFontSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("a97ea3bb-c756-489e-a0bc-36ea6e5ac433");
                var initiallyEnableFalseComplexTypeSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("eb588469-0c0c-4b49-871a-111d134d7e49");
                var initiallyVisibleFalseComplexTypeSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("2ce9a8bb-5c94-42f0-b869-cf67d45e32de");
                // The same button is clicked twice: once with the required list empty, expecting
                // validation to hold the form, and once after that list is filled, expecting the
                // submit.
                var silverButton = silverListRunFlowPage.GetComponentByID<SilverButton>("852d8622-8e82-4565-a568-7385f7d499b4");
               

                // The help text is compared with ==, so it must equal the shared constant exactly,
                // with the same case, spacing and punctuation, not merely contain it.
                FrameworkUnitTestAssertion.Assert(staticSilverList.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{staticSilverList.HelpMessage}'");

                // Bug 40416 
                FrameworkUnitTestAssertion.Assert(complexTypeOutputMemberOnlySilverList.IsVerticalScrollbarDisplayed(), "Fail: vertical scrollBar is not displayed on complexTypeOutputMemberOnlySilverList .");
                // Checked together with the previous line, this one makes sure the scrollbar probe
                // tells two lists apart. If IsVerticalScrollbarDisplayed gave the same answer for
                // every list, one of the two checks would fail.
                FrameworkUnitTestAssertion.Assert(!staticSilverList.IsVerticalScrollbarDisplayed(), "Fail: vertical scrollBar is displayed on staticSilverList.");

                // The third expected item is a verbatim string: each doubled quote stands for one
                // quote character and every backslash is kept as written. The list must therefore
                // hold an item whose text carries quotes, brackets, slashes and the other
                // punctuation exactly as shown here.
                FrameworkUnitTestAssertion.Assert(staticSilverList.IsInList(new[] { "Honda", "Tata", @"Testing""`~!@#$%^&*("")_+=-`{12}][\|;:/?.'>,/*-+.~!@#$%^&*("")_+=-`{0O}][\|;:/?.'>,/*-+."}), $"Fail: SilverList does not has items whose text contains special characters.");
                // Every list that must reach the next form gets its selection before the first
                // click. That leaves the required list as the only empty field the click can
                // complain about.
                staticSilverList.SelectItem("Honda");
                // Date and decimal lists are selected by the text they display, so each string
                // must match the list's rendering exactly, including the date order and the
                // 24-hour clock.
                datetimeSilverList.SelectItem("10/31/2017 18:42:50");
                decimalSilverList.SelectItem("25.35");
                // No WaitForFormSubmit follows this click. The form is expected to stay on screen
                // so the required message can be read from it.
                silverButton.Click();
               
                // The required message is read from the list left empty on purpose. Selecting an
                // item on the next line satisfies it, and that is what lets the second click
                // submit.
                FrameworkUnitTestAssertion.Assert(RequiredOutcomeScenarioSilverList.HasValidationWithMessage("'selected RequiredOutcomeScenarioSilverList' must be specified"), $"Fail: RequiredOutcomeScenarioSilverList doesn't have required validation error.");
                RequiredOutcomeScenarioSilverList.SelectItem("Orange");
                // Nothing is done to these lists. They must already be disabled and hidden from
                // the way the form loads, and the waiting variants give the page time to reach
                // that state.
                FrameworkUnitTestAssertion.Assert(initiallyEnableFalseSilverList.IsDisabledWithWait(), $"Fail: InitiallyEnableFalseSilverList was initially enable.");
                FrameworkUnitTestAssertion.Assert(initiallyVisibleFalseSilverList.IsHiddenWithWait(), $"Fail: InitiallyVisibleFalseSilverList was initially visible.");
                // Complex-type lists take the display text of one item, not the object behind it.
                // The mapped checks after the submit expect that same text to be selected.
                complexTypeOutputOnlySilverList.SelectItem("SYSTEM");
                complexTypeOutputMemberOnlySilverList.SelectItem("ADMINISTRATOR ACCOUNT");
                // Same load-state checks as above, repeated for the complex-type lists, with no
                // action taken on them beforehand.
                FrameworkUnitTestAssertion.Assert(initiallyEnableFalseComplexTypeSilverList.IsDisabledWithWait(), $"Fail: InitiallyEnableFalseComplexTypeSilverList was initially enable.");
                FrameworkUnitTestAssertion.Assert(initiallyVisibleFalseComplexTypeSilverList.IsHiddenWithWait(), $"Fail: InitiallyVisibleFalseComplexTypeSilverList was initially visible.");
                
                // bug 40800
                FrameworkUnitTestAssertion.Assert(ExternalCssClassSilverList.AssertListItemHasFontFamily("Verdana"), $"Fail: ExternalCssClassSilverList control font-family doesn't matched. Expected: Verdana"); 
                // Computed style values are compared as text, so the size must read exactly 13px,
                // with no spaces and no other unit.
                ExternalCssClassSilverList.AssertCssSilverListItem("font-size", "13px", "externalCssClassSilverList font-size");
                // Colors come back in rgba form; 255, 0, 0 with alpha 1 is fully opaque red. A
                // plain hex value or a named color would not match this string.
                ExternalCssClassSilverList.AssertCssSilverListItem("color", "rgba(255, 0, 0, 1)", "externalCssClassSilverList color");

                // This list's item must carry the expected font family, here coming from the
                // form's own custom font setting rather than from a CSS class.
                FrameworkUnitTestAssertion.Assert(CutomsFormFontSilverList.AssertListItemHasFontFamily("Courier New"), $"Fail: CutomsFormFontSilverList control font-family doesn't matched. Expected: Courier New");
                // Each style property is checked on its own. The third argument is the label the
                // helper uses to say which check it is making.
                CutomsFormFontSilverList.AssertCssSilverListItem("font-style", "italic", "externalCssClassSilverList font-style");
                CutomsFormFontSilverList.AssertCssSilverListItem("font-size", "15px", "externalCssClassSilverList font-size");
                // rgba(0, 0, 0, 1) is opaque black, in the same rgba form as the earlier color
                // check.
                CutomsFormFontSilverList.AssertCssSilverListItem("color", "rgba(0, 0, 0, 1)", "externalCssClassSilverList color");
                // Weight is compared as the number 700, which CSS uses for bold. A computed value
                // given as the word bold would not match.
                CutomsFormFontSilverList.AssertCssSilverListItem("font-weight", "700", "externalCssClassSilverList font-weight");
                // Text decoration must read just the word underline, the last of the five
                // properties checked on this list.
                CutomsFormFontSilverList.AssertCssSilverListItem("text-decoration", "underline", "externalCssClassSilverList text-decoration");

                // All required values are now in place, so this click is expected to submit. The
                // wait that follows blocks until the next form has loaded.
                silverButton.Click();
                silverListRunFlowPage.WaitForFormSubmit();

                var mappedSilverLabel = silverListRunFlowPage.GetComponentByID<SilverLabel>("9c09d988-0025-459d-b8ea-a04c8eacdc9b");
                // The same component ID as before the submit. These objects are fetched again so
                // that they point at the next form's controls and not at the ones from the form
                // that was left.
                var mappedStaticSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("cc1dd0a0-d499-463d-813a-7d023e5e6b08");
                var mappedStaticSilverListWithDefaultSelectedItem = silverListRunFlowPage.GetComponentByID<SilverList>("2df13e9d-dd6f-4d37-ba28-4a5b6c4c7535");
                var mappedDatetimeSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("00d33abe-594a-4a7e-97f2-5b31d3a748cc");
                var mappeddecimalSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("2c175321-8b65-4902-9551-7b0660c322ee"); 
                var mappedComplexTypeOutputOnlySilverList = silverListRunFlowPage.GetComponentByID<SilverList>("cda2c51f-de1d-49ad-84f4-b6a3e5fcd930");
                var mappedComplexTypeOutputMemberOnlySilverList = silverListRunFlowPage.GetComponentByID<SilverList>("0dda6cab-2e5b-495c-9d39-d424e3c30d6f"); 

                // The interpolated failure message is built before Assert runs, so GetSelectedItem
                // is called even when the check passes. Joining with ", " lists every selected
                // item when there is more than one.
                FrameworkUnitTestAssertion.Assert(mappedStaticSilverList.IsItemSelected("Honda"), $"Fail: Selected value for StaticSilverList is not mapped to next form, Expected 'Honda' to be selected for mappedStaticSilverList but getting '{string.Join(", ", mappedStaticSilverList.GetSelectedItem())}'.");

                // The expected item is the one the list shows by default. The test never selected
                // it, yet it must appear on the next form.
                FrameworkUnitTestAssertion.Assert(mappedStaticSilverListWithDefaultSelectedItem.IsItemSelected("Yamaha"), $"Fail: Selected value for StaticSilverListWithDefaultSelectedItem is not mapped to next form, Expected 'Yamaha' to be selected for mappedStaticSilverListWithDefaultSelectedItem but getting '{string.Join(", ", mappedStaticSilverListWithDefaultSelectedItem.GetSelectedItem())}'.");

                // The date text must come back in exactly the form it was selected in on the first
                // form, down to the seconds.
                FrameworkUnitTestAssertion.Assert(mappedDatetimeSilverList.IsItemSelected("10/31/2017 18:42:50"), $"Fail: Selected value for DatetimeSilverList is not mapped to next form, Expected '10/31/2017 18:42:50' to be selected for mappedDatetimeSilverList but getting '{string.Join(", ", mappedDatetimeSilverList.GetSelectedItem())}'.");

                // The decimal must also round-trip as the same text, with its two decimal places
                // and no added trailing zeros.
                FrameworkUnitTestAssertion.Assert(mappeddecimalSilverList.IsItemSelected("25.35"), $"Fail: Selected value for DecimalSilverList is not mapped to next form, Expected '25.35' to be selected for mappeddecimalSilverList but getting ''{string.Join(", ", mappeddecimalSilverList.GetSelectedItem())}'.");

                // Both complex-type lists are checked by the display text chosen earlier, one for
                // the output-only list and one for the output-member list.
                FrameworkUnitTestAssertion.Assert(mappedComplexTypeOutputOnlySilverList.IsItemSelected("SYSTEM"), $"Fail: Selected value for ComplexTypeOutputOnlySilverList is not mapped to next form, Expected 'SYSTEM' to be selected for mappedComplexTypeOutputOnlySilverList but getting '{string.Join(", ", mappedComplexTypeOutputOnlySilverList.GetSelectedItem())}'.");

                FrameworkUnitTestAssertion.Assert(mappedComplexTypeOutputMemberOnlySilverList.IsItemSelected("ADMINISTRATOR ACCOUNT"), $"Fail: Selected value for ComplexTypeOutputMemberOnlySilverList is not mapped to next form, Expected 'ADMINISTRATOR ACCOUNT' to be selected for mappedComplexTypeOutputMemberOnlySilverList but getting '{string.Join(", ", mappedComplexTypeOutputMemberOnlySilverList.GetSelectedItem())}'.");

            });
        }

        /// <summary>
        /// Multi-select version of the basic test. It uses three clicks: the first shows the plain
        /// required message, the second shows the complex-type required message, and the third
        /// submits. On the next form, the shift selections are expected to have turned into full
        /// ranges, and the required lists' values are read from controls with different component
        /// IDs.
        /// </summary>
        [Test]
        public void MultipleSelectBasicTest()
        {
            // The steps run inside the lambda given to RunTest, with the driver it supplies, as in
            // the other tests of this fixture.
            WebTestRunner.RunTest(driver =>
            {
                // bug 39879 and 40261
                var silverListRunFlowPage = new RunFlowPage(driver, "c03909bf-a90f-11e7-9c02-902b34b41aa4"); //BasicMultipleSelectTestForm
                // Most IDs match the single-select test's, but they belong to a different form
                // opened above, so they name that form's controls.
                var staticMultipleSelectSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("cc1dd0a0-d499-463d-813a-7d023e5e6b08");
                var staticMultipleSelecttSilverListWithDefaultSelectedItem = silverListRunFlowPage.GetComponentByID<SilverList>("2df13e9d-dd6f-4d37-ba28-4a5b6c4c7535");
                var datetimeMultipleSelectSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("00d33abe-594a-4a7e-97f2-5b31d3a748cc");
                var decimalMultipleSelectSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("2c175321-8b65-4902-9551-7b0660c322ee");;
                var RequiredOutcomeScenarioMultiSelectSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("60fe9745-61df-4681-8141-5e9fbc7090a8");
                var initiallyEnableFalseMultipleSelectSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("61f0b3d0-26b0-40c2-aebf-d95c2ecf8aa2");
                var initiallyVisibleFalseMultipleSelectSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("3ba8e90a-bf79-4ebe-ab45-0632cfb02140");
                var complexTypeOutputOnlyMultipleSelectSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("cda2c51f-de1d-49ad-84f4-b6a3e5fcd930");
                var complexTypeOutputMemberOnlyMultipleSelectSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("0dda6cab-2e5b-495c-9d39-d424e3c30d6f");
                // This complex-type required list stays empty through the first click and is only
                // filled after the second. That order lets each click show a different required
                // message.
                var complexTypeRequiredOutcomeScenarioSilverList  = silverListRunFlowPage.GetComponentByID<SilverList>("c44d112e-26bf-4fc1-9f9e-39285c0673d5");
                var complexTypeinitiallyEnableFalseComplexTypeSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("eb588469-0c0c-4b49-871a-111d134d7e49");
                var complexTypeinitiallyVisibleFalseComplexTypeSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("2ce9a8bb-5c94-42f0-b869-cf67d45e32de");
                var silverButton = silverListRunFlowPage.GetComponentByID<SilverButton>("852d8622-8e82-4565-a568-7385f7d499b4");
                

                // A shift selection selects every item from the first endpoint through the second.
                // The next form later expects three items for these two endpoints, so exactly one
                // item sits between them in this list.
                staticMultipleSelectSilverList.MultiSelectItemUsingShiftKey("BMW", "Tata");
                // Here the next form expects only the two endpoints, so the two dates sit next to
                // each other in the list and the range adds nothing between them.
                datetimeMultipleSelectSilverList.MultiSelectItemUsingShiftKey("12/5/2017 12:14:25", "8/5/2017 12:14:30");
                // These endpoints are also next to each other. The later check expects just these
                // two decimal values and nothing else.
                decimalMultipleSelectSilverList.MultiSelectItemUsingShiftKey("63.78", "56");
               
                // First click, made while both required lists are empty. The check that follows
                // reads only the plain list's message.
                silverButton.Click();

                FrameworkUnitTestAssertion.Assert(RequiredOutcomeScenarioMultiSelectSilverList.HasValidationWithMessage("'selected RequiredOutcomeScenarioSilverList' must be specified"), $"Fail: RequiredOutcomeScenarioMultiSelectSilverList doesn't have required validation error.");
                // SelectItem on a multi-select list picks a single item. The next form then
                // expects exactly that one item.
                RequiredOutcomeScenarioMultiSelectSilverList.SelectItem("Bentley");
                FrameworkUnitTestAssertion.Assert(initiallyEnableFalseMultipleSelectSilverList.IsDisabledWithWait(), $"Fail: initiallyEnableFalseMultipleSelectSilverList was initially enable.");
                FrameworkUnitTestAssertion.Assert(initiallyVisibleFalseMultipleSelectSilverList.IsHiddenWithWait(), $"Fail: initiallyVisibleFalseMultipleSelectSilverList was initially visible.");
                // The expected result on the next form holds three entries for this two-endpoint
                // range, so one entry lies between the endpoints.
                complexTypeOutputOnlyMultipleSelectSilverList.MultiSelectItemUsingShiftKey("admin@company.example", "user@company.example");
                complexTypeOutputMemberOnlyMultipleSelectSilverList.MultiSelectItemUsingShiftKey("ADMINISTRATOR ACCOUNT", "DESIGNER ACCOUNT");



                // Second click. The plain required list is filled now, so the message expected is
                // the complex-type list's.
                silverButton.Click();

                FrameworkUnitTestAssertion.Assert(complexTypeRequiredOutcomeScenarioSilverList.HasValidationWithMessage("'selected ComplexTypeRequiredOutcomeScenarioSilverList' must be specified"),
                    $"Fail: complexTypeRequiredOutcomeScenarioMultipleSelectSilverList doesn't have required validation error.");
                // The next form expects just these two entries, so they are adjacent in this list.
                complexTypeRequiredOutcomeScenarioSilverList.MultiSelectItemUsingShiftKey("designer@company.example", "user@company.example");

                FrameworkUnitTestAssertion.Assert(complexTypeinitiallyEnableFalseComplexTypeSilverList.IsDisabledWithWait(), $"Fail: InitiallyEnableFalseComplexTypeSilverList was initially enable.");
                FrameworkUnitTestAssertion.Assert(complexTypeinitiallyVisibleFalseComplexTypeSilverList.IsHiddenWithWait(), $"Fail: InitiallyVisibleFalseComplexTypeSilverList was initially visible.");

                // Third click, made once every required list has a value. The wait that follows
                // expects the submit to go through.
                silverButton.Click();
                silverListRunFlowPage.WaitForFormSubmit();

                var mappedSilverLabel = silverListRunFlowPage.GetComponentByID<SilverLabel>("8adf1e86-1a77-4546-80bb-5f29cde64fcb");
                var mappedStaticMultipleSelectSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("cc1dd0a0-d499-463d-813a-7d023e5e6b08");
                var mappedStaticSilverListWithDefaultSelectedItem = silverListRunFlowPage.GetComponentByID<SilverList>("2df13e9d-dd6f-4d37-ba28-4a5b6c4c7535");
                var mappedDatetimeMultiSelectSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("00d33abe-594a-4a7e-97f2-5b31d3a748cc");
                var mappeddecimalMultiSelectSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("2c175321-8b65-4902-9551-7b0660c322ee");
                // On the next form the required lists are looked up by IDs different from the
                // first form's, unlike most of the other lists.
                var mappedRequiredOutcomeScenarioMultiSelectSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("509da95d-3d27-426c-8f93-45bf0e6e86e8");
                var mappedComplexTypeOutputOnlyMultipleSelectSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("cda2c51f-de1d-49ad-84f4-b6a3e5fcd930");
                var mappedComplexTypeOutputMemberOnlyMultipleSelectSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("0dda6cab-2e5b-495c-9d39-d424e3c30d6f");
                var mappedComplexTypeRequiredOutcomeScenario = silverListRunFlowPage.GetComponentByID<SilverList>("2b45fc40-b3d9-4df5-af78-6287789a3517");

                // Three expected items from a selection that named two, with the middle one added
                // by the shift range.
                FrameworkUnitTestAssertion.Assert(mappedStaticMultipleSelectSilverList.IsItemSelected("BMW", "Honda","Tata"), $"Fail: Multi selected value for staticMultipleSelectSilverList is not mapped to next form, Expected 'BMW,Honda,Tata' to be muti selected for mappedStaticSilverList but getting '{string.Join(", ", mappedStaticMultipleSelectSilverList.GetSelectedItem())}'.");
                // The default-selected list is again never touched, and its single default item
                // must carry over to the next form.
                FrameworkUnitTestAssertion.Assert(mappedStaticSilverListWithDefaultSelectedItem.IsItemSelected("Hero"), $"Fail: Given default selected value for staticMultipleSelectSilverListWithDefaultSelectedItem is not mapped to next form, Expected 'Hero' to be selected for mappedStaticSilverListWithDefaultSelectedItem but getting '{string.Join(", ", mappedStaticSilverListWithDefaultSelectedItem.GetSelectedItem())}'.");
                FrameworkUnitTestAssertion.Assert(mappedDatetimeMultiSelectSilverList.IsItemSelected("12/5/2017 12:14:25", "8/5/2017 12:14:30"), $"Fail: Multi selected value for datetimeMultipleSelectSilverList is not mapped to next form, Expected '12/5/2017 12:14:25', '8/5/2017 12:14:30' to be muti selected for mappedDatetimeSilverList but getting '{string.Join(", ", mappedDatetimeMultiSelectSilverList.GetSelectedItem())}'.");
                FrameworkUnitTestAssertion.Assert(mappeddecimalMultiSelectSilverList.IsItemSelected("63.78", "56"), $"Fail: Multi selected value for decimalMultipleSelectSilverList is not mapped to next form, Expected '63.78, 56' to be muti selected for mappeddecimalSilverList but getting '{string.Join(", ", mappeddecimalMultiSelectSilverList.GetSelectedItem())}'.");
                FrameworkUnitTestAssertion.Assert(mappedRequiredOutcomeScenarioMultiSelectSilverList.IsItemSelected("Bentley"), $"Fail: Selected value for requiredOutcomeScenarioMultipleSelectSilverList is not mapped to next form, Expected 'Bentley' to be selected for mappedrequirdOutcomeScenarioSilverList but getting '{string.Join(", ", mappedRequiredOutcomeScenarioMultiSelectSilverList.GetSelectedItem())}'.");

                // The middle entry of the range must be mapped across too, not only the two
                // endpoints that were named.
                FrameworkUnitTestAssertion.Assert(mappedComplexTypeOutputOnlyMultipleSelectSilverList.IsItemSelected("admin@company.example", "designer@company.example", "user@company.example"), $"Fail: Multi selected value for complexTypeOutputOnlyMultipleSelectSilverList is not mapped to next form, Expected 'admin@company.example, designer@company.example, user@company.example' to be selected for mappedComplexTypeOutputOnlySilverList but getting '{string.Join(", ", mappedComplexTypeOutputOnlyMultipleSelectSilverList.GetSelectedItem())}'.");
                FrameworkUnitTestAssertion.Assert(mappedComplexTypeOutputMemberOnlyMultipleSelectSilverList.IsItemSelected("ADMINISTRATOR ACCOUNT", "DESIGNER ACCOUNT"), $"Fail: Multi selected value for complexTypeOutputMemberOnlyMultipleSelectSilverList is not mapped to next form, Expected 'ADMINISTRATOR ACCOUNT,DESIGNER ACCOUNT' to be selected for mappedComplexTypeOutputMemberOnlySilverList but getting '{string.Join(", ", mappedComplexTypeOutputMemberOnlyMultipleSelectSilverList.GetSelectedItem())}'.");

                // This list was filled only after the second click, yet its values must still
                // reach the next form after the third.
                FrameworkUnitTestAssertion.Assert(mappedComplexTypeRequiredOutcomeScenario.IsItemSelected("designer@company.example", "user@company.example"), 
                    $"Fail: Multi selected value for complexTypeRequiredOutcomeScenarioMultipleSelectSilverList is not mapped to next form, Expected 'designer@company.example, user@company.example' to be selected for mappedComplexTypeRequiredOutcomeScenario but getting '{string.Join(", ", mappedComplexTypeRequiredOutcomeScenario.GetSelectedItem())}'.");
            });
        }

        /// <summary>
        /// Walks through four forms in turn. The first checks single-select data flows, the second
        /// checks the same flows in multi-select form, the third checks a flow into a text box and
        /// clearing to null, and the fourth checks two lists that share their selection and a third
        /// list fed from them.
        /// </summary>
        [Test]
        public void DataFlowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The first form is opened with the steps run inside RunTest's lambda, like the
                // other tests here.
                var silverListRunFlowPage = new RunFlowPage(driver, "c2055ad7-a9aa-11e7-9c02-902b34b41aa4"); //DataFlowTestForm

                // Each source list below is paired with a target list. The pair's name says when
                // the flow is expected to run: on value change, on trigger, at startup, or on
                // auto-run.
                var simpleStaticSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("7d45d47d-1008-4425-886e-d7d30b139b28");
                var singleTypeAssignToListAtRuleStart = silverListRunFlowPage.GetComponentByID<SilverList>("c01fbc05-4323-4aa8-a042-759c1c0831d7");
                var singleTypeOnValueChange = silverListRunFlowPage.GetComponentByID<SilverList>("20334a1b-bf5c-4896-adf7-022468695a90");
                var singleTypeOnTrigger = silverListRunFlowPage.GetComponentByID<SilverList>("a9c02941-498f-470c-b74e-d8b83912e2bd");
                var singleTypeAtStartup = silverListRunFlowPage.GetComponentByID<SilverList>("6b436ddd-97e2-4ff0-ae87-c0507ca3e56d");
                var singleTypeAssignToListAtStartup = silverListRunFlowPage.GetComponentByID<SilverList>("f580294b-9e4e-4c4f-b948-e23f2ffc4b32");
                var singleTypeAutoRun = silverListRunFlowPage.GetComponentByID<SilverList>("a6504d63-ca66-427a-9236-a32fc4f15c20");
                var singleTypeAutoRunAssignToList = silverListRunFlowPage.GetComponentByID<SilverList>("d3e74542-eec5-4fc3-8004-9ddf125351ff");
                var simpleComplexTypeList = silverListRunFlowPage.GetComponentByID<SilverList>("a75dbcb3-2966-4944-8f22-1ba456f9c6b4");
                var singlComplextypeOnValueChange = silverListRunFlowPage.GetComponentByID<SilverList>("0c04e4b9-06c7-4c57-87ef-47a1afd44227");
                var singlTypeComplextypeOnTrigger = silverListRunFlowPage.GetComponentByID<SilverList>("77ae2cbe-8bc0-4cc2-9362-b6ba6a7bf634");
                var singlTypeComplextypeAssignToListOnTrigger = silverListRunFlowPage.GetComponentByID<SilverList>("c5dd7c36-b13a-4efb-b5d0-c862082da6e8");
                var singleTypeComplextypeAtStartup = silverListRunFlowPage.GetComponentByID<SilverList>("c31d1618-eb56-423b-a653-6eb5cd5a2694");
                var singleTypeComplextypeAtStartupAssignToList = silverListRunFlowPage.GetComponentByID<SilverList>("db842b51-a308-4000-905b-7b54a53cf9be");
                var singleTypeComplextypeAutoRun = silverListRunFlowPage.GetComponentByID<SilverList>("5b9713e7-6472-4c23-a87d-4045f6801dc2");
                var singleTypeComplextypeAutoRunAssignToList = silverListRunFlowPage.GetComponentByID<SilverList>("5fd16739-bd1b-4972-800f-a1b01969cf07");
                var silverButton = silverListRunFlowPage.GetComponentByID<SilverButton>("f6d609b7-16b8-4085-88c0-1393f95c9ada");

                #region Value Type DataFlow Test
                // The source is selected twice with different items, and the target is checked
                // after each one. This shows the flow runs again on every change, not only on the
                // first.
                simpleStaticSilverList.SelectItem("Mango");
                FrameworkUnitTestAssertion.Assert(singleTypeAssignToListAtRuleStart.IsInList("Mango"), $"Fail: Unable to run data flow onvalue change of single select value type.");

                simpleStaticSilverList.SelectItem("Apple");
                FrameworkUnitTestAssertion.Assert(singleTypeAssignToListAtRuleStart.IsInList("Apple"), $"Fail: Unable to run data flow onvalue change of single select value type.");

                // Each target also gets a selection of the item it just received before the test
                // moves on. By the time the button is clicked, every list on the form holds a
                // value.
                singleTypeAssignToListAtRuleStart.SelectItem("Apple");
                // Selecting in this source must make the same value appear in the on-trigger
                // target checked next.
                singleTypeOnValueChange.SelectItem("85.21");
                FrameworkUnitTestAssertion.Assert(singleTypeOnTrigger.IsInList("85.21"), $"Fail: Unable to run data flow onTrigger(Selection Change) of single select value type.");
                singleTypeOnTrigger.SelectItem("85.21");

                // No action on this form comes before this check. The target must already hold its
                // value from the flow that runs when the form starts.
                FrameworkUnitTestAssertion.Assert(singleTypeAssignToListAtStartup.IsInList("5/19/2017 12:16:29"), $"Fail: Unable to run data flow AtStartup of single select value type.");
                singleTypeAssignToListAtStartup.SelectItem("5/19/2017 12:16:29");
                // Auto-run is checked twice with different values. The target must follow the
                // first value and then the second.
                singleTypeAutoRun.SelectItem("67");
                FrameworkUnitTestAssertion.Assert(singleTypeAutoRunAssignToList.IsInList("67"), $"Fail: Unable to run data flow AutoRun of single select value type.");
                singleTypeAutoRun.SelectItem("54");
                FrameworkUnitTestAssertion.Assert(singleTypeAutoRunAssignToList.IsInList("54"), $"Fail: Unable to run data flow AutoRun of single select value type.");
                singleTypeAutoRunAssignToList.SelectItem("54");


                #endregion
                #region Complex Type DataFlow Test
                // The complex-type sources repeat the value-type checks, using display text for
                // both the selection and the expected item.
                simpleComplexTypeList.SelectItem("Ford");
                FrameworkUnitTestAssertion.Assert(singlComplextypeOnValueChange.IsInList("Ford"), $"Fail: Unable to run data flow onvaluechange of single select complex type.");

                simpleComplexTypeList.SelectItem("Tesla");
                FrameworkUnitTestAssertion.Assert(singlComplextypeOnValueChange.IsInList("Tesla"), $"Fail: Unable to run data flow onvaluechange of single select complex type.");
                singlComplextypeOnValueChange.SelectItem("Tesla");

                // The on-trigger complex pair is checked with two different selections, and the
                // target must show each one after it is made.
                singlTypeComplextypeOnTrigger.SelectItem("Nissan Terrano");
                FrameworkUnitTestAssertion.Assert(singlTypeComplextypeAssignToListOnTrigger.IsInList("Nissan Terrano"),
                    $"Fail: Unable to run data flow OnTrigger(selection Change) of single select complex type.");
                singlTypeComplextypeOnTrigger.SelectItem("Porsche 911");
                FrameworkUnitTestAssertion.Assert(singlTypeComplextypeAssignToListOnTrigger.IsInList("Porsche 911"),
                    $"Fail: Unable to run data flow OnTrigger(selection Change) of single select complex type.");
                singlTypeComplextypeAssignToListOnTrigger.SelectItem("Porsche 911");

                // As with the value-type startup list, this target must already hold its item
                // before any selection is made.
                FrameworkUnitTestAssertion.Assert(singleTypeComplextypeAtStartupAssignToList.IsInList("89000"),
                    $"Fail: Unable to run data flow AtStartup of single select complex type.");

                singleTypeComplextypeAtStartupAssignToList.SelectItem("89000");
                // Two auto-run selections in a row. The target must contain each selected year
                // after its selection.
                singleTypeComplextypeAutoRun.SelectItem("2017");
                FrameworkUnitTestAssertion.Assert(singleTypeComplextypeAutoRunAssignToList.IsInList("2017"),
                    $"Fail: Unable to run data flow AutoRun of single select complex type.");
                singleTypeComplextypeAutoRun.SelectItem("2019");
                FrameworkUnitTestAssertion.Assert(singleTypeComplextypeAutoRunAssignToList.IsInList("2019"),
                    $"Fail: Unable to run data flow AutoRun of single select complex type.");
                singleTypeComplextypeAutoRunAssignToList.SelectItem("2019");
                #endregion

                // Every list now has a selection, so the submit is expected to go through. The
                // lists after it are the multi-select counterparts on the next form.
                silverButton.Click();
                silverListRunFlowPage.WaitForFormSubmit();

                // The same component IDs name the multi-select versions of the lists on the second
                // form.
                var simpleMultiSelectStaticSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("7d45d47d-1008-4425-886e-d7d30b139b28");
                var multipleTypeAssignToListAtRuleStart = silverListRunFlowPage.GetComponentByID<SilverList>("c01fbc05-4323-4aa8-a042-759c1c0831d7");
                var multiTypeOnValueChange = silverListRunFlowPage.GetComponentByID<SilverList>("20334a1b-bf5c-4896-adf7-022468695a90");
                var multiTypeOnTrigger = silverListRunFlowPage.GetComponentByID<SilverList>("a9c02941-498f-470c-b74e-d8b83912e2bd");
                var multiTypeAtStartup = silverListRunFlowPage.GetComponentByID<SilverList>("6b436ddd-97e2-4ff0-ae87-c0507ca3e56d");
                var multiTypeAssignToListAtStartup = silverListRunFlowPage.GetComponentByID<SilverList>("f580294b-9e4e-4c4f-b948-e23f2ffc4b32");
                var multiTypeAutoRun = silverListRunFlowPage.GetComponentByID<SilverList>("a6504d63-ca66-427a-9236-a32fc4f15c20");
                var multiTypeAutoRunAssignToList = silverListRunFlowPage.GetComponentByID<SilverList>("d3e74542-eec5-4fc3-8004-9ddf125351ff");
                var simpleComplexTypeMultiSelectList = silverListRunFlowPage.GetComponentByID<SilverList>("a75dbcb3-2966-4944-8f22-1ba456f9c6b4");
                var multicomplextypeOnValueChange = silverListRunFlowPage.GetComponentByID<SilverList>("0c04e4b9-06c7-4c57-87ef-47a1afd44227");
                var multiTypeComplextypeOnTrigger = silverListRunFlowPage.GetComponentByID<SilverList>("77ae2cbe-8bc0-4cc2-9362-b6ba6a7bf634");
                var multiTypeComplextypeAssignToListOnTrigger = silverListRunFlowPage.GetComponentByID<SilverList>("c5dd7c36-b13a-4efb-b5d0-c862082da6e8");
                var multiTypeComplextypeAtStartup = silverListRunFlowPage.GetComponentByID<SilverList>("c31d1618-eb56-423b-a653-6eb5cd5a2694");
                var multiTypeComplextypeAtStartupAssignToList = silverListRunFlowPage.GetComponentByID<SilverList>("db842b51-a308-4000-905b-7b54a53cf9be");
                var multiTypeComplextypeAutoRun = silverListRunFlowPage.GetComponentByID<SilverList>("5b9713e7-6472-4c23-a87d-4045f6801dc2");
                var multiTypeComplextypeAutoRunAssignToList = silverListRunFlowPage.GetComponentByID<SilverList>("5fd16739-bd1b-4972-800f-a1b01969cf07");
                var multiSelectSilverButton = silverListRunFlowPage.GetComponentByID<SilverButton>("f6d609b7-16b8-4085-88c0-1393f95c9ada"); 

                #region Basic Multi Select DataFlow Test

                // One range selection picks four items: the two endpoints and the two items
                // between them. All four must then be present in the target.
                simpleMultiSelectStaticSilverList.MultiSelectItemUsingShiftKey("Apple", "Watermelon");
                FrameworkUnitTestAssertion.Assert(multipleTypeAssignToListAtRuleStart.IsInList("Apple", "Orange", "Mango", "Watermelon"), $"Fail: Unable to run data flow OnValueChange of mutliple select value type.");
                multipleTypeAssignToListAtRuleStart.MultiSelectItemUsingShiftKey("Apple", "Watermelon");


                // The endpoints are adjacent, so only these two values are selected and expected
                // in the target.
                multiTypeOnValueChange.MultiSelectItemUsingShiftKey("75.36", "20.01");
                FrameworkUnitTestAssertion.Assert(multiTypeOnTrigger.IsInList("75.36", "20.01"), $"Fail: Unable to run data flow onTrigger(Selection Change) of mutliple select value type.");
                multiTypeOnTrigger.MultiSelectItemUsingShiftKey("75.36", "20.01");


                // Both date values must be present from the startup flow before any action on this
                // form.
                FrameworkUnitTestAssertion.Assert(multiTypeAssignToListAtStartup.IsInList("12/1/2018 10:56:43", "6/28/2017 10:56:23"),
                    $"Fail: Unable to run data flow AtStartup of mutliple select value type.");
                multiTypeAssignToListAtStartup.MultiSelectItemUsingShiftKey("12/1/2018 10:56:43", "6/28/2017 10:56:23");

                // Adjacent endpoints, so the first auto-run range carries just the two selected
                // values.
                multiTypeAutoRun.MultiSelectItemUsingShiftKey("67", "15");
                FrameworkUnitTestAssertion.Assert(multiTypeAutoRunAssignToList.IsInList("67", "15"),
                    $"Fail: Unable to run data flow AutoRun of mutliple select value type.");
                // The new range runs from its first endpoint to its second, and the target must
                // show three entries: the two new endpoints and the one entry the list holds
                // between them.
                multiTypeAutoRun.MultiSelectItemUsingShiftKey("54", "89");
                FrameworkUnitTestAssertion.Assert(multiTypeAutoRunAssignToList.IsInList("54", "67", "89"),
                    $"Fail: Unable to run data flow AutoRun of mutliple select value type.");
                multiTypeAutoRunAssignToList.MultiSelectItemUsingShiftKey("54", "89");

                #endregion

                #region Compex Multi Select DataFlow Test
                // A range with one entry between the endpoints, so the target must contain three
                // entries.
                simpleComplexTypeMultiSelectList.MultiSelectItemUsingShiftKey("Nissan", "Porsche");
                FrameworkUnitTestAssertion.Assert(multicomplextypeOnValueChange.IsInList("Nissan", "Porsche", "Ford"), $"Fail: Unable to run data flow onvaluechange of multiple select complex type.");

                // A second range whose start differs from the first range's. The target must now
                // also contain the new endpoint, alongside the three entries it held before.
                simpleComplexTypeMultiSelectList.MultiSelectItemUsingShiftKey("Tesla", "Porsche");
                FrameworkUnitTestAssertion.Assert(multicomplextypeOnValueChange.IsInList("Nissan", "Porsche", "Ford", "Tesla"), $"Fail: Unable to run data flow onvaluechange of multiple select complex type.");

                // Control-key selection picks only the named items and adds no range between them.
                // The target must contain both named items.
                simpleComplexTypeMultiSelectList.MultiSelectItemUsingControlKey("Tesla", "Porsche");
                FrameworkUnitTestAssertion.Assert(multicomplextypeOnValueChange.IsInList("Porsche", "Tesla"), $"Fail: Unable to run data flow onvaluechange of multiple select complex type.");

                // A single item is chosen on the target, so that it too holds a value before the
                // submit.
                multicomplextypeOnValueChange.SelectItem("Porsche");

                // Same two-step check on the on-trigger complex pair: a first range, then a second
                // range sharing one endpoint with the first.
                multiTypeComplextypeOnTrigger.MultiSelectItemUsingShiftKey("Nissan Terrano", "Tesla Model 4");
                FrameworkUnitTestAssertion.Assert(multiTypeComplextypeAssignToListOnTrigger.IsInList("Nissan Terrano", "Tesla Model 4"),
                    $"Fail: Unable to run data flow OnTrigger(selection Change) of multiple select complex type.");
                multiTypeComplextypeOnTrigger.MultiSelectItemUsingShiftKey("Porsche 911", "Tesla Model 4");
                // Four entries are expected after the second range, a mix of this range's
                // endpoints and entries that were already expected after the first range.
                FrameworkUnitTestAssertion.Assert(multiTypeComplextypeAssignToListOnTrigger.IsInList("Porsche 911", "Tesla Model 4", "Ford EcoSport", "Nissan Terrano"),
                    $"Fail: Unable to run data flow OnTrigger(selection Change) of multiple select complex type.");
                multiTypeComplextypeAssignToListOnTrigger.MultiSelectItemUsingShiftKey("Porsche 911", "Tesla Model 4");


                // Both values must be in the startup target without any selection on this form.
                FrameworkUnitTestAssertion.Assert(multiTypeComplextypeAtStartupAssignToList.IsInList("89000", "250000"),
                    $"Fail: Unable to run data flow AtStartup of multiple select complex type.");
                multiTypeComplextypeAtStartupAssignToList.MultiSelectItemUsingShiftKey("89000", "250000");

                // The range of years from the first endpoint to the last must put the middle year,
                // the one between them, into the target as well.
                multiTypeComplextypeAutoRun.MultiSelectItemUsingShiftKey("2016", "2019");
                FrameworkUnitTestAssertion.Assert(multiTypeComplextypeAutoRunAssignToList.IsInList("2016", "2018", "2019"),
                    $"Fail: Unable to run data flow AutoRun of multiple select complex type.");
                // The endpoints are given in the reverse order this time, and the same three years
                // are expected. Which endpoint is named first does not change the range.
                multiTypeComplextypeAutoRun.MultiSelectItemUsingShiftKey("2019", "2016");
                FrameworkUnitTestAssertion.Assert(multiTypeComplextypeAutoRunAssignToList.IsInList("2019", "2018", "2016"),
                    $"Fail: Unable to run data flow AutoRun of multiple select complex type.");
                multiTypeComplextypeAutoRunAssignToList.MultiSelectItemUsingShiftKey("2019", "2016");
                #endregion

                // Submits the second form. The form after it holds a single list, a text box and
                // two buttons.
                multiSelectSilverButton.Click();
                silverListRunFlowPage.WaitForFormSubmit();

                var simpleStaticMultipleSelectSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("f2cfc1f6-1bc8-4f3c-9dc6-f7d0c7204fcc");
                var simpleStringList = silverListRunFlowPage.GetComponentByID<SilverTextBox>("685651b0-55e6-4091-8460-bec738bc93e1"); 
                var clearButton = silverListRunFlowPage.GetComponentByID<SilverEventButton>("cc1baf1f-2a5f-425e-9ce3-62682a67bbbd"); 
                var submitButton = silverListRunFlowPage.GetComponentByID<SilverButton>("3415438d-5022-4b67-9a57-133ae7b56b42"); 


                // The third form's list must hold its three static items, each a single letter.
                FrameworkUnitTestAssertion.Assert(simpleStaticMultipleSelectSilverList.IsInList("A", "B", "C"), $"Fail: Simple List does not have provided static value");
                simpleStaticMultipleSelectSilverList.SelectItem("A");
                // After clicking the item, the list itself must show it as selected before the
                // flow check on the text box runs.
                FrameworkUnitTestAssertion.Assert(simpleStaticMultipleSelectSilverList.IsItemSelected("A"), $"Fail: On simple list 'A' is not displayed as selected after clicking on it, Expected 'A' but getting '{string.Join(", ", simpleStaticMultipleSelectSilverList.GetSelectedItem())}'.");
                // Waits up to ten seconds for the text box to show the same single letter, which
                // shows the selection-change flow copied the value across.
                simpleStringList.AssertUntilTextMatch("A",
                    "Data flow does not get triggered by simple list selection change event. Textbox is expected to have selected simple list value", TimeSpan.FromSeconds(10));


                // The clear button sets the list's value to null through a flow. The list must
                // then have no selected items within ten seconds.
                clearButton.Click();
                simpleStaticMultipleSelectSilverList.AssertSelectedItemCount(0, "Unable to set selected value as null via data flow on simple list, selected item count does not match.", TimeSpan.FromSeconds(10)); 
                // The text box must follow the null down to the empty string, again within ten
                // seconds.
                simpleStringList.AssertUntilTextMatch("", "Destination control 'Textbox' does not get updated as null when source control 'SimpleList' is set to null via data flow.", TimeSpan.FromSeconds(10));
                // This button is looked up separately from the clear button, and this click is the
                // one followed by a submit wait.
                submitButton.Click();
                silverListRunFlowPage.WaitForFormSubmit();

                // The fourth form holds three lists. The first two show the same selection, and
                // the third receives its value through a flow when the first two change.
                var simpleStaticFirstMultipleSelectSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("dd7d5af7-6087-43b8-957a-2e311b55948e");
                var simpleStaticSecondMultipleSelectSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("7f9167b4-b368-486b-985e-bfb730e957cc");
                var simpleStaticThirdMultipleSelectSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("ae0f6236-c2c9-4f6b-a2d3-0fd6cccaebcd");


                // IsLoaded is read as a property here; it is not called as a method.
                FrameworkUnitTestAssertion.Assert(simpleStaticFirstMultipleSelectSilverList.IsLoaded, $"Fail: On Form 4: First SilverList is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(simpleStaticSecondMultipleSelectSilverList.IsLoaded, $"Fail: On Form 4: Second SilverList is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(simpleStaticThirdMultipleSelectSilverList.IsLoaded, $"Fail: On Form 4: Third SilverList is not loaded on form load");

                // Both lists must start with the same item selected. The && condition is evaluated
                // before the message, and if the first check fails, the second list is not checked
                // at all. The message still reads both lists' selections either way, because it is
                // built before Assert runs.
                FrameworkUnitTestAssertion.Assert(simpleStaticFirstMultipleSelectSilverList.IsItemSelectedWithWait("Tesla") && simpleStaticSecondMultipleSelectSilverList.IsItemSelectedWithWait("Tesla"), 
                    $"Fail : On Form 4: Selected value on both SilverList 1 and 2 does not match, when both control has same list item data name. Expected selected value: 'Tesla'. Selected value on first drop down list: {string.Join(", ", simpleStaticFirstMultipleSelectSilverList.GetSelectedItem())} and Selected value on second drop down list: {string.Join(", ", simpleStaticSecondMultipleSelectSilverList.GetSelectedItem())}");
                // The third list must have no selection when the form loads, which shows it
                // receives a value only from the change below.
                simpleStaticThirdMultipleSelectSilverList.AssertSelectedItemCount(0, "On Form 4: SilverList 3 selected value is expected to be null on form load, but it has selected value", TimeSpan.FromSeconds(10)); 

                // One selection on the first list must show up on both of the others: on the
                // second because the two share their selection, and on the third through the flow.
                simpleStaticFirstMultipleSelectSilverList.SelectItem("Nissan");
                FrameworkUnitTestAssertion.Assert(simpleStaticSecondMultipleSelectSilverList.IsItemSelectedWithWait("Nissan"), $"Fail: On Form 4: SilverList 2 selected item does not get updated when changing value selected value from the list done on the SilverList 1 when both control have same list item and selected item data name.Expected value: 'Nissan' and actual value: {string.Join(", ", simpleStaticSecondMultipleSelectSilverList.GetSelectedItem())}");
                FrameworkUnitTestAssertion.Assert(simpleStaticThirdMultipleSelectSilverList.IsItemSelectedWithWait("Nissan"),
                    $"Fail: On Form 4: SilverList 3 does not get updated value via data flow, which gets trigger via SilverList 1 and 2 value change event where both SilverList 1 and 2 have same list item and selected item data name.Expected value: 'Nissan' and actual value: {string.Join(", ", simpleStaticThirdMultipleSelectSilverList.GetSelectedItem())}");
            });
        }

        /// <summary>
        /// Checks flows that take their data from the form's input data, not from the list the user
        /// changes. That is why each target is expected to hold a value different from the one
        /// selected in its source. After the submit, the same IDs name multi-select versions that
        /// repeat the checks with shift ranges.
        /// </summary>
        [Test]
        public void DataFlowUsingFormInputData()
        {
            // The steps again run inside RunTest's lambda with the driver it supplies.
            WebTestRunner.RunTest(driver =>
            {
                var silverListRunFlowPage = new RunFlowPage(driver, "57b81c7d-b025-11e7-9c03-902b34b41aa4"); //DataFlowUsingFormInputDataTestForm

                var singleTypeOnTrigger = silverListRunFlowPage.GetComponentByID<SilverList>("20334a1b-bf5c-4896-adf7-022468695a90");
                var singleTypeAssignToListOnTrigger = silverListRunFlowPage.GetComponentByID<SilverList>("a9c02941-498f-470c-b74e-d8b83912e2bd");
                var singleTypeAtStartup = silverListRunFlowPage.GetComponentByID<SilverList>("f580294b-9e4e-4c4f-b948-e23f2ffc4b32");
                var singleTypeAssignToListAtStartup = silverListRunFlowPage.GetComponentByID<SilverList>("d3e74542-eec5-4fc3-8004-9ddf125351ff");
                var singleTypeAutoRun = silverListRunFlowPage.GetComponentByID<SilverList>("77ae2cbe-8bc0-4cc2-9362-b6ba6a7bf634");
                var singleTypeAutoRunAssignToList = silverListRunFlowPage.GetComponentByID<SilverList>("c5dd7c36-b13a-4efb-b5d0-c862082da6e8");

                var singleTypeComplextypeAtStartup = silverListRunFlowPage.GetComponentByID<SilverList>("db842b51-a308-4000-905b-7b54a53cf9be");
                var singleTypeComplextypeAutoRun = silverListRunFlowPage.GetComponentByID<SilverList>("5fd16739-bd1b-4972-800f-a1b01969cf07");
                var silverButton = silverListRunFlowPage.GetComponentByID<SilverButton>("f6d609b7-16b8-4085-88c0-1393f95c9ada");

                #region Value Type DataFlow Using FormInputData Test
                // The source gets one decimal and the target must then list a different one. The
                // target's value therefore comes from the form input data and not from the
                // selection.
                singleTypeOnTrigger.SelectItem("85.21");
                FrameworkUnitTestAssertion.Assert(singleTypeAssignToListOnTrigger.IsInList("75.36"), $"Fail: Unable to run data flow onTrigger(Selection Change) using FormInputData of single select value type.");
                singleTypeAssignToListOnTrigger.SelectItem("75.36");

                // The startup list must already hold its date from the form input data before any
                // action on this form.
                FrameworkUnitTestAssertion.Assert(singleTypeAtStartup.IsInList("1/12/2018 10:56:07"), 
                    $"Fail: Unable to run data flow AtStartup using FormInputData of single select value type."); 
                // Selecting the startup list's date comes before the next check, whose target must
                // then offer its own value, unrelated to this date.
                singleTypeAtStartup.SelectItem("1/12/2018 10:56:07");
                FrameworkUnitTestAssertion.Assert(singleTypeAssignToListAtStartup.IsInList("89"), $"Fail: Unable to run data flow AutoRun using FormInputData of single select value type.");
                singleTypeAssignToListAtStartup.SelectItem("89");

                // As with the value-type pair, the complex target must list an item other than the
                // one just selected in the source.
                singleTypeAutoRun.SelectItem("Nissan Terrano");
                FrameworkUnitTestAssertion.Assert(singleTypeAutoRunAssignToList.IsInList("Ford EcoSport"),
                    $"Fail: Unable to run data flow OnTrigger(selection Change) using FormInputData of single select complex type.");
                singleTypeAutoRunAssignToList.SelectItem("Ford EcoSport");

                // Startup and auto-run complex lists are only checked and then filled. Neither
                // takes part in a source-to-target pair here.
                FrameworkUnitTestAssertion.Assert(singleTypeComplextypeAtStartup.IsInList("25000"),
                    $"Fail: Unable to run data flow AtStartup using FormInputData of single select complex type.");
                singleTypeComplextypeAtStartup.SelectItem("25000");


                FrameworkUnitTestAssertion.Assert(singleTypeComplextypeAutoRun.IsInList("2019"),
                    $"Fail: Unable to run data flow AutoRun using FormInputData of single select complex type.");
                singleTypeComplextypeAutoRun.SelectItem("2019");

                #endregion

                // Submits, moving to the multi-select version of the same form, whose controls
                // share these IDs.
                silverButton.Click();
                silverListRunFlowPage.WaitForFormSubmit();

                var mappedSingleTypeOnTrigger = silverListRunFlowPage.GetComponentByID<SilverList>("20334a1b-bf5c-4896-adf7-022468695a90");
                var mappedSingleTypeAssignToListOnTrigger = silverListRunFlowPage.GetComponentByID<SilverList>("a9c02941-498f-470c-b74e-d8b83912e2bd");
                var mappedSingleTypeAtStartup = silverListRunFlowPage.GetComponentByID<SilverList>("f580294b-9e4e-4c4f-b948-e23f2ffc4b32");
                var mappedSingleTypeAssignToListAtStartup = silverListRunFlowPage.GetComponentByID<SilverList>("d3e74542-eec5-4fc3-8004-9ddf125351ff");
                var mappedSingleTypeAutoRun = silverListRunFlowPage.GetComponentByID<SilverList>("77ae2cbe-8bc0-4cc2-9362-b6ba6a7bf634");
                var mappedSingleTypeAutoRunAssignToList = silverListRunFlowPage.GetComponentByID<SilverList>("c5dd7c36-b13a-4efb-b5d0-c862082da6e8");

                var mapedSingleTypeComplextypeAtStartup = silverListRunFlowPage.GetComponentByID<SilverList>("db842b51-a308-4000-905b-7b54a53cf9be");
                var mappedSingleTypeComplexTypeAutoRun = silverListRunFlowPage.GetComponentByID<SilverList>("5fd16739-bd1b-4972-800f-a1b01969cf07");

                // A two-item range in the source. The target must then list two values, neither of
                // which is among the selected ones.
                mappedSingleTypeOnTrigger.MultiSelectItemUsingShiftKey("85.21", "20.01");
                FrameworkUnitTestAssertion.Assert(mappedSingleTypeAssignToListOnTrigger.IsInList("75.36", "25.36"), $"Fail: Unable to run data flow onTrigger(Selection Change) using FormInputData of mutliple select value type.");
                mappedSingleTypeAssignToListOnTrigger.MultiSelectItemUsingShiftKey("75.36", "25.36");
                var mappedDatetime1 = new DateTime(2017, 6, 28, 10, 56, 23);
                var mappedDatetime2 = new DateTime(2018, 12, 1, 10, 56, 43);
                // Dates are compared as strings in month-first order with a 24-hour clock.
                FrameworkUnitTestAssertion.Assert(mappedSingleTypeAtStartup.IsInList("6/28/2017 10:56:23", "12/1/2018 10:56:43"), $"Fail: Unable to run data flow AtStartup using FormInputData of mutliple select value type.");
                mappedSingleTypeAtStartup.MultiSelectItemUsingShiftKey("6/28/2017 10:56:23", "12/1/2018 10:56:43");
                FrameworkUnitTestAssertion.Assert(mappedSingleTypeAssignToListAtStartup.IsInList("54", "15"),
                    $"Fail: Unable to run data flow AutoRun using FormInputData of mutliple select value type.");
                mappedSingleTypeAssignToListAtStartup.MultiSelectItemUsingShiftKey("54", "15");

                // A range of two complex items in the source must yield two different items in the
                // target.
                mappedSingleTypeAutoRun.MultiSelectItemUsingShiftKey("Nissan Terrano", "Tesla Model 4");
                FrameworkUnitTestAssertion.Assert(mappedSingleTypeAutoRunAssignToList.IsInList("Porsche 911", "Ford EcoSport"),
                    $"Fail: Unable to run data flow OnTrigger(selection Change) using FormInputData of multiple select complex type.");
                mappedSingleTypeAutoRunAssignToList.MultiSelectItemUsingShiftKey("Porsche 911", "Ford EcoSport");

                FrameworkUnitTestAssertion.Assert(mapedSingleTypeComplextypeAtStartup.IsInList("89000", "20300"),
                    $"Fail: Unable to run data flow AtStartup using FormInputData of multiple select complex type.");
                mapedSingleTypeComplextypeAtStartup.MultiSelectItemUsingShiftKey("89000", "20300");

                // This last list is only checked for its two startup values, and no selection
                // follows.
                FrameworkUnitTestAssertion.Assert(mappedSingleTypeComplexTypeAutoRun.IsInList("2019", "2018"),
                    $"Fail: Unable to run data flow AutoRun using FormInputData of multiple select complex type.");
            });
        }

        /// <summary>
        /// Checks visibility rules on one form and enable rules on the next. Each rule is driven in
        /// both directions: one item shows a list and another hides it, or one item disables a list
        /// and another enables it. Lists whose state comes from form input data are checked at
        /// load, with no action taken on them.
        /// </summary>
        [Test]
        public void SingleSelectVisibilityRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The form is opened inside RunTest's lambda, as in the other tests.
                var silverListRunFlowPage = new RunFlowPage(driver, "573acdcd-acd2-11e7-9c02-902b34b41aa4"); //SilverListVisibilityRuleTestForm

                var simpleStaticSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("7d45d47d-1008-4425-886e-d7d30b139b28");
                var singleTypeValChangeVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("a9c02941-498f-470c-b74e-d8b83912e2bd");
                var singleTypeOnTriggerVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("f580294b-9e4e-4c4f-b948-e23f2ffc4b32");
                var singleTypeAtStartupVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("d3e74542-eec5-4fc3-8004-9ddf125351ff");
                var singleComplexTypeList = silverListRunFlowPage.GetComponentByID<SilverList>("5b9713e7-6472-4c23-a87d-4045f6801dc2");
                var singlComplextypeValChangeVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("a75dbcb3-2966-4944-8f22-1ba456f9c6b4");
                var singlComplextypeOnTriggerVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("77ae2cbe-8bc0-4cc2-9362-b6ba6a7bf634");
                var singlComplextypeAtStartupVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("c31d1618-eb56-423b-a653-6eb5cd5a2694");

                var silverButton = silverListRunFlowPage.GetComponentByID<SilverButton>("f6d609b7-16b8-4085-88c0-1393f95c9ada");

                // Before any selection, the startup-rule list must already be hidden.
                FrameworkUnitTestAssertion.Assert(singleTypeAtStartupVisibilityControl.IsHiddenWithWait(), $"Fail: valueTypeSilverListAtStartup was visible AtStartup.");

                // One source item makes both rule targets visible. A second item, two lines below,
                // hides them again, so the rule is shown working both ways.
                simpleStaticSilverList.SelectItem("Apple");
                FrameworkUnitTestAssertion.Assert(singleTypeValChangeVisibilityControl.IsVisibleWithWait(), $"Fail: valueTypeSilverListOnValueChange is still hidden after rule run OnValueChange.");
                FrameworkUnitTestAssertion.Assert(singleTypeOnTriggerVisibilityControl.IsVisibleWithWait(), $"Fail: valueTypeSilverListOnTrigger is still hidden after rule run OnTrigger.");
                simpleStaticSilverList.SelectItem("Intel");
                FrameworkUnitTestAssertion.Assert(singleTypeValChangeVisibilityControl.IsHiddenWithWait(), $"Fail: valueTypeSilverListOnValueChange is still visible after rule run OnValueChange.");
                FrameworkUnitTestAssertion.Assert(singleTypeOnTriggerVisibilityControl.IsHiddenWithWait(), $"Fail: valueTypeSilverListOnTrigger is still visible after rule run OnTrigger.");


                // The complex-type half runs the other way round: its startup list starts visible,
                // the first item hides the targets and the second shows them again.
                FrameworkUnitTestAssertion.Assert(singlComplextypeAtStartupVisibilityControl.IsVisibleWithWait(), $"Fail: complexTypeSilverListAtStartup was hidden AtStartup.");
                singleComplexTypeList.SelectItem("20300");
                FrameworkUnitTestAssertion.Assert(singlComplextypeValChangeVisibilityControl.IsHiddenWithWait(), $"Fail: complexTypeSilverListOnValueChange is still visible after rule run OnValueChange.");
                FrameworkUnitTestAssertion.Assert(singlComplextypeOnTriggerVisibilityControl.IsHiddenWithWait(), $"Fail: complexTypeSilverListOnTrigger is still visible after rule run OnTrigger.");
                singleComplexTypeList.SelectItem("250000");
                FrameworkUnitTestAssertion.Assert(singlComplextypeValChangeVisibilityControl.IsVisibleWithWait(), $"Fail: complexTypeSilverListOnValueChange is still hidden after rule run OnValueChange.");
                FrameworkUnitTestAssertion.Assert(singlComplextypeOnTriggerVisibilityControl.IsVisibleWithWait(), $"Fail: complexTypeSilverListOnTrigger is still hidden after rule run OnTrigger.");

                #region Visibility Rule form FormInputdata Test
                var formInputSingleSelectVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("800f0fc7-36c0-41f0-a877-55b1231080c5");
                var formInputSingleSelectHiddenControl = silverListRunFlowPage.GetComponentByID<SilverList>("2e6c5c5d-a04b-42f9-a78b-8c0e3e13f1ba");
                var formInputSingleSelectEnableControl = silverListRunFlowPage.GetComponentByID<SilverList>("98d3d63c-fbc9-4233-a72a-9ba8e7f0d70f");
                var formInputSingleSelectDisableControl = silverListRunFlowPage.GetComponentByID<SilverList>("8614d829-fd34-405e-9e1e-1c5cda5dfa10");

                // These four lists get their state when the form loads, so they are checked
                // without any selection. The calls used here lack the WithWait suffix and read the
                // state as it is at that moment.
                FrameworkUnitTestAssertion.Assert(!formInputSingleSelectHiddenControl.IsDisabled(), $"Fail : Given true to its FlowInput then also silverListEnableFromFlowData is disabled on form ");
                FrameworkUnitTestAssertion.Assert(!formInputSingleSelectEnableControl.IsVisible(), $"Fail : Given false to its FlowInput then also silverListHiddenFromFlowData is displayed on form ");
                FrameworkUnitTestAssertion.Assert(formInputSingleSelectDisableControl.IsDisabled(), $"Fail : Given false to its FlowInput then also silverListDisableFromFlowData is enabled on form ");
                FrameworkUnitTestAssertion.Assert(formInputSingleSelectVisibilityControl.IsVisible(), $"Fail : Given true to its FlowInput then also silverListVisibleFromFlowData is not visible on form ");
                #endregion
                
                // Submitting moves to a form that reuses these control IDs, but there the rules
                // toggle enabled state instead of visibility.
                silverButton.Click();
                silverListRunFlowPage.WaitForFormSubmit();

                var simpleStaticMutliSelectSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("7d45d47d-1008-4425-886e-d7d30b139b28");
                var mutliSelectValChangeVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("a9c02941-498f-470c-b74e-d8b83912e2bd");
                var mutliSelectOnTriggerVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("f580294b-9e4e-4c4f-b948-e23f2ffc4b32");
                var mutliSelectAtStartupVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("d3e74542-eec5-4fc3-8004-9ddf125351ff");
                var multiSelectComplexTypeList = silverListRunFlowPage.GetComponentByID<SilverList>("5b9713e7-6472-4c23-a87d-4045f6801dc2");
                var mutliSelectComplextypeValChangeVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("a75dbcb3-2966-4944-8f22-1ba456f9c6b4");
                var mutliSelectComplextypeOnTriggerVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("77ae2cbe-8bc0-4cc2-9362-b6ba6a7bf634");
                var mutliSelectComplextypeAtStartupVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("c31d1618-eb56-423b-a653-6eb5cd5a2694");

                // The startup list must be enabled. The next two selections first disable the rule
                // targets and then enable them again.
                FrameworkUnitTestAssertion.Assert(mutliSelectAtStartupVisibilityControl.IsEnabledWithWait(), $"Fail: valueTypeEnableDisableSilverListAtStartup was disabled AtStartup.");
                simpleStaticMutliSelectSilverList.SelectItem("HP");
                FrameworkUnitTestAssertion.Assert(mutliSelectValChangeVisibilityControl.IsDisabledWithWait(), $"Fail: valueTypeEnableDisableSilverListOnValueChange is still enable after rule run OnValueChange.");
                FrameworkUnitTestAssertion.Assert(mutliSelectOnTriggerVisibilityControl.IsDisabledWithWait(), $"Fail: valueTypeEnableDisableSilverListOnTrigger is still enable after rule run OnTrigger.");
                simpleStaticMutliSelectSilverList.SelectItem("Apple");
                FrameworkUnitTestAssertion.Assert(mutliSelectValChangeVisibilityControl.IsEnabledWithWait(), $"Fail: valueTypeEnableDisableSilverListOnValueChange is still disable after rule run OnValueChange.");
                FrameworkUnitTestAssertion.Assert(mutliSelectOnTriggerVisibilityControl.IsEnabledWithWait(), $"Fail: valueTypeEnableDisableSilverListOnTrigger is still disable after rule run OnTrigger.");

                // For the complex type the startup list must be disabled at load, the opposite of
                // the value-type case above.
                FrameworkUnitTestAssertion.Assert(mutliSelectComplextypeAtStartupVisibilityControl.IsDisabledWithWait(), $"Fail: complexTypeEnableDisableSilverListAtStartup was enable AtStartup.");
                // The first complex item disables both targets, and the second item turns them
                // back on.
                multiSelectComplexTypeList.SelectItem("25000");
                FrameworkUnitTestAssertion.Assert(mutliSelectComplextypeValChangeVisibilityControl.IsDisabledWithWait(), $"Fail: complexTypeEnableDisableSilverListOnValueChange is still enable after rule run OnValueChange.");
                FrameworkUnitTestAssertion.Assert(mutliSelectComplextypeOnTriggerVisibilityControl.IsDisabledWithWait(), $"Fail: complexTypeEnableDisableSilverListOnTrigger is still enable after rule run OnTrigger.");
                multiSelectComplexTypeList.SelectItem("89000");
                FrameworkUnitTestAssertion.Assert(mutliSelectComplextypeValChangeVisibilityControl.IsEnabledWithWait(), $"Fail: complexTypeEnableDisableSilverListOnValueChange is still disable after rule run OnValueChange.");
                FrameworkUnitTestAssertion.Assert(mutliSelectComplextypeOnTriggerVisibilityControl.IsEnabledWithWait(), $"Fail: complexTypeEnableDisableSilverListOnTrigger is still disable after rule run OnTrigger.");

            });
        }

        /// <summary>
        /// The visibility and enable rules again, driven by multi-select ranges. Two ranges that
        /// differ in one endpoint must flip the targets' state. On the second form a control-key
        /// selection of exactly two items re-enables the complex targets.
        /// </summary>
        [Test]
        public void MultipleSelectVisibilityRuleTest()
        {
            // The steps run inside RunTest's lambda with the driver it supplies.
            WebTestRunner.RunTest(driver =>
            {
                var silverListRunFlowPage = new RunFlowPage(driver, "463c0f09-acd9-11e7-9c02-902b34b41aa4"); //MultiSelectVisibilityRuleTestForm

                var simpleStaticMultiSelectSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("7d45d47d-1008-4425-886e-d7d30b139b28");
                var multiSelectSilverList1 = silverListRunFlowPage.GetComponentByID<SilverList>("a9c02941-498f-470c-b74e-d8b83912e2bd");
                var multiSelectSilverList2 = silverListRunFlowPage.GetComponentByID<SilverList>("f580294b-9e4e-4c4f-b948-e23f2ffc4b32");
                var multiSelectSilverList3 = silverListRunFlowPage.GetComponentByID<SilverList>("d3e74542-eec5-4fc3-8004-9ddf125351ff");
                var complextypeMultiSelectSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("5b9713e7-6472-4c23-a87d-4045f6801dc2");
                var multiSelectComplextypeSilverList1 = silverListRunFlowPage.GetComponentByID<SilverList>("a75dbcb3-2966-4944-8f22-1ba456f9c6b4");
                var multiSelectComplextypeSilverList2 = silverListRunFlowPage.GetComponentByID<SilverList>("77ae2cbe-8bc0-4cc2-9362-b6ba6a7bf634");
                var multiSelectComplextypeSilverList3 = silverListRunFlowPage.GetComponentByID<SilverList>("c31d1618-eb56-423b-a653-6eb5cd5a2694");

                // The source list must be visible at startup before it is used to drive the rules.
                FrameworkUnitTestAssertion.Assert(simpleStaticMultiSelectSilverList.IsVisibleWithWait(), $"Fail: valueTypeMultipleSelectSilverListInput was hidden AtStartup.");
                // This range must hide both targets. The next range changes only its first
                // endpoint and must show them again, so one item decides the rule's outcome.
                simpleStaticMultiSelectSilverList.MultiSelectItemUsingShiftKey("Microsoft", "IBM");
                FrameworkUnitTestAssertion.Assert(multiSelectSilverList1.IsHiddenWithWait(), $"Fail: valueTypeMultipleSelectSilverListOnValueChange is still visible after rule run OnValueChange.");
                FrameworkUnitTestAssertion.Assert(multiSelectSilverList2.IsHiddenWithWait(), $"Fail: valueTypeMultipleSelectSilverListOnTrigger is still visible after rule run OnTrigger.");
                simpleStaticMultiSelectSilverList.MultiSelectItemUsingShiftKey("Apple", "IBM");
                FrameworkUnitTestAssertion.Assert(multiSelectSilverList1.IsVisibleWithWait(), $"Fail: valueTypeMultipleSelectSilverListOnValueChange is still hidden after rule run OnValueChange.");
                FrameworkUnitTestAssertion.Assert(multiSelectSilverList2.IsVisibleWithWait(), $"Fail: valueTypeMultipleSelectSilverListOnTrigger is still hidden after rule run OnTrigger.");


                // The complex-type startup list must start visible. The two ranges that follow
                // again differ in a single endpoint.
                FrameworkUnitTestAssertion.Assert(multiSelectComplextypeSilverList3.IsVisibleWithWait(), $"Fail: complexTypeMultipleSelectSilverListAtStartup was hidden AtStartup.");
                complextypeMultiSelectSilverList.MultiSelectItemUsingShiftKey("Porsche", "Ford");
                FrameworkUnitTestAssertion.Assert(multiSelectComplextypeSilverList1.IsHiddenWithWait(), $"Fail: complexTypeMultipleSelectSilverListOnValueChange is still visible after rule run OnValueChange.");
                FrameworkUnitTestAssertion.Assert(multiSelectComplextypeSilverList2.IsHiddenWithWait(), $"Fail: complexTypeMultipleSelectSilverListOnTrigger is still visible after rule run OnTrigger.");
                complextypeMultiSelectSilverList.MultiSelectItemUsingShiftKey("Tesla", "Ford");
                FrameworkUnitTestAssertion.Assert(multiSelectComplextypeSilverList1.IsVisibleWithWait(), $"Fail: complexTypeMultipleSelectSilverListOnValueChange is still hidden after rule run OnValueChange.");
                FrameworkUnitTestAssertion.Assert(multiSelectComplextypeSilverList2.IsVisibleWithWait(), $"Fail: complexTypeMultipleSelectSilverListOnTrigger is still hidden after rule run OnTrigger.");

                // The button is looked up only now, just before the submit, since nothing earlier
                // on this form needs it.
                var silverButton = silverListRunFlowPage.GetComponentByID<SilverButton>("f6d609b7-16b8-4085-88c0-1393f95c9ada");
                silverButton.Click();
                silverListRunFlowPage.WaitForFormSubmit();

                var simpleMultiSelectStaticSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("7d45d47d-1008-4425-886e-d7d30b139b28");
                var multipleSelectSilverList1 = silverListRunFlowPage.GetComponentByID<SilverList>("a9c02941-498f-470c-b74e-d8b83912e2bd");
                var multipleSelectSilverList2 = silverListRunFlowPage.GetComponentByID<SilverList>("f580294b-9e4e-4c4f-b948-e23f2ffc4b32");
                var multipleSelectSilverList3 = silverListRunFlowPage.GetComponentByID<SilverList>("d3e74542-eec5-4fc3-8004-9ddf125351ff");
                var multipleSelectSilverList4 = silverListRunFlowPage.GetComponentByID<SilverList>("5b9713e7-6472-4c23-a87d-4045f6801dc2");
                var multipleSelectSilverList5 = silverListRunFlowPage.GetComponentByID<SilverList>("a75dbcb3-2966-4944-8f22-1ba456f9c6b4");
                var multipleSelectSilverList6 = silverListRunFlowPage.GetComponentByID<SilverList>("77ae2cbe-8bc0-4cc2-9362-b6ba6a7bf634");
                var multipleSelectSilverList7 = silverListRunFlowPage.GetComponentByID<SilverList>("c31d1618-eb56-423b-a653-6eb5cd5a2694");

                // The startup list on the second form must start disabled.
                FrameworkUnitTestAssertion.Assert(multipleSelectSilverList3.IsDisabledWithWait(), $"Fail: Multiple Select ValueTypeEnableDisableSilverListAtStartup was enabled AtStartup.");
                // The first range disables both targets. The second range keeps one endpoint and
                // swaps the other, and that re-enables them.
                simpleMultiSelectStaticSilverList.MultiSelectItemUsingShiftKey("Microsoft", "IBM");
                FrameworkUnitTestAssertion.Assert(multipleSelectSilverList1.IsDisabledWithWait(), $"Fail: Multiple Select ValueTypeEnableDisableSilverListOnValueChange is still enable after rule run OnValueChange.");
                FrameworkUnitTestAssertion.Assert(multipleSelectSilverList2.IsDisabledWithWait(), $"Fail: Multiple Select ValueTypeEnableDisableSilverListOnTrigger is still enable after rule run OnTrigger.");
                simpleMultiSelectStaticSilverList.MultiSelectItemUsingShiftKey("Microsoft", "Apple");
                FrameworkUnitTestAssertion.Assert(multipleSelectSilverList1.IsEnabledWithWait(), $"Fail: Multiple Select ValueTypeEnableDisableSilverListOnValueChange is still disable after rule run OnValueChange.");
                FrameworkUnitTestAssertion.Assert(multipleSelectSilverList2.IsEnabledWithWait(), $"Fail: Multiple Select ValueTypeEnableDisableSilverListOnTrigger is still disable after rule run OnTrigger.");


                FrameworkUnitTestAssertion.Assert(multipleSelectSilverList7.IsDisabledWithWait(), $"Fail: Multiple Select ComplexTypeEnableDisableSilverListAtStartup was enable AtStartup.");
                // This range disables the complex targets. The control-key selection below then
                // has to enable them again.
                multipleSelectSilverList4.MultiSelectItemUsingShiftKey("Ford", "Porsche");
                FrameworkUnitTestAssertion.Assert(multipleSelectSilverList5.IsDisabledWithWait(), $"Fail: Multiple Select ComplexTypeEnableDisableSilverListOnValueChange is still enable after rule run OnValueChange.");
                FrameworkUnitTestAssertion.Assert(multipleSelectSilverList6.IsDisabledWithWait(), $"Fail: Multiple Select ComplexTypeEnableDisableSilverListOnTrigger is still enable after rule run OnTrigger.");
               
                // Control-key selection picks these two items and nothing between them. That set
                // must enable both targets.
                var toBesSelecteds = new[] { "Ford", "Tesla" };
                multipleSelectSilverList4.MultiSelectItemUsingControlKey(toBesSelecteds);
                
                FrameworkUnitTestAssertion.Assert(multipleSelectSilverList5.IsEnabledWithWait(), $"Fail: Multiple Select ComplexTypeEnableDisableSilverListOnValueChange is still disable after rule run OnValueChange.");
                FrameworkUnitTestAssertion.Assert(multipleSelectSilverList6.IsEnabledWithWait(), $"Fail: Multiple Select ComplexTypeEnableDisableSilverListOnTrigger is still disable after rule run OnTrigger.");
            });
        }

        /// <summary>
        /// A shorter visibility and enable test whose rules take their data from form input data.
        /// On each of its two forms only one action is made per value-type and complex-type source.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The form is opened inside RunTest's lambda, as elsewhere in this fixture.
                var silverListRunFlowPage = new RunFlowPage(driver, "9ce3021f-b09e-11e7-9c03-902b34b41aa4"); //VisibilityRuleSingleSelectUsingFormInputDataTestForm

                var simpleStaticMutliSelectSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("7d45d47d-1008-4425-886e-d7d30b139b28");
                var mutliSelectOnTriggerVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("f580294b-9e4e-4c4f-b948-e23f2ffc4b32");
                var mutliSelectAtStartupVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("d3e74542-eec5-4fc3-8004-9ddf125351ff");
                var simpleStaticComplexList = silverListRunFlowPage.GetComponentByID<SilverList>("5b9713e7-6472-4c23-a87d-4045f6801dc2");
                var mutliSelectComplextypeOnTriggerVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("77ae2cbe-8bc0-4cc2-9362-b6ba6a7bf634");
                var mutliSelectComplextypeAtStartupVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("c31d1618-eb56-423b-a653-6eb5cd5a2694");

                // The startup target must be hidden before anything is selected. After the
                // selection, the on-trigger target must also be hidden.
                FrameworkUnitTestAssertion.Assert(mutliSelectAtStartupVisibilityControl.IsHiddenWithWait(), $"Fail: valueTypeSilverListAtStartup was visible AtStartup using FormInputData.");
                simpleStaticMutliSelectSilverList.SelectItem("Apple");
                FrameworkUnitTestAssertion.Assert(mutliSelectOnTriggerVisibilityControl.IsHiddenWithWait(), $"Fail: valueTypeSilverListOnTrigger is still visible after rule run OnTrigger using FormInputData.");
                // The complex startup target must also be hidden. Selecting one complex item must
                // then make the on-trigger target visible.
                FrameworkUnitTestAssertion.Assert(mutliSelectComplextypeAtStartupVisibilityControl.IsHiddenWithWait(), $"Fail: complexTypeSilverListAtStartup was visible AtStartup using FormInputData.");
                simpleStaticComplexList.SelectItem("20300");
                FrameworkUnitTestAssertion.Assert(mutliSelectComplextypeOnTriggerVisibilityControl.IsVisibleWithWait(), $"Fail: complexTypeSilverListOnTrigger is still Hidden after rule run OnTrigger using FormInputData.");
                // Here the button is looked up only right before the submit that moves to the
                // enable/disable form.
                var silverButton = silverListRunFlowPage.GetComponentByID<SilverButton>("f6d609b7-16b8-4085-88c0-1393f95c9ada");
                silverButton.Click();
                silverListRunFlowPage.WaitForFormSubmit();
                var simpleMultiSelectStaticSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("7d45d47d-1008-4425-886e-d7d30b139b28");
                var multipleSelectSilverList2 = silverListRunFlowPage.GetComponentByID<SilverList>("f580294b-9e4e-4c4f-b948-e23f2ffc4b32");
                var multipleSelectSilverList3 = silverListRunFlowPage.GetComponentByID<SilverList>("d3e74542-eec5-4fc3-8004-9ddf125351ff");
                var multipleSelectSilverList4 = silverListRunFlowPage.GetComponentByID<SilverList>("5b9713e7-6472-4c23-a87d-4045f6801dc2");
                var multipleSelectSilverList6 = silverListRunFlowPage.GetComponentByID<SilverList>("77ae2cbe-8bc0-4cc2-9362-b6ba6a7bf634");
                var multipleSelectSilverList7 = silverListRunFlowPage.GetComponentByID<SilverList>("c31d1618-eb56-423b-a653-6eb5cd5a2694");

                // The startup target must start disabled. The shift range below must enable the
                // on-trigger target.
                FrameworkUnitTestAssertion.Assert(multipleSelectSilverList3.IsDisabledWithWait(), $"Fail: Multiple Select ValueTypeEnableDisableSilverListAtStartup was enabled AtStartup Using FormInputData .");
                simpleMultiSelectStaticSilverList.MultiSelectItemUsingShiftKey("Microsoft", "IBM");
                FrameworkUnitTestAssertion.Assert(multipleSelectSilverList2.IsEnabledWithWait(), $"Fail: Multiple Select ValueTypeEnableDisableSilverListOnTrigger is still disable after rule run OnTrigger Using FormInputData.");
                // On the complex side the startup target must start disabled, and the following
                // range must enable the on-trigger target.
                FrameworkUnitTestAssertion.Assert(multipleSelectSilverList7.IsDisabledWithWait(), $"Fail: Multiple Select ComplexTypeEnableDisableSilverListAtStartup was enable AtStartup Using FormInputData.");
                multipleSelectSilverList4.MultiSelectItemUsingShiftKey("Ford", "Porsche");
                FrameworkUnitTestAssertion.Assert(multipleSelectSilverList6.IsEnabledWithWait(), $"Fail: Multiple Select ComplexTypeEnableDisableSilverListOnTrigger is still disable after rule run OnTrigger Using FormInputData.");
            });
        }

        /// <summary>
        /// Checks fatal validations from rules that run on value change, on trigger, on form show
        /// and on all outcomes, for single-select lists and then for multi-select lists. Each case
        /// selects a failing item and reads the message, then selects a passing one and waits until
        /// no validation is left. All-outcome rules need a button click to run, and the form only
        /// submits once every list passes.
        /// </summary>
        [Test]
        public void FatalValidationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The form is opened inside RunTest's lambda, as in the other tests.
                var silverListRunFlowPage = new RunFlowPage(driver, "87f5672b-adbe-11e7-9c02-902b34b41aa4"); //ValidationRuleSingleSelectTestForm

                var simpleStaticSingleSelectSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("7d45d47d-1008-4425-886e-d7d30b139b28");
                var singleTypeValChangeVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("a9c02941-498f-470c-b74e-d8b83912e2bd");
                var singleTypeOnTriggerVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("f580294b-9e4e-4c4f-b948-e23f2ffc4b32");
                var singleTypeAtStartupVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("d3e74542-eec5-4fc3-8004-9ddf125351ff");
                var singleComplexTypeList = silverListRunFlowPage.GetComponentByID<SilverList>("5b9713e7-6472-4c23-a87d-4045f6801dc2");
                var singlComplextypeValChangeVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("a75dbcb3-2966-4944-8f22-1ba456f9c6b4");
                var singlComplextypeOnTriggerVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("77ae2cbe-8bc0-4cc2-9362-b6ba6a7bf634");
                var singlComplextypeAtStartupVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("c31d1618-eb56-423b-a653-6eb5cd5a2694");
                // This list is required, with its required message overridden. It stays empty
                // until a click shows that message.
                SilverList alwaysHideValidationMessage = silverListRunFlowPage.GetComponentByID<SilverList>("54ac9e5b-3ee5-41ff-81fc-c8dc16e4a61f");
                // This list is validated by a separate validation flow, and its messages differ
                // from the rule messages used on the other lists.
                SilverList customValidationStylingList = silverListRunFlowPage.GetComponentByID<SilverList>("a13c719b-7819-42ff-8a12-7a9d8c555a82");

                var silverButton = silverListRunFlowPage.GetComponentByID<SilverButton>("f6d609b7-16b8-4085-88c0-1393f95c9ada");

                // A failing item raises the rule's message. The passing item selected next must
                // clear it, and WaitUntilAllValidationsGone waits for the clearing rather than
                // reading once.
                simpleStaticSingleSelectSilverList.SelectItem("Wipro");
                FrameworkUnitTestAssertion.Assert(simpleStaticSingleSelectSilverList.HasValidationWithMessage("Validation Rule Broken. Selected item should be Mircosoft."), $"Fail: Fatal validation not shown or message doesn't match for single select value type when rule run OnValueChange.");
                simpleStaticSingleSelectSilverList.SelectItem("Microsoft");
                FrameworkUnitTestAssertion.Assert(simpleStaticSingleSelectSilverList.WaitUntilAllValidationsGone(), $"Fail: Fatal validation still visible for single select value type when rule run OnValueChange even rule satisfied.");

                singleTypeValChangeVisibilityControl.SelectItem("IBM");
                FrameworkUnitTestAssertion.Assert(singleTypeValChangeVisibilityControl.HasValidationWithMessage("Validation Rule Broken. Selected item should be Mircosoft."), $"Fail: Fatal validation not shown or message doesn't match for single select value type when rule run OnTrigger.");
                singleTypeValChangeVisibilityControl.SelectItem("Microsoft");
                FrameworkUnitTestAssertion.Assert(singleTypeValChangeVisibilityControl.WaitUntilAllValidationsGone(), $"Fail: Fatal validation still visible for single select value type when rule run OnTrigger even rule satisfied.");

                // No selection has been made on this list. Its message must already be showing
                // from the rule that runs when the form appears.
                FrameworkUnitTestAssertion.Assert(singleTypeOnTriggerVisibilityControl.HasValidationWithMessage("Validation Rule Broken. Selected item should be Mircosoft."), $"Fail: Fatal validation not shown or message doesn't match for single select value type when rule run OnFormShow.");


                // A failing item, then a click. The all-outcome rule runs on the click, and the
                // form must stay on screen with the message.
                singleTypeAtStartupVisibilityControl.SelectItem("Infosys");
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert(singleTypeAtStartupVisibilityControl.HasValidationWithMessage("Validation Rule Broken. Selected item should be Mircosoft."), $"Fail: Fatal validation not shown or message doesn't match for single select value type when rule run OnAllOutcomes.");
                singleTypeAtStartupVisibilityControl.SelectItem("Microsoft");
                // The all-outcome list passes by now, but this click must still be held back, this
                // time by the empty required list with the overridden message.
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert(alwaysHideValidationMessage.HasValidationWithMessage("Testing Override Required Message"), "Default required Message is not getting override with given required Message ");
                alwaysHideValidationMessage.SelectItem("manual");
                FrameworkUnitTestAssertion.Assert(alwaysHideValidationMessage.WaitUntilAllValidationsGone(), $"Fail: Fatal validation still visible on SilverListWithOverrideRequiredMesageProperty ");

                // Checked only after the required list is filled, to make sure the earlier click
                // also cleared the all-outcome failure.
                FrameworkUnitTestAssertion.Assert(singleTypeAtStartupVisibilityControl.WaitUntilAllValidationsGone(), $"Fail: Fatal validation still visible for single select value type when rule run OnAllOutcomes even rule satisfied.");

                singleComplexTypeList.SelectItem("Porsche 911");
                FrameworkUnitTestAssertion.Assert(singleComplexTypeList.HasValidationWithMessage("Validation Rule Broken. Selected item should be Tesla Model 4."), $"Fail: Fatal validation not shown or message doesn't match for single select complex type when rule run OnValueChange.");
                singleComplexTypeList.SelectItem("Tesla Model 4");
                FrameworkUnitTestAssertion.Assert(singleComplexTypeList.WaitUntilAllValidationsGone(), $"Fail: Fatal validation still visible for single select complex type when rule run OnValueChange even rule satisfied.");

                singlComplextypeValChangeVisibilityControl.SelectItem("Ford EcoSport");
                FrameworkUnitTestAssertion.Assert(singlComplextypeValChangeVisibilityControl.HasValidationWithMessage("Validation Rule Broken. Selected item should be Tesla Model 4."), $"Fail: Fatal validation not shown or message doesn't match for single select complex type when rule run OnTrigger.");
                singlComplextypeValChangeVisibilityControl.SelectItem("Tesla Model 4");
                FrameworkUnitTestAssertion.Assert(singlComplextypeValChangeVisibilityControl.WaitUntilAllValidationsGone(), $"Fail: Fatal validation still visible for single select complex type when rule run OnTrigger even rule satisfied.");
                // At form show the complex on-trigger list must have no fatal validation, unlike
                // the value-type list checked above.
                FrameworkUnitTestAssertion.Assert(!singlComplextypeOnTriggerVisibilityControl.HasFatalValidations(), $"Fail: Fatal validation still visible for single select complex type when rule run OnFormShow even rule satisfied.");

                // The passing item is tried first here. The click must leave no validation, and
                // the failing item and click after that must bring the message back.
                singlComplextypeAtStartupVisibilityControl.SelectItem("Tesla Model 4");
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert(singlComplextypeAtStartupVisibilityControl.WaitUntilAllValidationsGone(), $"Fail: Fatal validation still visible for single select complex type when rule run OnAllOutcomes even rule satisfied.");

                singlComplextypeAtStartupVisibilityControl.SelectItem("Nissan Terrano");
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert(singlComplextypeAtStartupVisibilityControl.HasValidationWithMessage("Validation Rule Broken. Selected item should be Tesla Model 4."), $"Fail: Fatal validation not shown or message doesn't match for single select complex type when rule run OnAllOutcomes.");
                singlComplextypeAtStartupVisibilityControl.SelectItem("Tesla Model 4");

                // This is the list that failed at form show. It gets a passing item so that it no
                // longer stands in the way of the submit below.
                singleTypeOnTriggerVisibilityControl.SelectItem("Microsoft");
                // The validation flow must flag one item with its own message and clear the
                // message once the accepted item is chosen.
                customValidationStylingList.SelectItem("India");
                FrameworkUnitTestAssertion.Assert(customValidationStylingList.HasValidationWithMessage("Validation Flow Broken Selected Item should be UK"), $"Fail: Fatal validation not shown on 'silver list for single type' by validation source flow run on value change.");
                customValidationStylingList.SelectItem("UK");
                FrameworkUnitTestAssertion.Assert(customValidationStylingList.WaitUntilAllValidationsGone(), $"Fail: Validation does not remove from 'silver list for single type' after selection valid item from silver combo.");
                

                // Every list now passes, so this click is expected to submit and move to the
                // multi-select form.
                silverButton.Click();
                silverListRunFlowPage.WaitForFormSubmit();

                var simpleStaticMultiSelectSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("7d45d47d-1008-4425-886e-d7d30b139b28");
                var mutliSelectOnTriggerVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("a9c02941-498f-470c-b74e-d8b83912e2bd");
                var mutliSelectOnValChangeVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("f580294b-9e4e-4c4f-b948-e23f2ffc4b32");
                var mutliSelectAtStartupVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("d3e74542-eec5-4fc3-8004-9ddf125351ff");
                var multiSelectComplexTypeList = silverListRunFlowPage.GetComponentByID<SilverList>("5b9713e7-6472-4c23-a87d-4045f6801dc2");
                var mutliSelectComplextypeValChangeVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("a75dbcb3-2966-4944-8f22-1ba456f9c6b4");
                var mutliSelectComplextypeOnTriggerVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("77ae2cbe-8bc0-4cc2-9362-b6ba6a7bf634");
                var mutliSelectComplextypeAtStartupVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("c31d1618-eb56-423b-a653-6eb5cd5a2694");
                var customValidationStylingList1 = silverListRunFlowPage.GetComponentByID<SilverList>("ae51069c-5961-4562-ac4b-fdf4537284b0");
                // The variable is pointed at the next form's button, which has the same ID, so
                // later clicks act on the form now on screen.
                silverButton = silverListRunFlowPage.GetComponentByID<SilverButton>("f6d609b7-16b8-4085-88c0-1393f95c9ada");
                // Neither endpoint of this range is an accepted item and the message must appear.
                // The passing range that follows ends on an accepted item, which clears it.
                simpleStaticMultiSelectSilverList.MultiSelectItemUsingShiftKey("Infosys", "Microsoft");
                FrameworkUnitTestAssertion.Assert(simpleStaticMultiSelectSilverList.HasValidationWithMessage("Validation Rule Broken. Selected item should be IBM/HP or Both."), $"Fail: Fatal validation not shown or message doesn't match for multiple select value type when rule run OnValueChange.");
                simpleStaticMultiSelectSilverList.MultiSelectItemUsingShiftKey("Microsoft", "IBM");
                FrameworkUnitTestAssertion.Assert(simpleStaticMultiSelectSilverList.WaitUntilAllValidationsGone(), $"Fail: Fatal validation still visible for multiple select value type when rule run OnValueChange even rule satisfied.");

                mutliSelectOnTriggerVisibilityControl.MultiSelectItemUsingShiftKey("Infosys", "Microsoft");
                FrameworkUnitTestAssertion.Assert(mutliSelectOnTriggerVisibilityControl.HasValidationWithMessage("Validation Rule Broken. Selected item should be IBM/HP or Both."), $"Fail: Fatal validation not shown or message doesn't match for multiple select value type when rule run OnTrigger.");
                mutliSelectOnTriggerVisibilityControl.MultiSelectItemUsingShiftKey("IBM", "HP");
                FrameworkUnitTestAssertion.Assert(mutliSelectOnTriggerVisibilityControl.WaitUntilAllValidationsGone(), $"Fail: Fatal validation still visible for multiple select value type when rule run OnTrigger even rule satisfied.");

                // The form-show rule must already be failing on this multi-select list before
                // anything is selected on it.
                FrameworkUnitTestAssertion.Assert(mutliSelectOnValChangeVisibilityControl.HasValidationWithMessage("Validation Rule Broken. Selected item should be IBM/HP or Both."), $"Fail: Fatal validation not shown or message doesn't match for multiple select value type when rule run OnFormShow.");
                // A range containing an accepted item, followed by a click, so the form-show list
                // and the all-outcome list both pass before their checks.
                mutliSelectOnValChangeVisibilityControl.MultiSelectItemUsingShiftKey("IBM", "Infosys");
                silverButton.Click();
                mutliSelectAtStartupVisibilityControl.MultiSelectItemUsingShiftKey("IBM", "Infosys");
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert(mutliSelectAtStartupVisibilityControl.WaitUntilAllValidationsGone(), $"Fail: Fatal validation shown for multiple select value type when rule run OnFormShow even rule satisfied.");
                
                // SelectItem replaces the range with one item that is not accepted. The click must
                // then bring back the all-outcome message.
                mutliSelectAtStartupVisibilityControl.SelectItem("Microsoft");
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert(mutliSelectAtStartupVisibilityControl.HasValidationWithMessage("Validation Rule Broken. Selected item should be IBM/HP or Both."), $"Fail: Fatal validation not shown or message doesn't match for multiple select value type when rule run OnAllOutcomes.");
                mutliSelectAtStartupVisibilityControl.MultiSelectItemUsingShiftKey("IBM", "HP");

                // One item on its own fails. A range from it to another item that the message does
                // not name then passes, so an accepted item lies between the two endpoints in the
                // list.
                multiSelectComplexTypeList.SelectItem("Ford");
                FrameworkUnitTestAssertion.Assert(multiSelectComplexTypeList.HasValidationWithMessage("Validation Rule Broken. Selected item should be Porsche/Nissan or Both."), $"Fail: Fatal validation not shown or message doesn't match for multiple select complex type when rule run OnValueChange.");
                multiSelectComplexTypeList.MultiSelectItemUsingShiftKey("Ford", "Tesla");
                FrameworkUnitTestAssertion.Assert(multiSelectComplexTypeList.WaitUntilAllValidationsGone(), $"Fail: Fatal validation still visible for multiple select complex type when rule run OnValueChange even rule satisfied.");

                // Same pattern on the on-trigger complex list: one item fails, and a range
                // reaching an accepted item passes.
                mutliSelectComplextypeValChangeVisibilityControl.SelectItem("Tesla");
                FrameworkUnitTestAssertion.Assert(mutliSelectComplextypeValChangeVisibilityControl.HasValidationWithMessage("Validation Rule Broken. Selected item should be Porsche/Nissan or Both."), $"Fail: Fatal validation not shown or message doesn't match for multiple select complex type when rule run OnTrigger.");
                mutliSelectComplextypeValChangeVisibilityControl.MultiSelectItemUsingShiftKey("Tesla", "Porsche");
                FrameworkUnitTestAssertion.Assert(mutliSelectComplextypeValChangeVisibilityControl.WaitUntilAllValidationsGone(), $"Fail: Fatal validation still visible for multiple select complex type when rule run OnTrigger even rule satisfied.");

                // The complex form-show list must have no fatal validation at this point.
                FrameworkUnitTestAssertion.Assert(!mutliSelectComplextypeOnTriggerVisibilityControl.HasFatalValidations(), $"Fail: Fatal validation still visible for multiple select complex type when rule run OnFormShow even rule satisfied.");

                // Neither endpoint is named in the message, yet the range must pass after the
                // click, because the list holds an accepted item between them.
                mutliSelectComplextypeAtStartupVisibilityControl.MultiSelectItemUsingShiftKey("Tesla", "Ford");
                silverButton.Click(); 
                FrameworkUnitTestAssertion.Assert(mutliSelectComplextypeAtStartupVisibilityControl.WaitUntilAllValidationsGone(), $"Fail: Fatal validation still visible for multiple select complex type when rule run OnAllOutcomes even rule satisfied.");

                // Narrowing to one non-accepted item and clicking must bring the all-outcome
                // message back. The item selected afterwards satisfies the rule.
                mutliSelectComplextypeAtStartupVisibilityControl.SelectItem("Ford");
                silverButton.Click(); 
                FrameworkUnitTestAssertion.Assert(mutliSelectComplextypeAtStartupVisibilityControl.HasValidationWithMessage("Validation Rule Broken. Selected item should be Porsche/Nissan or Both."), $"Fail: Fatal validation not shown or message doesn't match for multiple select complex type when rule run OnAllOutcomes.");
                mutliSelectComplextypeAtStartupVisibilityControl.SelectItem("Nissan");

                // Fixes the form-show value-type list with an accepted item before the last click
                // on this form.
                mutliSelectOnValChangeVisibilityControl.SelectItem("HP");
                // The validation flow must reject the first item. Two more selections follow, and
                // only the last one counts when the check waits for the validations to clear.
                customValidationStylingList1.SelectItem("US");
                FrameworkUnitTestAssertion.Assert(customValidationStylingList1.HasValidationWithMessage("Validation Flow Broken Selected Item either UK or India"), $"Fail: Fatal validation not shown on 'silver list for multiple type' by validation source flow run on value change.");
                customValidationStylingList1.SelectItem("India");
                customValidationStylingList1.SelectItem("UK");
                FrameworkUnitTestAssertion.Assert(customValidationStylingList1.WaitUntilAllValidationsGone(), $"Fail: Validation does not remove from 'silver list for multiple type' after selection valid item from silver combo.");
                // Once every list passes, this click leads to the next form, whose components are
                // looked up right after it.
                silverButton.Click();

                var initiallyHiddenValidationRuleSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("5f3875ef-49ee-466d-9e03-15e6b43aabff");
                var initiallyHiddenRequiredSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("b45b3921-65d7-4cf8-8d57-3fb815b85358");
                var nextFormCheckBox = silverListRunFlowPage.GetComponentByID<SilverCheckBox>("27e3c65b-6c04-4448-824c-6c77691a07c9");
                var nextFormButton = silverListRunFlowPage.GetComponentByID<SilverButton>("a0996a4e-27f3-429c-a6fe-ba094a2bfae4");
                // Both lists must stay hidden even though one is required and the other carries a
                // rule-applied validation.
                FrameworkUnitTestAssertion.Assert(initiallyHiddenRequiredSilverList.IsHiddenWithWait(), "ListBox control with required outcome does not obey the initially visible false on form.");
                FrameworkUnitTestAssertion.Assert(initiallyHiddenValidationRuleSilverList.IsHiddenWithWait(), "ListBox control with validation applied on it by rule does not obey the initially visible false on form.");
                // Ticking the check box before clicking the button moves the flow on. The form
                // reached is then checked for a static list that must load.
                nextFormCheckBox.Value = true;
                nextFormButton.Click();
                silverListRunFlowPage.WaitForFormSubmit();

                var basicTestFormSilverList = silverListRunFlowPage.GetComponentByID<SilverList>("cc1dd0a0-d499-463d-813a-7d023e5e6b08");
                FrameworkUnitTestAssertion.Assert(basicTestFormSilverList.IsLoaded, "Listbox with static value on it does not loaded on 'Basic Test Form' inside 'SilverListBox' folder");
            });
        }

        /// <summary>
        /// Warning-level version of the fatal validation test. Warnings are read from the warning
        /// collection, and Contains on that collection requires the exact message to be one of the
        /// warnings. Clicks do not submit here until the text box is filled at the end of the first
        /// form.
        /// </summary>
        [Test]
        public void WarningValidationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The form is opened inside RunTest's lambda, as elsewhere.
                var silverListRunFlowPage = new RunFlowPage(driver, "2e5a5563-adca-11e7-9c02-902b34b41aa4"); //WarningValidationSilverListTestForm

                var singleTypeStat = silverListRunFlowPage.GetComponentByID<SilverList>("7d45d47d-1008-4425-886e-d7d30b139b28");
                var singleTypeValChangeVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("a9c02941-498f-470c-b74e-d8b83912e2bd");
                var singleTypeOnTriggerVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("f580294b-9e4e-4c4f-b948-e23f2ffc4b32");
                var singleTypeAtStartupVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("d3e74542-eec5-4fc3-8004-9ddf125351ff");
                var singleComplexTypeList = silverListRunFlowPage.GetComponentByID<SilverList>("5b9713e7-6472-4c23-a87d-4045f6801dc2");
                var singlComplextypeValChangeVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("a75dbcb3-2966-4944-8f22-1ba456f9c6b4");
                var singlComplextypeOnTriggerVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("77ae2cbe-8bc0-4cc2-9362-b6ba6a7bf634");
                var singlComplextypeAtStartupVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("c31d1618-eb56-423b-a653-6eb5cd5a2694");
                var silverButton = silverListRunFlowPage.GetComponentByID<SilverButton>("f6d609b7-16b8-4085-88c0-1393f95c9ada");
                // The text box is left empty through the early clicks on this form and is filled
                // only just before the submit.
                var silverTextBox = silverListRunFlowPage.GetComponentByID<SilverTextBox>("07e59bbd-5e12-4e83-a00c-244e34986da2");

                singleTypeStat.SelectItem("Wipro");
                // GetAllWarningValidations().Contains matches a whole message against the warning
                // list, so partial text or a message of another kind would not count.
                FrameworkUnitTestAssertion.Assert(singleTypeStat.GetAllWarningValidations().Contains("Warning Validation Rule Broken. Selected item should be Mircosoft."), $"Fail: Warning validation not shown or message doesn't match for single select value type when rule run OnValueChange.");
                singleTypeStat.SelectItem("Microsoft");
                FrameworkUnitTestAssertion.Assert(singleTypeStat.WaitUntilAllValidationsGone(), $"Fail: Warning validation still visible for single select value type when rule run OnValueChange even rule satisfied.");
                singleTypeValChangeVisibilityControl.SelectItem("IBM");
                FrameworkUnitTestAssertion.Assert(singleTypeValChangeVisibilityControl.GetAllWarningValidations().Contains("Warning Validation Rule Broken. Selected item should be Mircosoft."), $"Fail: Warning validation not shown or message doesn't match for single select value type when rule run OnTrigger.");
                singleTypeValChangeVisibilityControl.SelectItem("Microsoft");
                FrameworkUnitTestAssertion.Assert(singleTypeValChangeVisibilityControl.WaitUntilAllValidationsGone(), $"Fail: Warning validation still visible for single select value type when rule run OnTrigger even rule satisfied.");
                // The form-show warning must already be present before any selection on this list.
                FrameworkUnitTestAssertion.Assert(singleTypeOnTriggerVisibilityControl.GetAllWarningValidations().Contains("Warning Validation Rule Broken. Selected item should be Mircosoft."), $"Fail: Warning validation not shown or message doesn't match for single select value type when rule run OnFormShow.");

                // A failing item and a click raise the all-outcome warning. The passing item and a
                // second click must clear it.
                singleTypeAtStartupVisibilityControl.SelectItem("Infosys");
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert(singleTypeAtStartupVisibilityControl.GetAllWarningValidations().Contains("Warning Validation Rule Broken. Selected item should be Mircosoft."), $"Fail: Warning validation not shown or message doesn't match for single select value type when rule run OnAllOutcomes.");
                singleTypeAtStartupVisibilityControl.SelectItem("Microsoft");
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert(singleTypeAtStartupVisibilityControl.WaitUntilAllValidationsGone(), $"Fail: Warning validation still visible for single select value type when rule run OnAllOutcomes even rule satisfied.");

                singleComplexTypeList.SelectItem("Porsche 911");
                FrameworkUnitTestAssertion.Assert(singleComplexTypeList.GetAllWarningValidations().Contains("Warning Validation Rule Broken. Selected item should be Tesla Model 4."), $"Fail: Warning validation not shown or message doesn't match for single select complex type when rule run OnValueChange.");
                singleComplexTypeList.SelectItem("Tesla Model 4");
                FrameworkUnitTestAssertion.Assert(singleComplexTypeList.WaitUntilAllValidationsGone(), $"Fail: Warning validation still visible for single select complex type when rule run OnValueChange even rule satisfied.");

                singlComplextypeValChangeVisibilityControl.SelectItem("Ford EcoSport");
                // This check uses HasValidationWithMessage rather than the warning collection, so
                // it finds the message without asking what kind of validation it is.
                FrameworkUnitTestAssertion.Assert(singlComplextypeValChangeVisibilityControl.HasValidationWithMessage("Warning Validation Rule Broken. Selected item should be Tesla Model 4."), $"Fail: Warning validation not shown or message doesn't match for single select complex type when rule run OnTrigger.");
                singlComplextypeValChangeVisibilityControl.SelectItem("Tesla Model 4");
                FrameworkUnitTestAssertion.Assert(singlComplextypeValChangeVisibilityControl.WaitUntilAllValidationsGone(), $"Fail: Warning validation still visible for single select complex type when rule run OnTrigger even rule satisfied.");

                // The complex form-show list must have no warnings at this point.
                FrameworkUnitTestAssertion.Assert(!singlComplextypeOnTriggerVisibilityControl.HasWarningValidations(), $"Fail: Warning validation still visible for single select complex type when rule run OnFormShow.");

                // The passing item and click first, then the failing item and click. The final
                // check expects the warning to be back.
                singlComplextypeAtStartupVisibilityControl.SelectItem("Tesla Model 4");
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert(singlComplextypeAtStartupVisibilityControl.WaitUntilAllValidationsGone(), $"Fail: Warning validation still visible for single select complex type when rule run OnAllOutcomes even rule satisfied.");

                singlComplextypeAtStartupVisibilityControl.SelectItem("Nissan Terrano");
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert(singlComplextypeAtStartupVisibilityControl.GetAllWarningValidations().Contains("Warning Validation Rule Broken. Selected item should be Tesla Model 4."), $"Fail: Warning validation not shown or message doesn't match for single select complex type when rule run OnAllOutcomes.");
                // The text box is filled before the last click on this form. It is the first click
                // here that is followed by a submit wait, and it goes ahead with the warning above
                // still showing.
                silverTextBox.Text = "admin";
                silverButton.Click();
                silverListRunFlowPage.WaitForFormSubmit();

                // The next form's controls use these IDs; this one is fetched as a label.
                var mutliSelectOnTriggerVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverLabel>("1c9de126-c9ca-4477-9597-d09beb2df5b8");
                var mutliSelectOnValChangeVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("7d45d47d-1008-4425-886e-d7d30b139b28");
                var mutliSelectAtStartupVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("a9c02941-498f-470c-b74e-d8b83912e2bd");
                var mutliSelectStaticVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("f580294b-9e4e-4c4f-b948-e23f2ffc4b32");
                var mutliSelectVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("d3e74542-eec5-4fc3-8004-9ddf125351ff");
                var mutliSelectComplextypeValChangeVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("5b9713e7-6472-4c23-a87d-4045f6801dc2");
                var mutliSelectComplextypeOnTriggerVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("a75dbcb3-2966-4944-8f22-1ba456f9c6b4");
                var mutliSelectComplextypeAtStartupVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("77ae2cbe-8bc0-4cc2-9362-b6ba6a7bf634");
                var mutliSelectComplextypeAtStatic1VisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("c31d1618-eb56-423b-a653-6eb5cd5a2694");
               
                // Both variables are pointed at the next form's controls, which have the same IDs,
                // so the later clicks and edits act on that form.
                silverButton = silverListRunFlowPage.GetComponentByID<SilverButton>("f6d609b7-16b8-4085-88c0-1393f95c9ada");
                silverTextBox = silverListRunFlowPage.GetComponentByID<SilverTextBox>("07e59bbd-5e12-4e83-a00c-244e34986da2");

                // The warning messages on this form are the same texts as the fatal messages in
                // the fatal validation test, and the ranges that pass and fail match that test's.
                mutliSelectOnValChangeVisibilityControl.MultiSelectItemUsingShiftKey("Infosys", "Microsoft");
                FrameworkUnitTestAssertion.Assert(mutliSelectOnValChangeVisibilityControl.GetAllWarningValidations().Contains("Validation Rule Broken. Selected item should be IBM/HP or Both."), $"Fail: Warning validation not shown or message doesn't match for multiple select value type when rule run OnValueChange.");
                mutliSelectOnValChangeVisibilityControl.MultiSelectItemUsingShiftKey("Microsoft", "IBM");
                FrameworkUnitTestAssertion.Assert(mutliSelectOnValChangeVisibilityControl.WaitUntilAllValidationsGone(), $"Fail: Warning validation still visible for multiple select value type when rule run OnValueChange even rule satisfied.");
                mutliSelectAtStartupVisibilityControl.MultiSelectItemUsingShiftKey("Infosys", "Microsoft");
                FrameworkUnitTestAssertion.Assert(mutliSelectAtStartupVisibilityControl.GetAllWarningValidations().Contains("Validation Rule Broken. Selected item should be IBM/HP or Both."), $"Fail: Warning validation not shown or message doesn't match for multiple select value type when rule run OnTrigger.");
                mutliSelectAtStartupVisibilityControl.MultiSelectItemUsingShiftKey("IBM", "HP");
                FrameworkUnitTestAssertion.Assert(mutliSelectAtStartupVisibilityControl.WaitUntilAllValidationsGone(), $"Fail: Warning validation still visible for multiple select value type when rule run OnTrigger even rule satisfied.");

                // The form-show warning must be present before this list is touched.
                FrameworkUnitTestAssertion.Assert(mutliSelectStaticVisibilityControl.GetAllWarningValidations().Contains("Validation Rule Broken. Selected item should be IBM/HP or Both."), $"Fail: Warning validation not shown or message doesn't match for multiple select value type when rule run OnFormShow.");

                mutliSelectStaticVisibilityControl.SelectItem("IBM");
                silverButton.Click();
                // A range containing an accepted item and a click must leave no warning. A single
                // item that is not accepted plus a click must bring the warning back.
                mutliSelectVisibilityControl.MultiSelectItemUsingShiftKey("IBM", "Infosys");
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert(!mutliSelectVisibilityControl.HasWarningValidations(), $"Fail: Warning validation shown for multiple select value type when rule run OnFormShow even rule satisfied.");
                mutliSelectVisibilityControl.SelectItem("Microsoft");
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert(mutliSelectVisibilityControl.GetAllWarningValidations().Contains("Validation Rule Broken. Selected item should be IBM/HP or Both."), $"Fail: Warning validation not shown or message doesn't match for multiple select value type when rule run OnAllOutcomes.");

                // As on the fatal form: one item fails, and a range to an item the message does
                // not name passes because an accepted item lies between them.
                mutliSelectComplextypeValChangeVisibilityControl.SelectItem("Ford");
                FrameworkUnitTestAssertion.Assert(mutliSelectComplextypeValChangeVisibilityControl.HasValidationWithMessage("Validation Rule Broken. Selected item should be Porsche/Nissan or Both."), $"Fail: Warning validation not shown or message doesn't match for multiple select complex type when rule run OnValueChange.");
                mutliSelectComplextypeValChangeVisibilityControl.MultiSelectItemUsingShiftKey("Ford", "Tesla");
                FrameworkUnitTestAssertion.Assert(mutliSelectComplextypeValChangeVisibilityControl.WaitUntilAllValidationsGone(), $"Fail: Warning validation still visible for multiple select complex type when rule run OnValueChange even rule satisfied.");

                mutliSelectComplextypeOnTriggerVisibilityControl.SelectItem("Tesla");
                FrameworkUnitTestAssertion.Assert(mutliSelectComplextypeOnTriggerVisibilityControl.HasValidationWithMessage("Validation Rule Broken. Selected item should be Porsche/Nissan or Both."), $"Fail: Warning validation not shown or message doesn't match for multiple select complex type when rule run OnTrigger.");
                mutliSelectComplextypeOnTriggerVisibilityControl.MultiSelectItemUsingShiftKey("Tesla", "Porsche");
                FrameworkUnitTestAssertion.Assert(mutliSelectComplextypeOnTriggerVisibilityControl.WaitUntilAllValidationsGone(), $"Fail: Warning validation still visible for multiple select complex type when rule run OnTrigger even rule satisfied.");

                // No warnings are expected on the complex form-show list at this stage.
                FrameworkUnitTestAssertion.Assert(!mutliSelectComplextypeAtStartupVisibilityControl.HasWarningValidations(), $"Fail: Warning validation is still visible for multiple select complex type when rule run OnFormShow.");

                // The validation tooltip on this list is closed before its range selection and the
                // click that follows.
                mutliSelectComplextypeAtStatic1VisibilityControl.CloseValidationToolTip();
                mutliSelectComplextypeAtStatic1VisibilityControl.MultiSelectItemUsingShiftKey("Porsche", "Nissan");
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert(mutliSelectComplextypeAtStatic1VisibilityControl.WaitUntilAllValidationsGone(), $"Fail: Warning validation still visible for multiple select complex type when rule run OnAllOutcomes even rule satisfied.");

                // Narrowing to one non-accepted item and clicking must bring the all-outcome
                // warning back. The test ends on that check.
                mutliSelectComplextypeAtStatic1VisibilityControl.SelectItem("Ford");
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert(mutliSelectComplextypeAtStatic1VisibilityControl.GetAllWarningValidations().Contains("Validation Rule Broken. Selected item should be Porsche/Nissan or Both."), $"Fail: Warning validation not shown or message doesn't match for multiple select complex type when rule run OnAllOutcomes.");

            });
        }

        /// <summary>
        /// Fatal validations whose rules take their data from form input data. Several lists are
        /// therefore expected to show no failure even after items that fail in the fatal validation
        /// test are selected.
        /// </summary>
        [Test]
        public void FatalValidationTestUsingFormInputData()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The form is opened inside RunTest's lambda, as in the other tests here.
                var silverListRunFlowPage = new RunFlowPage(driver, "58e4ce5b-b097-11e7-9c03-902b34b41aa4"); //VisibilityValidationUsingFormInputDataTestForm

                var singleTypeVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("a9c02941-498f-470c-b74e-d8b83912e2bd");
                var singleTypeCheckVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("f580294b-9e4e-4c4f-b948-e23f2ffc4b32");
                var singleTypeOnTriggerVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("d3e74542-eec5-4fc3-8004-9ddf125351ff");
                var singlComplextypeValChangeVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("a75dbcb3-2966-4944-8f22-1ba456f9c6b4");
                var singlComplextypeOnTriggerVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("77ae2cbe-8bc0-4cc2-9362-b6ba6a7bf634");
                var singlComplextypeAtStartupVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("c31d1618-eb56-423b-a653-6eb5cd5a2694");
                var silverButton = silverListRunFlowPage.GetComponentByID<SilverButton>("f6d609b7-16b8-4085-88c0-1393f95c9ada");
                var silverTextBox = silverListRunFlowPage.GetComponentByID<SilverTextBox>("2426722a-9b6c-4f63-9545-ffc60b7ece17");

                // This list must raise the message on trigger, and the form-show list must have no
                // fatal validation.
                singleTypeVisibilityControl.SelectItem("IBM");
                FrameworkUnitTestAssertion.Assert(singleTypeVisibilityControl.HasValidationWithMessage("Validation Rule Broken. Selected item should be Mircosoft."), $"Fail: Fatal validation not shown or message doesn't match for single select value type when rule run OnTrigger Using FormInputData.");
                FrameworkUnitTestAssertion.Assert(!singleTypeCheckVisibilityControl.HasFatalValidations(), $"Fail: Fatal validation shown for single select value type when rule run OnFormShow Using FormInputData.");

                // A click must leave the all-outcome list with no fatal validation after this
                // selection.
                singleTypeOnTriggerVisibilityControl.SelectItem("Infosys");
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert(!singleTypeOnTriggerVisibilityControl.HasFatalValidations(), $"Fail: Fatal validation visible for single select value type when rule run OnAllOutcomes even rule satisfied Using FormInputData.");

                // The complex on-trigger list must raise its message, and the form-show list must
                // stay free of fatal validations.
                singlComplextypeValChangeVisibilityControl.SelectItem("Ford EcoSport");
                FrameworkUnitTestAssertion.Assert(singlComplextypeValChangeVisibilityControl.HasValidationWithMessage("Validation Rule Broken. Selected item should be Tesla Model 4."), $"Fail: Fatal validation not shown or message doesn't match for single select complex type when rule run OnTrigger Using FormInputData.");
                FrameworkUnitTestAssertion.Assert(!singlComplextypeOnTriggerVisibilityControl.HasFatalValidations(), $"Fail: Fatal validation still present for single select complex type when rule run OnFormShow Using FormInputData.");

                singlComplextypeAtStartupVisibilityControl.SelectItem("Tesla Model 4");
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert(!singlComplextypeAtStartupVisibilityControl.HasFatalValidations(), $"Fail: Fatal validation visible for single select complex type when rule run OnAllOutcomes even rule satisfied Using FormInputData.");

                // The text box gets a single character before the click that is followed by the
                // submit wait.
                silverTextBox.Text = "a";
                silverButton.Click();
                silverListRunFlowPage.WaitForFormSubmit();

                var mutliSelectValChangeVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("a9c02941-498f-470c-b74e-d8b83912e2bd");
                var mutliSelectCheckVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("f580294b-9e4e-4c4f-b948-e23f2ffc4b32");
                var mutliSelectOnTriggerVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("d3e74542-eec5-4fc3-8004-9ddf125351ff");
                var multiSelectComplexTypeList = silverListRunFlowPage.GetComponentByID<SilverList>("a75dbcb3-2966-4944-8f22-1ba456f9c6b4");
                var mutliSelectComplextypeValChangeVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("77ae2cbe-8bc0-4cc2-9362-b6ba6a7bf634");
                var mutliSelectComplextypeAtStartupVisibilityControl = silverListRunFlowPage.GetComponentByID<SilverList>("c31d1618-eb56-423b-a653-6eb5cd5a2694");
                // The button variable is pointed at the next form's button, which has the same ID.
                silverButton = silverListRunFlowPage.GetComponentByID<SilverButton>("f6d609b7-16b8-4085-88c0-1393f95c9ada");

                // This range fails in the fatal validation test, but here the check expects every
                // validation to clear.
                mutliSelectValChangeVisibilityControl.MultiSelectItemUsingShiftKey("Infosys", "Microsoft");
                FrameworkUnitTestAssertion.Assert(mutliSelectValChangeVisibilityControl.WaitUntilAllValidationsGone(), $"Fail: Fatal validation still visible for multiple select value type when rule run OnTrigger even rule satisfied using FormInputData.");
                FrameworkUnitTestAssertion.Assert(!mutliSelectCheckVisibilityControl.HasFatalValidations(), $"Fail: Fatal validation shown for multiple select value type when rule run OnFormShow.");
                
                // A range and a click, after which the list must have no fatal validation.
                mutliSelectOnTriggerVisibilityControl.MultiSelectItemUsingShiftKey("Infosys", "IBM");
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert(!mutliSelectOnTriggerVisibilityControl.HasFatalValidations(), $"Fail: Fatal validation shown for multiple select value type when rule run OnFormShow even rule satisfied.");

                // Control-key selection of two named items on the complex list must raise the
                // rule's message.
                multiSelectComplexTypeList.MultiSelectItemUsingControlKey ("Tesla","Ford");
                FrameworkUnitTestAssertion.Assert(multiSelectComplexTypeList.HasValidationWithMessage("Validation Rule Broken. Selected item should be Porsche/Nissan or Both."), $"Fail: Fatal validation not shown or message doesn't match for multiple select complex type when rule run OnTrigger.");
                FrameworkUnitTestAssertion.Assert(!mutliSelectComplextypeValChangeVisibilityControl.HasFatalValidations(), $"Fail: Fatal validation not visible for multiple select complex type when rule run OnFormShow even rule satisfied.");

                // The range and click must leave the all-outcome complex list with no fatal
                // validation.
                mutliSelectComplextypeAtStartupVisibilityControl.MultiSelectItemUsingShiftKey("Tesla", "Ford");
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert(!mutliSelectComplextypeAtStartupVisibilityControl.HasFatalValidations(), $"Fail: Fatal validation not visible for multiple select complex type when rule run OnAllOutcomes even rule satisfied.");
            });
        }

        /// <summary>
        /// Selects items on lists whose outcome rules end the form, waits for the submit each time,
        /// then clicks a button on the form reached to move on to the next list. The test makes no
        /// assertions of its own; its checks rest on the lookups, selections, waits and clicks
        /// completing.
        /// </summary>
        [Test]
        public void OutcomeRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The form is opened inside RunTest's lambda, as in the other tests.
                var silverListRunFlowPage = new RunFlowPage(driver, "68c628dc-ae56-11e7-9c02-902b34b41aa4"); //OutcomeRuleTestForm

                #region Outcome Rule for value single & multi select type

                var singleSelectSMain = silverListRunFlowPage.GetComponentByID<SilverList>("89b24bb1-090f-4f31-8ed8-1b1b7354a41a"); //: Stat List
                // Two selections in a row. No button is clicked before the wait below, so the
                // submit being waited for comes from the form's own reaction to the selections.
                singleSelectSMain.SelectItem("Intel");
                singleSelectSMain.SelectItem("IBM");

                silverListRunFlowPage.WaitForFormSubmit();
                // The button is looked up after the wait, so it belongs to the form now loaded.
                // The same ID is fetched again after each later wait for that reason.
                var button = silverListRunFlowPage.GetComponentByID<SilverButton>("18102b47-4220-4c22-a7a5-16bb5b620ee6"); //: Test Button
                button.Click();

                var multiSelectSMain = silverListRunFlowPage.GetComponentByID<SilverList>("4c168821-ae65-431e-9e72-b6df945e77e6"); //: Multi Stat List
                // SelectItem is used twice on a multi-select list here, while the complex-type
                // section below uses shift ranges.
                multiSelectSMain.SelectItem("Quick Heal");
                multiSelectSMain.SelectItem("IBM");
                silverListRunFlowPage.WaitForFormSubmit();
                button = silverListRunFlowPage.GetComponentByID<SilverButton>("18102b47-4220-4c22-a7a5-16bb5b620ee6"); //: Test Button
                button.Click();


                var singleSelectValTypeComplex = silverListRunFlowPage.GetComponentByID<SilverList>("cfe9fc94-901b-4874-90cb-f4bcc315437a"); //: Complex List
                // Two year items in a row, then the same wait and button lookup as before.
                singleSelectValTypeComplex.SelectItem("2018");
                singleSelectValTypeComplex.SelectItem("2017");
                silverListRunFlowPage.WaitForFormSubmit();
                button = silverListRunFlowPage.GetComponentByID<SilverButton>("18102b47-4220-4c22-a7a5-16bb5b620ee6"); //: Test Button
                button.Click();

                var multiSelectValTypeComplex = silverListRunFlowPage.GetComponentByID<SilverList>("920eef05-0cc2-4630-a26a-0ceaf67b6a9b"); //: new Complex List in Multi mode
                multiSelectValTypeComplex.SelectItem("2019");
                multiSelectValTypeComplex.SelectItem("2016");
                silverListRunFlowPage.WaitForFormSubmit();
                button = silverListRunFlowPage.GetComponentByID<SilverButton>("18102b47-4220-4c22-a7a5-16bb5b620ee6"); //: Test Button
                button.Click();

                #endregion

                #region Outcome Rule for Complex Type Single & Multi Mode
                var singleSelectComplexType = silverListRunFlowPage.GetComponentByID<SilverList>("6a63382d-8be1-4e20-8f49-6841fe8486ed"); //: Single Select Complex Type
                // Two shift ranges with the same start but different ends, then the submit wait.
                singleSelectComplexType.MultiSelectItemUsingShiftKey("IBM", "HP");
                singleSelectComplexType.MultiSelectItemUsingShiftKey("IBM", "Infosys");
                silverListRunFlowPage.WaitForFormSubmit();
                button = silverListRunFlowPage.GetComponentByID<SilverButton>("18102b47-4220-4c22-a7a5-16bb5b620ee6"); //: Test Button
                button.Click();

                var multiSelectComplexType = silverListRunFlowPage.GetComponentByID<SilverList>("ebf2074c-35d3-4f64-a62e-ebd3ab7f8932"); //:  Multi Select Complex Type
                // Two ranges sharing their last endpoint. The submit is then waited for.
                multiSelectComplexType.MultiSelectItemUsingShiftKey("Quick Heal", "Intel");
                multiSelectComplexType.MultiSelectItemUsingShiftKey("IBM", "Intel");
                silverListRunFlowPage.WaitForFormSubmit();
                button = silverListRunFlowPage.GetComponentByID<SilverButton>("18102b47-4220-4c22-a7a5-16bb5b620ee6"); //: Test Button
                button.Click();

                var multiSelectMultiComplexType = silverListRunFlowPage.GetComponentByID<SilverList>("0d328dfa-7c69-456b-9974-ed5b1f36b785"); //: Single Select Multi Complex Type
                // The last two lists go back to single-item selections before the final submit
                // waits and clicks.
                multiSelectMultiComplexType.SelectItem("Porsche");
                multiSelectMultiComplexType.SelectItem("Nissan");
                silverListRunFlowPage.WaitForFormSubmit();
                button = silverListRunFlowPage.GetComponentByID<SilverButton>("18102b47-4220-4c22-a7a5-16bb5b620ee6"); //: Test Button
                button.Click();

                var multiSelectMultiComplexTypeMulti = silverListRunFlowPage.GetComponentByID<SilverList>("69ca988f-9583-4c2e-a94d-9df92181994f"); //:Multi Select Multi Complex Type
                multiSelectMultiComplexTypeMulti.SelectItem("Tesla");
                multiSelectMultiComplexTypeMulti.SelectItem("Ford");
                silverListRunFlowPage.WaitForFormSubmit();
                button = silverListRunFlowPage.GetComponentByID<SilverButton>("18102b47-4220-4c22-a7a5-16bb5b620ee6"); //: Test Button
                button.Click();
                #endregion
            });
        }

        /// <summary>
        /// Sets one of four letters as a list's text; each letter fires a different key trigger.
        /// The check after each letter shows what it does: C makes another control active, D passes
        /// the selected value along, A runs validation, and B makes the exit button report more
        /// than one fatal validation. The same letters are used on value-type, complex-type and
        /// multi-select lists.
        /// </summary>
        [Test]
        public void KeyTrigger()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The form is opened inside RunTest's lambda, as elsewhere.
                var silverListRunFlowPage = new RunFlowPage(driver, "b64ade8e-ae6d-11e7-9c02-902b34b41aa4"); //KeyTriggerTestForm
                var keyTriggerList = silverListRunFlowPage.GetComponentByID<SilverList>("fa7548d4-2505-4160-b6a0-31d08d2f0084");
                var multiSelectDropdown = silverListRunFlowPage.GetComponentByID<SilverMultiSelectDropdown>("598aaf83-ce7c-4514-bf20-70c8111f1ead");
                var complexTypeKeyTriggerListBox = silverListRunFlowPage.GetComponentByID<SilverList>("573f54e1-aebf-4048-a5c0-c4ecd0137ca7");
                var carListBox = silverListRunFlowPage.GetComponentByID<SilverList>("bc844550-9a51-4c17-ad75-3098c867f4fa");
                var exitButton = silverListRunFlowPage.GetComponentByID<SilverButton>("eb902cf0-2e0f-4654-877d-f24ba1f030f9");

                // All five controls must be loaded before any key is sent, so a missing control
                // fails here rather than inside a trigger check.
                FrameworkUnitTestAssertion.Assert(keyTriggerList.IsLoaded, $"Fail: SilverList control named as keyTriggerListBox is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(multiSelectDropdown.IsLoaded, $"Fail: SilverMultiSelectDropdown control named as companyMultiSelectDropdown is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(complexTypeKeyTriggerListBox.IsLoaded, $"Fail: SilverList control named as complexTypeKeyTriggerListBox is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(carListBox.IsLoaded, $"Fail: SilverList control named as carListBox is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(exitButton.IsLoaded, $"Fail: SilverButton control named as silverExitButton is not loaded on the form");

                #region value type listbox key trigger tests
                // Setting the text to this letter must make the multi-select dropdown the active
                // control.
                keyTriggerList.Text = "C";
                FrameworkUnitTestAssertion.Assert(multiSelectDropdown.IsActive(), "GoToControl trigger is not working on ListBox.");
                // Selecting first and then sending the data-flow letter must leave the dropdown
                // with the selected item.
                keyTriggerList.SelectItem("Intel");
                keyTriggerList.Text = "D";
                FrameworkUnitTestAssertion.Assert(multiSelectDropdown.IsItemsSelected("Intel"), $"Fail: Unable to run key trigger RunDataFlow on value type. companyMultiSelectDropdown doesn't got data flow value.");
                // With an item the rule does not accept selected, the validation letter must show
                // the dropdown's fatal message.
                keyTriggerList.Text = "A";
                FrameworkUnitTestAssertion.Assert(multiSelectDropdown.HasValidationWithMessage("Validation Rule Broken. Selected item should be Microsoft."), $"Fail: Fatal validation not shown on companyMultiSelectDropdown for value type when rule run on KeyTrigger.");
                // After the accepted item is selected and passed on, the validation letter must
                // clear the dropdown's validation.
                keyTriggerList.SelectItem("Microsoft");
                keyTriggerList.Text = "D";
                FrameworkUnitTestAssertion.Assert(multiSelectDropdown.IsItemsSelected("Microsoft"), $"Fail: Unable to run key trigger RunDataFlow on value type. companyMultiSelectDropdown doesn't got data flow value.");
                keyTriggerList.Text = "A";
                // Arguments are evaluated left to right, so the trailing HasFatalValidations
                // reading is taken after WaitUntilAllValidationsGone has finished waiting.
                FrameworkUnitTestAssertion.Assert(multiSelectDropdown.WaitUntilAllValidationsGone(), "Fail: Unable to run key trigger RunValidation on value type. companyMultiSelectDropdown still shows validation error.Actual value {0} & Expected value False", multiSelectDropdown.HasFatalValidations());
                // The action letter must leave the exit button with more than one fatal
                // validation, which shows the button was actioned.
                keyTriggerList.Text = "B";
                FrameworkUnitTestAssertion.Assert(exitButton.GetAllFatalValidations().Count() > 1, $"Fail: Unable to run key trigger ActionControl on value type. ActionControl trigger doesn't click Exit button.");
                #endregion

                #region complex type listbox key trigger tests
                // The complex list repeats the steps in a slightly different order: data flow
                // first, then making the target active, then validation, then the action.
                complexTypeKeyTriggerListBox.SelectItem("Ford EcoSport");
                complexTypeKeyTriggerListBox.Text = "D";
                FrameworkUnitTestAssertion.Assert(carListBox.IsInList("Ford EcoSport"), $"Fail: Unable to run key trigger RunDataFlow on complex type. carListBox doesn't got data flow value.");
                complexTypeKeyTriggerListBox.Text = "C";
                FrameworkUnitTestAssertion.Assert(carListBox.IsActive(), "GoToControl trigger is not working on ListBox.");
                complexTypeKeyTriggerListBox.Text = "A";
                // An item the rule does not accept is still passed on at this point, so the
                // validation letter must show the target's message.
                FrameworkUnitTestAssertion.Assert(carListBox.HasValidationWithMessage("Validation Rule Broken. Selected item should be Tesla Model 4."), $"Fail: Fatal validation not shown on carListBox for complex type when rule run on KeyTrigger.");
                complexTypeKeyTriggerListBox.SelectItem("Tesla Model 4");
                complexTypeKeyTriggerListBox.Text = "D";
                FrameworkUnitTestAssertion.Assert(carListBox.IsInList("Tesla Model 4"), $"Fail: Unable to run key trigger RunDataFlow on complex type. carListBox doesn't got data flow value.");
                complexTypeKeyTriggerListBox.Text = "A";
                // After the accepted item has been passed on, the validation letter must leave no
                // validation on the target.
                FrameworkUnitTestAssertion.Assert(carListBox.WaitUntilAllValidationsGone(), "Fail: Unable to run key trigger RunValidation on complex type. carListBox still shows validation error.Actual value {0} & Expected value False", carListBox.HasFatalValidations());
                complexTypeKeyTriggerListBox.Text = "B";
                FrameworkUnitTestAssertion.Assert(exitButton.GetAllFatalValidations().Count() > 1, $"Fail: Unable to run key trigger ActionControl on complex type. ActionControl trigger doesn't click Exit button.");
                #endregion
                #region multipleSelectStringTypeListBox key trigger test
                // Multi-select lists, each paired with a target list that receives values through
                // the data-flow letter.
                var multipleSelectStringTypeListBox = silverListRunFlowPage.GetComponentByID<SilverList>("ef2341d6-c7fb-4ac2-b934-73542d6ece2c");
                var multipleSelectStringTypeDataFlowListBox = silverListRunFlowPage.GetComponentByID<SilverList>("ffa58392-b59e-4633-b388-a35c8439a3a6");
                var multipleSelectCarListBox = silverListRunFlowPage.GetComponentByID<SilverList>("cfc7820d-ae05-4774-8d9b-99f47f02f202");
                var multipleSelectCarDataFlowListBox = silverListRunFlowPage.GetComponentByID<SilverList>("2e3befc9-7634-4d3b-adba-27ef60a1a057");

                // A single selection passed on with the data-flow letter must appear in the
                // target.
                multipleSelectStringTypeListBox.SelectItem("Intel");
                multipleSelectStringTypeListBox.Text = "D";
                FrameworkUnitTestAssertion.Assert(multipleSelectStringTypeDataFlowListBox.IsInList("Intel"), $"Fail: Unable to run key trigger RunDataFlow on value type. multipleSelectStringTypeListBox doesn't got data flow value.");
                multipleSelectStringTypeListBox.Text = "C";
                FrameworkUnitTestAssertion.Assert(multipleSelectStringTypeDataFlowListBox.IsActive(), "GoToControl trigger is not working on ListBox.");
                multipleSelectStringTypeListBox.Text = "A";
                FrameworkUnitTestAssertion.Assert(multipleSelectStringTypeDataFlowListBox.HasValidationWithMessage("Validation Rule Broken. Selected item should be IBM/HP."), $"Fail: Fatal validation not shown on multipleSelectStringTypeListBox for value type when rule run on KeyTrigger.");
                // A range of two adjacent items is passed on, and the target must then contain
                // both.
                multipleSelectStringTypeListBox.MultiSelectItemUsingShiftKey("Microsoft", "Intel");
                multipleSelectStringTypeListBox.Text = "D";
                FrameworkUnitTestAssertion.Assert(multipleSelectStringTypeDataFlowListBox.IsInList("Microsoft", "Intel"), $"Fail: Unable to run key trigger RunDataFlow on value type. multipleSelectStringTypeListBox doesn't got data flow value.");
                multipleSelectStringTypeListBox.Text = "A";
                // After the range has been passed on, the validation letter must clear the
                // target's validation.
                FrameworkUnitTestAssertion.Assert(multipleSelectStringTypeDataFlowListBox.WaitUntilAllValidationsGone(), "Fail: Unable to run key trigger RunValidation on value type. multipleSelectStringTypeListBox still shows validation error.Actual value {0} & Expected value False", multipleSelectStringTypeDataFlowListBox.HasFatalValidations());
                multipleSelectStringTypeListBox.Text = "B";
                FrameworkUnitTestAssertion.Assert(exitButton.GetAllFatalValidations().Count() > 1, $"Fail: Unable to run key trigger ActionControl on value type. ActionControl trigger doesn't click Exit button.");
                #endregion

                #region Complex type multiple select test
                // Complex multi-select list. Here the action letter is sent before the validation
                // is cleared, and its result is read from the target's fatal validations, which
                // must number at least one.
                multipleSelectCarListBox.SelectItem("Ford EcoSport");
                multipleSelectCarListBox.Text = "D";
                FrameworkUnitTestAssertion.Assert(multipleSelectCarDataFlowListBox.IsInList("Ford EcoSport"), $"Fail: Unable to run key trigger RunDataFlow on complex type. MultipleSelectCarListBox doesn't got data flow value.");
                multipleSelectCarListBox.Text = "C";
                FrameworkUnitTestAssertion.Assert(multipleSelectCarDataFlowListBox.IsActive(), "GoToControl trigger is not working on ListBox.");
                multipleSelectCarListBox.Text = "A";
                FrameworkUnitTestAssertion.Assert(multipleSelectCarDataFlowListBox.HasValidationWithMessage("Validation Rule Broken. Selected item should be Porsche/Nissan."), $"Fail: Fatal validation not shown on MultipleSelectCarListBox for complex type when rule run on KeyTrigger.");
                multipleSelectCarListBox.Text = "B";
                FrameworkUnitTestAssertion.Assert(multipleSelectCarDataFlowListBox.GetAllFatalValidations().Count() > 0, $"Fail: Unable to run key trigger ActionControl on Multiple Select Complex Type. ActionControl trigger doesn't click Exit button.");
                // The range is passed on and the target must list both of its items.
                multipleSelectCarListBox.MultiSelectItemUsingShiftKey("Tesla Model 4", "Ford EcoSport");
                multipleSelectCarListBox.Text = "D";
                FrameworkUnitTestAssertion.Assert(multipleSelectCarDataFlowListBox.IsInList("Tesla Model 4", "Ford EcoSport"), $"Fail: Unable to run key trigger RunDataFlow on complex type. MultipleSelectCarListBox doesn't got data flow value.");
                multipleSelectCarListBox.Text = "A";
                // The fatal validations are read with a two-second timeout and none may remain.
                // The trailing HasFatalValidations reading is evaluated after that read.
                FrameworkUnitTestAssertion.Assert(multipleSelectCarDataFlowListBox.GetAllFatalValidations(TimeSpan.FromSeconds(2)).Count() == 0, "Fail: Unable to run key trigger RunValidation on complex type. carListBox still shows validation error.Actual value {0} & Expected value False", multipleSelectCarDataFlowListBox.HasFatalValidations());
                #endregion
            });
        }

        /// <summary>
        /// Checks the custom validation style of a list while it fails and, on two of the lists,
        /// after it passes. AssertCustomValidation takes an outline mode, a display mode and two
        /// colors in rgba form. Each section covers one rule timing: form show, all outcomes,
        /// selection change, and value change of an input.
        /// </summary>
        [Test]
        public void CustomValidationStyleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The form is opened inside RunTest's lambda, as in the other tests.
                var silverListRunFlowPage = new RunFlowPage(driver, "0a05f2ea-6fcd-11e9-b193-e0d55e9239a6"); //CustomValidationStyleForSilverListTestForm


                SilverList silverListWithWarningRuleOnFormShow = silverListRunFlowPage.GetComponentByID<SilverList>("550e0506-9598-4237-943e-e3ec31471628"); 
                SilverList silverListWithFatalRuleOnAllOutcome = silverListRunFlowPage.GetComponentByID<SilverList>("f03b499d-9ae6-4e0f-9a7a-fbabae445b3f"); 
                SilverList silverListWithFatalRuleRunOnSelectionChanged = silverListRunFlowPage.GetComponentByID<SilverList>("961eed02-383d-443b-abbe-1dd3318798de"); 
                SilverList silverListWithWarningRuleRunOnValueChangedOfInput = silverListRunFlowPage.GetComponentByID<SilverList>("8210995b-1c85-41d8-bb63-f702a9fdfa00"); 
                SilverButton silverButtonCreated = silverListRunFlowPage.GetComponentByID<SilverButton>("4eb2de9f-9abd-4b13-b046-6a061c73ed0f"); 

                #region Test CustomValidationStyle for Warning with ValidationDisplay as Text & IconAndText while ValidationOutline as Underline

                // This list starts on its default item, and the form-show warning must already be
                // present with its exact message.
                FrameworkUnitTestAssertion.Assert(silverListWithWarningRuleOnFormShow.IsItemSelected("UP"), $"Fail: Given default value is not selected on silverListWithWarningRuleOnFormShow, Expected 'UP' but getting '{string.Join(", ", silverListWithWarningRuleOnFormShow.GetSelectedItem())}'.");
                FrameworkUnitTestAssertion.Assert(silverListWithWarningRuleOnFormShow.HasWarningValidations(), $"Fail : Warning Validation is not showing on silverList with rule trigger on Form Show.");
                FrameworkUnitTestAssertion.Assert(silverListWithWarningRuleOnFormShow.HasValidationWithMessage("RuleRunOnFormShow: UK should be selected."), $"Fail :Expected warning validation is not showing on silverList with rule trigger on Form Show.");
                // The style checks run while the warning is showing, so the colors belong to the
                // failing state.
                silverListWithWarningRuleOnFormShow.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.IconAndText, "rgba(56, 24, 80, 1)", "rgba(188, 255, 219, 1)");
                silverListWithWarningRuleOnFormShow.SelectItem("UK");
                FrameworkUnitTestAssertion.Assert(silverListWithWarningRuleOnFormShow.IsItemSelected("UK"), $"Fail: Expected value is not selected on silverListWithWarningRuleOnFormShow, Expected 'UK' but getting '{string.Join(", ", silverListWithWarningRuleOnFormShow.GetSelectedItem())}'.");
                // The click re-runs the rules after the accepted item is chosen, and the warning
                // must then clear.
                silverButtonCreated.Click(); 
                FrameworkUnitTestAssertion.Assert(silverListWithWarningRuleOnFormShow.WaitUntilAllValidationsGone(), $"Fail: Warning validation trigger on Form Show is still visible on silverList, after passing it correct value according to validation rule.");
                #endregion
                #region Test CustomValidationStyle for All-Outcome with ValidationDisplay as IconAndText & Text while ValidationOutline as Underline

                FrameworkUnitTestAssertion.Assert(silverListWithFatalRuleOnAllOutcome.IsItemSelected("UP"), $"Fail: Given default value is not selected on silverListWithFatalRuleOnAllOutcome, Expected 'UP' but getting '{string.Join(", ", silverListWithFatalRuleOnAllOutcome.GetSelectedItem())}'.");
                FrameworkUnitTestAssertion.Assert(silverListWithFatalRuleOnAllOutcome.HasValidationWithMessage("RunRuleOnAllOutcome: UK should be selected."), $"Fail : Expected fatal validation is not showing on silverList with rule trigger on all outcome.");
                // Fatal failure style, checked with the all-outcome rule failing on the default
                // item.
                silverListWithFatalRuleOnAllOutcome.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.IconAndText, "rgba(144, 0, 0, 1)", "rgba(255, 255, 204, 1)");
                silverListWithFatalRuleOnAllOutcome.SelectItem("UK");
                FrameworkUnitTestAssertion.Assert(silverListWithFatalRuleOnAllOutcome.IsItemSelected("UK"), $"Fail: Expected value is not selected on silverListWithFatalRuleOnAllOutcome, Expected 'UK' but getting '{string.Join(", ", silverListWithFatalRuleOnAllOutcome.GetSelectedItem())}'.");
                // A click after the accepted item is selected must clear the all-outcome fatal
                // validation.
                silverButtonCreated.Click(); 
                FrameworkUnitTestAssertion.Assert(silverListWithFatalRuleOnAllOutcome.WaitUntilAllValidationsGone(), $"Fail: Fatal validation trigger on all outcome is still visible on silverList, after passing it correct value according to validation rule.");
                #endregion

                #region Test CustomValidationStyle for OnTrigger/SelectionChange with ValidationDisplay as Text while ValidationOutline as Surround
                // Selecting a failing item fires the selection-change rule, and its style uses a
                // surrounding outline with a text display.
                silverListWithFatalRuleRunOnSelectionChanged.SelectItem("MP");
                FrameworkUnitTestAssertion.Assert(silverListWithFatalRuleRunOnSelectionChanged.IsItemSelected("MP"), $"Fail: Expected value is not selected on silverListWithFatalRuleRunOnSelectionChanged, Expected 'MP' but getting '{string.Join(", ", silverListWithFatalRuleRunOnSelectionChanged.GetSelectedItem())}'.");
                FrameworkUnitTestAssertion.Assert(silverListWithFatalRuleRunOnSelectionChanged.HasValidationWithMessage("RunOnSelectionChange: UK should be selected."), $"Fail : Expected fatal validation is not showing on silverList with rule trigger on Selection changed.");
                silverListWithFatalRuleRunOnSelectionChanged.AssertCustomValidation(ValidationOutline.Surround,ValidationDisplay.Text, "rgba(128, 0, 0, 1)", "rgba(255, 102, 102, 1)");
                silverListWithFatalRuleRunOnSelectionChanged.SelectItem("UK");
                FrameworkUnitTestAssertion.Assert(silverListWithFatalRuleRunOnSelectionChanged.IsItemSelected("UK"), $"Fail: Expected value is not selected on silverListWithFatalRuleRunOnSelectionChanged, Expected 'UK' but getting '{string.Join(", ", silverListWithFatalRuleRunOnSelectionChanged.GetSelectedItem())}'.");
                FrameworkUnitTestAssertion.Assert(silverListWithFatalRuleRunOnSelectionChanged.WaitUntilAllValidationsGone(), $"Fail: Fatal validation trigger on value changed is still visible on silverList, after passing it correct value according to validation rule.");
                // The same outline and display, but with different colors, checked after the
                // validation has gone. These colors belong to the passing state.
                silverListWithFatalRuleRunOnSelectionChanged.AssertCustomValidation(ValidationOutline.Surround,ValidationDisplay.Text, "rgba(171, 116, 213, 1)", "rgba(73, 114, 30, 1)");
                //Bug 52944 
                FrameworkUnitTestAssertion.Assert(silverListWithFatalRuleRunOnSelectionChanged.HasValidMessage("All Good.."), $"Fail : Expected No validation message is not showing on silverList, when all validation from silverList has gone.");
                #endregion

                #region Test CustomValidationStyle for OnValueChange of Input with ValidationDisplay as Icon while ValidationOutline as Off
                // A failing item fires the rule that runs when the input's value changes. This
                // section uses no outline and an icon display.
                silverListWithWarningRuleRunOnValueChangedOfInput.SelectItem("MP");
                FrameworkUnitTestAssertion.Assert(silverListWithWarningRuleRunOnValueChangedOfInput.IsItemSelected("MP"), $"Fail: Expected value is not selected on silverListWithWarningRuleRunOnValueChangedOfInput, Expected 'MP' but getting '{string.Join(", ", silverListWithWarningRuleRunOnValueChangedOfInput.GetSelectedItem())}'.");
                FrameworkUnitTestAssertion.Assert(silverListWithWarningRuleRunOnValueChangedOfInput.HasValidationWithMessage("RunOnValueChangedOfInput: UK should be selected."), $"Fail : Expected warning validation is not showing on silverList with rule trigger on value changed of input(DataComponent).");
                silverListWithWarningRuleRunOnValueChangedOfInput.AssertCustomValidation(ValidationOutline.Off,ValidationDisplay.Icon, "rgba(255, 172, 76, 1)", "rgba(152, 186, 255, 1)");
                silverListWithWarningRuleRunOnValueChangedOfInput.SelectItem("UK");
                FrameworkUnitTestAssertion.Assert(silverListWithWarningRuleRunOnValueChangedOfInput.IsItemSelected("UK"), $"Fail: Expected value is not selected on silverListWithWarningRuleRunOnValueChangedOfInput, Expected 'UK' but getting '{string.Join(", ", silverListWithWarningRuleRunOnValueChangedOfInput.GetSelectedItem())}'.");
                FrameworkUnitTestAssertion.Assert(silverListWithWarningRuleRunOnValueChangedOfInput.WaitUntilAllValidationsGone(), $"Fail: Warning validation trigger on value changed of input(DataComponent) is still visible on silverList, after passing it correct value according to validation rule.");
                // After the validation clears, the first color stays the same and the second
                // changes, so only one of the two colors tells passing from failing here.
                silverListWithWarningRuleRunOnValueChangedOfInput.AssertCustomValidation(ValidationOutline.Off,ValidationDisplay.Icon, "rgba(255, 172, 76, 1)", "rgba(214, 214, 214, 1)");
                //Bug 52944 
                FrameworkUnitTestAssertion.Assert(silverListWithWarningRuleRunOnValueChangedOfInput.HasValidMessage("Is Valid"), $"Fail : Expected No validation message is not showing on silverList, when all validation from silverList has gone.");

                #endregion
            });
        }


        /// <summary>
        /// Creates an account in the designer group with the da-DK culture and runs a form as that
        /// account. The test checks that a list of dates can be found, selected and passed on when
        /// dates are written in that culture. The account is deleted in a finally block inside the
        /// lambda.
        /// </summary>
        [Test]
        public void DateTimeWithCultureTest()
        {
            // The same culture name is used for the account, for the list page object and for
            // formatting the failure message.
            string Culture = "da-DK";
            // The account is created before RunTest, so it exists by the time the page logs in
            // with its credentials.
            Account newAccountWithDenmarkCulture = WebTestsHelper.AddNewAccountInDesignerGroupWithCulture(Culture);
            WebTestRunner.RunTest(driver =>
            {
                // The try/finally makes the account deletion run even when an assertion or a
                // lookup throws. The deletion uses a session from a separate login, not the
                // account under test.
                try
                {
                    // This constructor overload also takes an email and a password, so the form
                    // runs as the new account. GetPassword receives the account it is called on.
                    var runFlowpage = new RunFlowPage(driver,
                        "9aa9e676-7d73-11ea-aa19-408d5c973c5c",
                        newAccountWithDenmarkCulture.EmailAddress,
                        newAccountWithDenmarkCulture.GetPassword(newAccountWithDenmarkCulture)
                    );

                    // Waits for the portal spinner before the first lookup, so components are read
                    // from the loaded form.
                    runFlowpage.WaitForPortalSpinner();
                    var silverList = runFlowpage.GetComponentByID<SilverList>("fd1724dc-6021-444f-926a-b13582635a9b");
                    // The page object gets the same culture as the account before the date-based
                    // lookups that follow.
                    silverList.Culture = Culture;
                    var silverButton = runFlowpage.GetComponentByID<SilverButton>("47ca3d09-7896-4bec-be14-706a4b665610");
                    var date1 = new DateTime(2020, 4, 13, 3, 0, 0);
                    // The list is searched by DateTime, not by text. The failure message formats
                    // the date with the da-DK culture through CultureInfo.
                    FrameworkUnitTestAssertion.Assert(silverList.IsDateTimeInList(date1), $"{date1.ToString(new CultureInfo(Culture))} should be in list");

                    var date2 = new DateTime(2020, 4, 9, 16, 23, 0);
                    // The second date is also selected by value. Its hour 16 is written on a
                    // 24-hour clock in the DateTime.
                    silverList.SelectDateTimeInList(date2);
                    silverButton.Click();
                    // A spinner wait stands in for the submit wait here, and only then is the next
                    // form's text box looked up.
                    runFlowpage.WaitForPortalSpinner();
                    var silverTextbox = runFlowpage.GetComponentByID<SilverTextBox>("24f98673-4075-4a71-aeff-f8adcf91b00d");
                    // ToString() with no argument formats with the test process's current culture,
                    // not da-DK, so the text expected in the text box depends on the culture of
                    // the machine running the test.
                    silverTextbox.AssertUntilTextMatch(date2.ToString(),"Fail: Selected datatime value from list does not displayed on next form");
                }
                finally
                {
                    ((IBaseEntityService<Account>)AccountService.Instance).Delete(Helpers.LoginAndGetSessionUserContext(), newAccountWithDenmarkCulture.AccountID);
                }
            });
        }

        /// <summary>
        /// Switches the portal to a 12-hour time format, runs the same date form as the culture
        /// test, and checks that the list and the next form show AM and PM times. The earlier
        /// format is saved before the switch and restored in a finally block.
        /// </summary>
        [Test]
        public void DateTimeInListWithTwelveHourTest()
        {
            // The portal settings are read, the current time format is kept, and the new format is
            // saved before the form opens, so the form is rendered with the 12-hour clock.
            var portalSettings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            var defaultTimeFormat = portalSettings.TimeFormat;
            portalSettings.TimeFormat = TimeFormats.Use12HourFormat;
            ModuleSettingsAccessor<PortalSettings>.SaveSettings();

            WebTestRunner.RunTest(driver =>
            {
                // The finally block restores the saved format whether the body passes or throws.
                // It runs only once the lambda has started.
                try
                {
                    var runFlowpage = new RunFlowPage(driver, "9aa9e676-7d73-11ea-aa19-408d5c973c5c");

                    runFlowpage.WaitForPortalSpinner();
                    var silverButton = runFlowpage.GetComponentByID<SilverButton>("47ca3d09-7896-4bec-be14-706a4b665610");
                    var silverList = runFlowpage.GetComponentByID<SilverList>("fd1724dc-6021-444f-926a-b13582635a9b");
                    var date1 = new DateTime(2020, 4, 13, 3, 0, 0);
                    // Hour 3 shows as 3 with AM and no leading zero. The list is searched by that
                    // exact text.
                    FrameworkUnitTestAssertion.Assert(silverList.IsInList("4/13/2020 3:00:00 AM"), $"{date1} should be in list");

                    // The DateTime hour 16 shows as 4 with PM on the 12-hour clock (16 minus 12),
                    // so the item is selected by that text.
                    silverList.SelectItem("4/9/2020 4:23:00 PM");
                    silverButton.Click();
                    runFlowpage.WaitForPortalSpinner();
                    var silverTextbox = runFlowpage.GetComponentByID<SilverTextBox>("24f98673-4075-4a71-aeff-f8adcf91b00d");
                    // The text box on the next form must show the same 12-hour text that was
                    // selected in the list.
                    silverTextbox.AssertUntilTextMatch("4/9/2020 4:23:00 PM", "Fail: Selected datatime value from list does not displayed on next form");
                }
                finally
                {
                    // Puts back the format read before the test, then saves it so the change does
                    // not carry over to later tests.
                    portalSettings.TimeFormat = defaultTimeFormat;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                }
            });
        }

    }
}
