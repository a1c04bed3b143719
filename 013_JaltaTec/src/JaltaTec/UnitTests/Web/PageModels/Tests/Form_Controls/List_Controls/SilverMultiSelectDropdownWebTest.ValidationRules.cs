/*
 * Drives a browser through three flow pages to check how a multi-select dropdown control is styled
 * and how its validation rules show and clear messages. Each test passes a lambda to
 * WebTestRunner.RunTest, which supplies the driver. The lambda opens a RunFlowPage by flow ID and
 * fetches typed control wrappers with GetComponentByID. The fatal and warning tests follow one
 * script: assert the broken-rule message raised on form show, then for each rule run mode select a
 * failing item, assert the message, add a passing item and wait for the message to clear. All
 * steps in a test act on one live page, so each assertion depends on the selections and button
 * clicks made before it.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    [TestFixture]
    public partial class SilverMultiSelectDropdownWebTest : BaseUnitTest
    {
        /// <summary>
        /// Checks the placeholder text and the computed CSS of a multi-select dropdown's parts
        /// (outer control, open list, textbox, button, list items) against fixed expected values,
        /// using three controls on one flow page.
        /// </summary>
        [Test]
        public void DisplayAttributesTest()
        {
            // RunTest owns the driver's lifetime; everything the test does must happen inside this
            // lambda, because the page and control objects all wrap this driver.
            WebTestRunner.RunTest(driver =>
            {
                // The flow ID picks which flow page is opened; every component ID fetched below
                // must exist on that page, or the lookup fails before any assertion runs.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "7d87640b-ace2-11e7-9c02-902b34b41aa4");
                // Only the placeholder attribute of this control is checked in this test; the
                // string comparison is exact, so the expected text must match the attribute
                // character for character.
                SilverMultiSelectDropdown silverMultiSelectDropdownWithMaxLength50 = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("6aa23da3-42c1-4f9b-bf66-2c33ff540232");
                SilverMultiSelectDropdown customFormLayoutSilverMultiSelectDropdown = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("b262d745-e39d-4135-b8a0-61d3a9f2d88c");
                SilverMultiSelectDropdown customFormFontSilverMultiSelectDropdown = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("2ce8989b-bf2d-4a2a-aae4-970448f500b3");

                //TStrings
                FrameworkUnitTestAssertion.Assert(silverMultiSelectDropdownWithMaxLength50.GetTextInputAttribute("placeholder") == "Select Item from list", "Fail: Watermark Multi Select Dropdown doesn't matched. " +
                    "Actual value " + silverMultiSelectDropdownWithMaxLength50.GetTextInputAttribute("placeholder") + " and expected value 'Select Item from list'");

                //TestCase CustomFormLayout
                //Silver MultiSelectDropdown
                customFormLayoutSilverMultiSelectDropdown.AssertMultiSelectDropdownControlCss("border-top-color", "rgba(255, 0, 0, 1)", "Silver Multi Select Dropdown Applied External Css Class. border-top-color");
                // Colors are compared as rgba(...) strings in the form the browser reports
                // computed styles, so an expected value written as a named or hex color would not
                // match even when the rendered color is the same.
                customFormLayoutSilverMultiSelectDropdown.AssertMultiSelectDropdownControlCss("border-left-color", "rgba(0, 128, 0, 1)", "Silver Multi Select Dropdown Applied External Css Class. border-left-color");
                // The top and right borders expect the same color and the left border a different
                // one, so each side is checked separately rather than through a shorthand
                // border-color property.
                customFormLayoutSilverMultiSelectDropdown.AssertMultiSelectDropdownControlCss("border-right-color", "rgba(255, 0, 0, 1)", "Silver Multi Select Dropdown Applied External Css Class. border-right-color");
                // The click comes before the list checks that follow, so the list part of the
                // control is shown when its border colors are read.
                customFormLayoutSilverMultiSelectDropdown.Click();
                // The list checks cover the top, left and bottom borders, while the closed control
                // checks above cover the top, left and right borders.
                customFormLayoutSilverMultiSelectDropdown.AssertMultiSelectDropdownList("border-top-color", "rgba(255, 0, 0, 1)", "Silver Multi Select Dropdown Applied External Css Class.border-top-color");
                customFormLayoutSilverMultiSelectDropdown.AssertMultiSelectDropdownList("border-left-color", "rgba(0, 128, 0, 1)", "Silver Multi Select Dropdown Applied External Css Class. border-left-color");
                // This is the last list check; after it the test moves on to the textbox and
                // button parts of the same control without closing the list first.
                customFormLayoutSilverMultiSelectDropdown.AssertMultiSelectDropdownList("border-bottom-color", "rgba(255, 0, 0, 1)", "Silver Multi Select Dropdown Applied External Css Class. border-bottom-color");

                // HasFontFamily returns a bool, so it is wrapped in the framework assertion with
                // its own failure message rather than using an Assert helper on the control.
                FrameworkUnitTestAssertion.Assert(customFormLayoutSilverMultiSelectDropdown.HasFontFamily("chiller"), "Fail: " +
                    "External css applied on MultiSelectDropdown textbox font family does changed.");
                // Text is set on the control before the textbox font-size and color checks, so
                // those checks read the textbox while it holds typed text.
                customFormLayoutSilverMultiSelectDropdown.Text = "apple";
                // Font size is compared in pixels as a string, for example "12px", matching the
                // computed-style form rather than points or ems.
                customFormLayoutSilverMultiSelectDropdown.AssertMultiSelectDropdownTextbox("font-size", "12px", "Silver Multi Select Dropdown Applied External Css Class. font-size");
                customFormLayoutSilverMultiSelectDropdown.AssertMultiSelectDropdownTextbox("color", "rgba(0, 0, 255, 1)", "Silver Multi Select Dropdown Applied External Css Class. font color");
                // The button checks expect one color on both the top and left borders, distinct
                // from the outer control's border colors checked earlier.
                customFormLayoutSilverMultiSelectDropdown.AssertMultiSelectDropdownButton("border-top-color", "rgba(255, 255, 0, 1)", "Silver Multi Select Dropdown Applied External Css Class. border-top-color");
                customFormLayoutSilverMultiSelectDropdown.AssertMultiSelectDropdownButton("border-left-color", "rgba(255, 255, 0, 1)", "Silver Multi Select Dropdown Applied External Css Class. border-left-color");

                //TestCase CustomFormFont
                //Silver MultiSelectDropdown
                customFormFontSilverMultiSelectDropdown.Click();
                // The list is opened by the click before this selection, and the list item checks
                // below read the item styles while it remains open.
                customFormFontSilverMultiSelectDropdown.SelectItems("Yamaha");

                // IsItemsSelected returns a bool and is asserted before the style checks, so a
                // failed selection stops the test here instead of at a style mismatch.
                FrameworkUnitTestAssertion.Assert(customFormFontSilverMultiSelectDropdown.IsItemsSelected("Yamaha"),
                   "Fail: Not getting expected item as selected on customFormFontSilverMultiSelectDropdown, expected selected item as 'Yamaha'.");
                // Each list-item check compares one CSS property of the dropdown's list items
                // against the custom font settings applied to this control.
                customFormFontSilverMultiSelectDropdown.AssertMultiSelectDropdownListItem("font-size", "15px", "Custom form font multi select drop down. Font-size");
                customFormFontSilverMultiSelectDropdown.AssertMultiSelectDropdownListItem("color", "rgba(255, 217, 102, 1)", "Custom form font multi select drop down. color");
                customFormFontSilverMultiSelectDropdown.AssertMultiSelectDropdownListItem("font-style", "italic", "Custom form font multi select drop down. font-style");
                // Bold text is compared as the numeric weight "700", since computed styles report
                // bold as that number rather than the keyword.
                customFormFontSilverMultiSelectDropdown.AssertMultiSelectDropdownListItem("font-weight", "700", "Custom form font multi select drop down. font-weight");
                // The text-decoration check expects exactly "underline"; this is the last
                // assertion in the test.
                customFormFontSilverMultiSelectDropdown.AssertMultiSelectDropdownListItem("text-decoration", "underline", "Custom form font multi select drop down. underline");
            });
        }

        /// <summary>
        /// Checks fatal validation rules on value-type and complex-type dropdowns for each rule run
        /// mode, then submits the form and repeats checks on controls fetched again from the next
        /// form.
        /// </summary>
        [Test]
        public void FatalValidationRuleTest()
        {
            // All steps below share one page, so removing or reordering a selection or button
            // click changes which messages later assertions see.
            WebTestRunner.RunTest(driver =>
            {
                // The component IDs on this page are also used by the warning test, which opens a
                // different flow ID; only the flow ID differs between the two pages' lookups.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "4bc89dd6-a74c-11e7-9c02-902b34b41aa4");
                // The eight dropdowns form four pairs, one value-type and one complex-type control
                // for each of the rule run modes named in the variables, and the assertions use
                // the message strings that go with each kind.
                SilverMultiSelectDropdown multiSelectDropdownOnValueChange = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("d99f3add-08b1-4080-8c9e-5858bacdc4ba");
                SilverMultiSelectDropdown multiSelectDropdownOnTrigger = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("dd54602c-6da5-4ae5-9f53-9e6936bee3e4");
                SilverMultiSelectDropdown multiSelectDropdownOnFormShow = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("12b9b761-eaa2-47d6-8c38-3dcd788eb780");
                SilverMultiSelectDropdown multiSelectDropdownOnAllOutcomes = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("6f65cd05-c79f-4346-b5a9-8a30e4f7e008");
                SilverMultiSelectDropdown multiSelectDropdownOnValueChange_Complex = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("5e5f7ff6-b471-4494-a426-710cce67bab8");
                SilverMultiSelectDropdown multiSelectDropdownOnTrigger_Complex = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("5b12a44e-9f0e-4d44-8007-e4a4c6b150df");
                SilverMultiSelectDropdown multiSelectDropdownOnFormShow_Complex = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("3f42505e-eda0-4e0f-b2c4-e83f19c38a95");
                SilverMultiSelectDropdown multiSelectDropdownOnAllOutcomes_Complex = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("910c09a2-d968-45f3-9902-9e0142e3bbca");
                // This control's message comes from a validation flow rather than a rule, so its
                // expected text differs from the rule messages used for the other controls.
                SilverMultiSelectDropdown customFormLayoutCustomSilverMultiSelectDropdown = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("6803d10c-7cff-4f72-b8eb-2bd8c934a285");
                // The button's clicks are what make the form-show and all-outcomes rules run again
                // after a selection changes.
                SilverButton silverButton = runFlowPage.GetComponentByID<SilverButton>("5dc15b5d-27aa-4575-b255-9b5b9555364e");

                // Asserted before any input, so the message must already be there from the rule
                // that ran when the form was shown.
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnFormShow.HasValidationWithMessage("Validation Rule Broken. Select item should be Maruti Suzuki Ignis / Tata Nexon."),
                    "Fail: Fatal validation not shown for value type when rule run OnFormShow.");
                // The complex-type controls use a different message string from the value-type
                // controls, and each assertion must use the string that matches its control's
                // type.
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnFormShow_Complex.HasValidationWithMessage("Validation Rule Broken. Selected BikeModel should be SuperSport / Z125 Pro."),
                                                                                                "Fail: Fatal validation not shown for complex type when rule run OnFormShow.");
                // Three items are selected on one control, and the vertical scrollbar check below
                // relies on all three being selected.
                multiSelectDropdownOnFormShow_Complex.SelectItems("Z125 Pro");
                multiSelectDropdownOnFormShow_Complex.SelectItems("SCR 950");
                multiSelectDropdownOnFormShow_Complex.SelectItems("SuperSport");

                // IsVerticalScrollbarDisplayed returns a bool; the scrollbar appears only because
                // of the selections made just above.
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnFormShow_Complex.IsVerticalScrollbarDisplayed(), "Fail: vertical scrollBar is not displayed on MultiSelectDropdownComplexTypeOnFormShow .");
                // The validation border is checked side by side for color, style and width, twelve
                // properties in all, each as its own computed value.
                multiSelectDropdownOnFormShow_Complex.AssertValidationsStyle("border-top-color", "rgba(230, 0, 0, 1)", "Border top color does not matched");
                multiSelectDropdownOnFormShow_Complex.AssertValidationsStyle("border-bottom-color", "rgba(230, 0, 0, 1)", "Border bottom color does not matched");
                multiSelectDropdownOnFormShow_Complex.AssertValidationsStyle("border-right-color", "rgba(230, 0, 0, 1)", "Border right color does not matched");
                multiSelectDropdownOnFormShow_Complex.AssertValidationsStyle("border-left-color", "rgba(230, 0, 0, 1)", "Border left color does not matched");
                multiSelectDropdownOnFormShow_Complex.AssertValidationsStyle("border-top-style", "solid", "Border top style does not matched");
                multiSelectDropdownOnFormShow_Complex.AssertValidationsStyle("border-bottom-style", "solid", "Border bottom style does not matched");
                multiSelectDropdownOnFormShow_Complex.AssertValidationsStyle("border-right-style", "solid", "Border right style does not matched");
                multiSelectDropdownOnFormShow_Complex.AssertValidationsStyle("border-left-style", "solid", "Border left style does not matched");
                // Widths are compared as "1px" strings, the computed form the browser reports.
                multiSelectDropdownOnFormShow_Complex.AssertValidationsStyle("border-top-width", "1px", "Border top width does not matched");
                multiSelectDropdownOnFormShow_Complex.AssertValidationsStyle("border-bottom-width", "1px", "Border bottom width does not matched");
                multiSelectDropdownOnFormShow_Complex.AssertValidationsStyle("border-right-width", "1px", "Border right width does not matched");
                multiSelectDropdownOnFormShow_Complex.AssertValidationsStyle("border-left-width", "1px", "Border left width does not matched");
                // Removing one item leaves two of the three selected; this control is not touched
                // again until the check that it has no fatal validations, after the button clicks
                // that follow.
                multiSelectDropdownOnFormShow_Complex.RemoveItems("Z125 Pro");
                // The failing item is selected and the message is expected without any button
                // click, since this control's rule runs on value change.
                multiSelectDropdownOnValueChange.SelectItems("Toyota Vios");
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnValueChange.HasValidationWithMessage("Validation Rule Broken. Select item should be Maruti Suzuki Ignis / Tata Nexon."),
                    "Fail: Fatal validation not shown for value type when rule run OnValueChange.");
                // The failing item is not removed first, so the message is expected to clear while
                // both items are selected.
                multiSelectDropdownOnValueChange.SelectItems("Tata Nexon");
                // WaitUntilAllValidationsGone returns a bool after waiting, so the assertion fails
                // only if the message is still shown once the wait ends.
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnValueChange.WaitUntilAllValidationsGone(),
                    "Fail: MultiSelectDropdownOnValueChange control fatal validation visible after rule satify. Rule run OnValueChange.");
                // No button click precedes this assertion; the message is expected right after the
                // selection.
                multiSelectDropdownOnTrigger.SelectItems("Tata Hexa");
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnTrigger.HasValidationWithMessage("Validation Rule Broken. Select item should be Maruti Suzuki Ignis / Tata Nexon."),
                    "Fail: Fatal validation not shown for value type when rule run OnTrigger.");
                // As in the value-change case, the passing item is added alongside the failing one
                // rather than replacing it.
                multiSelectDropdownOnTrigger.SelectItems("Maruti Suzuki Ignis");
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnTrigger.WaitUntilAllValidationsGone(),
                    "Fail: MultiSelectDropdownOnTrigger control fatal validation visible after rule satify. Rule run OnTrigger");
                
                // Nothing has been selected on this control yet, so the message raised when the
                // form was shown is expected to still be present.
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnFormShow.HasValidationWithMessage("Validation Rule Broken. Select item should be Maruti Suzuki Ignis / Tata Nexon."),
                    "Fail: Fatal validation not shown for value type when rule run OnFormShow.");
                // Selecting the passing item alone is not expected to clear the message; the
                // button click that follows comes before the wait.
                multiSelectDropdownOnFormShow.SelectItems("Maruti Suzuki Ignis");
                // This click also counts for every other control on the form, which matters for
                // the later checks on the complex form-show control.
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnFormShow.WaitUntilAllValidationsGone(),
                    "Fail: MultiSelectDropdownOnFormShow control fatal validation visible after rule satify. Rule run OnTrigger");

                // For the all-outcomes control, every selection is followed by a button click
                // before its message is checked.
                multiSelectDropdownOnAllOutcomes.SelectItems("Skoda Kodiaq");
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert((multiSelectDropdownOnAllOutcomes.HasValidationWithMessage("Validation Rule Broken. Select item should be Maruti Suzuki Ignis / Tata Nexon.")),
                    "Fail: Fatal validation not shown for value type when rule run OnAllOutcomes.");
                // The passing item is added and the button clicked again before waiting for the
                // message to clear.
                multiSelectDropdownOnAllOutcomes.SelectItems("Tata Nexon");
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnAllOutcomes.WaitUntilAllValidationsGone(),
                    "Fail: MultiSelectDropdownOnAllOutcomes control fatal validation visible after rule satify. Rule run OnAllOutcomes");

                // The complex-type controls repeat the value-type sequence with items and a
                // message that belong to the complex rule.
                multiSelectDropdownOnValueChange_Complex.SelectItems("Rebel 300/500");
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnValueChange_Complex.HasValidationWithMessage("Validation Rule Broken. Selected BikeModel should be SuperSport / Z125 Pro."),
                                                  "Fail: Fatal validation not shown for complex type when rule run OnValueChange.");
                multiSelectDropdownOnValueChange_Complex.SelectItems("Z125 Pro");
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnValueChange_Complex.WaitUntilAllValidationsGone(),
                    "Fail: Complex Type MultiSelectDropdownOnValueChange control fatal validation visible after rule satify. Rule run OnValueChange.");
                // The message is checked right after the selection, with no button click between
                // them.
                multiSelectDropdownOnTrigger_Complex.SelectItems("SCR 950");
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnTrigger_Complex.HasValidationWithMessage("Validation Rule Broken. Selected BikeModel should be SuperSport / Z125 Pro."),
                                                  "Fail: Fatal validation not shown for complex type when rule run OnTrigger.");
                multiSelectDropdownOnTrigger_Complex.SelectItems("SuperSport");
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnTrigger_Complex.WaitUntilAllValidationsGone(),
                    "Fail: Complex Type MultiSelectDropdownOnTrigger control fatal validation visible after rule satify. Rule run OnTrigger");
                
                // Since the RemoveItems call, this control has only seen the button clicks above,
                // and the assertion expects them to have cleared its fatal message.
                FrameworkUnitTestAssertion.Assert(!multiSelectDropdownOnFormShow_Complex.HasFatalValidations(),
                    "Fail: Fatal validation is still visible on multiselect drop down after clicking on next button. " +
                    "When 'Run Rule On Form Show' is true and 'Run Rule On All Outcome' is false.");
                // The item removed earlier is selected again before the click that runs the
                // all-outcomes rule below.
                multiSelectDropdownOnFormShow_Complex.SelectItems("Z125 Pro");
                // The failing item is selected, and the message is checked only after the button
                // click that follows.
                multiSelectDropdownOnAllOutcomes_Complex.SelectItems("SCR 950");
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert((multiSelectDropdownOnAllOutcomes_Complex.HasValidationWithMessage("Validation Rule Broken. Selected BikeModel should be SuperSport / Z125 Pro.")),
                                                  "Fail: Fatal validation not shown for complex type when rule run OnAllOutcomes.");
                // The passing item is added and the button clicked, but no assertion checks that
                // the message cleared.
                multiSelectDropdownOnAllOutcomes_Complex.SelectItems("SuperSport");
                silverButton.Click();

                // The message for this control comes from a validation flow and is expected right
                // after the selection, without a button click.
                customFormLayoutCustomSilverMultiSelectDropdown.SelectItems("India");
                FrameworkUnitTestAssertion.Assert(customFormLayoutCustomSilverMultiSelectDropdown.HasValidationWithMessage("Validation Flow Broken Selected Item should be UK"),
                 "Fail: Fatal validation not shown on silver multiselect drop down by validation source flow run on value change.");
                // The passing item is added to the selection that already holds the failing one,
                // and the message is expected to disappear.
                customFormLayoutCustomSilverMultiSelectDropdown.SelectItems("UK");
                // WaitUntilAllValidationsGone returns a bool and is asserted, so a message still
                // shown after the wait fails the test.
                FrameworkUnitTestAssertion.Assert(customFormLayoutCustomSilverMultiSelectDropdown.WaitUntilAllValidationsGone(),
                  "Fail: Validation does not remove from silver multiselect drop down after selection valid item from silver combo.");
                // This click submits the form, and the wait after it must finish before any
                // control on the next form is fetched.
                silverButton.Click();
                //validation should not display on CustomSilverMultiSelectDropdown_UsingFormInputData for Run Rule OnValueChange and OnTriggers
                runFlowPage.WaitForFormSubmit();
                // Controls are fetched again after the submit; the objects fetched before it are
                // not used from here on.
                SilverButton silverButton1 = runFlowPage.GetComponentByID<SilverButton>("a896ceb2-a27b-4859-a0a7-6ad3d9b8a773");
                // This looks up the same component ID used above for multiSelectDropdownOnTrigger,
                // under a new variable name.
                SilverMultiSelectDropdown multiSelectDropdownOnTrigger_Complex1 = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("dd54602c-6da5-4ae5-9f53-9e6936bee3e4");
                SilverMultiSelectDropdown multiSelectDropdownOnFormShow_Complex1 = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("12b9b761-eaa2-47d6-8c38-3dcd788eb780");
                SilverMultiSelectDropdown multiSelectDropdownOnAllOutcomes_Complex1 = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("6f65cd05-c79f-4346-b5a9-8a30e4f7e008");
                // This looks up the same component ID used above for
                // multiSelectDropdownOnTrigger_Complex.
                SilverMultiSelectDropdown multiSelectDropdownOnValueChange_Complex1 = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("5b12a44e-9f0e-4d44-8007-e4a4c6b150df");
                // This looks up the same component ID used above for
                // multiSelectDropdownOnFormShow_Complex.
                SilverMultiSelectDropdown multiSelectDropdownOnValueChange_Complex2 = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("3f42505e-eda0-4e0f-b2c4-e83f19c38a95");
                // This looks up the same component ID used above for
                // multiSelectDropdownOnAllOutcomes_Complex.
                SilverMultiSelectDropdown customFormLayoutCustomSilverMultiSelectDropdown1 = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("910c09a2-d968-45f3-9902-9e0142e3bbca");
                // The item selected here raised a fatal message on the first form, but no fatal
                // validation is expected on this control after selecting it.
                multiSelectDropdownOnTrigger_Complex1.SelectItems("Toyota Vios");
                FrameworkUnitTestAssertion.Assert(!multiSelectDropdownOnTrigger_Complex1.HasFatalValidations(),
                    "Fail: MultiSelectDropdownOnTriggerUsingFormInputData control fatal validation visible after rule satify. Rule run OnTrigger");
                // Nothing is selected on this control before the check, so the assertion expects
                // the form to show with no fatal message on it.
                FrameworkUnitTestAssertion.Assert(!multiSelectDropdownOnFormShow_Complex1.HasFatalValidations(),
                    "Fail: MultiSelectDropdownOnFormShowUsingFormInputData control fatal validation visible after rule satify. Rule run OnTrigger");
                // The selection is followed by a button click, and the value-type rule message is
                // expected after the click.
                multiSelectDropdownOnAllOutcomes_Complex1.SelectItems("Skoda Kodiaq");
                silverButton1.Click();
                FrameworkUnitTestAssertion.Assert((multiSelectDropdownOnAllOutcomes_Complex1.HasValidationWithMessage("Validation Rule Broken. Select item should be Maruti Suzuki Ignis / Tata Nexon.")),
                                                    "Fail: Fatal validation not shown for value type UsingFormInputData when rule run OnAllOutcomes.");
                // The complex-type message is expected right after this selection, with no button
                // click in between.
                multiSelectDropdownOnValueChange_Complex1.SelectItems("Rebel 300/500");
                FrameworkUnitTestAssertion.Assert((multiSelectDropdownOnValueChange_Complex1.HasValidationWithMessage("Validation Rule Broken. Selected BikeModel should be SuperSport / Z125 Pro.")),
                                                   "Fail: Fatal validation not shown for complex type when rule run OnTrigger.");
                // Nothing is selected on this control; the assertion only expects no fatal message
                // to be present at this point.
                FrameworkUnitTestAssertion.Assert(!multiSelectDropdownOnValueChange_Complex2.HasFatalValidations(),
                    "Fail: Fatal validation is still visible on complex type multiselect drop down after clicking on next button. " +
                    "When 'Run Rule On Form Show' is true and 'Run Rule On All Outcome' is false.");
                // After the selection and the click below, this control is expected to have no
                // fatal validation, unlike the all-outcomes control on the first form.
                customFormLayoutCustomSilverMultiSelectDropdown1.SelectItems("Rebel 300/500");
                silverButton1.Click();
                FrameworkUnitTestAssertion.Assert(!customFormLayoutCustomSilverMultiSelectDropdown1.HasFatalValidations(),
                                                  "Fail: MultiSelectDropdownOnTriggerUsingFormInputData control fatal validation for complextype visible after rule satify. Rule run OnAllOutcomes");
            });
        }

        /// <summary>
        /// Repeats the first part of the fatal test on a page with warning rules, reading messages
        /// through the warning-validation list and ending without a form submit.
        /// </summary>
        [Test]
        public void WarningValidaitonRuleTest()
        {
            // The component IDs below are the ones the fatal test used; only the flow ID passed to
            // the page differs.
            WebTestRunner.RunTest(driver =>
            {
                // This flow ID opens the page whose rules raise warnings instead of fatal
                // validations.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "0053a376-a838-11e7-9c02-902b34b41aa4");
                SilverMultiSelectDropdown multiSelectDropdownOnValueChange = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("d99f3add-08b1-4080-8c9e-5858bacdc4ba");
                SilverMultiSelectDropdown multiSelectDropdownOnTrigger = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("dd54602c-6da5-4ae5-9f53-9e6936bee3e4");
                SilverMultiSelectDropdown multiSelectDropdownOnFormShow = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("12b9b761-eaa2-47d6-8c38-3dcd788eb780");
                SilverMultiSelectDropdown multiSelectDropdownOnAllOutcomes = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("6f65cd05-c79f-4346-b5a9-8a30e4f7e008");
                SilverMultiSelectDropdown multiSelectDropdownOnValueChange_Complex = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("5e5f7ff6-b471-4494-a426-710cce67bab8");
                SilverMultiSelectDropdown multiSelectDropdownOnTrigger_Complex = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("5b12a44e-9f0e-4d44-8007-e4a4c6b150df");
                SilverMultiSelectDropdown multiSelectDropdownOnFormShow_Complex = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("3f42505e-eda0-4e0f-b2c4-e83f19c38a95");
                SilverMultiSelectDropdown multiSelectDropdownOnAllOutcomes_Complex = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("910c09a2-d968-45f3-9902-9e0142e3bbca");
                SilverButton silverButton = runFlowPage.GetComponentByID<SilverButton>("5dc15b5d-27aa-4575-b255-9b5b9555364e");

                // As in the fatal test, the form-show messages are asserted before any input, from
                // rules that ran when the form was shown.
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnFormShow.HasValidationWithMessage("Validation Rule Broken. Select item should be Maruti Suzuki Ignis / Tata Nexon."),
                    "Fail: Warning validation not shown for value type when rule run OnFormShow.");
                FrameworkUnitTestAssertion.Assert((multiSelectDropdownOnFormShow_Complex.HasValidationWithMessage("Validation Rule Broken. Selected BikeModel should be SuperSport / Z125 Pro.")),
                                                                                                "Fail: Warning validation not shown for complex type when rule run OnFormShow.");
                multiSelectDropdownOnValueChange.SelectItems("Toyota Vios");
                // GetAllWarningValidations is checked with LINQ Contains, an exact string match on
                // one entry, so the message text must match an entry in full.
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnValueChange.GetAllWarningValidations().Contains("Validation Rule Broken. Select item should be Maruti Suzuki Ignis / Tata Nexon."), 
                    "Fail: Warning validation not shown for value type when rule run OnValueChange.");
                // The passing item is added without removing the failing one, and the warning is
                // expected to clear with both selected.
                multiSelectDropdownOnValueChange.SelectItems("Tata Nexon");
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnValueChange.WaitUntilAllValidationsGone(),
                    "Fail: MultiSelectDropdownOnValueChange control Warning validation visible after rule satify. Rule run OnValueChange.");
                // The warning is read straight after this selection, with no button click between
                // them.
                multiSelectDropdownOnTrigger.SelectItems("Tata Hexa");
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnTrigger.GetAllWarningValidations().Contains("Validation Rule Broken. Select item should be Maruti Suzuki Ignis / Tata Nexon."),
                    "Fail: Warning validation not shown for value type when rule run OnTrigger.");
                multiSelectDropdownOnTrigger.SelectItems("Maruti Suzuki Ignis");
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnTrigger.WaitUntilAllValidationsGone(),
                    "Fail: MultiSelectDropdownOnTrigger control Warning validation visible after rule satify. Rule run OnTrigger");

                // No selection has been made on this control since the form was shown, so its
                // warning from form show is expected to still be there.
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnFormShow.GetAllWarningValidations().Contains("Validation Rule Broken. Select item should be Maruti Suzuki Ignis / Tata Nexon."),
                    "Fail: Warning validation not shown for value type when rule run OnFormShow.");
                multiSelectDropdownOnFormShow.SelectItems("Maruti Suzuki Ignis");
                // The click after the selection is what the wait below relies on to see the
                // warning gone.
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnFormShow.WaitUntilAllValidationsGone(),
                    "Fail: MultiSelectDropdownOnFormShow control Warning validation visible after rule satify. Rule run OnTrigger");

                // For the all-outcomes control, the warning is read only after the button click
                // that follows this selection.
                multiSelectDropdownOnAllOutcomes.SelectItems("Skoda Kodiaq");
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnAllOutcomes.GetAllWarningValidations().Contains("Validation Rule Broken. Select item should be Maruti Suzuki Ignis / Tata Nexon."),
                    "Fail: Warning validation not shown for value type when rule run OnAllOutcomes.");
                // Adding the passing item and clicking again should clear the warning before the
                // wait ends.
                multiSelectDropdownOnAllOutcomes.SelectItems("Tata Nexon");
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnAllOutcomes.WaitUntilAllValidationsGone(),
                    "Fail: MultiSelectDropdownOnAllOutcomes control Warning validation visible after rule satify. Rule run OnAllOutcomes");

                // The complex-type controls use the complex rule's message, matched exactly
                // through Contains.
                multiSelectDropdownOnValueChange_Complex.SelectItems("Rebel 300/500");
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnValueChange_Complex.GetAllWarningValidations().Contains("Validation Rule Broken. Selected BikeModel should be SuperSport / Z125 Pro."),
                                                  "Fail: Warning validation not shown for complex type when rule run OnValueChange.");
                multiSelectDropdownOnValueChange_Complex.SelectItems("Z125 Pro");
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnValueChange_Complex.WaitUntilAllValidationsGone(),
                    "Fail: Complex Type MultiSelectDropdownOnValueChange control Warning validation visible after rule satify. Rule run OnValueChange.");
                // The warning is checked directly after this selection, with no button click.
                multiSelectDropdownOnTrigger_Complex.SelectItems("SCR 950");
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnTrigger_Complex.GetAllWarningValidations().Contains("Validation Rule Broken. Selected BikeModel should be SuperSport / Z125 Pro."),
                                                  "Fail: Warning validation not shown for complex type when rule run OnTrigger.");
                multiSelectDropdownOnTrigger_Complex.SelectItems("SuperSport");
                FrameworkUnitTestAssertion.Assert(multiSelectDropdownOnTrigger_Complex.WaitUntilAllValidationsGone(),
                    "Fail: Complex Type MultiSelectDropdownOnTrigger control Warning validation visible after rule satify. Rule run OnTrigger");

                // This control has not been touched since its form-show check; the only actions in
                // between are the button clicks, and the assertion expects them to have cleared
                // its warning.
                FrameworkUnitTestAssertion.Assert(!multiSelectDropdownOnFormShow_Complex.HasWarningValidations(),
                    "Fail: Warning validation is still visible on multiselect drop down after clicking on next button. " +
                    "When 'Run Rule On Form Show' is true and 'Run Rule On All Outcome' is false.");
                // Selects an item on the form-show control before the click that runs the
                // all-outcomes rule.
                multiSelectDropdownOnFormShow_Complex.SelectItems("Z125 Pro");
                // The failing item is selected, and the warning is read only after the button
                // click below.
                multiSelectDropdownOnAllOutcomes_Complex.SelectItems("SCR 950");
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert((multiSelectDropdownOnAllOutcomes_Complex.GetAllWarningValidations().Contains("Validation Rule Broken. Selected BikeModel should be SuperSport / Z125 Pro.")),
                                                  "Fail: Warning validation not shown for complex type when rule run OnAllOutcomes.");
                // The passing item and a final click end the test; no assertion checks that the
                // warning cleared.
                multiSelectDropdownOnAllOutcomes_Complex.SelectItems("SuperSport");
                silverButton.Click();
            });
        }
    }
}
