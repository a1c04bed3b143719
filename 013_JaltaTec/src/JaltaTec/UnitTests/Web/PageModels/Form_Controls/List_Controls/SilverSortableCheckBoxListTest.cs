/*
 * Runs designer-built flows in a browser through Selenium and checks how sortable checkbox list
 * form controls behave on them. Each NUnit test passes a delegate to WebTestRunner.RunTest, opens
 * a flow run page by its id, and looks up page models for controls by their component ids. It then
 * drives those controls by checking, unchecking, reordering, typing keys and clicking buttons, and
 * asserts each outcome through FrameworkUnitTestAssertion. Order matters throughout. A list filled
 * by data flow is waited for before it is read, and a step that submits a form is followed by
 * WaitForFormSubmit before any control on the next form is looked up. Each test opens its own
 * page, so no page state is carried from one test to the next.
 */
using Decisions.Logging;
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using System.Linq;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels;
using OpenQA.Selenium;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Form_Controls.List_Controls
{
    /// <summary>
    /// The two category strings file this fixture under form controls and form list controls for
    /// the framework's test grouping, next to the NUnit fixture marker.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form List Controls")]
    [TestFixture]
    class SilverSortableCheckBoxListTest : BaseUnitTest
    {
        /// <summary>
        /// Covers item loading, the help message, default selection, static and custom-entity
        /// inputs, and reordering, then checks that the reordered selection arrives in the same
        /// order on the next form after submit.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // The whole scenario runs inside this delegate, which receives the RemoteWebDriver
            // from WebTestRunner; every page and control lookup below goes through that driver.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // The first item label is packed with quotes, backslashes, braces and other
                // punctuation, so its escaping is exercised through lookup, reordering, submit and
                // comparison. The same literal is written out again inline in the HasCheckBoxes
                // call below, so both copies must change together.
                string apple = "Apple \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                // Holds the two values that are reordered and then selected for submit: index 0 is
                // the punctuation-heavy label and index 1 is the second list item.
                string[] duplicateTestValue = new string[] { apple, "LG" };
                // Opens the flow run by its id. The component ids used below only exist on this
                // flow, and TabbingTest reuses the same flow and the same ids.
                RunFlowPage page = new RunFlowPage(driver, "627c128a-ae81-11e7-b038-1c1b0ddcbb2c");

                // Main list, expected to show six items with two of them checked by default.
                SilverSortableCheckBoxList checkBoxList = page.GetComponentByID<SilverSortableCheckBoxList>("0e10bd76-0c58-4dd4-a9de-23d57b972245");
                // List filled from a static flow value, expected to hold two car items.
                SilverSortableCheckBoxList checkBoxListWithStaticInput = page.GetComponentByID<SilverSortableCheckBoxList>("39ad61b4-ef07-45e1-88d9-898bc17b0279");
                // List bound to custom entity items whose displayed labels are expected to be "12"
                // and "34".
                SilverSortableCheckBoxList checkBoxListWithCustomEntities = page.GetComponentByID<SilverSortableCheckBoxList>("d8b0c7e3-c7b7-47ef-9432-2cc8fcf42ce5");
                // Button that submits the first form and leads to the form checked after the
                // submit.
                SilverButton clickButton = page.GetComponentByID<SilverButton>("66dace2d-b40f-4738-b6d6-dc5cfb20fa89");

                // Waits for the checkboxes to render before anything reads them; reading the
                // labels earlier could see an empty list and fail the presence check for the wrong
                // reason.
                checkBoxList.WaitForCheckBoxes();
                // All six labels must be present, and the first one must match the
                // punctuation-heavy label character for character.
                bool result = checkBoxList.HasCheckBoxes("Apple \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.",
                    "LG", "MI", "Samsung", "OnePlus", "Nokia");
                FrameworkUnitTestAssertion.Assert(result, "'Phone Brands CheckBoxList' is not loaded on 'CheckBox List Basic Test Form'");

                // Compares the rendered help text with the shared WebTestConstants value; the
                // failure message prints both values so a mismatch can be read straight from the
                // log.
                FrameworkUnitTestAssertion.Assert(checkBoxList.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + checkBoxList.HelpMessage + "'");
                // Exactly the second and third items are expected to start checked, from the
                // defaults set on the flow; the failure message prints what is actually selected.
                result = checkBoxList.HasSelectedCheckBoxes("LG", "MI");
                FrameworkUnitTestAssertion.Assert(result, "Default selected is not working on CheckBoxList Expected selected: 'LG,MI' received:" + string.Join(",", checkBoxList.Selected));

                // Clears the two defaults before the submit selection below. If the Selected
                // setter adds to the existing checks, skipping this step would leave the third
                // item checked as well, and the second form would then receive three values
                // instead of the two the length check expects.
                checkBoxList.Uncheck("LG", "MI");

                // Checks that both static-input values are present; the failure message lists
                // every label actually rendered.
                result = checkBoxListWithStaticInput.HasCheckBoxes("BMW", "Audi");
                FrameworkUnitTestAssertion.Assert(result, "Select Value [From Flow] is not working on CheckBoxList expected: 'BMW, Audi' received:'" + string.Join(",", checkBoxListWithStaticInput.AllCheckBoxes) + "'");
                // Gives the static-input list one checked value before the form is submitted.
                checkBoxListWithStaticInput.Selected = new string[] { "BMW" };

                //Checking custom entities:
                result = checkBoxListWithCustomEntities.HasCheckBoxes("12", "34");
                // The custom entities must render as the labels "12" and "34"; the failure message
                // prints all labels for diagnosis.
                FrameworkUnitTestAssertion.Assert(result, "Custom entities is not working on CheckBoxList expected: '12, 34' received:'" + string.Join(",", checkBoxListWithCustomEntities.AllCheckBoxes) + "'");
                // Checks one custom-entity item before the form is submitted.
                checkBoxListWithCustomEntities.Selected = new string[] { "12" };

                // Moves the punctuation label one place down and then the second value up. The
                // sequence assertion after submit expects the second value first, so this
                // reordering must happen before the selection and the submit.
                checkBoxList.MoveDown(duplicateTestValue[0]);
                checkBoxList.MoveUp(duplicateTestValue[1]);

                // Checks exactly the two reordered values. The array lists the punctuation label
                // first, while the next form must show it second, so the submitted order follows
                // the list positions and not the order of this array.
                checkBoxList.Selected = duplicateTestValue;
                // Clicking the button submits the form; the wait that follows must finish before
                // anything on the next form is looked up.
                clickButton.Click();
                // Blocks until the next form is shown; looking up components before this returns
                // could find controls on the old form.
                page.WaitForFormSubmit();

                // List on the second form that displays the values submitted from the first form.
                var checkBoxListAfterSubmit = page.GetComponentByID<SilverSortableCheckBoxList>("dd2f5a77-dbf6-47fe-bc12-3daad0307c67");
                // Confirms the control exists on the new form before waiting for its items.
                FrameworkUnitTestAssertion.Assert(checkBoxListAfterSubmit.IsLoaded, "Fail: CheckBoxList control is not loaded on second form");
                checkBoxListAfterSubmit.WaitForCheckBoxes();
                // Reads AllCheckBoxes once into a local, so the count check, the membership check
                // and their messages all work on one snapshot.
                string[] checkBoxListAfterSubmitAllCheckBoxes = checkBoxListAfterSubmit.AllCheckBoxes;
                // Exactly two items are expected: the two submitted selections and none of the
                // cleared defaults.
                FrameworkUnitTestAssertion.Assert(checkBoxListAfterSubmitAllCheckBoxes.Length == 2, String.Format("checkBoxListAfterSubmit Expected '2' received {0}", checkBoxListAfterSubmitAllCheckBoxes.Length));
                // Membership is checked separately from order, so a missing item is reported apart
                // from an item that is present but in the wrong place.
                FrameworkUnitTestAssertion.Assert(checkBoxListAfterSubmitAllCheckBoxes.Contains(apple) && checkBoxListAfterSubmitAllCheckBoxes.Contains("LG"),
                    "checkBoxListAfterSubmit Expected names are 'Apple,LG' received " + string.Join(",", checkBoxListAfterSubmitAllCheckBoxes));
                // The order must be the second value followed by the punctuation label, which is
                // the order produced by MoveDown and MoveUp. This check reads AllCheckBoxes again,
                // while its message prints the snapshot taken earlier.
                FrameworkUnitTestAssertion.Assert(checkBoxListAfterSubmit.AllCheckBoxes.SequenceEqual(new string[] { "LG", apple }), "checkBoxListAfterSubmit expected sequence is  LG, Apple received " + string.Join(", ", checkBoxListAfterSubmitAllCheckBoxes));
            });
        }

        /// <summary>
        /// Covers an overridden required message, validation styling, a fatal rule, a warning rule,
        /// a flow-computed rule, and a custom-type rule on a second form.
        /// </summary>
        [Test]
        public void ValidationTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // Opens the validation flow; the six lists and the submit button below are all on
                // its first form.
                RunFlowPage page = new RunFlowPage(driver, "627c1287-ae81-11e7-b038-1c1b0ddcbb2c");

                #region variablebles
                // List whose validation display uses custom colors and a custom border.
                SilverSortableCheckBoxList checkBoxListWithCustomValidation = page.GetComponentByID<SilverSortableCheckBoxList>("57b69af2-b3da-4e77-950e-2ca2f3864666");
                // List whose validation display is an outline underline, so only its bottom border
                // is styled.
                SilverSortableCheckBoxList checkBoxListWithValidationOutlineUnderline = page.GetComponentByID<SilverSortableCheckBoxList>("29b4a3d9-4de8-4ad2-86c2-cdc8b7b51506");
                // List guarded by a fatal validation rule.
                SilverSortableCheckBoxList checkBoxListWithValidation = page.GetComponentByID<SilverSortableCheckBoxList>("0cd0855c-f68c-483b-9e8d-dccf41b9ab09");
                // List guarded by a warning rule.
                SilverSortableCheckBoxList checkBoxListWithWarningValidation = page.GetComponentByID<SilverSortableCheckBoxList>("cecb37af-9d78-4007-bad1-71f341a2351b");
                // List guarded by a rule computed by a flow.
                SilverSortableCheckBoxList checkBoxListWithFlowValidation = page.GetComponentByID<SilverSortableCheckBoxList>("7aa6a5c4-0970-4f41-863c-d56d887e33f5");
                // List whose required message is replaced by a custom text.
                SilverSortableCheckBoxList checkBoxListWithOverrideRequiredMessage = page.GetComponentByID<SilverSortableCheckBoxList>("50756c7f-65a4-43da-9266-3e96c4af9ce9");
                // Button that submits the form; it is clicked once to raise the validations and
                // once more to move to the custom-type form.
                SilverButton submitButton = page.GetComponentByID<SilverButton>("95fc2f07-2620-44ee-a571-7c3b893dd564");
                #endregion
                // Submitting an untouched form makes the required and rule validations appear, and
                // every check below starts from that state.
                submitButton.Click();


                // The list must show its replacement required message instead of the default one;
                // null is passed as the second argument.
                FrameworkUnitTestAssertion.Assert(checkBoxListWithOverrideRequiredMessage.HasValidationWithMessage("Testing Override Required Message", null), "Default required Message is not getting override with given required Message ");

                // Checking any item satisfies the required check, so the override message must go
                // away.
                checkBoxListWithOverrideRequiredMessage.Selected = new string[] { "manual" };
                // The result of WaitUntilAllValidationsGone feeds the assertion, so it has to come
                // back true once the message clears.
                FrameworkUnitTestAssertion.Assert(checkBoxListWithOverrideRequiredMessage.WaitUntilAllValidationsGone(), "Fail: Fatal validation still visible on checkBoxListWithOverrideRequiredMessage ");
                // CheckBoxListWithCustomValidationStyle
                checkBoxListWithCustomValidation.WaitForCheckBoxes();
                // The custom-style list is expected to hold five items.
                bool result = checkBoxListWithCustomValidation.HasCheckBoxes("Apple", "LG", "Sumsung", "Nokia", "OnePlus");
                FrameworkUnitTestAssertion.Assert(result, "'CheckBoxList With Custom Validation Style' is not loaded on 'CheckBoxList Custom Validation Style Test Form'");
                // CheckBoxListWithValidationOutlineUnderline
                checkBoxListWithValidationOutlineUnderline.WaitForCheckBoxes();
                // The underline list holds two lowercase items, and they are selected later by
                // those exact lowercase labels.
                result = checkBoxListWithValidationOutlineUnderline.HasCheckBoxes("apple", "samsung");
                FrameworkUnitTestAssertion.Assert(result, "'CheckBoxList With Validation-outline Underline' is not loaded on 'CheckBoxList Custom Validation Style Test Form'");

                // DataName is set on the page model right before HasRequiredValidation is called.
                // Each validation block below follows the same order, so keep the assignment ahead
                // of that call when adding checks.
                checkBoxListWithCustomValidation.DataName = "selected CheckBoxList With Custom Validation Style";
                // While the list is still empty after the submit, the required validation must be
                // shown.
                result = checkBoxListWithCustomValidation.HasRequiredValidation();
                FrameworkUnitTestAssertion.Assert(result, "Required validation is not working for 'CheckBoxList With Custom Validation Style'  on 'CheckBoxList Custom Validation Style Test Form'");

                // Check for styles
                checkBoxListWithCustomValidation.AssertCheckboxListStyle("background-color", "rgba(235, 235, 235, 1)", "'CheckBoxList With Custom Validation Style' validation background-color");
                // The style values are compared as the browser reports computed CSS, which is why
                // the colors are written in rgba form and the widths in px.
                checkBoxListWithCustomValidation.AssertCheckboxListStyle("border-width", "1px", "'CheckBoxList With Custom Validation Style' validation border-width");
                checkBoxListWithCustomValidation.AssertCheckboxListStyle("border-style", "solid", "'CheckBoxList With Custom Validation Style' validation border-style");
                checkBoxListWithCustomValidation.AssertCheckboxListStyle("border-color", "rgba(55, 255, 146, 255)", "'CheckBoxList With Custom Validation Style' validation border-color");

                // The outline underline style draws only the bottom border, so only the
                // border-bottom width, style and color are checked.
                checkBoxListWithValidationOutlineUnderline.AssertCheckboxListStyle("border-bottom-width", "1px", "'CheckBoxList With Validation-outline Underline' border-bottom-width");
                checkBoxListWithValidationOutlineUnderline.AssertCheckboxListStyle("border-bottom-style", "solid", "'CheckBoxList With Validation-outline Underline' border-bottom-width");
                checkBoxListWithValidationOutlineUnderline.AssertCheckboxListStyle("border-bottom-color", "rgba(191, 0, 0, 1)", "'CheckBoxList With Validation-outline Underline' border-bottom-width");
                // Required Validation run at startUp
                checkBoxListWithCustomValidation.Selected = new string[] { "Apple" };
                // Checking an item should clear the required issue. GetAllIssues is given a
                // two-second span here, while the rule checks later in this test pass zero.
                int IssueNumber = checkBoxListWithCustomValidation.GetAllIssues(TimeSpan.FromSeconds(2)).Length;
                FrameworkUnitTestAssertion.Assert(IssueNumber == 0, "Validation is present on the 'CheckBoxList With Custom Validation Style' even after checking the checkbox on SortableCheckboxList which is required marked.");
                // Does the same for the underline list, using the lowercase label it renders.
                checkBoxListWithValidationOutlineUnderline.Selected = new string[] { "apple" };
                IssueNumber = checkBoxListWithValidationOutlineUnderline.GetAllIssues(TimeSpan.FromSeconds(2)).Length;
                FrameworkUnitTestAssertion.Assert(IssueNumber == 0, "Validation is present on the 'CheckBoxList With Validation-outline Underline' even after checking the checkbox on checkBoxListWithValidationOutlineUnderline which is required marked.");
                /** ======================= Validation via rule ========================**/

                checkBoxListWithValidation.DataName = "selected CheckBoxList With validation rule";
                // Message the fatal rule shows until the expected item is checked.
                string fatalValidationMessage = "BMW CheckBox must be checked";
                // Before any selection, both the required validation and the rule message must be
                // present.
                result = checkBoxListWithValidation.HasRequiredValidation();
                FrameworkUnitTestAssertion.Assert(result, "Required validation is not working for CheckBoxList form control  on 'CheckBoxList Custom Validation Style Test Form'");
                result = checkBoxListWithValidation.HasValidationWithMessage(fatalValidationMessage);
                FrameworkUnitTestAssertion.Assert(result, "Fatal Validation rule is not working for CheckBoxList form control  on 'CheckBoxList Custom Validation Style Test Form'");

                // Checking the named item satisfies both the required check and the rule, so no
                // issue may remain on the list.
                checkBoxListWithValidation.Selected = new string[] { "BMW" };
                // A zero span reads the issues right after the selection instead of allowing extra
                // time.
                IssueNumber = checkBoxListWithValidation.GetAllIssues(TimeSpan.FromSeconds(0)).Length;
                FrameworkUnitTestAssertion.Assert(IssueNumber == 0, "Validation is present on the 'CheckBoxList With validation rule' even after satisfying the rule on 'CheckBoxList Custom Validation Style Test Form'");
                // Unchecking the item must bring the rule message back, which shows the rule runs
                // again on each change and not only on submit.
                checkBoxListWithValidation.Uncheck("BMW");
                result = checkBoxListWithValidation.HasValidationWithMessage(fatalValidationMessage);
                FrameworkUnitTestAssertion.Assert(result, "Fatal Validation rule is not working for CheckBoxList form control  on 'CheckBoxList Custom Validation Style Test Form'");
                // Checking it again clears the issues, so the list ends this block in a valid
                // state.
                checkBoxListWithValidation.Selected = new string[] { "BMW" };
                IssueNumber = checkBoxListWithValidation.GetAllIssues(TimeSpan.FromSeconds(0)).Length;
                FrameworkUnitTestAssertion.Assert(IssueNumber == 0, "Validation is present on the 'CheckBoxList With validation rule' even after satisfying the rule on 'CheckBoxList Custom Validation Style Test Form'");

                /** ======================= Validation Warning via rule ========================**/
                checkBoxListWithWarningValidation.DataName = "selected CheckBoxList with warning validation rule";
                // Message the warning rule shows until its item is checked; the block repeats the
                // check, uncheck and recheck cycle used for the fatal rule.
                string warningValidationMessage = "Male must be selected";
                // Until an item is chosen, the required validation is shown together with the
                // warning.
                result = checkBoxListWithWarningValidation.HasRequiredValidation();
                FrameworkUnitTestAssertion.Assert(result, "Required validation is not working for CheckBoxList   on 'CheckBoxList Custom Validation Style Test Form'");
                result = checkBoxListWithWarningValidation.HasValidationWithMessage(warningValidationMessage);
                FrameworkUnitTestAssertion.Assert(result, "Warning Validation rule is not working for CheckBoxList form control  on 'CheckBoxList Custom Validation Style Test Form'");
                // Checking the required item must leave no validation or warning on this list.
                checkBoxListWithWarningValidation.Selected = new string[] { "Male" };
                IssueNumber = checkBoxListWithWarningValidation.GetAllIssues(TimeSpan.FromSeconds(0)).Length;
                FrameworkUnitTestAssertion.Assert(IssueNumber == 0, "Validation or warning is present on the 'CheckBoxList with warning validation rule' even after satisfying the warning rule on 'CheckBoxList Custom Validation Style Test Form'");
                // Unchecking it must raise the warning message again.
                checkBoxListWithWarningValidation.Uncheck("Male");
                result = checkBoxListWithWarningValidation.HasValidationWithMessage(warningValidationMessage);
                FrameworkUnitTestAssertion.Assert(result, "Rule Broken Warning validation is not working for 'CheckBoxList with warning validation rule'  on 'CheckBoxList Custom Validation Style Test Form'");
                // Checking it again clears the warning, so this list is also valid before the next
                // submit.
                checkBoxListWithWarningValidation.Selected = new string[] { "Male" };
                IssueNumber = checkBoxListWithWarningValidation.GetAllIssues(TimeSpan.FromSeconds(0)).Length;
                FrameworkUnitTestAssertion.Assert(IssueNumber == 0, "Validation or warning is present on the 'CheckBoxList with warning validation rule' even after satisfying the warning rule on 'CheckBoxList Custom Validation Style Test Form'");

                /** ======================= Validation via flow ========================**/
                checkBoxListWithFlowValidation.DataName = "selected CheckBoxList with validation via flow";
                // Message produced by the flow-computed rule while the list holds no valid
                // selection.
                string viaFlowValidationMessage = "Flow validation has been broken";
                // Until an item is chosen, the required validation is shown along with the flow
                // rule message.
                result = checkBoxListWithFlowValidation.HasRequiredValidation();
                FrameworkUnitTestAssertion.Assert(result, "Required validation is not working for 'CheckBoxList with validation via flow'  on 'CheckBoxList Custom Validation Style Test Form'");
                // null is passed as the second argument here, as in the override check above.
                result = checkBoxListWithFlowValidation.HasValidationWithMessage(viaFlowValidationMessage, null);
                FrameworkUnitTestAssertion.Assert(result, "Rule via flow Broken fatal validation is not working for 'CheckBoxList with validation via flow'  on 'CheckBoxList Custom Validation Style Test Form'");

                // Checking the item clears the flow rule; issues are read with a zero span.
                checkBoxListWithFlowValidation.Selected = new string[] { "abc" };
                IssueNumber = checkBoxListWithFlowValidation.GetAllIssues(TimeSpan.FromSeconds(0)).Length;
                FrameworkUnitTestAssertion.Assert(IssueNumber == 0, "Validation is present on the 'CheckBoxList with validation via flow' even after satisfying the rule vis flow on 'CheckBoxList Custom Validation Style Test Form'");

                // Unchecking the item must bring back the message computed by the flow.
                checkBoxListWithFlowValidation.Uncheck("abc");
                result = checkBoxListWithFlowValidation.HasValidationWithMessage(viaFlowValidationMessage, null);
                FrameworkUnitTestAssertion.Assert(result, "Validation Rule via flow is not working for CheckBoxList  on 'CheckBoxList Custom Validation Style Test Form'");

                // Checking it again leaves the list valid before the second submit.
                checkBoxListWithFlowValidation.Selected = new string[] { "abc" };
                IssueNumber = checkBoxListWithFlowValidation.GetAllIssues(TimeSpan.FromSeconds(0)).Length;
                FrameworkUnitTestAssertion.Assert(IssueNumber == 0, "Validation is present on the 'CheckBoxList with validation via flow' even after satisfying the rule vis flow on 'CheckBoxList Custom Validation Style Test Form'");

                /* ======================validation with custom type===========================*/
                submitButton.Click();
                // The second submit comes after every list above has been brought to a valid
                // state, and the wait must finish before the custom-type form is looked up.
                page.WaitForFormSubmit();

                // List whose items are of a custom type, expected to hold two person items.
                var sortableCheckBoxListWithCustomType = page.GetComponentByID<SilverSortableCheckBoxList>("5979388d-4b60-4ec1-acbc-619907952d78");
                // Button that runs the validations on the custom-type form.
                var checkValidationButton = page.GetComponentByID<SilverButton>("5a31d5c5-ea01-4806-8af6-ce27170b20aa");
                // Waits for the custom-type items to render before their labels are read.
                sortableCheckBoxListWithCustomType.WaitForCheckBoxes();

                // Both person items must be present before the rule is exercised.
                result = sortableCheckBoxListWithCustomType.HasCheckBoxes("Mahesh", "Nitin");
                FrameworkUnitTestAssertion.Assert(result, "'Sortable CheckBoxList With Custom Type' is not loaded on 'Validation With Custom Type Form'");
                // Clicking this button runs the rules; the page wait follows before any message is
                // read.
                checkValidationButton.Click();
                page.WaitForFormSubmit();
                // The rule requires the selected name to contain 'N'.
                string customTypeAssertMessage = "Person name should contain 'N'";
                result = sortableCheckBoxListWithCustomType.HasValidationWithMessage(customTypeAssertMessage);
                FrameworkUnitTestAssertion.Assert(result, "Fail: Custom Type Validation Rule is not working for sortableCheckBoxListWithCustomType on 'Validation With Custom Type Form'");

                // Checking the first person item, whose label has no 'N', must keep the rule
                // message visible.
                sortableCheckBoxListWithCustomType.Selected = new string[] { "Mahesh" };

                result = sortableCheckBoxListWithCustomType.HasValidationWithMessage(customTypeAssertMessage);
                FrameworkUnitTestAssertion.Assert(result, "Fail: Custom Type Validation Rule is not working for sortableCheckBoxListWithCustomType for selection of invalid value on 'Validation With Custom Type Form'");

                // Unchecks the failing item before checking the second one, so only the item that
                // meets the rule stays selected.
                sortableCheckBoxListWithCustomType.Uncheck("Mahesh");
                sortableCheckBoxListWithCustomType.Selected = new string[] { "Nitin" };
                // A two-second span gives the message time to disappear, and the assertion
                // requires false, so the message must be gone once only the passing item is
                // selected.
                result = sortableCheckBoxListWithCustomType.HasValidationWithMessage(customTypeAssertMessage, TimeSpan.FromSeconds(2));
                FrameworkUnitTestAssertion.Assert(!result, "Fail: Custom Type Validation Rule is not working for sortableCheckBoxListWithCustomType for selection of valid value on 'Validation With Custom Type Form'");
            });
        }

        /// <summary>
        /// Checks lists that are filled or updated by data flows started by selection changes, by
        /// startup, by a raise-event button, by a clear button and by loading a form, across three
        /// forms.
        /// </summary>
        [Test]
        public void DataFlowTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // Opens the data flow test flow; its first form holds five lists and two buttons.
                RunFlowPage page = new RunFlowPage(driver, "627c1284-ae81-11e7-b038-1c1b0ddcbb2c");

                #region GetComponent

                // Source list whose selection drives the phones list.
                SilverSortableCheckBoxList checkBoxListWithStaticInput = page.GetComponentByID<SilverSortableCheckBoxList>("be12714c-bbfa-4da2-902e-8afc2cf92fe8");
                // Phones list filled by data flow from the source list's selection.
                SilverSortableCheckBoxList checkBoxListPhones = page.GetComponentByID<SilverSortableCheckBoxList>("5ca11bd4-5a1a-4c3d-b158-3473169fcf69");
                // Cars list filled by a data flow that runs at startup.
                SilverSortableCheckBoxList checkBoxListCars = page.GetComponentByID<SilverSortableCheckBoxList>("09009f8d-617a-4b2e-bbfd-8947d1ef6bbf");
                // Names list filled when the raise-event button is clicked.
                SilverSortableCheckBoxList checkBoxListPersonNames = page.GetComponentByID<SilverSortableCheckBoxList>("e43af174-b25b-4c64-9021-fcfd0f37ba49");
                // Places list filled by a data flow that runs on its own when the form loads.
                SilverSortableCheckBoxList placesCheckBoxListPlaces = page.GetComponentByID<SilverSortableCheckBoxList>("d4207b32-8161-41bc-aef4-ae3e10675f0b");
                // Button that submits the first form.
                SilverButton submitButton = page.GetComponentByID<SilverButton>("7936d0d0-7b94-4797-8838-c55376928db2");
                // Button that raises the event which fills the names list.
                SilverButton raiseEventButton = page.GetComponentByID<SilverButton>("42b10535-2680-4119-87c5-7b8ab190e5d8");

                #endregion

                // Waits for the two static phone items before they are checked.
                checkBoxListWithStaticInput.WaitForCheckBoxes();
                // Both static phone items must be present on the source list.
                bool results = checkBoxListWithStaticInput.HasCheckBoxes("Iphone 8", "MI note 4");
                FrameworkUnitTestAssertion.Assert(results, "'CheckBoxList with static input' is not loaded on 'CheckBoxList Data Flow Test Form' expected: 'Iphone 8, MI note 4' getting:" + string.Join(",", checkBoxListWithStaticInput.AllCheckBoxes));

                // The places list is filled by a flow that runs on load with no user action, so it
                // only needs a wait before it is read.
                placesCheckBoxListPlaces.WaitForCheckBoxes();
                results = placesCheckBoxListPlaces.HasCheckBoxes("Mumbai", "Delhi");
                FrameworkUnitTestAssertion.Assert(results, "'placesCheckBoxList' on 'CheckBoxList Data Flow Test Form' is not get populated correctly via auto run DataFlow expected: 'Mumbai,Delhi' getting:" + string.Join(",", placesCheckBoxListPlaces.AllCheckBoxes));

                // Checking every item fires the change data flow, which fills the phones list with
                // the selected items.
                checkBoxListWithStaticInput.SelectAll();

                // The wait is needed because the phones list is refilled by the flow after the
                // selection change.
                checkBoxListPhones.WaitForCheckBoxes();
                // After select-all, the phones list must show both selected items.
                results = checkBoxListPhones.HasCheckBoxes("Iphone 8", "MI note 4");
                FrameworkUnitTestAssertion.Assert(results, "'phonesCheckBoxList' on 'CheckBoxList Data Flow Test Form' is not get populated correctly via DataFlow expected: 'Iphone 8, MI note 4' getting:" + string.Join(",", checkBoxListPhones.AllCheckBoxes));

                // Unchecking one item reruns the flow, and the phones list must then still show
                // the remaining item.
                checkBoxListWithStaticInput.Uncheck("Iphone 8");

                // Waits again, because the flow refills the phones list after the uncheck.
                checkBoxListPhones.WaitForCheckBoxes();
                results = checkBoxListPhones.HasCheckBoxes("MI note 4");
                FrameworkUnitTestAssertion.Assert(results, "'phonesCheckBoxList' on 'CheckBoxList Data Flow Test Form' is not get populated correctly via DataFlow expected: 'MI note 4' getting:" + string.Join(",", checkBoxListPhones.AllCheckBoxes));

                // The cars list was filled by the startup flow together with the form, so it is
                // read here without a separate wait.
                results = checkBoxListCars.HasCheckBoxes("BMW", "Audi", "Ferrari");
                FrameworkUnitTestAssertion.Assert(results, "'carsCheckBoxList' on 'CheckBoxList Data Flow Test Form' is not get populated correctly via DataFlow run at startup expected: 'BMW,Audi,Ferrari' getting:" + string.Join(",", checkBoxListCars.AllCheckBoxes));

                // This click starts the data flow that fills the names list.
                raiseEventButton.Click();

                // Waits for the names list to be filled after the click.
                checkBoxListPersonNames.WaitForCheckBoxes();
                // The names list must show all three names once the event has run.
                results = checkBoxListPersonNames.HasCheckBoxes("Akash", "Rahul", "Sachin");
                FrameworkUnitTestAssertion.Assert(results, "'personNamesCheckBoxList' on 'CheckBoxList Data Flow Test Form' is not get populated correctly via DataFlow triggers on RaiseEvent button click expected: 'Akash,Rahul,Sachin' getting:" + string.Join(",", checkBoxListPersonNames.AllCheckBoxes));

                // Submits the first form and moves on to the source and destination form.
                submitButton.Click();
                // Waits for the second form before any of its controls are looked up.
                page.WaitForFormSubmit();

                #region GetComponent

                // Source list on the second form.
                var checkBoxListDataFlow = page.GetComponentByID<SilverSortableCheckBoxList>("1c0f61b2-351c-446b-b9b1-d4f13c33d747");
                // Destination list that takes its selection from the source list through data
                // flow.
                var cbListDataSource = page.GetComponentByID<SilverSortableCheckBoxList>("389c2912-0425-4d76-9ef0-31fa9653adc0");
                // Button that leads to the third form.
                var dataFlowButton = page.GetComponentByID<SilverButton>("3415438d-5022-4b67-9a57-133ae7b56b42");
                // Event button that sets the source list's value to null through data flow.
                var clearValueButton = page.GetComponentByID<SilverEventButton>("cc1baf1f-2a5f-425e-9ce3-62682a67bbbd");

                #endregion

                // Both lists must be on the form before their items are read.
                FrameworkUnitTestAssertion.Assert(checkBoxListDataFlow.IsLoaded, "Sortable CheckBox list is not loaded");
                FrameworkUnitTestAssertion.Assert(cbListDataSource.IsLoaded, "Sortable CheckBox list which gets selected value from another control is not loaded");

                // Data flow via Event
                results = checkBoxListDataFlow.HasCheckBoxes("A", "B");
                // The source list must hold the two static items.
                FrameworkUnitTestAssertion.Assert(results, "'SortableCheckBoxList with static input' is not loaded. Expected: 'A,B' getting:" + string.Join(",", checkBoxListDataFlow.AllCheckBoxes));
                // The destination list must hold the same two items.
                results = cbListDataSource.HasCheckBoxes("A", "B");
                FrameworkUnitTestAssertion.Assert(results, "'SortableCheckBoxListCheckBoxList with static input' is not loaded. Expected: 'A,B' getting:" + string.Join(",", cbListDataSource.AllCheckBoxes));


                // Selecting all on the source fires the flow that copies its selection to the
                // destination, so the destination is waited for next.
                checkBoxListDataFlow.SelectAll();
                cbListDataSource.WaitForCheckBoxes();

                // Both lists must end with two checked items; each check allows up to ten seconds
                // for the selection and the flow to settle.
                checkBoxListDataFlow.AssertSelectedCheckBoxCount(2, "Unable to select checkbox when clicked on it. Selected check box count does not match.", TimeSpan.FromSeconds(10));
                // The destination count of two shows that the flow carried the whole source
                // selection across.
                cbListDataSource.AssertSelectedCheckBoxCount(2, "Data flow triggers at checkbox selection change is not working. Check box of destination sortable checkbox list control does not get selected as per the source sortable checkbox list control selected value.", TimeSpan.FromSeconds(10));

                // Verify set control value as null via DataFlow.
                clearValueButton.Click();

                // After the clear button runs, the null value must leave zero items checked on the
                // source and, through the flow, on the destination.
                checkBoxListDataFlow.AssertSelectedCheckBoxCount(0, "Unable to set selected value as null via data flow on sortable check box list. Selected check box count does not match.", TimeSpan.FromSeconds(10));
                // Allows the same ten seconds for the null value to reach the destination list.
                cbListDataSource.AssertSelectedCheckBoxCount(0, "Destination control 'sortableCheckBoxList1AsDestination' does not get updated as null when source control 'sortableCheckBoxList1AsSource' is set to null via data flow. Selected check box count does not match", TimeSpan.FromSeconds(10));


                // Data flow via load forms
                dataFlowButton.Click();
                // The third form is shown behind a spinner instead of through a form submit, so
                // WaitUntilSpinnerGone is the wait used here.
                page.WaitUntilSpinnerGone();

                // First of three lists on the third form. Lists 1 and 2 share both their item and
                // selection data names; list 3 uses a different selection name and is fed by data
                // flow from the change events of the other two.
                var click = page.GetComponentByID<SilverSortableCheckBoxList>("2a799037-1a02-444f-a157-8d5627f14f65");
                // List 2, which shares its data names with list 1, so a selection on either one
                // shows on both.
                var validators = page.GetComponentByID<SilverSortableCheckBoxList>("0517a2cf-c9ce-4e77-9d06-1a8fc4fd63b2");
                // List 3, which is filled through data flow and starts with nothing selected.
                var lists = page.GetComponentByID<SilverSortableCheckBoxList>("acf97f19-6e6a-4cca-850b-ac7e2775d0a0");

                // Assert loaded
                FrameworkUnitTestAssertion.Assert(click.IsLoaded, "Fail: On Form 3: First SortableCheckBoxList is not loaded on form load");
                // List 2 must be loaded before its items are read.
                FrameworkUnitTestAssertion.Assert(validators.IsLoaded, "Fail: On Form 3: Second SortableCheckBoxList is not loaded on form load");
                // List 3 must be loaded before its items are read.
                FrameworkUnitTestAssertion.Assert(lists.IsLoaded, "Fail: On Form 3: Third SortableCheckBoxList is not loaded on form load");

                // All three lists show these four car items, and lists 1 and 2 load with all four
                // selected.
                string[] expectedCheckBoxes = new string[] { "Porsche", "Ford", "Nissan", "Tesla" };
                // Each of the three lists is waited for separately before its labels are compared
                // with the four expected items.
                click.WaitForCheckBoxes();
                FrameworkUnitTestAssertion.Assert(click.HasCheckBoxes(expectedCheckBoxes), "Fail: On Form 3: SortableCheckBoxList 1 doesnot have expected checkboxes. Expected: 'Porsche, Ford, Nissan, Tesla' and Actual:" + string.Join(", ", click.AllCheckBoxes));
                validators.WaitForCheckBoxes();
                FrameworkUnitTestAssertion.Assert(validators.HasCheckBoxes(expectedCheckBoxes), "Fail: On Form 3: SortableCheckBoxList 2 doesnot have expected checkboxes. Expected: 'Porsche, Ford, Nissan, Tesla' and Actual:" + string.Join(", ", validators.AllCheckBoxes));
                lists.WaitForCheckBoxes();
                FrameworkUnitTestAssertion.Assert(lists.HasCheckBoxes(expectedCheckBoxes), "Fail: On Form 3: SortableCheckBoxList 3 doesnot have expected checkboxes. Expected: 'Porsche, Ford, Nissan, Tesla' and Actual:" + string.Join(", ", lists.AllCheckBoxes));

                // Checks the four-item selection that lists 1 and 2 carry on load because of their
                // shared data names.
                FrameworkUnitTestAssertion.Assert(click.HasSelectedCheckBoxes(expectedCheckBoxes) && validators.HasCheckBoxes(expectedCheckBoxes), "Fail : On Form 3: Selected value on both SortableCheckBoxList 1 and 2 does not match, when both control has same list item data name. Expected selected value: 'Porsche, Ford, Nissan, Tesla'. "
                    + string.Format("Selected value on first SortableCheckBoxList:'{0}' and Selected value On second SortableCheckBoxList:{1}.", click.Selected, validators.Selected));
                // Since SortableCheckBoxList 3 has different listItemDataName as selection DataName and SortableCheckBoxList 1 and 2 has same list item and selected item data name.
                lists.AssertSelectedCheckBoxCount(0, string.Format("Fail: On Form 3: SortableCheckBoxList 3 selected value is expected to be null on form load, but it has selected value as '{0}'.", lists.Selected), TimeSpan.FromSeconds(10));

                // Unchecking the third item on list 1 must reach list 2 through the shared data
                // name and list 3 through data flow, leaving the other three items selected on
                // both.
                click.Uncheck("Nissan");
                // "checkBoxListDataSourceValidator"
                FrameworkUnitTestAssertion.Assert(validators.HasSelectedCheckBoxes("Porsche", "Ford", "Tesla"), "Fail: On Form 3: SortableCheckBoxList 2 selected item does not get updated when changing value 'unchecking checkbox' done on the SortableCheckBoxList 1 when both control have same list item and selected item data name. "
                    + string.Format("Expected selected value is 'Porsche, Ford, Tesla' but actual selected value is '{0}'.", validators.Selected));


                // "checkBoxListDataSourceList"
                FrameworkUnitTestAssertion.Assert(lists.HasSelectedCheckBoxes("Porsche", "Ford", "Tesla"), "Fail: On Form 3: SortableCheckBoxList 3 does not get updated value via data flow, which gets trigger via SortableCheckBoxList 1 and 2 value change event 'unchecking checkbox' where both SortableCheckBoxList 1 and 2 have list item and selected item data name. "
                    + string.Format("Expected selected value is 'Porsche, Ford, Tesla' but actual selected value is '{0}'.", lists.Selected));


                // Runs the same check from the other side: unchecking the first item on list 2
                // must update list 1 and list 3, leaving the second and fourth items.
                validators.Uncheck("Porsche");

                // List 1 must now hold only the second and fourth items.
                FrameworkUnitTestAssertion.Assert(click.HasSelectedCheckBoxes("Ford", "Tesla"), "Fail: On Form 3: SortableCheckBoxList 1 selected item does not get updated when changing value 'unchecking checkbox' done on the SortableCheckBoxList 2 when both control have list item and selected item data name. "
                    + string.Format("Expected selected value is 'Ford, Tesla' but actual selected value is '{0}'.", click.Selected));
                // "checkBoxListDataSourceList"
                FrameworkUnitTestAssertion.Assert(lists.HasSelectedCheckBoxes("Ford", "Tesla"), "Fail: On Form 3: SortableCheckBoxList 3 does not get updated value via data flow, which gets trigger via SortableCheckBoxList 1 and 2 value change event 'unchecking checkbox' where both SortableCheckBoxList 1 and 2 have same list item and selected item data name. "
                    + string.Format("Expected selected value is 'Ford, Tesla' but actual selected value is '{0}'.", lists.Selected));

                // Check back the checkbox again.
                click.Selected = new string[] { "Nissan" };

                // After the third item is checked again on list 1 through Selected just above,
                // lists 2 and 3 are expected to hold three items. The earlier selections stay, so
                // the Selected setter is relied on to add to the existing checks.
                FrameworkUnitTestAssertion.Assert(validators.HasSelectedCheckBoxes("Ford", "Nissan", "Tesla"), "Fail: On Form 3: SortableCheckBoxList 2 selected item does not get updated when changing value 'checking checkbox' done on the SortableCheckBoxList 1 when both control have same list item and selected item data name. "
                    + string.Format("Expected selected value is 'Ford, Nissan, Tesla' but actual selected value is '{0}'.", validators.Selected));

                // List 3 must reach the same three-item selection through data flow.
                FrameworkUnitTestAssertion.Assert(lists.HasSelectedCheckBoxes("Ford", "Nissan", "Tesla"), "Fail: On Form 3: SortableCheckBoxList 3 does not get updated value via data flow, which gets trigger via SortableCheckBoxList 1 and 2 value change event 'checking checkbox' where both SortableCheckBoxList 1 and 2 have list item and selected item data name. "
                    + string.Format("Expected selected value is 'Ford, Nissan, Tesla' but actual selected value is '{0}'.", lists.Selected));

                // To verify existing case, under same test condition like  listItem DataName and selection DataName of sortable checkbox list 1 and 2 same but different from sortable check box list 3.
                validators.Selected = new string[] { "Porsche" };

                // Selecting the first item on list 2 must bring all four items back on list 1 and
                // list 3. Lists 1 and 2 then match their state on load, while list 3, which loaded
                // empty, now holds all four.
                FrameworkUnitTestAssertion.Assert(click.HasSelectedCheckBoxes(expectedCheckBoxes), "Fail: On Form 3: SortableCheckBoxList 1 selected item does not get updated when changing value 'checking checkbox' done on the SortableCheckBoxList 2 when both control have list item and selected item data name. "
                    + string.Format("Expected selected value is 'Porsche, Ford, Nissan, Tesla' but actual selected value is '{0}'.", click.Selected));

                // "checkBoxListDataSourceList1AsDestination"
                FrameworkUnitTestAssertion.Assert(lists.HasSelectedCheckBoxes(expectedCheckBoxes), "Fail: On Form 3: SortableCheckBoxList 3 does not get updated value via data flow, which gets trigger via SortableCheckBoxList 1 and 2 value change event 'checking checkbox' where both SortableCheckBoxList 1 and 2 have same list item and selected item data name, "
                    + string.Format("Expected selected value is 'Porsche, Ford, Nissan, Tesla' but actual selected value is '{0}'.", lists.Selected));
            });
        }

        /// <summary>
        /// Repeats the data flow checks with complex-typed items and also checks that a reordering
        /// is kept in the data flow output.
        /// </summary>
        [Test]
        public void DataFlowWIthComplexTypeTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // Opens the complex-type data flow form.
                RunFlowPage page = new RunFlowPage(driver, "3d7866a1-b016-11e7-b03a-1c1b0ddcbb2c");
                // Source list with two person items.
                SilverSortableCheckBoxList checkBoxListWithStaticInput = page.GetComponentByID<SilverSortableCheckBoxList>("5effd731-e631-4789-851a-0fe3675e64e8");
                // List filled by data flow from the source selection.
                SilverSortableCheckBoxList checkBoxListPresent = page.GetComponentByID<SilverSortableCheckBoxList>("d139797e-dcce-434e-b2e0-c131304ab172");
                // List filled by a data flow that runs at startup.
                SilverSortableCheckBoxList checkBoxListOnstart = page.GetComponentByID<SilverSortableCheckBoxList>("9050e795-3518-464e-a2c4-a5ab8bcb706f");
                // List filled after the raise-event button is clicked.
                SilverSortableCheckBoxList checkBoxListOnraise = page.GetComponentByID<SilverSortableCheckBoxList>("c500558b-3025-479e-811a-b974fe8cd8a3");
                SilverButton submitButton = page.GetComponentByID<SilverButton>("7936d0d0-7b94-4797-8838-c55376928db2");
                SilverButton raiseEventButton = page.GetComponentByID<SilverButton>("42b10535-2680-4119-87c5-7b8ab190e5d8");

                // Waits for the two source items before they are checked.
                checkBoxListWithStaticInput.WaitForCheckBoxes();
                bool result = checkBoxListWithStaticInput.HasCheckBoxes("James", "Kelvin");
                FrameworkUnitTestAssertion.Assert(result, "'CheckBoxList with static input' is not loaded on 'CheckBoxList Data Flow Test Form' expected:  'James', 'Kelvin' getting:" + string.Join(", ", checkBoxListWithStaticInput.AllCheckBoxes));
                // Moves the second person item to the top before selecting all, so the flow
                // receives the items in the moved order.
                checkBoxListWithStaticInput.MoveUp("Kelvin");
                checkBoxListWithStaticInput.SelectAll();
                // Waits for the target list to be filled by the flow that the select-all started.
                checkBoxListPresent.WaitForCheckBoxes();
                // HasCheckBoxes covers presence, and the SequenceEqual check after it covers
                // order.
                result = checkBoxListPresent.HasCheckBoxes("Kelvin", "James");
                FrameworkUnitTestAssertion.Assert(result, "'onChangeList' on 'CheckBoxList Data Flow Test Form' is not get populated correctly via DataFlow expected: 'Iphone 8, MI note 4' getting:" + string.Join(",", checkBoxListPresent.AllCheckBoxes));

                // The target list must show the two items in their moved order, which shows the
                // flow output keeps the source list's ordering.
                FrameworkUnitTestAssertion.Assert(checkBoxListPresent.AllCheckBoxes.SequenceEqual(new string[] { "Kelvin", "James" }), "checkBoxListAfterSubmit expected sequence is  Kelvin, James received " + string.Join(", ", checkBoxListPresent.AllCheckBoxes));

                // Unchecking one item reruns the flow, and the target list must keep the remaining
                // item.
                checkBoxListWithStaticInput.Uncheck("James");
                // Waits for the flow to refill the target list after the uncheck.
                checkBoxListPresent.WaitForCheckBoxes();
                result = checkBoxListPresent.HasCheckBoxes("Kelvin");
                FrameworkUnitTestAssertion.Assert(result, "'onChangeList' on 'CheckBoxList Data Flow Test Form' is not get populated correctly via DataFlow expected: 'Kelvin' getting:" + string.Join(",", checkBoxListPresent.AllCheckBoxes));

                // The startup list is read without a wait, since it was filled when the form
                // loaded.
                result = checkBoxListOnstart.HasCheckBoxes("hardy", "laurel");
                FrameworkUnitTestAssertion.Assert(result, "'startUp' on 'CheckBoxList Data Flow Test Form' is not get populated correctly via DataFlow run at startup expected: 'hardy,l auren' getting:" + string.Join(",", checkBoxListOnstart.AllCheckBoxes));

                // Starts the data flow that fills the raise-event list.
                raiseEventButton.Click();

                // Waits for the raise-event list to be filled after the click.
                checkBoxListOnraise.WaitForCheckBoxes();
                result = checkBoxListOnraise.HasCheckBoxes("hardy", "laurel");
                // The raise-event list is expected to get the same two items as the startup list.
                FrameworkUnitTestAssertion.Assert(result, "'raiseEvent' on 'CheckBoxList Data Flow Test Form' is not get populated correctly via DataFlow triggers on RaiseEvent button click expected: 'hardy,lauren' getting:" + string.Join(",", checkBoxListOnraise.AllCheckBoxes));

            });
        }

        /// <summary>
        /// Checks visibility and enabled state that are set at design time, by rules reacting to a
        /// selection, and by flow inputs.
        /// </summary>
        [Test]
        public void VisibilityTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // Opens the visibility test flow.
                RunFlowPage page = new RunFlowPage(driver, "627c12a8-ae81-11e7-b038-1c1b0ddcbb2c");

                #region comoment1
                // The list whose selection drives the visibility and enable rules.
                SilverSortableCheckBoxList checkBoxListWithStaticInput = page.GetComponentByID<SilverSortableCheckBoxList>("bb55deeb-7a5c-4bb2-ac03-c8caa4bf43b5");
                // List set to hidden at design time.
                SilverSortableCheckBoxList checkBoxListInitiallyHidden = page.GetComponentByID<SilverSortableCheckBoxList>("19bfd7f9-e9d5-4786-856e-ebeb30405a1a");
                // List shown by a rule once the first item is checked.
                SilverSortableCheckBoxList checkBoxListVisible = page.GetComponentByID<SilverSortableCheckBoxList>("f9c39929-17dc-4ce7-915a-71cafae7d6f0");
                // List hidden by a rule that runs at startup.
                SilverSortableCheckBoxList checkBoxListHidden = page.GetComponentByID<SilverSortableCheckBoxList>("5f68903a-9354-4973-ae4b-218bf2746f77");
                // List enabled by a rule once the first item is checked, despite its name.
                SilverSortableCheckBoxList sortableCheckBoxVisible = page.GetComponentByID<SilverSortableCheckBoxList>("2736d5f9-f5e2-4d2b-a3f4-77ebda298b8e");
                // List set to disabled at design time.
                SilverSortableCheckBoxList checkBoxListInitiallyDisabled = page.GetComponentByID<SilverSortableCheckBoxList>("1034b7bc-c9ef-4ba2-bbaf-06007b5ad790");
                // List disabled by a rule.
                SilverSortableCheckBoxList checkBoxListDisable = page.GetComponentByID<SilverSortableCheckBoxList>("1e5eaa4d-4677-4140-b5fe-1390767ec227");
                // List whose enabled state comes from a flow input.
                SilverSortableCheckBoxList checkBoxListEnableViaInput = page.GetComponentByID<SilverSortableCheckBoxList>("9399a136-edfd-4d19-965d-869657b3d4d6");
                // List whose hidden state comes from a flow input.
                SilverSortableCheckBoxList checkBoxListHiddenViaInput = page.GetComponentByID<SilverSortableCheckBoxList>("750f4ceb-1362-43fe-9196-ca6e69bf6815");
                // List whose disabled state comes from a flow input.
                SilverSortableCheckBoxList checkBoxListDisableViaInput = page.GetComponentByID<SilverSortableCheckBoxList>("60005cbf-27a0-4028-8d12-343b5c24c4f4");
                // List whose visible state comes from a flow input.
                SilverSortableCheckBoxList checkBoxListVisibleViaInput = page.GetComponentByID<SilverSortableCheckBoxList>("91c65d22-00a7-4759-b748-8239a83fe1cb");
                SilverButton raiseEventButton = page.GetComponentByID<SilverButton>("871dd76a-fe5f-4f72-aa79-10f438efed95");
                #endregion
                // Waits for the two driver items before they are checked.
                checkBoxListWithStaticInput.WaitForCheckBoxes();
                bool result = checkBoxListWithStaticInput.HasCheckBoxes("c#", "Jquery");
                FrameworkUnitTestAssertion.Assert(result, "static CheckBoxList is not loaded on 'CheckBoxList Visibility Test Form' expected:'c#,Jquery' getting:" + string.Join(",", checkBoxListWithStaticInput.AllCheckBoxes) + ".");
                // Design-time hidden and disabled settings are checked before any selection
                // changes.
                FrameworkUnitTestAssertion.Assert(!checkBoxListInitiallyHidden.IsVisible(), "Initially Visible false is not working on CheckBoxList form control.");
                FrameworkUnitTestAssertion.Assert(checkBoxListInitiallyDisabled.IsDisabled(), "Initially Enable as false is not working on CheckBoxList form control.");
                // The startup rule must already have hidden this list when the form opens.
                FrameworkUnitTestAssertion.Assert(!checkBoxListHidden.IsVisible(), "Fail: CheckBoxListHiddenViaRule does not gets hidden ny rule run at startup.");
                // Checking the first item fires the rules that show one list and enable another.
                checkBoxListWithStaticInput.Selected = new string[] { "c#" };
                checkBoxListVisible.WaitForCheckBoxes();
                // The WithWait variants give the rules up to five seconds to apply after the
                // change.
                FrameworkUnitTestAssertion.Assert(checkBoxListVisible.IsVisibleWithWait(TimeSpan.FromSeconds(5)), "Visible via rule is not working on CheckBoxList form control.'CheckBoxListVisibleViaRule' is expected to visible after selecting 'c#' from 'staticInputCheckBoxList'");
                // The rule-enabled list must become enabled after the selection.
                FrameworkUnitTestAssertion.Assert(sortableCheckBoxVisible.IsEnabledWithWait(TimeSpan.FromSeconds(5)), "Enable via rule is not working on CheckBoxList form control.'CheckBoxListEnableViaRule' is expected to get enable after selecting 'c#' from 'staticInputCheckBoxList'");
                // Unchecking reverses the rules: the shown list hides, the enabled list disables,
                // the rule-hidden list stays hidden and another list becomes disabled.
                checkBoxListWithStaticInput.Uncheck("c#");
                checkBoxListHidden.WaitForCheckBoxes();
                // Each reversed state is given up to five seconds to appear.
                FrameworkUnitTestAssertion.Assert(checkBoxListVisible.IsHiddenWithWait(TimeSpan.FromSeconds(5)), "Hidden via rule is not working on CheckBoxList form control.'CheckBoxListVisibleViaRule' is expected to hidden after un-selecting 'c#' from 'staticInputCheckBoxList'");
                FrameworkUnitTestAssertion.Assert(checkBoxListHidden.IsHiddenWithWait(TimeSpan.FromSeconds(5)), "Hidden via rule is not working on CheckBoxList form control.'CheckBoxListHiddenViaRule' is expected to hidden after un-selecting 'c#' from 'staticInputCheckBoxList'");
                FrameworkUnitTestAssertion.Assert(sortableCheckBoxVisible.IsDisabledWithWait(TimeSpan.FromSeconds(5)), "Disable via rule is not working on CheckBoxList form control.'CheckBoxListEnableViaRule' is expected to disable after un-selecting 'c#' from 'staticInputCheckBoxList'");
                FrameworkUnitTestAssertion.Assert(checkBoxListDisable.IsDisabledWithWait(TimeSpan.FromSeconds(5)), "Disable via rule is not working on CheckBoxList form control.'CheckBoxListDisableViaRule' is expected to disable after un-selecting 'c#' from 'staticInputCheckBoxList'");
                // These four lists depend only on flow inputs, so their state is fixed when the
                // form opens and is read without waiting.
                FrameworkUnitTestAssertion.Assert(!checkBoxListEnableViaInput.IsDisabled(), "Fail : Given true to its FlowInput then also sortableCheckBoxListEnableFromFlowData is disabled on form ");
                // Given a false visibility input, this list must stay hidden.
                FrameworkUnitTestAssertion.Assert(!checkBoxListHiddenViaInput.IsVisible(), "Fail : Given false to its FlowInput then also sortableCheckBoxListHiddenFromFlowData is displayed on form ");
                // Given a false enabled input, this list must be disabled.
                FrameworkUnitTestAssertion.Assert(checkBoxListDisableViaInput.IsDisabled(), "Fail : Given false to its FlowInput then also sortableCheckBoxListDisableFromFlowData is enabled on form ");
                // Given a true visibility input, this list must be visible.
                FrameworkUnitTestAssertion.Assert(checkBoxListVisibleViaInput.IsVisible(), "Fail : Given true to its FlowInput then also sortableCheckBoxListVisibleFromFlowData is not visible on form ");
            });
        }

        /// <summary>
        /// Checks label styling set through display attributes, styling from custom CSS, and the
        /// transparency and border settings on a second form.
        /// </summary>
        [Test]
        public void DisplayAttributesTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // Opens the display attributes flow.
                RunFlowPage pageDisplay = new RunFlowPage(driver, "627c12d9-ae81-11e7-b038-1c1b0ddcbb2c");

                // List styled through display attributes.
                SilverSortableCheckBoxList checkBoxListDisplayAttribsTest = pageDisplay.GetComponentByID<SilverSortableCheckBoxList>("5cd7e55a-fd21-462b-bdc2-6fbf35898b03");
                // List styled through custom CSS.
                SilverSortableCheckBoxList checkBoxListDisplayAttributes = pageDisplay.GetComponentByID<SilverSortableCheckBoxList>("93c14c39-b9e0-4481-8a4d-645ccafd7e35");
                // Button that moves to the form testing the transparency and border settings.
                SilverButton raiseEventButton = pageDisplay.GetComponentByID<SilverButton>("2b39f25f-075f-4faf-88a8-dbe6969d4c89");

                // Waits for the five items before any style is read.
                checkBoxListDisplayAttribsTest.WaitForCheckBoxes();
                bool result = checkBoxListDisplayAttribsTest.HasCheckBoxes("Apple", "Samsung", "Sony", "LG", "OnePlus");
                // The failure message lists the labels actually rendered.
                FrameworkUnitTestAssertion.Assert(result, "CheckBoxList with custom display attributes is not loaded on 'CheckBoxList Display Attributes Test Form' expected:'Apple,Samsung,Sony,LG,OnePlus' getting:" + string.Join(",", checkBoxListDisplayAttribsTest.AllCheckBoxes) + ".");

                // styling tests.
                FrameworkUnitTestAssertion.Assert(checkBoxListDisplayAttribsTest.HasFontFamily("times new roman"), "custom font-family is not working on CheckBoxList.");

                // Label styles set through display attributes are checked one at a time: size,
                // italic style, color, bold weight of 700 and underline.
                checkBoxListDisplayAttribsTest.AssertCheckboxListItemLabelStyle("font-size", "20px", "custom font-size is not working on CheckBoxList");
                checkBoxListDisplayAttribsTest.AssertCheckboxListItemLabelStyle("font-style", "italic", "custom font-style is not working on CheckBoxList");
                checkBoxListDisplayAttribsTest.AssertCheckboxListItemLabelStyle("color", "rgba(110, 170, 46, 1)", "custom color is not working on CheckBoxList");
                checkBoxListDisplayAttribsTest.AssertCheckboxListItemLabelStyle("font-weight", "700", "custom font-weight is not working on CheckBoxList");
                checkBoxListDisplayAttribsTest.AssertCheckboxListItemLabelStyle("text-decoration", "underline", "custom text-decoration is not working on CheckBoxList");

                // Custom CSS is checked on three parts of the control: the container background,
                // the color and size of the label span, and the item's top border.
                checkBoxListDisplayAttributes.AssertCheckboxListStyle("background-color", "rgba(0, 128, 0, 1)", "style via custom css is not working on CheckBoxList form control");
                // Label span color and size from the custom CSS.
                checkBoxListDisplayAttributes.AssertCheckBoxListItemLabelSpanStyle("color", "rgba(255, 0, 0, 1)", "style via custom css is not working on CheckBoxList label");
                checkBoxListDisplayAttributes.AssertCheckBoxListItemLabelSpanStyle("font-size", "25px", "style via custom css is not working on CheckBoxList label");

                // Top border width, color and style on each item from the custom CSS.
                checkBoxListDisplayAttributes.AssertCheckboxListItemStyle("border-top-width", "1px", "style via custom css is not working on CheckBoxList label");
                checkBoxListDisplayAttributes.AssertCheckboxListItemStyle("border-top-color", "rgba(255, 255, 0, 1)", "style via custom css is not working on CheckBoxList label");
                checkBoxListDisplayAttributes.AssertCheckboxListItemStyle("border-top-style", "solid", "style via custom css is not working on CheckBoxList label");

                // check isTransparent as True and NoBorder as False.
                raiseEventButton.Click();
                // The raise-event click moves to the next form, and this wait must finish before
                // its lists are looked up.
                pageDisplay.WaitForFormSubmit();
                // List used for the first set of transparency and border checks.
                var cbListTransparent = pageDisplay.GetComponentByID<SilverSortableCheckBoxList>("a3f9c8a5-a413-456f-b996-37b5a595b95d");
                // List used for the second set of transparency and border checks.
                var cbListBorder = pageDisplay.GetComponentByID<SilverSortableCheckBoxList>("5402bb39-9f7f-4ef1-acee-d2f69468300b");
                SilverButton raiseEventButtonOnNextRun = pageDisplay.GetComponentByID<SilverButton>("f6f62d29-d91a-438a-8714-2dccb33a42a3");

                // Waits for the items before the container styles are read.
                cbListTransparent.WaitForCheckBoxes();
                // The control held in cbListTransparent is expected to be opaque white with a zero
                // border width.
                cbListTransparent.AssertCheckboxListStyle("background-color", "rgba(255, 255, 255, 1)", "Is Transparent as false property not working. CheckBoxList container background color does not match");
                cbListTransparent.AssertCheckboxListStyle("border-width", "0px", "No Border as true property not working. CheckBoxList container border width does not match");
                // The control held in cbListBorder is expected to be fully transparent, with alpha
                // 0, and to have a two-pixel border.
                cbListBorder.AssertCheckboxListStyle("background-color", "rgba(255, 255, 255, 0)", "Is Transparent as true property not working. CheckBoxList container background color does not match");
                cbListBorder.AssertCheckboxListStyle("border-width", "2px", "Border as true property not working. CheckBoxList container border width does not match");
            });
        }

        /// <summary>
        /// Checks the search box on two lists, checking an item through the search, and a value
        /// that reaches another flow run page.
        /// </summary>
        [Test]
        public void SearchBoxTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // The flow and component ids here come from the named constant classes instead of
                // literals.
                RunFlowPage page = new RunFlowPage(driver, RunFlowPageParam.SilverSortableCheckBoxListTest13);

                // First list with a search box.
                SilverSortableCheckBoxList checkBoxListSearchBox = page.GetComponentByID<SilverSortableCheckBoxList>(CheckBoxListFormParam.CheckboxListSearchBox);
                // Second list with a search box.
                SilverSortableCheckBoxList checkBoxListSearchBox1 = page.GetComponentByID<SilverSortableCheckBoxList>(CheckBoxListFormParam.CheckBoxListSearchbox1);
                // Label whose text is read at the end of the test.
                SilverLabel label = page.GetComponentByID<SilverLabel>(CheckboxFormParam.Label);

                checkBoxListSearchBox.WaitForCheckBoxes();
                // The search box must be rendered before the searches run.
                FrameworkUnitTestAssertion.Assert(checkBoxListSearchBox.SearchBoxPresent(), "search box not present!!");
                // The search list must hold its items before anything is searched.
                FrameworkUnitTestAssertion.Assert(checkBoxListSearchBox.HasCheckBoxes("MI", "Nokia"), "items are not loaded!!");
                // SearchTextInSearchBox returns whether the search worked, and that result feeds
                // the assertion.
                FrameworkUnitTestAssertion.Assert(checkBoxListSearchBox.SearchTextInSearchBox("lg"), "search not working");

                // The box is cleared between searches so the second term is not added to the
                // first.
                checkBoxListSearchBox.ResetTextInSearchBox();
                // A single-letter search must also succeed.
                FrameworkUnitTestAssertion.Assert(checkBoxListSearchBox.SearchTextInSearchBox("M"), "search not working");

                // Checks an item while the search is applied, and the next call confirms it is
                // checked.
                checkBoxListSearchBox.CheckCheckBox();
                FrameworkUnitTestAssertion.Assert(checkBoxListSearchBox.IsCheckBoxChecked(), "checkbox is not selected");


                // Runs the same load and search checks on the second search list.
                checkBoxListSearchBox1.WaitForCheckBoxes();
                FrameworkUnitTestAssertion.Assert(checkBoxListSearchBox1.HasCheckBoxes("MI", "Nokia"), "items are not loaded!!");
                FrameworkUnitTestAssertion.Assert(checkBoxListSearchBox1.SearchTextInSearchBox("lg"), "search not working");

                // Moves focus away from the search box before the browser is sent elsewhere.
                checkBoxListSearchBox.LoseFocus();
                // Sends the driver straight to another flow run address through page.driver,
                // instead of going through a control on the form.
                page.driver.Url = "http://testserver.example:8010/Decisions/Run/627c1252-cfcd-9e60-d7a0-1c1b0ddcbb2c/";
                // After the navigation, the searched item is expected to be in the list.
                FrameworkUnitTestAssertion.Assert(checkBoxListSearchBox.IsPresentInList(checkBoxListSearchBox, "LG"), "search not getting populated in sortablecheckboxlist");
                // The label must show the exact text "Entered age : 25".
                FrameworkUnitTestAssertion.Assert((label.GetText() == "Entered age : 25"), "input not taken");
            });
        }

        /// <summary>
        /// Checks the keyboard triggers on a list: go to a control, run a data flow, run validation
        /// and trigger an action.
        /// </summary>
        [Test]
        public void KeyTriggersTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // Opens the key trigger flow.
                RunFlowPage page = new RunFlowPage(driver, "627c12c2-ae81-11e7-b038-1c1b0ddcbb2c");

                // List whose key triggers are tested.
                SilverSortableCheckBoxList checkBoxListWithKeyTrigger = page.GetComponentByID<SilverSortableCheckBoxList>("65298cec-f172-4e46-b551-68373227425a");
                // List filled and validated by the key triggers.
                SilverSortableCheckBoxList checkBoxListFruits = page.GetComponentByID<SilverSortableCheckBoxList>("8e063572-c89b-465e-9da1-d224232ac7c8");
                // Button that the go-to trigger is expected to focus.
                SilverButton gotoButton = page.GetComponentByID<SilverButton>("2dc2fe66-693d-4d0a-92e6-c7197558597f");

                // DataName is set on both page models before their required-validation checks at
                // the end of the test.
                checkBoxListWithKeyTrigger.DataName = "selected CheckBoxList with key triggers";
                checkBoxListFruits.DataName = "selected Flow: selected phone";
                checkBoxListWithKeyTrigger.WaitForCheckBoxes();
                // The two items, of which index 0 gets focus before every key press.
                string[] checkBoxDatas = { "Apple", "Mango" };
                // One time All check box data check here, because it is not required in other test cases.
                bool result = checkBoxListWithKeyTrigger.HasCheckBoxes(checkBoxDatas);
                // The failure message prints every label actually rendered.
                FrameworkUnitTestAssertion.Assert(result, "CheckBoxList with Key triggers is not loaded on 'CheckBoxList key Triggers test Form' expected:'Apple,Mango' getting:" + string.Join(",", checkBoxListWithKeyTrigger.AllCheckBoxes) + ".");

                // Focus must be on an item for a key trigger to fire. It is set again before each
                // key because a trigger such as the go-to one moves focus away.
                checkBoxListWithKeyTrigger.SetFocus(checkBoxDatas[0]);
                // The D key fires the go-to trigger, and the button must end up as the active
                // element.
                checkBoxListWithKeyTrigger.SendKey("D");
                FrameworkUnitTestAssertion.Assert(gotoButton.IsActive(), "GoToControl trigger is not working on CheckBoxList form control expected focused element:'button'");

                // Focus returns to the first item before the next key.
                checkBoxListWithKeyTrigger.SetFocus(checkBoxDatas[0]);
                // The C key runs the data flow that fills the fruits list.
                checkBoxListWithKeyTrigger.SendKey("C");
                // Waits for the fruits list to be filled by the data flow.
                checkBoxListFruits.WaitForCheckBoxes();
                // Both items must appear in the fruits list after the flow.
                result = checkBoxListFruits.HasCheckBoxes("Apple", "Mango");
                FrameworkUnitTestAssertion.Assert(result, "RunDataFlow key trigger is not working on CheckBoxList expected data from DataFlow is:'Apple,Mango' getting:'" + string.Join(",", checkBoxListFruits.AllCheckBoxes) + "'.");

                // Focus returns to the first item before the next key.
                checkBoxListWithKeyTrigger.SetFocus(checkBoxDatas[0]);
                checkBoxListWithKeyTrigger.SendKey("I");
                result = checkBoxListWithKeyTrigger.HasValidationWithMessage("Validation Rule Broken");
                FrameworkUnitTestAssertion.Assert(result, "RunValidation key trigger is not working on CheckBoxList, a Fatal validation is expected on 'CheckBoxListWithKeyTriggers' on 'CheckBoxList key Triggers test Form' but no validation found.");

                // Focus returns to the first item before the last key.
                checkBoxListWithKeyTrigger.SetFocus(checkBoxDatas[0]);
                // The E key fires the trigger action, after which both lists must show required
                // validation.
                checkBoxListWithKeyTrigger.SendKey("E");
                // Waits for validation to appear on the fruits list before either list is checked.
                checkBoxListFruits.WaitForValidation();
                FrameworkUnitTestAssertion.Assert(checkBoxListWithKeyTrigger.HasRequiredValidation(), "TriggerAction key trigger is not working on CheckBoxList, a required validation is expected on 'CheckBoxListWithKeyTriggers'  on 'CheckBoxList key Triggers test Form' but no validation found.");
                FrameworkUnitTestAssertion.Assert(checkBoxListFruits.HasRequiredValidation(), "TriggerAction key trigger is not working on CheckBoxList, a required validation is expected on 'fruitsCheckBoxList' on 'CheckBoxList key Triggers test Form' but no validation found.");
            });
        }

        /// <summary>
        /// Checks an outcome rule fired by a selection change and one run on a value change that
        /// submits the form.
        /// </summary>
        [Test]
        public void OutcomeRuleTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // Opens the outcome rule flow.
                RunFlowPage page = new RunFlowPage(driver, "627c1256-ae81-11e7-b038-1c1b0ddcbb2c");

                // List whose selection change fires the first outcome rule.
                SilverSortableCheckBoxList checkBoxListWithOutcomeRule = page.GetComponentByID<SilverSortableCheckBoxList>("18311698-5e19-459a-a4a7-fdee583e4596");
                // List whose value change runs the second outcome rule.
                SilverSortableCheckBoxList checkBoxListWithOutcomeValidation = page.GetComponentByID<SilverSortableCheckBoxList>("8ec1f6c1-7e1a-4234-ab4d-4b8a2ea1a973");

                // DataName is set before the required-validation check on the second list.
                checkBoxListWithOutcomeValidation.DataName = "Selected CheckBoxList with Outcome Rule Run on Value Changed";
                // Waits for the two car items before they are checked.
                checkBoxListWithOutcomeRule.WaitForCheckBoxes();
                string[] carsData = { "BMW", "Audi" };
                // Both car items must be present before the rule is exercised.
                bool result = checkBoxListWithOutcomeRule.HasCheckBoxes(carsData);
                FrameworkUnitTestAssertion.Assert(result, "CheckBoxList with outcome rule is not loaded on 'checkBoxListWithOutcomeRuleTriggerOnSelectionChanged' expected:'BMW,Audi' getting:" + string.Join(",", checkBoxListWithOutcomeRule.AllCheckBoxes) + ".");

                // Checking the first car fires the outcome rule on selection change, and the
                // second list must then show required validation.
                checkBoxListWithOutcomeRule.Selected = new string[] { "BMW" };
                FrameworkUnitTestAssertion.Assert(checkBoxListWithOutcomeValidation.HasRequiredValidation(), "Fail: 'Outcome rule trigger on selection changed', required validation is not shown on checkBoxListWithOutcomeRuleRunOnValueChanged.");
                // Checking two items on the second list satisfies it, and its outcome rule then
                // runs on the value change and submits the form.
                checkBoxListWithOutcomeValidation.Selected = new string[] { "Mumbai", "BMW" };

                // Waits for the form the outcome rule moves to.
                page.WaitForFormSubmit();
                // A list on that form must contain both values checked on the second list.
                FrameworkUnitTestAssertion.Assert(page.GetComponentByID<SilverList>("21e708ec-201d-49ea-816c-944c1a055249").IsInList(new string[] { "Mumbai", "BMW" }), "Fail: Outcome Rule Run on Value Changed', list does not have selected item of checkBoxListWithOutcomeRuleRunOnValueChanged.");
            });
        }

        /// <summary>
        /// Chains a visibility rule, a data flow, an outcome rule and a validation rule, each
        /// started by the step before it.
        /// </summary>
        [Test]
        public void ComplexTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // Opens the complex test flow.
                RunFlowPage page = new RunFlowPage(driver, "627c1253-ae81-11e7-b038-1c1b0ddcbb2c");

                // List whose items start the chain.
                SilverSortableCheckBoxList checkBoxListWithOutcomeDataFlowVisible = page.GetComponentByID<SilverSortableCheckBoxList>("6b8d619d-0f21-4967-a8c3-85e639cc70c5");
                // List that is hidden until a rule shows it.
                SilverSortableCheckBoxList checkBoxListHiddenWithDataFow = page.GetComponentByID<SilverSortableCheckBoxList>("708fa2a2-03b3-4ada-b2b1-90680c2d667d");
                // List that receives the outcome rule's required validation and the validation
                // rule.
                SilverSortableCheckBoxList checkBoxListDataFlowTest = page.GetComponentByID<SilverSortableCheckBoxList>("dbac9212-c5fb-4ba8-9eec-d0ce934d6e09");
                // List filled by the data flow.
                SilverSortableCheckBoxList CheckBoxListComplex = page.GetComponentByID<SilverSortableCheckBoxList>("7da99677-59da-470e-8c54-4cd1649e9de6");
                // Button found on the form but not clicked in this test.
                SilverButton raiseEventButton = page.GetComponentByID<SilverButton>("178502bf-cf36-491b-af2f-4cc7e2b59ed1");

                // Waits for the three items that start the chain.
                checkBoxListWithOutcomeDataFlowVisible.WaitForCheckBoxes();
                // The three items that drive, in turn, visibility, data flow and the outcome rule.
                string[] checkBoxDatas = { "Show CheckBoxList", "Hide CheckBoxList", "Trigger OutcomeRule" };
                bool result = checkBoxListWithOutcomeDataFlowVisible.HasCheckBoxes(checkBoxDatas);
                // The failure message prints both the expected and the actual labels.
                FrameworkUnitTestAssertion.Assert(result, "CheckBoxList with Static string input is not loaded on 'ComplexTest Form' expected:'" + string.Join(",", checkBoxDatas) + "' getting:" + string.Join(",", checkBoxListWithOutcomeDataFlowVisible.AllCheckBoxes) + ".");

                // Checking the first item must show the hidden list, which is then waited for and
                // read.
                checkBoxListWithOutcomeDataFlowVisible.Selected = new string[] { "Show CheckBoxList" };
                // Waits for the shown list to render its items.
                checkBoxListHiddenWithDataFow.WaitForCheckBoxes();
                // The list hidden until now must be visible.
                FrameworkUnitTestAssertion.Assert(checkBoxListHiddenWithDataFow.IsVisible(), "Visibility rule is not working correctly on CheckBoxList form control.");

                // The list that was just shown must hold its single item.
                result = checkBoxListHiddenWithDataFow.HasCheckBoxes("Trigger DataFlow");
                FrameworkUnitTestAssertion.Assert(result, "Visibility rule is not working correctly on CheckBoxList form control. Expected checkBox: 'Trigger DataFlow', getting:" + string.Join(",", checkBoxListHiddenWithDataFow.AllCheckBoxes));
                // Checking that item starts the data flow that fills the complex list with three
                // cars.
                checkBoxListHiddenWithDataFow.Selected = new string[] { "Trigger DataFlow" };
                // Waits for the data flow to fill the list.
                CheckBoxListComplex.WaitForCheckBoxes();
                // All three car items must be present.
                result = CheckBoxListComplex.HasCheckBoxes("BMW", "Audi", "Ferrari");
                FrameworkUnitTestAssertion.Assert(result, "DataFlow is not after Visibility rule get triggered on CheckBoxList form control. Expected checkBox: 'BMW, Audi, Ferrari', getting:" + string.Join(", ", CheckBoxListComplex.AllCheckBoxes));

                // Checking the first car fires the outcome rule, which raises required validation
                // on the data-flow-test list.
                CheckBoxListComplex.Selected = new string[] { "BMW" };
                // DataName is set before the required-validation check.
                checkBoxListDataFlowTest.DataName = "selected CheckBoxList with Validation Rule";
                // The outcome rule must have raised required validation on this list.
                FrameworkUnitTestAssertion.Assert(checkBoxListDataFlowTest.HasRequiredValidation(), "Outcome Rule is not working on CheckBoxList after running Visibility rule and DataFlow on it.");

                // Checking an item must clear every issue on that list at once, read with a zero
                // span.
                checkBoxListDataFlowTest.Selected = new string[] { "Apple" };
                FrameworkUnitTestAssertion.Assert(checkBoxListDataFlowTest.GetAllIssues(TimeSpan.FromSeconds(0)).Length == 0, string.Format("Validation Rule is not working on CheckBoxList after running Visibility rule, DataFlow and Outcome rule on it." + "expected issues:'0', getting:'{0}'", checkBoxListDataFlowTest.GetAllIssues().Length));
                // Unchecking the item must bring back the validation rule message that asks for
                // the car value.
                checkBoxListDataFlowTest.Uncheck("Apple");
                FrameworkUnitTestAssertion.Assert(checkBoxListDataFlowTest.HasValidationWithMessage("CheckList values must contains BMW"), "Validation Rule is not working on CheckBoxList after running Visibility rule, DataFlow and Outcome rule on it.");
            });
        }

        /// <summary>
        /// Checks keyboard tab order across the three lists and the submit button on the same form
        /// that BasicTest uses.
        /// </summary>
        [Test]
        public void TabbingTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // Two values checked before tabbing starts.
                string[] duplicateTestValue = new string[] { "Apple", "Nokia" };
                // Opens the same flow as BasicTest and looks up the same component ids.
                RunFlowPage page = new RunFlowPage(driver, "627c128a-ae81-11e7-b038-1c1b0ddcbb2c");

                // Main list, which starts with two default selections.
                SilverSortableCheckBoxList checkBoxList = page.GetComponentByID<SilverSortableCheckBoxList>("0e10bd76-0c58-4dd4-a9de-23d57b972245");
                // Static-input list.
                SilverSortableCheckBoxList checkBoxList2 = page.GetComponentByID<SilverSortableCheckBoxList>("39ad61b4-ef07-45e1-88d9-898bc17b0279");
                // Custom-entity list.
                SilverSortableCheckBoxList checkBoxList3 = page.GetComponentByID<SilverSortableCheckBoxList>("d8b0c7e3-c7b7-47ef-9432-2cc8fcf42ce5");
                // Submit button, the last stop in the tab cycle before it wraps.
                SilverButton submitButton = page.GetComponentByID<SilverButton>("66dace2d-b40f-4738-b6d6-dc5cfb20fa89");

                // All three lists must be loaded before tabbing starts.
                FrameworkUnitTestAssertion.Assert(checkBoxList.IsLoaded, "Fail: Control as checkBoxList is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(checkBoxList2.IsLoaded, "Fail: Control as carsCheckBoxList is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(checkBoxList3.IsLoaded, "Fail: Control as customTypeCheckBoxList is not loaded on the form");

                // Waits for the main list's items before its default selection is read.
                checkBoxList.WaitForCheckBoxes();

                // Confirms the two defaults before the selection changes.
                FrameworkUnitTestAssertion.Assert(checkBoxList.HasSelectedCheckBoxes("LG", "MI"), "Default selected is not working on CheckBoxList Expected selected: 'LG,MI' received:" + string.Join(",", checkBoxList.Selected));

                // Changes the selection before tabbing; the focus order checked below must not
                // depend on it.
                checkBoxList.Selected = duplicateTestValue;
                // Tabout moves focus forward from the control. The expected order is main list,
                // custom-entity list, static-input list, submit button, then back to the main
                // list, which is not the order the lists are looked up above.
                checkBoxList.Tabout();

                // Each step asserts both that the left control lost focus and that the next
                // control gained it.
                FrameworkUnitTestAssertion.Assert(!checkBoxList.IsActive(), "Fail: checkBoxList control still have focus on it even after tabout from it.");
                FrameworkUnitTestAssertion.Assert(checkBoxList3.IsActive(), "Fail: customTypeCheckBoxList does not get focused.");

                // Tabbing from the custom-entity list must land on the static-input list.
                checkBoxList3.Tabout();
                FrameworkUnitTestAssertion.Assert(!checkBoxList3.IsActive(), "Fail: customTypeCheckBoxList control still have focus on it even after tabout from it.");
                FrameworkUnitTestAssertion.Assert(checkBoxList2.IsActive(), "Fail: carsCheckBoxList does not get focused.");

                // Tabbing from the static-input list must land on the submit button.
                checkBoxList2.Tabout();
                FrameworkUnitTestAssertion.Assert(!checkBoxList2.IsActive(), "Fail: carsCheckBoxList control still have focus on it even after tabout from it.");
                FrameworkUnitTestAssertion.Assert(submitButton.IsActive(), "Fail: submitButton does not get focused.");

                // Tabbing from the submit button wraps focus back around to the main list.
                submitButton.Tabout();
                FrameworkUnitTestAssertion.Assert(!submitButton.IsActive(), "Fail: submitButton control still have focus on it even after tabout from it.");
                FrameworkUnitTestAssertion.Assert(checkBoxList.IsActive(), "Fail: checkBoxList does not get focused.");
            });
        }
    }
}
