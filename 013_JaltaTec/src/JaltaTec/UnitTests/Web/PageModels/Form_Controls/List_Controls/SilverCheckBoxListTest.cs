/*
 * Drives a form-based web application through a browser driver and checks how a check box list
 * control loads items, keeps selections, shows validation, reacts to data flows and rules, renders
 * styles and handles keys and tab order. Each test hands a lambda to WebTestRunner.RunTest, opens
 * a flow page through RunFlow, looks up controls by ID and then asserts on them through
 * FrameworkUnitTestAssertion. The order of calls matters throughout: a list is waited on with
 * WaitForCheckBoxes before its items are read, a submit click is followed by WaitUntilSpinnerGone
 * before controls on the next form are looked up, and a list's Validation, Name and DataName are
 * set before any validation helper is asked about it. RunFlow and ValidationProvider are the only
 * virtual members besides TabbingTest, so a derived fixture can swap the page type or validation
 * provider and rerun every test unchanged.
 */
using JaltaTec.UnitTests;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Validation;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using System.Linq;


namespace JaltaTec.UnitTests.Web.PageModels.Form_Controls.List_Controls
{
    /// <summary>
    /// The category attribute files the fixture under "Form Controls" / "Form List Controls", and
    /// TestFixture makes NUnit run every [Test] method below; the class derives from BaseUnitTest
    /// and declares no fields, so every test builds its own page and controls inside its lambda.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form List Controls")]
    [TestFixture]
    public class SilverCheckBoxListTest : BaseUnitTest
    {
        /// <summary>
        /// Every test obtains its page from here, passing the driver it receives from
        /// WebTestRunner.RunTest and a flow ID string; the result is typed as BasePage, so tests
        /// only use members reachable from that type.
        /// </summary>
        protected virtual BasePage RunFlow(OpenQA.Selenium.Remote.RemoteWebDriver driver, string id)
        {
            // A new RunFlowPage is built on each call, so two calls in one test would produce two
            // separate page objects over the same driver.
            return new RunFlowPage(driver, id);
        }

        /// <summary>
        /// The getter returns a factory rather than a provider: each test calls it with the
        /// parameters produced by a control's InitializeValidationParam and stores the result in
        /// that control's Validation property.
        /// </summary>
        protected virtual System.Func<ValidationParameters, IValidationProvider> ValidationProvider
        {
            // Every call of the returned lambda creates a fresh ValidationProvider, so no
            // validation state is shared between controls or between tests.
            get { return validationParam => new ValidationProvider(validationParam); }
        }
        
        /// <summary>
        /// Checks loading, the help message, default selection, flow-filled and custom-typed items,
        /// then submits and expects the next form to list exactly the two phone labels chosen here;
        /// selecting BMW and 12 on the other lists is part of the submitted state, but only the
        /// phone labels are asserted afterwards.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // RunTest supplies the driver that RunFlow needs; everything in the test runs inside
            // this lambda.
            WebTestRunner.RunTest(driver =>
            {
                // The label mixes quotes, backslashes, braces, brackets and other punctuation; the
                // same constant is used to find the item, to select it and to look for it after
                // submit, so any change in how the control escapes or renders text makes either
                // HasCheckBoxes or the final Contains fail.
                const string appleCheckBox = "Apple \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                // This array is both the selection made before submitting and the expected content
                // afterwards; its length of 2 is what the count assertion after submit compares
                // against.
                var selectedCheckBoxes = new[] { appleCheckBox, "LG"};

                // Arrange
                var runFlowPage = RunFlow(driver, "d422bb4a-9dd4-11e7-9c02-902b34cd2d01");
                // The three lists and the button are fetched before anything is waited on; only
                // the phone list is waited on, so the other lists are read later on the assumption
                // that they have loaded by then.
                var phoneBrandsCheckBoxList = runFlowPage.GetComponentByID<SilverCheckBoxList>("b338f846-c1d1-4c96-ad9c-a279ea64f5a8");
                var carsCheckBoxList = runFlowPage.GetComponentByID<SilverCheckBoxList>("98972117-691c-4dab-a08d-690cdee2788a");
                var customTypeCheckBoxList = runFlowPage.GetComponentByID<SilverCheckBoxList>("b0c1180c-20b2-4775-a5db-311d69846534");
                // The button is clicked once, after all selections are set, which moves the page
                // on to the form holding the result list.
                var submitButton = runFlowPage.GetComponentByID<SilverButton>("66dace2d-b40f-4738-b6d6-dc5cfb20fa89");


                // Making sure that the check boxes are loaded properly
                phoneBrandsCheckBoxList.WaitForCheckBoxes();
                // Called after WaitForCheckBoxes so the items are rendered; all six labels,
                // including the special-character one, must be present.
                var hasStaticBrands = phoneBrandsCheckBoxList.HasCheckBoxes(new[] {
                    appleCheckBox, 
                    "LG", 
                    "MI", 
                    "Samsung", 
                    "OnePlus", 
                    "Nokia" });
                // The failure text names the form and list so a failing run points straight at
                // which control did not load.
                FrameworkUnitTestAssertion.Assert(hasStaticBrands, "'Phone Brands CheckBoxList' is not loaded on 'CheckBox List Basic Test Form'");
                // HelpMessage is compared with the shared WebTestConstants.HelpMessage value; the
                // failure text includes both strings to show the difference.
                FrameworkUnitTestAssertion.Assert(phoneBrandsCheckBoxList.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{phoneBrandsCheckBoxList.HelpMessage}'");
                // LG and MI are expected checked on load, before the test touches the list.
                var hasDefaultSelected = phoneBrandsCheckBoxList.HasSelectedCheckBoxes(new[] { "LG", "MI" });
                // After this check LG and MI are unchecked; the Selected setter adds to the
                // current selection rather than replacing it, as DataFlowTest expects when setting
                // Nissan on a list holding Ford and Tesla yields three, so without the uncheck MI
                // would still be checked at submit and the count assertion after submit would no
                // longer see 2.
                FrameworkUnitTestAssertion.Assert(hasDefaultSelected, "Default selected is not working on CheckBoxList Expected selected: 'LG,MI' received:" + string.Join(",", phoneBrandsCheckBoxList.Selected));
                
                // edit default selected
                phoneBrandsCheckBoxList.Uncheck(new[] { "LG", "MI" });

                // The car items come from the flow rather than from static input; only BMW and
                // Audi are looked for.
                var carsLoaded = carsCheckBoxList.HasCheckBoxes(new[] {
                    "BMW",
                    "Audi"});
                // On failure the message shows every label actually present, joined with commas.
                FrameworkUnitTestAssertion.Assert(carsLoaded, "Select Value [From Flow] is not working on CheckBoxList expected: 'BMW, Audi' received:'" + string.Join(",", carsCheckBoxList.AllCheckBoxes) + "'");
                // Assigning Selected checks the given item; BMW is chosen here so the cars list
                // also carries a selection into the submit.
                carsCheckBoxList.Selected = new[]{"BMW"};

                // Custom type CheckBoxList
                var hasCustomData = customTypeCheckBoxList.HasCheckBoxes(new[]{"12", "34"});
                // The custom entity list shows 12 and 34 as its item labels.
                FrameworkUnitTestAssertion.Assert(hasCustomData, "Custom entities is not working on CheckBoxList expected: '12, 34' received:'" + string.Join(",", customTypeCheckBoxList.AllCheckBoxes) + "'");
                // Only 12 is checked before submitting.
                customTypeCheckBoxList.Selected = new[] {"12"};

                // Settings 
                phoneBrandsCheckBoxList.Selected = selectedCheckBoxes;

                // Just before this, the phone list receives the Apple label and LG; the click then
                // submits every selection made so far.
                submitButton.Click();
                // Waiting for the spinner to go keeps the next lookup from running against the old
                // form while the submit is still processing.
                runFlowPage.WaitUntilSpinnerGone();

                // This list lives on the form shown after submit and is fetched only now, once the
                // spinner is gone.
                var checkBoxListAfterSubmit= runFlowPage.GetComponentByID<SilverCheckBoxList>("1d745241-2fcf-4ffb-8950-478e33ddb499");
                // Items are waited for before AllCheckBoxes is read so the array is not taken from
                // a half-rendered list.
                checkBoxListAfterSubmit.WaitForCheckBoxes();

                // The result list is read through AllCheckBoxes, not Selected, because the next
                // form shows the submitted values as its items.
                var selectedList = checkBoxListAfterSubmit.AllCheckBoxes;
                // With 2 selected labels submitted, the result list must hold exactly 2 items; a
                // third item, such as MI left checked, fails here.
                FrameworkUnitTestAssertion.Assert(selectedList.Length == selectedCheckBoxes.Length, $"checkBoxListAfterSubmit Expected '{selectedCheckBoxes.Length}' received {selectedList.Length}");
                // Linq Contains on the array checks both labels by exact match; together with the
                // length check this proves the two sets match regardless of order.
                FrameworkUnitTestAssertion.Assert(selectedList.Contains(appleCheckBox) && selectedList.Contains("LG"),
                    $"checkBoxListAfterSubmit Expected names are '{appleCheckBox},LG' received " + string.Join(",", selectedList));
            });
        }

        /// <summary>
        /// Sets up six lists with their own validation providers, submits once to see an overridden
        /// required message, clears it, submits again and then walks the remaining lists through
        /// the same cycle: required validation shown, rule message shown, rule satisfied with no
        /// validations left, rule broken again with the message back.
        /// </summary>
        [Test]
        public void ValidationTest()
        {
            // All lookups, submits and assertions below share the one driver given to this lambda.
            WebTestRunner.RunTest(driver =>
            {
                //Arrange
                var runFlowPage = RunFlow(driver, "ecc08906-9ea5-11e7-9c02-902b34cd2d01");

                // Each list gets its Validation and Name right after lookup, before any
                // Has*Validation call uses them.
                var checkBoxListStyled = runFlowPage.GetComponentByID<SilverCheckBoxList>("cbfc701a-8d07-47bd-a3d2-e04b37495e29");
                // InitializeValidationParam builds the parameters from the control itself, and the
                // factory wraps them in a new provider that belongs to this list only.
                checkBoxListStyled.Validation = ValidationProvider(checkBoxListStyled.InitializeValidationParam());
                // Name is passed as the last argument to HasValidationWithMessage and
                // HasRequiredValidation for this list, so it must match what those helpers look
                // for.
                checkBoxListStyled.Name = "CheckBoxList With Custom Validation Style";

                var checkBoxListValidationOutlineAndUnderline = runFlowPage.GetComponentByID<SilverCheckBoxList>("d1d79c28-9233-4fe6-a8dc-c8f06218ae23");
                checkBoxListValidationOutlineAndUnderline.Validation = ValidationProvider(checkBoxListValidationOutlineAndUnderline.InitializeValidationParam());
                checkBoxListValidationOutlineAndUnderline.Name = "CheckBoxList With Validation-outline Underline";

                var checkBoxListWithValidationRule = runFlowPage.GetComponentByID<SilverCheckBoxList>("db22250b-0e82-4e8f-b9f5-35374b999448");
                checkBoxListWithValidationRule.Validation = ValidationProvider(checkBoxListWithValidationRule.InitializeValidationParam());
                checkBoxListWithValidationRule.Name = "CheckBoxList With validation rule";

                var checkBoxListWithValidationRuleAsWarning = runFlowPage.GetComponentByID<SilverCheckBoxList>("603c01ef-3af6-4cfc-a36c-af39d3f5bdf9");
                checkBoxListWithValidationRuleAsWarning.Validation = ValidationProvider(checkBoxListWithValidationRuleAsWarning.InitializeValidationParam());
                checkBoxListWithValidationRuleAsWarning.Name =  "CheckBoxList with warning validation rule ";

                var checkBoxListWithValidationViaFlow = runFlowPage.GetComponentByID<SilverCheckBoxList>("39b9c99b-bf69-4956-906d-4f15deae4856");
                checkBoxListWithValidationViaFlow.Validation = ValidationProvider(checkBoxListWithValidationViaFlow.InitializeValidationParam());
                checkBoxListWithValidationViaFlow.Name = "CheckBoxList with validation via flow";

                var checkBoxListWithOverrideRequiredMessage = runFlowPage.GetComponentByID<SilverCheckBoxList>("84ae6304-400a-471d-95c7-8b551fcf4686");
                checkBoxListWithOverrideRequiredMessage.Validation = ValidationProvider(checkBoxListWithOverrideRequiredMessage.InitializeValidationParam());
                checkBoxListWithOverrideRequiredMessage.Name = "CheckBoxList";

                // The same button is clicked twice in this test: once to raise the validations and
                // once more after one of them has been cleared.
                var submitButton = runFlowPage.GetComponentByID<SilverButton>("95fc2f07-2620-44ee-a571-7c3b893dd564");

                // Each list whose items are checked is waited on first.
                checkBoxListStyled.WaitForCheckBoxes();
                // These five labels must match the form's items exactly as written, including
                // their spelling.
                var hasStaticBrands = checkBoxListStyled.HasCheckBoxes(new[] { "Apple", "LG", "Sumsung", "Nokia", "OnePlus" });
                FrameworkUnitTestAssertion.Assert(hasStaticBrands, "'CheckBoxList With Custom Validation Style' is not loaded on 'CheckBoxList Custom Validation Style Test Form'");

                checkBoxListValidationOutlineAndUnderline.WaitForCheckBoxes();
                // This list uses lower-case labels, and they are matched exactly as written.
                var hasApple = checkBoxListValidationOutlineAndUnderline.HasCheckBoxes(new[] {"apple","samsung"});
                FrameworkUnitTestAssertion.Assert(hasApple, "'CheckBoxList With Validation-outline Underline' is not loaded on 'CheckBoxList Custom Validation Style Test Form'");

                // The first click is made with nothing selected, which is what brings up the
                // required messages checked below.
                submitButton.Click();
                
                //Override required message with custom message
                FrameworkUnitTestAssertion.Assert(checkBoxListWithOverrideRequiredMessage.HasValidationWithMessage("Testing Override Required Message", null, checkBoxListWithOverrideRequiredMessage.Name),"Default required Message is not getting override with given required Message ");
                // Checking one item satisfies the required rule on this list.
                checkBoxListWithOverrideRequiredMessage.Selected = new[] { "mumbai" };
                // HasNoValidations must now hold, so the overridden message has cleared as soon as
                // a value was selected.
                FrameworkUnitTestAssertion.Assert(checkBoxListWithOverrideRequiredMessage.HasNoValidations(), "Fail: Fatal validation still visible on checkBoxListWithOverrideReqiredMessage ");

                // The second submit and spinner wait come before the style and rule checks on the
                // other lists.
                submitButton.Click();
                runFlowPage.WaitUntilSpinnerGone();
                // DataName is set only now, just before HasRequiredValidation takes it as its
                // first argument; the existing note asks for the exact data name entered on the
                // form.
                checkBoxListStyled.DataName = "selected CheckBoxList With Custom Validation Style"; //entered by user in data name, please ente exact data name here

                //required validation with custom style
                var hasRequiredValidation = checkBoxListStyled.HasRequiredValidation(checkBoxListStyled.DataName, checkBoxListStyled.Name);
                // The list with custom validation styling must show its required validation after
                // the submit.
                FrameworkUnitTestAssertion.Assert(hasRequiredValidation, "Required validation is not working for 'CheckBoxList With Custom Validation Style'  on 'CheckBoxList Custom Validation Style Test Form'");

                //apply css on control with focus 
                //validation with custom styling  'validation-incomplete-background-color', 'validation-incomplete-border', 
                checkBoxListStyled.AssertCheckboxListStyle("background-color", "rgba(235, 235, 235, 1)", "'CheckBoxList With Custom Validation Style' validation background-color");
                // These checks follow the background-color check and compare computed CSS values
                // as strings, so the width, style and colour text must match the format the
                // browser reports, such as "1px" and "rgba(…)".
                checkBoxListStyled.AssertCheckboxListStyle("border-width", "1px", "'CheckBoxList With Custom Validation Style' validation border-width");
                checkBoxListStyled.AssertCheckboxListStyle("border-style", "solid", "'CheckBoxList With Custom Validation Style' validation border-style");
                // Border colour is compared as an rgba string with the exact spacing written here.
                checkBoxListStyled.AssertCheckboxListStyle("border-color", "rgba(55, 255, 146, 255)", "'CheckBoxList With Custom Validation Style' validation border-color");
                ////apply style on underline
                ////validation with css style on 'validation-incomplete-background-color', 'validation-incomplete-border'<underline>
                checkBoxListValidationOutlineAndUnderline.AssertCheckboxListStyle("border-bottom-width", "1px", "'CheckBoxList With Validation-outline Underline' border-bottom-width");
                // The underline variant is checked only through its bottom border properties.
                checkBoxListValidationOutlineAndUnderline.AssertCheckboxListStyle("border-bottom-style", "solid", "'CheckBoxList With Validation-outline Underline' border-bottom-width");
                // The expected bottom-border colour is compared as an exact rgba string.
                checkBoxListValidationOutlineAndUnderline.AssertCheckboxListStyle("border-bottom-color", "rgba(191, 0, 0, 1)", "'CheckBoxList With Validation-outline Underline' border-bottom-width");
                ////Move to next validation


                checkBoxListWithValidationRule.DataName = "selected CheckBoxList With validation rule"; //entered by user in data name, please ente exact data name here
                // msg holds the rule text for this list; it is reassigned for each following list,
                // so each block must keep its own assignment ahead of the checks that use it.
                var msg = "BMW CheckBox must be checked";

                ////required validations
                hasRequiredValidation = checkBoxListWithValidationRule.HasRequiredValidation(checkBoxListWithValidationRule.DataName, checkBoxListWithValidationRule.Name);
                // Required validation comes first, then the rule message, both checked with the
                // same DataName and Name set just above.
                FrameworkUnitTestAssertion.Assert(hasRequiredValidation, "Required validation is not working for CheckBoxList form control  on 'CheckBoxList Custom Validation Style Test Form'");

                // The rule message must show alongside the required validation while nothing is
                // checked.
                var hasFatalValidation = checkBoxListWithValidationRule.HasValidationWithMessage(msg, null, checkBoxListWithValidationRule.Name);
                FrameworkUnitTestAssertion.Assert(hasFatalValidation, "Fatal Validation rule is not working for CheckBoxList form control  on 'CheckBoxList Custom Validation Style Test Form'");


                ////after validation rule satisfied
                checkBoxListWithValidationRule.Selected = new[] { "BMW" };
                // Selecting BMW satisfies the rule, and HasNoValidations requires every message on
                // the list, required and rule, to be gone.
                FrameworkUnitTestAssertion.Assert(checkBoxListWithValidationRule.HasNoValidations(), "Validation is present on the 'CheckBoxList With validation rule' even after satisfying the rule on 'CheckBoxList Custom Validation Style Test Form'");
                ////Add again validation rule break
                checkBoxListWithValidationRule.Uncheck(new[] { "BMW" });
                // After BMW is unchecked the rule message must come back, which shows the rule is
                // evaluated again on each change and not only on submit.
                hasFatalValidation = checkBoxListWithValidationRule.HasValidationWithMessage(msg, null, checkBoxListWithValidationRule.Name);
                FrameworkUnitTestAssertion.Assert(hasFatalValidation, "Fatal Validation rule is not working for CheckBoxList form control  on 'CheckBoxList Custom Validation Style Test Form'");

                ////Move to Next validation
                ////warning validation - as warning

                checkBoxListWithValidationRuleAsWarning.DataName = "selected CheckBoxList with warning validation rule"; //entered by user in data name, please ente exact data name here
                // Text of the warning rule on the next list; it replaces the previous rule text in
                // msg.
                msg = "Male must be selected";
                ////required validation fatal

                var hasStyledWarningRequiredValidation = checkBoxListWithValidationRuleAsWarning.HasRequiredValidation(checkBoxListWithValidationRuleAsWarning.DataName, checkBoxListWithValidationRuleAsWarning.Name);
                // The warning list still shows a required validation first, checked with the same
                // helper as the other lists.
                FrameworkUnitTestAssertion.Assert(hasStyledWarningRequiredValidation, "Required validation is not working for CheckBoxList   on 'CheckBoxList Custom Validation Style Test Form'");

                ////required validation warning
                var hasStyledWarningValidation = checkBoxListWithValidationRuleAsWarning.HasValidationWithMessage(msg, null, checkBoxListWithValidationRuleAsWarning.Name);
                // The warning text is asserted by its message only, through the same helper used
                // for fatal messages.
                FrameworkUnitTestAssertion.Assert(hasStyledWarningValidation, "Warning Validation rule is not working for CheckBoxList form control  on 'CheckBoxList Custom Validation Style Test Form'");

                ////once satisfied
                checkBoxListWithValidationRuleAsWarning.Selected = new[] { "Male" };
                // Selecting Male must clear both the required validation and the warning.
                FrameworkUnitTestAssertion.Assert(checkBoxListWithValidationRuleAsWarning.HasNoValidations(), "Validation or warning is present on the 'CheckBoxList with warning validation rule' even after satisfying the warning rule on 'CheckBoxList Custom Validation Style Test Form'");
                ////Add again validation rule break
                checkBoxListWithValidationRuleAsWarning.Uncheck(new[] { "Male" });
                // Unchecking Male breaks the rule again, and the warning must reappear.
                hasStyledWarningValidation = checkBoxListWithValidationRuleAsWarning.HasValidationWithMessage(msg, null, checkBoxListWithValidationRuleAsWarning.Name);
                FrameworkUnitTestAssertion.Assert(hasStyledWarningValidation, "Rule Broken Warning validation is not working for 'CheckBoxList with warning validation rule'  on 'CheckBoxList Custom Validation Style Test Form'");
                ////Move to Next validation

                checkBoxListWithValidationViaFlow.DataName = "selected CheckBoxList with validation via flow"; //entered by user in data name, please ente exact data name here
                // Text raised by a flow rather than by a rule on the control.
                msg = "Flow validation has been broken";

                ////required validation for flow validation
                var hasFatalRequired = checkBoxListWithValidationViaFlow.HasRequiredValidation(checkBoxListWithValidationViaFlow.DataName, checkBoxListWithValidationViaFlow.Name);
                // This list follows the same cycle, with its message produced by the flow.
                FrameworkUnitTestAssertion.Assert(hasFatalRequired, "Required validation is not working for 'CheckBoxList with validation via flow'  on 'CheckBoxList Custom Validation Style Test Form'");
                var hasFatalErrorOnFlowCheckbox = checkBoxListWithValidationViaFlow.HasValidationWithMessage(msg, null, checkBoxListWithValidationViaFlow.Name);
                // Both the required validation and the flow message must be present together
                // before any item is checked.
                FrameworkUnitTestAssertion.Assert(hasFatalErrorOnFlowCheckbox, "Rule via flow Broken fatal validation is not working for 'CheckBoxList with validation via flow'  on 'CheckBoxList Custom Validation Style Test Form'");


                ////once satisfied
                checkBoxListWithValidationViaFlow.Selected = new[] { "abc" };
                // Checking abc must satisfy the flow check and remove every message on the list.
                FrameworkUnitTestAssertion.Assert(checkBoxListWithValidationViaFlow.HasNoValidations(), "Validation is present on the 'CheckBoxList with validation via flow' even after satisfying the rule vis flow on 'CheckBoxList Custom Validation Style Test Form'");
                ////Add again validation rule break
                checkBoxListWithValidationViaFlow.Uncheck(new[] { "abc" });
                hasFatalErrorOnFlowCheckbox = checkBoxListWithValidationViaFlow.HasValidationWithMessage(msg, null, checkBoxListWithValidationViaFlow.Name);
                // After abc is unchecked the flow message must appear again.
                FrameworkUnitTestAssertion.Assert(hasFatalErrorOnFlowCheckbox, "Validation Rule via flow is not working for CheckBoxList  on 'CheckBoxList Custom Validation Style Test Form'");
            });
        }

        /// <summary>
        /// Covers data flows on three forms: on the first, lists filled at startup, on a change and
        /// on a raised event; on the second, a selection copied from a source list to a destination
        /// list and cleared to null; on the third, two lists sharing data names that mirror each
        /// other and feed a third list. Each later assertion depends on the state left by the step
        /// before it.
        /// </summary>
        [Test]
        public void DataFlowTest()
        {
            // One driver serves all three forms; the forms are reached by clicking submit and a
            // flow button.
            WebTestRunner.RunTest(driver =>
            {
                // All first-form controls are looked up here; second- and third-form controls are
                // looked up only after the submit or button click that shows them.
                var runFlowPage = RunFlow(driver, "3f838e77-9f71-11e7-9c02-902b34cd2d01");
                var checkBoxListWithInput = runFlowPage.GetComponentByID<SilverCheckBoxList>("4f512323-f763-4eee-ad3e-abf506cd391f");
                var phonesCheckBoxList = runFlowPage.GetComponentByID<SilverCheckBoxList>("703ff9c4-002c-499b-8b4c-d5db9522279d");
                var carsCheckBoxList = runFlowPage.GetComponentByID<SilverCheckBoxList>("359595af-e5f8-4217-97b3-0db04dabe9df");
                var personNamesCheckBoxList = runFlowPage.GetComponentByID<SilverCheckBoxList>("65b043ea-ae99-4667-8c6e-4d2fbc760ea2");
                var placesCheckBoxList = runFlowPage.GetComponentByID<SilverCheckBoxList>("a2e495da-13f6-4c7e-a85b-33e04b03e9b3");
                var carsUnavailable = runFlowPage.GetComponentByID<SilverCheckBoxList>("f9fd5b7a-7b2c-4f25-97f2-87cc1eecabf6");
                var submitButton = runFlowPage.GetComponentByID<SilverButton>("7936d0d0-7b94-4797-8838-c55376928db2");
                // This button raises the event that fills the person-names list and empties the
                // unavailable-cars list.
                var raiseEventButton = runFlowPage.GetComponentByID<SilverButton>("42b10535-2680-4119-87c5-7b8ab190e5d8");

                //check outputs on form load
                checkBoxListWithInput.WaitForCheckBoxes();
                // The input list has static items; its result variable is reused for every
                // HasCheckBoxes result in this part of the test.
                var checkBoxListWithInputHasCheckBoxes = checkBoxListWithInput.HasCheckBoxes(new[] { "Iphone 8", "MI note 4" });
                FrameworkUnitTestAssertion.Assert(checkBoxListWithInputHasCheckBoxes, "'CheckBoxList with static input' is not loaded on 'CheckBoxList Data Flow Test Form' expected: 'Iphone 8, MI note 4' getting:" + string.Join(",", checkBoxListWithInput.AllCheckBoxes));

                placesCheckBoxList.WaitForCheckBoxes();
                // The places list is filled by a flow that runs on its own at load, so it is only
                // waited on and checked.
                checkBoxListWithInputHasCheckBoxes = placesCheckBoxList.HasCheckBoxes(new[] { "Mumbai", "Delhi" });
                FrameworkUnitTestAssertion.Assert(checkBoxListWithInputHasCheckBoxes, "'placesCheckBoxList' on 'CheckBoxList Data Flow Test Form' is not get populated correctly via auto run DataFlow expected: 'Mumbai,Delhi' getting:" + string.Join(",", placesCheckBoxList.AllCheckBoxes));

                // check outcome rule
                checkBoxListWithInput.SelectAll();// this is flow trigger
                // SelectAll on the input list, on the line above, triggers the flow; waiting on
                // the phones list lets that flow finish before its items are read.
                phonesCheckBoxList.WaitForCheckBoxes();
                checkBoxListWithInputHasCheckBoxes = phonesCheckBoxList.HasCheckBoxes(new[] { "Iphone 8", "MI note 4" });
                // With both input items selected, the phones list must show the same two labels.
                FrameworkUnitTestAssertion.Assert(checkBoxListWithInputHasCheckBoxes, "'phonesCheckBoxList' on 'CheckBoxList Data Flow Test Form' is not get populated correctly via DataFlow expected: 'Iphone 8, MI note 4' getting:" + string.Join(",", phonesCheckBoxList.AllCheckBoxes));

                // Unchecking Iphone 8 runs the flow again, and the phones list is expected to
                // follow the new selection.
                checkBoxListWithInput.Uncheck(new[] { "Iphone 8" });  // this is flow trigger
                phonesCheckBoxList.WaitForCheckBoxes();
                // Only MI note 4 is looked for after the uncheck.
                checkBoxListWithInputHasCheckBoxes = phonesCheckBoxList.HasCheckBoxes(new[] { "MI note 4" });
                FrameworkUnitTestAssertion.Assert(checkBoxListWithInputHasCheckBoxes, "'CheckBoxList' is not get populated correctly via DataFlow on value change expected: 'MI note 4' getting:'" + string.Join(",", phonesCheckBoxList.AllCheckBoxes) + "'");

                // check data flow on form load
                checkBoxListWithInputHasCheckBoxes = carsCheckBoxList.HasCheckBoxes(new[] { "BMW", "Audi", "Ferrari" }); //  this is flow trigger
                // The cars list is filled at startup and is read without a WaitForCheckBoxes of
                // its own, so the startup flow must have finished during the earlier waits.
                FrameworkUnitTestAssertion.Assert(checkBoxListWithInputHasCheckBoxes, "'carsCheckBoxList' on 'CheckBoxList Data Flow Test Form' is not get populated correctly via DataFlow run at startup expected: 'BMW,Audi,Ferrari' getting:" + string.Join(",", carsCheckBoxList.AllCheckBoxes));

                // The unavailable-cars list holds the same three cars at startup; this is the
                // state the raised event later clears.
                checkBoxListWithInputHasCheckBoxes = carsUnavailable.HasCheckBoxes(new[] { "BMW", "Audi", "Ferrari" }); // this is flow trigger
                FrameworkUnitTestAssertion.Assert(checkBoxListWithInputHasCheckBoxes, "Fail: 'carsNullCheckBoxList' is not getting populated correctly via DataFlow run at startUp. expected: 'BMW,Audi,Ferrari' getting:" + string.Join(",", carsUnavailable.AllCheckBoxes));

                // stage change data flow trigger and check outcome rule
                raiseEventButton.Click();
                // Clicking the raise-event button, just above, runs the flow that fills this list,
                // so it is waited on before reading.
                personNamesCheckBoxList.WaitForCheckBoxes();
                checkBoxListWithInputHasCheckBoxes = personNamesCheckBoxList.HasCheckBoxes(new[] { "Akash", "Rahul", "Sachin" });
                // Akash, Rahul and Sachin must all be present after the event.
                FrameworkUnitTestAssertion.Assert(checkBoxListWithInputHasCheckBoxes, "'personNamesCheckBoxList' on 'CheckBoxList Data Flow Test Form' is not get populated correctly via DataFlow triggers on RaiseEvent button click expected: 'Akash,Rahul,Sachin' getting:" + string.Join(",", personNamesCheckBoxList.AllCheckBoxes));
                // The same three-car check is made again on the unavailable-cars list after the
                // event.
                checkBoxListWithInputHasCheckBoxes = carsUnavailable.HasCheckBoxes(new[] { "BMW", "Audi", "Ferrari" });
                // The assertion is negated: after the event sets this list to null, the three cars
                // must no longer be found.
                FrameworkUnitTestAssertion.Assert(!checkBoxListWithInputHasCheckBoxes, "Fail: 'carsNullCheckBoxList' is not getting null value via DataFlow Trigger on RaiseEvent Button click. expected: 'Null' getting:" + string.Join(",", carsUnavailable.AllCheckBoxes));

                // Submitting moves to the second form with its two source/destination pairs.
                submitButton.Click();

                // Second-form controls are fetched only after the spinner is gone.
                runFlowPage.WaitUntilSpinnerGone();


                //checkBox lists
                var checkBoxListWithSelectedHavingInput = runFlowPage.GetComponentByID<SilverCheckBoxList>("06857ade-b1d1-416c-8767-a3d7c0135d0a");
                // IsLoaded is asserted on each list as soon as it is fetched.
                FrameworkUnitTestAssertion.Assert(checkBoxListWithSelectedHavingInput.IsLoaded, "CheckBox list is not loaded");
                var checkBoxListWithSelectedValueFromOtherControl = runFlowPage.GetComponentByID<SilverCheckBoxList>("db10823a-dd32-4a24-aac5-3a2cc49d92ad");
                FrameworkUnitTestAssertion.Assert(checkBoxListWithSelectedValueFromOtherControl.IsLoaded, "CheckBox list which gets selected value from another control is not loaded");
                // This button sets the flow variable behind the first pair to null, clearing both
                // lists.
                var clearSelectionButton = runFlowPage.GetComponentByID<SilverEventButton>("cc1baf1f-2a5f-425e-9ce3-62682a67bbbd");

                // The second pair gets B selected by a flow that runs at startup.
                var checkBoxListWithDefailtSelectedHavingInput = runFlowPage.GetComponentByID<SilverCheckBoxList>("acdc9d8f-c38b-49d7-9d12-705a1af4a5b3");
                FrameworkUnitTestAssertion.Assert(checkBoxListWithDefailtSelectedHavingInput.IsLoaded, "CheckBox list is not loaded");
                var checkBoxListWithSelectedValue = runFlowPage.GetComponentByID<SilverCheckBoxList>("e37ec15b-05af-491f-8c25-b93eab261694");
                FrameworkUnitTestAssertion.Assert(checkBoxListWithSelectedValue.IsLoaded, "CheckBox list which gets selected value from another control is not loaded");
                var clearSelectionDefaultSelectionButton = runFlowPage.GetComponentByID<SilverEventButton>("68d29d39-da67-4519-9c4a-c456789295d8");
                // This button leads to the third form, where the mirrored lists are tested.
                var dataFlowAddingDefaultSelectionButton = runFlowPage.GetComponentByID<SilverButton>("3415438d-5022-4b67-9a57-133ae7b56b42");

                // Both lists of the first pair must offer A and B before any selection is made.
                FrameworkUnitTestAssertion.Assert(checkBoxListWithSelectedHavingInput.HasCheckBoxes(new[] { "A", "B" }), "'CheckBoxList with static input' is not loaded. Expected: 'A,B' getting:" + string.Join(",", checkBoxListWithSelectedHavingInput.AllCheckBoxes));
                FrameworkUnitTestAssertion.Assert(checkBoxListWithSelectedValueFromOtherControl.HasCheckBoxes(new[] { "A", "B" }), "'CheckBoxList with static input' is not loaded. Expected: 'A,B' getting:" + string.Join(",", checkBoxListWithSelectedValueFromOtherControl.AllCheckBoxes));

                // SelectAll on the source runs the outcome rule that copies its selection to the
                // destination list.
                checkBoxListWithSelectedHavingInput.SelectAll();//this will trigger outcome rule
                checkBoxListWithSelectedValueFromOtherControl.WaitForCheckBoxes();

                // With A and B both checked the source must report 2, and the destination must
                // report the same 2 within the 10-second timeout.
                checkBoxListWithSelectedHavingInput.AssertSelectedCheckBoxCount(2, "Unable to select checkbox when clicked on it. Selected check box count does not match.", TimeSpan.FromSeconds(10));
                checkBoxListWithSelectedValueFromOtherControl.AssertSelectedCheckBoxCount(2, "Data flow triggers at checkbox selection change is not working. Check box of destination checkbox list control does not get selected as per the source checkbox list control selected value.", TimeSpan.FromSeconds(10));
                // The clear button sets the shared flow variable to null; both lists must then
                // report 0, so the destination follows the source even when the value becomes
                // null.
                clearSelectionButton.Click();// this will trigger outcome rule by setting the flow variable to null via flow trigger
                checkBoxListWithSelectedHavingInput.AssertSelectedCheckBoxCount(0, "Unable to set selected value as null via data flow on check box list control. Selected check box count does not match.", TimeSpan.FromSeconds(10));
                checkBoxListWithSelectedValueFromOtherControl.AssertSelectedCheckBoxCount(0, "Destination control 'checkBoxListAsDestination' does not get updated as null when source control 'checkBoxListAsSource' is set to null via data flow. Selected check box count does not match", TimeSpan.FromSeconds(10));

                // The second pair offers the same A and B items.
                FrameworkUnitTestAssertion.Assert(checkBoxListWithDefailtSelectedHavingInput.HasCheckBoxes(new[] { "A", "B" }), "CheckBoxList with static input and with default selected via data flow at startupis not loaded. Expected: 'A,B' getting:" + string.Join(",", checkBoxListWithDefailtSelectedHavingInput.AllCheckBoxes));
                FrameworkUnitTestAssertion.Assert(checkBoxListWithSelectedValue.HasCheckBoxes(new[] { "A", "B" }), "'CheckBoxList with static input and with default selected via data flow at startup' is not loaded. Expected: 'A,B' getting:" + string.Join(",", checkBoxListWithSelectedValue.AllCheckBoxes));

                // The startup flow selects only B, so the count must be 1 and B must be the
                // selected item.
                checkBoxListWithDefailtSelectedHavingInput.AssertSelectedCheckBoxCount(1, "Selected check box count does not match when checkbox is selected via data flow at startup via data flow", TimeSpan.FromSeconds(10));
                FrameworkUnitTestAssertion.Assert(checkBoxListWithDefailtSelectedHavingInput.HasSelectedCheckBoxes(new[] {"B"}), "'B' checkbox is not displayed as selected where it was selected via data flow which triggers at startup. Expected selected: 'B' received:" + string.Join(",", checkBoxListWithDefailtSelectedHavingInput.Selected));

                // The destination of the second pair must mirror that single startup selection.
                checkBoxListWithSelectedValue.AssertSelectedCheckBoxCount(1, "Check box of destination checkbox list control 4 does not get selected as per the source checkbox list 3 control selected value when data flow gets triggers at start-up. Selected checkbox count does not match", TimeSpan.FromSeconds(10));

                // Clearing the second pair works like the first: the flow variable becomes null.
                clearSelectionDefaultSelectionButton.Click();// this will trigger outcome rule by setting the flow variable to null via flow trigger

                // Both lists of the second pair must drop to 0 selected, just as the first pair
                // did.
                checkBoxListWithDefailtSelectedHavingInput.AssertSelectedCheckBoxCount(0, "Unable to set selected value as null via data flow on check box list 3 control where control has default selected at startup via data flow. Selected check box count does not match.", TimeSpan.FromSeconds(10));
                checkBoxListWithSelectedValue.AssertSelectedCheckBoxCount(0, "Destination control 'checkBoxList 4' does not get updated as null when source control 'checkBoxList 3' is set to null via data flow. Selected check box count does not match", TimeSpan.FromSeconds(10));
                
                //data Flow Going Down direction at start-up
                dataFlowAddingDefaultSelectionButton.Click();

                // The spinner wait after the button click, just above, comes before the third-form
                // lookups.
                runFlowPage.WaitUntilSpinnerGone();

                // The first two lists share item and selection data names, so a change on either
                // shows on the other; the third list gets its selection from a flow that both of
                // them trigger.
                var checkBoxListAsSource = runFlowPage.GetComponentByID<SilverCheckBoxList>("2fa5355d-a70b-4eb4-9075-fbda415bc57d");
                var checkBoxListWithSaidDisplayList = runFlowPage.GetComponentByID<SilverCheckBoxList>("2f8f2aba-e5d8-4288-bf9d-c12f7e615664");
                var checkBoxListWithDefaultValue = runFlowPage.GetComponentByID<SilverCheckBoxList>("95fc49ba-efeb-4138-8c4a-b85d5fae0fca");
                // All three third-form lists must be loaded before their items are read.
                FrameworkUnitTestAssertion.Assert(checkBoxListAsSource.IsLoaded,"Fail: On Form 3: First checkBoxList is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(checkBoxListWithSaidDisplayList.IsLoaded, "Fail: On Form 3: Second checkBoxList is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(checkBoxListWithDefaultValue.IsLoaded, "Fail: On Form 3: Third checkBoxList is not loaded on form load");

                // The four car labels are used both as the expected items on all three lists and
                // as the expected full selection.
                var carsList = new[] { "Porsche", "Ford", "Nissan", "Tesla" };
                checkBoxListAsSource.WaitForCheckBoxes();
                // Each list is waited on before its items are compared with the four cars.
                FrameworkUnitTestAssertion.Assert(checkBoxListAsSource.HasCheckBoxes(carsList), "Fail: On Form 3: CheckBoxList 1 doesnot have expected checkboxes. Expected: 'Porsche, Ford, Nissan, Tesla' and Actual:" +string.Join(", ", checkBoxListAsSource.AllCheckBoxes)); //setting value as said display
                checkBoxListWithSaidDisplayList.WaitForCheckBoxes();
                FrameworkUnitTestAssertion.Assert(checkBoxListWithSaidDisplayList.HasCheckBoxes(carsList), "Fail: On Form 3: CheckBoxList 2 doesnot have expected checkboxes. Expected: 'Porsche, Ford, Nissan, Tesla' and Actual:" + string.Join(", ", checkBoxListWithSaidDisplayList.AllCheckBoxes));
                checkBoxListWithDefaultValue.WaitForCheckBoxes();
                FrameworkUnitTestAssertion.Assert(checkBoxListWithDefaultValue.HasCheckBoxes(carsList), "Fail: On Form 3: CheckBoxList 3 doesnot have expected checkboxes. Expected: 'Porsche, Ford, Nissan, Tesla' and Actual:" + string.Join(", ", checkBoxListWithDefaultValue.AllCheckBoxes));

                // At load the first list must have all four cars selected, and the second list
                // must offer all four.
                FrameworkUnitTestAssertion.Assert(checkBoxListAsSource.HasSelectedCheckBoxes(carsList) && checkBoxListWithSaidDisplayList.HasCheckBoxes(carsList), $"Fail : On Form 3: Selected value on both checkBoxList 1 and 2 does not match, when both control has same list item data name. Expected selected value: 'Porsche, Ford, Nissan, Tesla'. " +
                $"Selected value on first CheckBoxList:'{checkBoxListAsSource.Selected}' and Selected value On second CheckBoxList:{checkBoxListWithSaidDisplayList.Selected}.");
                // The third list starts with nothing selected, since only a change on list 1 or 2
                // runs its flow.
                checkBoxListWithDefaultValue.AssertSelectedCheckBoxCount(0, $"Fail: On Form 3: eCheckBoxList 3 selected value is expected to be null on form load, but it has selected value as '{checkBoxListWithDefaultValue.Selected}'.", TimeSpan.FromSeconds(10));

                // Unchecking Nissan on list 1 takes the selection from four to three: Porsche,
                // Ford, Tesla.
                checkBoxListAsSource.Uncheck(new[] { "Nissan" });
                // List 2 must mirror that count of 3.
                checkBoxListWithSaidDisplayList.AssertSelectedCheckBoxCount(3, "Fail: On Form 3: Selected checkbox count on second check box list does not match.", TimeSpan.FromSeconds(10));
                FrameworkUnitTestAssertion.Assert(checkBoxListWithSaidDisplayList.HasSelectedCheckBoxes(new[] { "Porsche", "Ford", "Tesla" }), "Fail: On Form 3: checkBoxList 2 selected item does not get updated when changing value 'unchecking checkbox' done on the checkBoxList 1 when both control have same list item and selected item data name. Expected selected value is 'Porsche, Ford, Tesla' but actual selected value is '" + string.Join(",",checkBoxListWithSaidDisplayList.Selected) + "'.");
                checkBoxListWithDefaultValue.AssertSelectedCheckBoxCount(3, "Fail: On Form 3: Selected checkbox count on third check box list  does not match.", TimeSpan.FromSeconds(10));
                // List 3 must receive the same three through its flow.
                FrameworkUnitTestAssertion.Assert(checkBoxListWithDefaultValue.HasSelectedCheckBoxes(new[] { "Porsche", "Ford", "Tesla" }), "Fail: On Form 3: checkBoxList 3 does not get updated value via data flow, which gets trigger via checkBoxList 1 and 2 value change event 'unchecking checkbox' where both checkBoxList 1 and 2 have list item and selected item data name. Expected selected value is 'Porsche, Ford, Tesla' but actual selected value is '" + string.Join(",", checkBoxListWithDefaultValue.Selected) + "'.");

                // Unchecking Porsche on list 2 takes the selection from three to two, which proves
                // the mirroring also runs from list 2 to list 1.
                checkBoxListWithSaidDisplayList.Uncheck(new[] { "Porsche" });
                // List 1 must mirror that count of 2: Ford and Tesla.
                checkBoxListAsSource.AssertSelectedCheckBoxCount(2, "Fail: On Form 3: Selected checkbox count on first check box list does not match.", TimeSpan.FromSeconds(10));
                FrameworkUnitTestAssertion.Assert(checkBoxListAsSource.HasSelectedCheckBoxes(new[] { "Ford", "Tesla" }), "Fail: On Form 3: checkBoxList 1 selected item does not get updated when changing value 'unchecking checkbox' done on the checkBoxList 2 when both control have list item and selected item data name. Expected selected value is 'Ford, Tesla' but actual selected value is '" + string.Join(",", checkBoxListAsSource.Selected) + "'.");
                checkBoxListWithDefaultValue.AssertSelectedCheckBoxCount(2, "Fail: On Form 3: Selected checkbox value on third check box list  does not match.", TimeSpan.FromSeconds(10));
                // List 3 must follow with the same two.
                FrameworkUnitTestAssertion.Assert(checkBoxListWithDefaultValue.HasSelectedCheckBoxes(new[] { "Ford", "Tesla" }), "Fail: On Form 3: checkBoxList 3 does not get updated value via data flow, which gets trigger via checkBoxList 1 and 2 value change event 'unchecking checkbox' where both checkBoxList 1 and 2 have same list item and selected item data name. Expected selected value is 'Ford, Tesla' but actual selected value is '" + string.Join(", ", checkBoxListWithDefaultValue.Selected) + "'.");

                // The Selected setter adds Nissan to the Ford and Tesla already checked rather
                // than replacing them, giving 3.
                checkBoxListAsSource.Selected = new[] {"Nissan"};
                checkBoxListWithSaidDisplayList.AssertSelectedCheckBoxCount(3, "Fail: On Form 3: Selected checkbox count on second check box list does not match.", TimeSpan.FromSeconds(10));
                // List 2 must then hold Ford, Nissan and Tesla.
                FrameworkUnitTestAssertion.Assert(checkBoxListWithSaidDisplayList.HasSelectedCheckBoxes(new[] { "Ford", "Nissan", "Tesla" }), "Fail: On Form 3: checkBoxList 2 selected item does not get updated when changing value 'checking checkbox' done on the checkBoxList 1 when both control have same list item and selected item data name. Expected selected value is 'Ford, Nissan, Tesla' but actual selected value is '" + string.Join(",", checkBoxListWithSaidDisplayList.Selected) + "'.");
                checkBoxListWithDefaultValue.AssertSelectedCheckBoxCount(3, "Fail: On Form 3: Selected checkbox count on third check box list  does not match.", TimeSpan.FromSeconds(10));
                // List 3 must be updated to the same three through its flow.
                FrameworkUnitTestAssertion.Assert(checkBoxListWithDefaultValue.HasSelectedCheckBoxes(new[] { "Ford", "Nissan", "Tesla" }), "Fail: On Form 3: checkBoxList 3 does not get updated value via data flow, which gets trigger via checkBoxList 1 and 2 value change event 'checking checkbox' where both checkBoxList 1 and 2 have list item and selected item data name. Expected selected value is 'Ford, Nissan, Tesla' but actual selected value is '" + string.Join(", ", checkBoxListWithDefaultValue.Selected) + "'.");

                // Adding Porsche on list 2 brings the selection back to all four cars.
                checkBoxListWithSaidDisplayList.Selected = new[] { "Porsche" };
                // List 1 must mirror all 4.
                checkBoxListAsSource.AssertSelectedCheckBoxCount(4, "Fail: On Form 3: Selected checkbox count on first check box list does not match.", TimeSpan.FromSeconds(10));
                FrameworkUnitTestAssertion.Assert(checkBoxListAsSource.HasSelectedCheckBoxes(carsList), "Fail: On Form 3: checkBoxList 1 selected item does not get updated when changing value 'checking checkbox' done on the checkBoxList 2 when both control have list item and selected item data name. Expected selected value is 'Porsche, Ford, Nissan, Tesla' but actual selected value is '" + string.Join(",", checkBoxListAsSource.Selected) + "'.");
                checkBoxListWithDefaultValue.AssertSelectedCheckBoxCount(4, "Fail: On Form 3: Selected checkbox count on third check box list  does not match.", TimeSpan.FromSeconds(10));
                // List 3 must end with the full four-car list, the same state list 1 had on load.
                FrameworkUnitTestAssertion.Assert(checkBoxListWithDefaultValue.HasSelectedCheckBoxes(carsList), "Fail: On Form 3: checkBoxList 3 does not get updated value via data flow, which gets trigger via checkBoxList 1 and 2 value change event 'checking checkbox' where both checkBoxList 1 and 2 have same list item and selected item data name, Expected selected value is 'Porsche, Ford, Nissan, Tesla' but actual selected value is '" + string.Join(", ", checkBoxListWithDefaultValue.Selected) + "'.");
            });
        }

        /// <summary>
        /// Repeats the change, startup and raised-event flows with entity data instead of strings;
        /// it uses the same control ID strings as DataFlowTest but passes a different flow ID to
        /// RunFlow.
        /// </summary>
        [Test]
        public void DataFlowWIthComplexTypeTest()
        {
            // Only the first form is used; nothing here is submitted.
            WebTestRunner.RunTest(driver =>
            {
                // This flow ID selects the complex-type form; the control IDs below match those of
                // the string-based form.
                var runFlowPage = RunFlow(driver, "5c9d8076-affc-11e7-b03a-1c1b0ddcbb2c");
                var checkBoxListWithInput = runFlowPage.GetComponentByID<SilverCheckBoxList>("4f512323-f763-4eee-ad3e-abf506cd391f");
                var onChangeList = runFlowPage.GetComponentByID<SilverCheckBoxList>("703ff9c4-002c-499b-8b4c-d5db9522279d");
                var startUp = runFlowPage.GetComponentByID<SilverCheckBoxList>("359595af-e5f8-4217-97b3-0db04dabe9df");
                var raiseEvent = runFlowPage.GetComponentByID<SilverCheckBoxList>("65b043ea-ae99-4667-8c6e-4d2fbc760ea2");
                // The submit button is fetched but no step in this test clicks it.
                var submitButton = runFlowPage.GetComponentByID<SilverButton>("7936d0d0-7b94-4797-8838-c55376928db2");
                var raiseEventButton = runFlowPage.GetComponentByID<SilverButton>("42b10535-2680-4119-87c5-7b8ab190e5d8");

                // The input list is waited on before its labels are checked.
                checkBoxListWithInput.WaitForCheckBoxes();
                // The entities appear with James and Kelvin as their labels.
                var hasCheckBoxes = checkBoxListWithInput.HasCheckBoxes(new[] { "James", "Kelvin" });
                FrameworkUnitTestAssertion.Assert(hasCheckBoxes, "'CheckBoxList with static input' is not loaded on 'CheckBoxList Data Flow Test Form' expected:  'James', 'Kelvin' getting:" + string.Join(", ", checkBoxListWithInput.AllCheckBoxes));

                //CheckBoxList Data flow test Form has run flow data on form load
                checkBoxListWithInput.SelectAll();
                // The flow triggered by SelectAll on the input list, just above, fills this list,
                // so it is waited on first.
                onChangeList.WaitForCheckBoxes();
                // With both entities selected, both must appear in the on-change list.
                hasCheckBoxes = onChangeList.HasCheckBoxes(new[] { "James", "Kelvin" });
                FrameworkUnitTestAssertion.Assert(hasCheckBoxes, "'onChangeList' on 'CheckBoxList Data Flow Test Form' is not get populated correctly via DataFlow expected: 'Iphone 8, MI note 4' getting:" + string.Join(",", onChangeList.AllCheckBoxes));

                // Unchecking James reruns the flow, and only Kelvin is then expected.
                checkBoxListWithInput.Uncheck(new[] { "James" });
                onChangeList.WaitForCheckBoxes();
                // Only Kelvin is looked for after the uncheck.
                hasCheckBoxes = onChangeList.HasCheckBoxes(new[] { "Kelvin" });
                FrameworkUnitTestAssertion.Assert(hasCheckBoxes, "'onChangeList' on 'CheckBoxList Data Flow Test Form' is not get populated correctly via DataFlow expected: 'Kelvin' getting:" + string.Join(",", onChangeList.AllCheckBoxes));

                // This list is filled at startup and read without a wait of its own.
                hasCheckBoxes = startUp.HasCheckBoxes(new[] { "hardy", "laurel" });
                FrameworkUnitTestAssertion.Assert(hasCheckBoxes, "'startUp' on 'CheckBoxList Data Flow Test Form' is not get populated correctly via DataFlow run at startup expected: 'hardy,l auren' getting:" + string.Join(",", startUp.AllCheckBoxes));

                // The raise-event click runs the flow that fills this list.
                raiseEventButton.Click();
                // The list is waited on so the flow can finish before its items are read.
                raiseEvent.WaitForCheckBoxes();
                // After the event this list must show hardy and laurel, the same entities as the
                // startup list.
                hasCheckBoxes = raiseEvent.HasCheckBoxes(new[] { "hardy", "laurel" });
                FrameworkUnitTestAssertion.Assert(hasCheckBoxes, "'raiseEvent' on 'CheckBoxList Data Flow Test Form' is not get populated correctly via DataFlow triggers on RaiseEvent button click expected: 'hardy,lauren' getting:" + string.Join(",", raiseEvent.AllCheckBoxes));
            });
        }

        /// <summary>
        /// Covers initial visibility and enabled state, rules that show, hide, enable and disable
        /// lists when c# is checked or unchecked, and lists whose visible or enabled state comes
        /// from flow inputs.
        /// </summary>
        [Test]
        public void VisibilityTest()
        {
            // Everything below runs on the one form opened by RunFlow; nothing is submitted.
            WebTestRunner.RunTest(driver =>
            {
                // Arrange
                var runFlowPage = RunFlow(driver, "a56a67b5-9f8c-11e7-9c02-902b34cd2d01");

                // The first list's c# item drives every visibility and enable rule tested below.
                var initialVisibility = runFlowPage.GetComponentByID<SilverCheckBoxList>("6b8ba0ee-9d86-4ba7-ae03-b1ffcea4d9fe");
                var initialVisibilityFalse = runFlowPage.GetComponentByID<SilverCheckBoxList>("99ca9fdd-9170-46b6-aae7-ae55b45fb2f6");
                var checkBoxListHiddenViaRule = runFlowPage.GetComponentByID<SilverCheckBoxList>("ed9fd915-9b72-435b-b57b-0e8dd69b973f");
                var checkBoxListVisibleViaRule = runFlowPage.GetComponentByID<SilverCheckBoxList>("76c498b7-0a20-4b51-81db-5d137da49b74");
                var checkBoxInitialEnableFalse = runFlowPage.GetComponentByID<SilverCheckBoxList>("4cadbfee-1744-433e-8ade-b79151696140");
                var checkBoxEnableViaRule = runFlowPage.GetComponentByID<SilverCheckBoxList>("4fc02347-8834-447f-8a6f-996e83338aec");
                var checkBoxDisableViaRule = runFlowPage.GetComponentByID<SilverCheckBoxList>("48b0d06b-3523-42fe-827f-2187dadd8184");
                // The submit button is fetched but no step in this test clicks it.
                var submitButton = runFlowPage.GetComponentByID<SilverButton>("871dd76a-fe5f-4f72-aa79-10f438efed95");

                // The rule-driving list is waited on and checked first, because the rules depend
                // on its items.
                initialVisibility.WaitForCheckBoxes();
                var hasCheckBoxes = initialVisibility.HasCheckBoxes(new[] { "c#", "Jquery" });
                FrameworkUnitTestAssertion.Assert(hasCheckBoxes, "static CheckBoxList is not loaded on 'CheckBoxList Visibility Test Form' expected:'c#,Jquery' getting:" + string.Join(",", initialVisibility.AllCheckBoxes) + ".");

                // This list starts hidden and that is checked before any interaction.
                FrameworkUnitTestAssertion.Assert(!initialVisibilityFalse.IsVisible(), "Initially Visible false is not working on CheckBoxList form control.");
                // This list starts disabled and that is checked before any interaction.
                FrameworkUnitTestAssertion.Assert(checkBoxInitialEnableFalse.IsDisabled(), "Initially Enable as false is not working on CheckBoxList form control.");
                // Check Conditional Visibility Works with Selected==null
                FrameworkUnitTestAssertion.Assert(!checkBoxListHiddenViaRule.IsVisible(), "Fail: CheckBoxListHiddenViaRule does not gets hidden ny rule run at startup.");

                // Check Conditional Visibility
                initialVisibility.Selected = new[] { "c#" } ; // Run Visibility rule
                // Checking c#, just above, runs the visibility rule; waiting on the shown list
                // gives the rule time to apply before IsVisible is read.
                checkBoxListVisibleViaRule.WaitForCheckBoxes();
                // The list shown by the rule must now be visible.
                FrameworkUnitTestAssertion.Assert(checkBoxListVisibleViaRule.IsVisible(), "Visible via rule is not working on CheckBoxList form control.");

                // Check Conditional Enable
                FrameworkUnitTestAssertion.Assert(checkBoxDisableViaRule.IsEnabledWithWait(TimeSpan.FromSeconds(5)), "Enable via rule is not working on CheckBoxList form control.'CheckBoxListEnableViaRule' is expected to get enable after selecting 'c#' from 'staticInputCheckBoxList'");

                // Check Conditional Visibility 
                initialVisibility.Uncheck(new[] { "c#" });
                // Unchecking c#, just above, reruns the rules; this wait comes before both lists
                // are checked for being hidden.
                checkBoxListHiddenViaRule.WaitForCheckBoxes();
                FrameworkUnitTestAssertion.Assert(!checkBoxListVisibleViaRule.IsVisible(), "Hidden via rule is not working on CheckBoxList form control.");
                // The list hidden at startup, while nothing was selected, must still be hidden
                // after c# is unchecked.
                FrameworkUnitTestAssertion.Assert(!checkBoxListHiddenViaRule.IsVisible(), "Hidden via rule is not working on CheckBoxList form control.");

                // Check Conditional Disable
                FrameworkUnitTestAssertion.Assert(checkBoxDisableViaRule.IsDisabledWithWait(TimeSpan.FromSeconds(5)), "Disable via rule is not working on CheckBoxList form control.'CheckBoxListEnableViaRule' is expected to disable after un-selecting 'c#' from 'staticInputCheckBoxList'");
                // IsDisabledWithWait allows up to 5 seconds for the rule to take effect; both
                // rule-driven lists must end disabled once c# is unchecked.
                FrameworkUnitTestAssertion.Assert(checkBoxEnableViaRule.IsDisabledWithWait(TimeSpan.FromSeconds(5)), "Disable via rule is not working on CheckBoxList form control.'CheckBoxListDisableViaRule' is expected to disable after un-selecting 'c#' from 'staticInputCheckBoxList'");

                // These four lists take their visible or enabled state from flow inputs and are
                // checked once, without any interaction or wait.
                var checkBoxShowFromDataFlow = runFlowPage.GetComponentByID<SilverCheckBoxList>("7920837e-b0b4-4bb4-860c-5b24a5fdd9b3");
                var checkBoxEnableFromDataFlow = runFlowPage.GetComponentByID<SilverCheckBoxList>("0483e79c-14f1-4425-afe4-5514edef631a");
                var checkBoxHideFromDataFlow = runFlowPage.GetComponentByID<SilverCheckBoxList>("1a964c53-e903-4d09-95f5-9a9abfce3c40");
                var checkBoxDisableFromDataFlow = runFlowPage.GetComponentByID<SilverCheckBoxList>("35987faf-41e4-4f2e-8828-c7027431a893");
                // A true flow input keeps this list enabled.
                FrameworkUnitTestAssertion.Assert(!checkBoxEnableFromDataFlow.IsDisabled(), "Fail : Given true to its FlowInput then also checkBoxListEnableFromFlowData is disabled on form ");
                // A false flow input hides this list.
                FrameworkUnitTestAssertion.Assert(!checkBoxHideFromDataFlow.IsVisible(), "Fail : Given false to its FlowInput then also checkBoxListHiddenFromFlowData is displayed on form ");
                // A false flow input disables this list.
                FrameworkUnitTestAssertion.Assert(checkBoxDisableFromDataFlow.IsDisabled(), "Fail : Given false to its FlowInput then also checkBoxListDisableFromFlowData is enabled on form ");
                // A true flow input shows this list.
                FrameworkUnitTestAssertion.Assert(checkBoxShowFromDataFlow.IsVisible(), "Fail : Given true to its FlowInput then also checkBoxListVisibleFromFlowData is not visible on form ");
            });
        }

        /// <summary>
        /// Checks font attributes set on one list, custom CSS on another, form-level font
        /// inheritance and horizontal layout on a third, then submits and checks transparency and
        /// border settings on the next form.
        /// </summary>
        [Test]
        public void DisplayAttributesTest()
        {
            // Two forms are covered; the second is reached by clicking the first form's submit
            // button.
            WebTestRunner.RunTest(driver =>
            {
                // Arrange
                var runFlowPage = RunFlow(driver, "45c7174e-9f92-11e7-9c02-902b34cd2d01");

                // The three lists are styled in different ways: display attributes, custom CSS and
                // inherited form fonts.
                var displayCustomAttributes = runFlowPage.GetComponentByID<SilverCheckBoxList>("4aaa29de-a784-4025-97b6-0c9a0d1ea2c4");
                var checkBoxListCustomStyle = runFlowPage.GetComponentByID<SilverCheckBoxList>("22365f65-d7f0-4573-9e91-91b3a1e9bd6f");
                var checkBoxListInheritFormStyle = runFlowPage.GetComponentByID<SilverCheckBoxList>("4fdadea5-da2f-49b5-b398-386eaf8045de");
                // This submit button moves the test on to the second form.
                var submitButton = runFlowPage.GetComponentByID<SilverButton>("2b39f25f-075f-4faf-88a8-dbe6969d4c89");

                // The first list is waited on so the label style checks below read rendered items.
                displayCustomAttributes.WaitForCheckBoxes();
                var hasStaticBrands = displayCustomAttributes.HasCheckBoxes(new[] { "Apple", "Samsung", "Sony", "LG", "OnePlus" });
                // The five labels must be present before their styles are checked.
                FrameworkUnitTestAssertion.Assert(hasStaticBrands, "CheckBoxList with custom display attributes is not loaded on 'CheckBoxList Display Attributes Test Form' expected:'Apple,Samsung,Sony,LG,OnePlus' getting:" + string.Join(",", displayCustomAttributes.AllCheckBoxes) + ".");

                // Check Render CSS
                FrameworkUnitTestAssertion.Assert(displayCustomAttributes.HasFontFamily("times new roman"), "custom font-family is not working on CheckBoxList.");
                // This check and the ones after it compare computed CSS on the item labels as
                // strings; the font-family check on the line above uses a separate helper.
                displayCustomAttributes.AssertCheckboxListItemLabelStyle("font-size", "20px", "custom font-size is not working on CheckBoxList");
                displayCustomAttributes.AssertCheckboxListItemLabelStyle("font-style", "italic", "custom font-style is not working on CheckBoxList");
                displayCustomAttributes.AssertCheckboxListItemLabelStyle("color", "rgba(110, 170, 46, 1)", "custom color is not working on CheckBoxList");
                // Bold is checked as "700", the numeric computed value browsers report for
                // font-weight.
                displayCustomAttributes.AssertCheckboxListItemLabelStyle("font-weight", "700", "custom font-weight is not working on CheckBoxList");
                displayCustomAttributes.AssertCheckboxListItemLabelStyle("text-decoration", "underline", "custom text-decoration is not working on CheckBoxList");

                // Three helpers read three different elements: the list container, the span inside
                // each item label, and each item itself.
                checkBoxListCustomStyle.AssertCheckboxListStyle("background-color", "rgba(0, 128, 0, 1)", "style via custom css is not working on CheckBoxList form control");
                checkBoxListCustomStyle.AssertCheckBoxListItemLabelSpanStyle("color", "rgba(255, 0, 0, 1)", "style via custom css is not working on CheckBoxList label");
                checkBoxListCustomStyle.AssertCheckBoxListItemLabelSpanStyle("font-size", "25px", "style via custom css is not working on CheckBoxList label");
                // Only the top border of each item is checked: width, colour and style.
                checkBoxListCustomStyle.AssertCheckboxListItemStyle("border-top-width", "1px", "style via custom css is not working on CheckBoxList label");
                checkBoxListCustomStyle.AssertCheckboxListItemStyle("border-top-color", "rgba(255, 255, 0, 1)", "style via custom css is not working on CheckBoxList label");
                checkBoxListCustomStyle.AssertCheckboxListItemStyle("border-top-style", "solid", "style via custom css is not working on CheckBoxList label");

                // The third list sets no fonts of its own; these values are expected to come from
                // the form.
                FrameworkUnitTestAssertion.Assert(checkBoxListInheritFormStyle.HasFontFamily("Verdana"), "CheckBoxList items not obeying form font 'Font-Family'.");
                checkBoxListInheritFormStyle.AssertCheckboxListItemLabelStyle("font-size", "15px", "CheckBoxList items not obeying form font 'Font-Size'");
                checkBoxListInheritFormStyle.AssertCheckboxListItemLabelStyle("font-style", "normal", "CheckBoxList items not obeying form font 'Font-style'");
                // Opaque black text must come from the form style.
                checkBoxListInheritFormStyle.AssertCheckboxListItemLabelStyle("color", "rgba(0, 0, 0, 1)", "CheckBoxList items not obeying form font 'Text color'");
                // Text decoration must stay "none", unlike the underlined list above.
                checkBoxListInheritFormStyle.AssertCheckboxListItemLabelStyle("text-decoration", "none", "custom text-decoration is not working on CheckBoxList");

                // Check is Checkbox horizontally layout or not
                FrameworkUnitTestAssertion.Assert(checkBoxListInheritFormStyle.IsHorizontal(), "Checkbox list value should be horizontal not it is not");


                // Check is Transparent  works
                submitButton.Click();
                // The submit click on the line before leads to the second form; its controls are
                // fetched after the spinner is gone.
                runFlowPage.WaitUntilSpinnerGone();

                // One list keeps a background and the other is transparent; the two are told apart
                // by the alpha in the computed background colour.
                var displayTrueFalseAttriNonTransparent = runFlowPage.GetComponentByID<SilverCheckBoxList>("cec52b67-423c-4d46-adf8-736451e3a68b");
                var displayTrueFalseAttriTransparent = runFlowPage.GetComponentByID<SilverCheckBoxList>("f94f47e2-f23b-49dc-a8f9-29281025d933");
                // The second form's submit button is fetched but no step clicks it.
                var submitButtonForm2 = runFlowPage.GetComponentByID<SilverButton>("f6f62d29-d91a-438a-8714-2dccb33a42a3");

                // Only the first of the two lists is waited on before styles are read.
                displayTrueFalseAttriNonTransparent.WaitForCheckBoxes();
                // An alpha of 1 on white means the background is opaque; the transparent list is
                // expected to report the same colour with alpha 0, and the two differ in border
                // width as well, 0px against 2px.
                displayTrueFalseAttriNonTransparent.AssertCheckboxListStyle("background-color", "rgba(255, 255, 255, 1)", "Is Transparent as false property not working. CheckBoxList container background color does not match");

                // Check is border True or false works
                displayTrueFalseAttriNonTransparent.AssertCheckboxListStyle("border-width", "0px", "No Border as true property not working. CheckBoxList container border width does not match");

                // Check is Transparent  works
                displayTrueFalseAttriTransparent.AssertCheckboxListStyle("background-color", "rgba(255, 255, 255, 0)", "Is Transparent as true property not working. CheckBoxList container background color does not match");

                // Check is border True or false works
                displayTrueFalseAttriTransparent.AssertCheckboxListStyle("border-width", "2px", "Border as true property not working. CheckBoxList container border width does not match");
            });
        }
        
        [Test]
        public void SearchBoxTest()
        {
            WebTestRunner.RunTest(driver =>
            {
            });
        }

        [Test]
        public void KeyTriggersTest()
        {
            // Both lists get their validation providers, names and data names before any key is
            // sent.
            WebTestRunner.RunTest(driver =>
            {
                //Arrange
                var runFlowPage = RunFlow(driver, "0e35bcdb-9fa5-11e7-9c02-902b34cd2d01"); //enter form id

                // This list receives every key press in the test.
                var checkBoxListWithKeyTriggers = runFlowPage.GetComponentByID<SilverCheckBoxList>("b2fd9c5a-b934-4da8-9544-6e6f45b82cee"); //enter control id
                checkBoxListWithKeyTriggers.Validation = ValidationProvider(checkBoxListWithKeyTriggers.InitializeValidationParam());
                checkBoxListWithKeyTriggers.Name = "CheckBoxList with key triggers";

                // This list is filled by the data flow that the C key runs, and it also receives a
                // required validation from the E key.
                var doctorsCheckBoxList = runFlowPage.GetComponentByID<SilverCheckBoxList>("baefef4f-1711-4d11-8adf-09ffae2a6fb8"); //enter control id
                doctorsCheckBoxList.Validation = ValidationProvider(doctorsCheckBoxList.InitializeValidationParam());
                // The Name is passed as the last argument to HasRequiredValidation for this list.
                doctorsCheckBoxList.Name = "fruits CheckBoxList ";
                var submitButton = runFlowPage.GetComponentByID<SilverButton>("2dc2fe66-693d-4d0a-92e6-c7197558597f");

                // Both data names are used only by the required validation checks at the end of
                // the test.
                checkBoxListWithKeyTriggers.DataName = "selected CheckBoxList with key triggers";
                doctorsCheckBoxList.DataName = "selected Flow: selected phone";

                // The list is waited on so the first label exists before SetFocus is called with
                // it.
                checkBoxListWithKeyTriggers.WaitForCheckBoxes();
                // Apple is the item focused before every key; both labels are also the expected
                // contents of the list filled by the C key.
                var checkBoxesLoaded = new[] {"Apple", "Mango"};
                var hasStaticBrands = checkBoxListWithKeyTriggers.HasCheckBoxes(checkBoxesLoaded);
                FrameworkUnitTestAssertion.Assert(hasStaticBrands, "CheckBoxList with Key triggers is not loaded on 'CheckBoxList key Triggers test Form' expected:'" + string.Join(",", checkBoxesLoaded) + "' getting:" + string.Join(",", checkBoxListWithKeyTriggers.AllCheckBoxes) + ".");

                //GoToControl Trigger with key D
                checkBoxListWithKeyTriggers.SetFocus(checkBoxesLoaded[0]);
                // SetFocus on Apple, on the line before, comes ahead of each key, because D itself
                // moves focus to the submit button and the next key must again reach the list.
                checkBoxListWithKeyTriggers.SendKey("D");
                // IsActive on the button shows that focus moved there.
                FrameworkUnitTestAssertion.Assert(submitButton.IsActive(), "GoToControl trigger is not working on CheckBoxList form control expected focused element:'button'");

                //Aggregator Key 
                checkBoxListWithKeyTriggers.SetFocus(checkBoxesLoaded[0]);
                // Focus is set back on Apple just before this key.
                checkBoxListWithKeyTriggers.SendKey("C");
                // The C key runs the data flow, so the target list is waited on before its items
                // are read.
                doctorsCheckBoxList.WaitForCheckBoxes();
                var hasCardiologist = doctorsCheckBoxList.HasCheckBoxes(checkBoxesLoaded);
                // The target list must receive the same Apple and Mango labels as the source.
                FrameworkUnitTestAssertion.Assert(hasCardiologist, "RunDataFlow key trigger is not working on CheckBoxList expected data from DataFlow is:'" + string.Join(",", checkBoxesLoaded) + "' getting:'" + string.Join(",", doctorsCheckBoxList.AllCheckBoxes) + "'.");

                //RunValidation key trigger which have fatal message,  type 1- Fatal, design bold and red colour.
                checkBoxListWithKeyTriggers.SetFocus(checkBoxesLoaded[0]);
                checkBoxListWithKeyTriggers.SendKey("I");
                var validationOnListControl = checkBoxListWithKeyTriggers.HasValidationWithMessage("Validation Rule Broken", null, checkBoxListWithKeyTriggers.Name);
                FrameworkUnitTestAssertion.Assert(validationOnListControl, "RunValidation key trigger is not working on CheckBoxList, a Fatal validation is expected on 'CheckBoxListWithKeyTriggers' on 'CheckBoxList key Triggers test Form' but no validation found.");

                // Focus is set on Apple once more before the last key.
                checkBoxListWithKeyTriggers.SetFocus(checkBoxesLoaded[0]);
                // The E key triggers the action that raises required validations on both lists.
                checkBoxListWithKeyTriggers.SendKey("E");
                // Only the second list is waited on for its validation before both lists are
                // checked.
                doctorsCheckBoxList.WaitForValidation();
                var hasFatalValidationOnCheckBoxListTakingInput = checkBoxListWithKeyTriggers.HasRequiredValidation(checkBoxListWithKeyTriggers.DataName, checkBoxListWithKeyTriggers.Name);
                var hasFatalValidationOnCheckBoxListGettingValueViaFlowTriggeredViaKey = doctorsCheckBoxList.HasRequiredValidation(doctorsCheckBoxList.DataName, doctorsCheckBoxList.Name);
                FrameworkUnitTestAssertion.Assert(hasFatalValidationOnCheckBoxListTakingInput, "TriggerAction key trigger is not working on CheckBoxList, a required validation is expected on 'CheckBoxListWithKeyTriggers'  on 'CheckBoxList key Triggers test Form' but no validation found.");
                // Both lists must show a required validation after the E key.
                FrameworkUnitTestAssertion.Assert(hasFatalValidationOnCheckBoxListGettingValueViaFlowTriggeredViaKey, "TriggerAction key trigger is not working on CheckBoxList, a required validation is expected on 'fruitsCheckBoxList' on 'CheckBoxList key Triggers test Form' but no validation found.");
            });
        }

        /// <summary>
        /// Selecting BMW on a trigger list runs an outcome rule that raises a required validation
        /// on a second list; selecting two items there and waiting for the spinner must show those
        /// items in a plain list control.
        /// </summary>
        [Test]
        public void OutcomeRuleTest()
        {
            // Only one flow is opened, but the result list is read after a spinner wait that
            // follows the second selection.
            WebTestRunner.RunTest(driver =>
            {
                //Arrange
                var runFlowPage = RunFlow(driver, "a001798f-a1f9-11e7-9c02-902b34cd2d01"); //enter form id
                // The trigger list's selection runs the outcome rule.
                var triggerCheckBoxList = runFlowPage.GetComponentByID<SilverCheckBoxList>("d865ea02-dedf-4c0a-b52c-c5f0b12e23db");
                var checkBoxListWithTrigger = runFlowPage.GetComponentByID<SilverCheckBoxList>("dc05866d-4a70-4d5a-bb23-88b70a729732"); //enter control id
                // The second list needs its provider, Name and DataName before
                // HasRequiredValidation is called on it.
                checkBoxListWithTrigger.Validation = ValidationProvider(checkBoxListWithTrigger.InitializeValidationParam());
                checkBoxListWithTrigger.Name = "CheckBoxList trigger on value changed";
                checkBoxListWithTrigger.DataName = "selected CheckBoxList trigger on value changed";

                // The trigger list is waited on before its BMW and Audi items are checked.
                triggerCheckBoxList.WaitForCheckBoxes();
                var hasStaticBrands = triggerCheckBoxList.HasCheckBoxes(new[] { "BMW", "Audi"});
                FrameworkUnitTestAssertion.Assert(hasStaticBrands, "Fail: Checkbox list is not loaded with expected values. expected:'" + string.Join(",", new[] { "BMW", "Audi" }) + "' getting:" + string.Join(",", triggerCheckBoxList.AllCheckBoxes) + ".");

                // Checking BMW runs the outcome rule, which must leave a required validation on
                // the second list.
                triggerCheckBoxList.Selected = new [] { "BMW" };// flow
                FrameworkUnitTestAssertion.Assert(checkBoxListWithTrigger.HasRequiredValidation(checkBoxListWithTrigger.DataName,checkBoxListWithTrigger.Name), "Fail: 'Outcome rule trigger on value changed', required validation is not shown on checkBoxListTriggerOnSelectionChanged.");
                // Pune and BMW are checked together on the second list.
                checkBoxListWithTrigger.Selected = new[] { "Pune", "BMW" };
                // The spinner wait comes before the result list is looked up.
                runFlowPage.WaitUntilSpinnerGone();
                // The result is read from a SilverList, not a check box list, through IsInList.
                var checkBoxList = runFlowPage.GetComponentByID<SilverList>("25557c39-d9f1-45b5-aaf9-6b1386314cfc");
                // Both items selected on the second list must appear in the result list.
                FrameworkUnitTestAssertion.Assert(checkBoxList.IsInList(new [] { "Pune", "BMW" }), "Fail: Outcome Rule Trigger on selection changed', list does not have selected item of checkBoxListTriggerOnSelectionChanged.");
            });
        }

        /// <summary>
        /// Uses the same flow and control IDs as BasicTest to check the tab order phone list,
        /// submit button, cars list, custom list and back to the phone list; the method is virtual,
        /// so a derived fixture can replace the whole sequence.
        /// </summary>
        [Test]
        public virtual void TabbingTest()
        {
            // Only tab moves are tested here; nothing is submitted.
            WebTestRunner.RunTest(driver =>
            {
                // Arrange
                var selectedCheckBoxes = new[] { "Apple", "Nokia"};
                // The same flow ID as BasicTest opens the same form.
                var runFlowPage = RunFlow(driver, "d422bb4a-9dd4-11e7-9c02-902b34cd2d01");
                var phoneBrandsCheckBoxList = runFlowPage.GetComponentByID<SilverCheckBoxList>("b338f846-c1d1-4c96-ad9c-a279ea64f5a8");
                var carsCheckBoxList = runFlowPage.GetComponentByID<SilverCheckBoxList>("98972117-691c-4dab-a08d-690cdee2788a");
                var customTypeCheckBoxList = runFlowPage.GetComponentByID<SilverCheckBoxList>("b0c1180c-20b2-4775-a5db-311d69846534");
                // The submit button is checked only for focus here and is never clicked.
                var submitButton = runFlowPage.GetComponentByID<SilverButton>("66dace2d-b40f-4738-b6d6-dc5cfb20fa89");

                // The list is waited on before IsLoaded and the default selection are checked.
                phoneBrandsCheckBoxList.WaitForCheckBoxes();
                FrameworkUnitTestAssertion.Assert(phoneBrandsCheckBoxList.IsLoaded, "Fail: checkBoxList is not loaded on form.");

                var hasDefaultSelected = phoneBrandsCheckBoxList.HasSelectedCheckBoxes(new[] { "LG", "MI" });
                // LG and MI must be checked by default before any interaction.
                FrameworkUnitTestAssertion.Assert(hasDefaultSelected, "Default selected is not working on CheckBoxList Expected selected: 'LG,MI' received:" + string.Join(",", phoneBrandsCheckBoxList.Selected));

                // Setting the selection is done to put focus on the phone list, which is what the
                // next assertion checks.
                phoneBrandsCheckBoxList.Selected = selectedCheckBoxes;
                // After the selection the phone list must hold focus.
                FrameworkUnitTestAssertion.Assert(phoneBrandsCheckBoxList.IsActive(), "Fail: checkBoxList control does not have focus on it.");

                // Each Tabout is followed by two checks: the control has lost focus, and the next
                // control in the expected order has gained it.
                phoneBrandsCheckBoxList.Tabout();
                FrameworkUnitTestAssertion.Assert(!phoneBrandsCheckBoxList.IsActive(), "Fail: checkBoxList control still have focus on it even after tabout from it.");

                // The submit button follows the phone list in the tab order.
                FrameworkUnitTestAssertion.Assert(submitButton.IsActive(), "Fail: submitButton does not get focused.");
                submitButton.Tabout();
                FrameworkUnitTestAssertion.Assert(!submitButton.IsActive(), "Fail: submitButton control still have focus on it even after tabout from it.");

                // The cars list comes after the submit button.
                FrameworkUnitTestAssertion.Assert(carsCheckBoxList.IsActive(), "Fail: carsCheckBoxList does not get focused.");
                carsCheckBoxList.Tabout();
                FrameworkUnitTestAssertion.Assert(!carsCheckBoxList.IsActive(), "Fail: carsCheckBoxList control still have focus on it even after tabout from it.");

                // The custom list is the last before focus wraps.
                FrameworkUnitTestAssertion.Assert(customTypeCheckBoxList.IsActive(), "Fail: customTypeCheckBoxList does not get focused.");
                customTypeCheckBoxList.Tabout();
                FrameworkUnitTestAssertion.Assert(!customTypeCheckBoxList.IsActive(), "Fail: customTypeCheckBoxList control still have focus on it even after tabout from it.");

                // After the custom list, focus must return to the phone list, which closes the
                // cycle.
                FrameworkUnitTestAssertion.Assert(phoneBrandsCheckBoxList.IsActive(), "Fail: checkBoxList does not get focused .");
            });
        }

        /// <summary>
        /// Chains one behaviour into the next on one form: an outcome rule shows a hidden list,
        /// selecting on that list runs a data flow, selecting a car raises a required validation,
        /// and the validation rule is then satisfied with Apple and broken again by unchecking it;
        /// each assertion depends on every step before it.
        /// </summary>
        [Test]
        public void ComplexTest()
        {
            // Everything below runs on the one form opened here; nothing is submitted.
            WebTestRunner.RunTest(driver =>
            {
                // Arrange
                var runFlowPage = RunFlow(driver, "d24c1d0d-a28c-11e7-9c02-902b34cd2d01");
                // The first list's three items drive the whole chain.
                var outcomeRuleCheckBox = runFlowPage.GetComponentByID<SilverCheckBoxList>("2f6cbcf6-49c8-4289-a10a-4789dc054780");
                var hiddenCheckBox = runFlowPage.GetComponentByID<SilverCheckBoxList>("89132a76-117c-4315-acc4-5604d14549e7");
                var dataFlowCheckBox = runFlowPage.GetComponentByID<SilverCheckBoxList>("a108fb84-949a-4a81-a8cb-376f2c142870");
                var validationRuleCheckBox = runFlowPage.GetComponentByID<SilverCheckBoxList>("a6677a1e-431f-4511-bb6b-f1c5df2981bd");
                // The validation list gets its provider and Name before any validation helper is
                // called on it.
                validationRuleCheckBox.Validation = ValidationProvider(validationRuleCheckBox.InitializeValidationParam());
                validationRuleCheckBox.Name = "CheckBoxList with Validation Rule";
                // The submit button is fetched but no step in this test clicks it.
                var submitButton = runFlowPage.GetComponentByID<SilverButton>("178502bf-cf36-491b-af2f-4cc7e2b59ed1");
                // The first list is waited on before its three labels are compared.
                outcomeRuleCheckBox.WaitForCheckBoxes();
                // These three labels must be present on the first list.
                var outcomeRuleCheckBoxLoaded = new[] {"Show CheckBoxList", "Hide CheckBoxList", "Trigger OutcomeRule"};
                var hasStaticBrands = outcomeRuleCheckBox.HasCheckBoxes(outcomeRuleCheckBoxLoaded);
                FrameworkUnitTestAssertion.Assert(hasStaticBrands, "CheckBoxList with Static string input is not loaded on 'ComplexTest Form' expected:'" + string.Join(",", outcomeRuleCheckBoxLoaded) + "' getting:" + string.Join(",", outcomeRuleCheckBox.AllCheckBoxes) + ".");
                
                // Prepare by triggering the outcome rule
                outcomeRuleCheckBox.Selected = new[] {"Show CheckBoxList"};

                // checkBoxList later becomes visible
                hiddenCheckBox.WaitForCheckBoxes();
                // Selecting "Show CheckBoxList" runs the rule that shows this list; it was waited
                // on just above, so IsVisible reads the rule's result.
                FrameworkUnitTestAssertion.Assert(hiddenCheckBox.IsVisible(), "Visibility rule is not working correctly on CheckBoxList form control.");
                // The newly shown list must offer "Trigger DataFlow".
                hasStaticBrands = hiddenCheckBox.HasCheckBoxes(new [] { "Trigger DataFlow" });
                FrameworkUnitTestAssertion.Assert(hasStaticBrands, "Visibility rule is not working correctly on CheckBoxList form control. Expected checkBox: 'Trigger DataFlow', getting:" + string.Join(",", hiddenCheckBox.AllCheckBoxes));
                
                // Prepare by triggering data flow
                hiddenCheckBox.Selected = new[] {"Trigger DataFlow"};
                // Selecting "Trigger DataFlow" runs the flow that fills this list, so it is waited
                // on first.
                dataFlowCheckBox.WaitForCheckBoxes();
                // The flow must deliver BMW, Audi and Ferrari.
                hasStaticBrands = dataFlowCheckBox.HasCheckBoxes(new[] { "BMW", "Audi", "Ferrari" });
                FrameworkUnitTestAssertion.Assert(hasStaticBrands, "DataFlow is not after Visibility rule get triggered on CheckBoxList form control. Expected checkBox: 'BMW, Audi, Ferrari', getting:" + string.Join(", ", dataFlowCheckBox.AllCheckBoxes));
                // Selecting BMW runs the outcome rule that raises a required validation on the
                // last list.
                dataFlowCheckBox.Selected = new[] {"BMW"};
                // DataName is set just before HasRequiredValidation takes it as its first
                // argument.
                validationRuleCheckBox.DataName = "selected CheckBoxList with Validation Rule";
                // The required validation must be present on the last list.
                FrameworkUnitTestAssertion.Assert(validationRuleCheckBox.HasRequiredValidation(validationRuleCheckBox.DataName, validationRuleCheckBox.Name), "Outcome Rule is not working on CheckBoxList after running Visibility rule and DataFlow on it.");
                // Checking Apple satisfies the required validation on the last list.
                validationRuleCheckBox.Selected = new[] {"Apple" };
                // WaitUntilAllValidationsGone returns a bool, which is asserted, so a timeout
                // fails the test instead of passing quietly.
                FrameworkUnitTestAssertion.Assert(validationRuleCheckBox.WaitUntilAllValidationsGone(), "Fail: Getting validation checkbox list, Validation Rule is not working on CheckBoxList after running Visibility rule, DataFlow and Outcome rule on it. ");
                // Unchecking Apple leaves the list without the BMW value the rule asks for.
                validationRuleCheckBox.Uncheck(new[] { "Apple" });
                // The rule's own message must now be shown on the list.
                FrameworkUnitTestAssertion.Assert(validationRuleCheckBox.HasValidationWithMessage("CheckList values must contains BMW", null, validationRuleCheckBox.Name), "Validation Rule is not working on CheckBoxList after running Visibility rule, DataFlow and Outcome rule on it.");
            });
        }
    }
}
