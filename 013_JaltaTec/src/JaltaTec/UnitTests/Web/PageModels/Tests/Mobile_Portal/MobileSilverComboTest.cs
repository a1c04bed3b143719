/*
 * Runs browser-driven NUnit tests against combo-box controls on mobile run-flow pages. Each test
 * gets a driver from WebTestRunner.RunTest, opens a flow page by id, looks up controls by id, and
 * then drives them by setting selections, clicking buttons or sending key triggers. It asserts
 * list contents, selections, styles, visibility, enable state and validation messages. Paired
 * legacy-rule and active-flow tests open different flows but share one private helper, so both
 * flows must expose the same control ids. Within a test the steps run in order, because earlier
 * selections and clicks set the state that later assertions read.
 */
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Validation;
using JaltaTec.UnitTests.Web.PageModels.Controls.Mobile;
using JaltaTec.UnitTests.Web.PageModels.Mobile;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Mobile_Portal
{
    /// <summary>
    /// The fixture derives from BaseUnitTest and carries a two-part FrameworkUnitTestCategory next
    /// to NUnit's TestFixture. Every test body in the class runs inside a WebTestRunner.RunTest
    /// lambda, and the driver that lambda receives is the only way a test reaches the browser.
    /// </summary>
    [FrameworkUnitTestCategory("Mobile Portal", "Silver Combo")]
    [TestFixture]
    public class MobileSilverComboTest : BaseUnitTest
    {
        /// <summary>
        /// Each read of this property returns a factory. Calling the factory with a
        /// ValidationParameters builds a new MobileValidationProvider. Tests assign the result to a
        /// button's Validation before querying that button's validations, in KeyTriggerTest and
        /// RunAssumingOutcomeTestWithActiveFormFlows; the other tests never assign it.
        /// </summary>
        protected Func<ValidationParameters, IValidationProvider> ValidationProvider => (validationParam) => new MobileValidationProvider(validationParam);

        /// <summary>
        /// Checks the static configuration first: the three list sources, the default selection,
        /// initial disable and hide, the custom font and the CSS class. It then uses two clicks of
        /// one button to check required validation, first on a standalone combo and then on a
        /// parent/child pair whose child list depends on the parent's selection.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                //Arrange
                MobileRunFlowPage flow = new MobileRunFlowPage(driver, "7f184df3-9d29-11e7-9c00-902b34b41aa4");
                // The spinner wait comes before any GetComponentByID call, so component lookups
                // run only after the page's loading indicator has cleared.
                flow.WaitUntilSpinnerGone();
                //getting components
                SilverMobileCombo comboWithValueList = flow.GetComponentByID<SilverMobileCombo>("1d46e011-f83c-4acb-82ae-640a2516cd96");
                SilverMobileCombo comboWithStaticList = flow.GetComponentByID<SilverMobileCombo>("bc36eab5-a65f-4ada-8197-5cbac1d019c8");
                SilverMobileCombo comboWithValueTypeCollectionInput = flow.GetComponentByID<SilverMobileCombo>("0273e732-ca80-4425-bce3-c710f8e5f092");
                SilverMobileCombo comboWithItemSelected = flow.GetComponentByID<SilverMobileCombo>("acf5fb8a-0adf-4064-b1af-04a8c2da52d2");
                SilverMobileCombo comboWithDisableOption = flow.GetComponentByID<SilverMobileCombo>("d9ea7944-7a37-47d0-8480-2ede5c058cbf");
                SilverMobileCombo comboWithHideOption = flow.GetComponentByID<SilverMobileCombo>("d9b336c7-08a8-4b5a-83f4-151a7ce935f5");
                SilverMobileCombo silverComboWithCustomFont = flow.GetComponentByID<SilverMobileCombo>("3d477e97-b960-40b9-8e7b-8dc2324045e5");
                SilverMobileCombo silverComboWithCSS = flow.GetComponentByID<SilverMobileCombo>("c27d0dab-5f29-43fc-99cb-5d90dbad3eb2");
                SilverMobileCombo comboBoxOutput = flow.GetComponentByID<SilverMobileCombo>("c7acbc9f-a087-4944-b495-1966c4dbbfe3");
                // DataName and Name are set on these three combos because the later
                // HasRequiredValidation calls receive exactly these two properties as arguments.
                // Editing either string changes what those checks are given. The other combos are
                // used without either property being set.
                comboBoxOutput.DataName = "selected ComboBox Output";
                comboBoxOutput.Name = "ComboBox Output";
                SilverMobileCombo comboBoxInput = flow.GetComponentByID<SilverMobileCombo>("cdb1a582-2b35-4d87-9ed2-aba332d6afd0");
                comboBoxInput.DataName = "Selected: ComboBox Input";
                comboBoxInput.Name = "ComboBox Input";
                SilverMobileCombo silverComboWithRequiredValidation = flow.GetComponentByID<SilverMobileCombo>("ea63f542-3cb0-4019-b621-574f3751714e");
                silverComboWithRequiredValidation.DataName = "selected ComboBoxOutputScenarioRequired";
                silverComboWithRequiredValidation.Name = "ComboBoxOutputScenarioRequired";
                SilverButton button = flow.GetComponentByID<SilverButton>("f6f53c9e-ec6b-4e2e-9edf-178631c56c2f");
                //Act
                string[] valuesList = { "Chess", "Cricket", "Hockey", "Games" };
                // The same valuesList array variable is reassigned for each list source, and each
                // reassignment replaces the expected set. The data-name source expects four items,
                // the static source four, and the flow collection input two.
                comboWithValueList.AssertListItems(valuesList, "Fail: Not getting expected items under list when passing values via data name.");
                valuesList = new string[] { "India", "China", "USA", "UK" };
                comboWithStaticList.AssertListItems(valuesList, "Fail: Not getting expected items under list when passing static values.");
                valuesList = new string[] { "AP", "MP" };
                comboWithValueTypeCollectionInput.AssertListItems(valuesList, "Fail: Not getting expected items under list when passing values via flow.");
                //Assert
                comboWithItemSelected.AssertSelectedItem("1000.23", "Fail: Not getting given default selected item as selected at runtime.");
                // Both checks involve no user action. The combos are expected to be disabled and
                // hidden from the start, and the With-Wait variants return a boolean that
                // FrameworkUnitTestAssertion.Assert evaluates.
                FrameworkUnitTestAssertion.Assert(comboWithDisableOption.IsDisabledWithWait(), "Fail: SilverMobileCombo is enable, even after making its 'Initially Enable' property as false.");
                FrameworkUnitTestAssertion.Assert(comboWithHideOption.IsHiddenWithWait(), "Fail: SilverMobileCombo is visible, even after making its 'Initially Visible' property as false.");

                // The first click happens while the required combo is still empty, which is the
                // state the next assertion needs. Assigning an item through the SelectedItem
                // setter afterwards must then clear every validation on that combo, as
                // HasNoValidations checks.
                button.Click();
                FrameworkUnitTestAssertion.Assert(silverComboWithRequiredValidation.HasRequiredValidation(silverComboWithRequiredValidation.DataName, silverComboWithRequiredValidation.Name), "Fail: required validation is not shown on combo box ");
                silverComboWithRequiredValidation.SelectedItem = "Honda";
                FrameworkUnitTestAssertion.Assert(silverComboWithRequiredValidation.HasNoValidations(), "Fail: After selecting value for combo box list,required validation is still shown on combo box.");
                // The font family is checked through HasFontFamily as a boolean. The remaining
                // font properties go through AssertItemTextStyle, which takes a CSS property name,
                // an expected value and a failure message.
                FrameworkUnitTestAssertion.Assert(silverComboWithCustomFont.HasFontFamily("Times New Roman"), "Fail: Given font family via custom font is not applied on the combo list's item.");
                // The expected values use the forms written here: a pixel size, the colour as rgba
                // with an alpha of 1, the weight as the number 700, and the keywords italic and
                // underline. Any new expectation in this block should be written in the same form.
                silverComboWithCustomFont.AssertItemTextStyle("font-size", "15px", "Fail: Given font size via custom font is not applied on the combo list's item.");
                silverComboWithCustomFont.AssertItemTextStyle("color", "rgba(255, 255, 102, 1)", "Fail: Given font color via custom font is not applied on the combo list's item.");
                silverComboWithCustomFont.AssertItemTextStyle("font-style", "italic", "Fail: Given font style via custom font is not applied on the combo list's item.");
                silverComboWithCustomFont.AssertItemTextStyle("font-weight", "700", "Fail: Given font weight via custom font is not applied on the combo list's item.");
                silverComboWithCustomFont.AssertItemTextStyle("text-decoration", "underline", "Fail: Given text decoration via custom font is not applied on the combo list's item.");

                // These checks target the list container rather than the item text. Only the top
                // and left widths are checked (3px and 2px). Colours are checked on all four
                // sides: the left side is expected to be green, rgba(0, 128, 0, 1), and the top,
                // right and bottom sides red, rgba(255, 0, 0, 1).
                silverComboWithCSS.AssertContainerStyle("border-style", "solid", "Fail: Given border style via CSS class is not applied on the combo list's container.");
                silverComboWithCSS.AssertContainerStyle("border-top-width", "3px", "Fail: Given border top width color via CSS class is not applied on the combo list's container.");
                silverComboWithCSS.AssertContainerStyle("border-top-color", "rgba(255, 0, 0, 1)", "Fail: Given border top color via CSS class is not applied on the combo list's container.");
                silverComboWithCSS.AssertContainerStyle("border-left-width", "2px", "Fail: Given border left width color via CSS class is not applied on the combo list's container.");
                silverComboWithCSS.AssertContainerStyle("border-left-color", "rgba(0, 128, 0, 1)", "Fail: Given border left color via CSS class is not applied on the combo list's container.");
                silverComboWithCSS.AssertContainerStyle("border-right-color", "rgba(255, 0, 0, 1)", "Fail: Given border right color via CSS class is not applied on the combo list's container.");
                silverComboWithCSS.AssertContainerStyle("border-bottom-color", "rgba(255, 0, 0, 1)", "Fail: Given border bottom color via CSS class is not applied on the combo list's container.");

                // This second click of the same button comes while the output combo has nothing
                // selected. So both the output combo and the dependent input combo must show
                // required validation, and the input combo's list must be empty, with a count of
                // 0.
                button.Click();
                FrameworkUnitTestAssertion.Assert(comboBoxOutput.HasRequiredValidation(comboBoxOutput.DataName, comboBoxOutput.Name), "Fail: Required validation is not shown on outputComboForDependentDataFlow");
                FrameworkUnitTestAssertion.Assert(comboBoxInput.HasRequiredValidation(comboBoxInput.DataName, comboBoxInput.Name), "Fail: Required validation is not shown on inputComboForDependentDataFlow");
                comboBoxInput.AssertTotalItemsCount(0, "Fail: Total number of items present under inputComboForDependentDataFlow list in not matching.");

                // Selecting "A" on the output combo is what fills the input combo. Two items are
                // expected. Afterwards both combos must be free of validations, the input
                // included, even though nothing is ever selected on the input itself.
                string[] listItems = { "A", "B", "C" };
                comboBoxOutput.AssertListItems(listItems, "Fail: Expected items is not present under outputComboForDependentDataFlow.");
                comboBoxOutput.SelectedItem = "A";
                comboBoxOutput.AssertSelectedItem("A", "Fail: Correct item under outputComboForDependentDataFlow is not selected.");
                listItems = new string[] { "Apple", "Ant" };
                comboBoxInput.AssertListItems(listItems, "Fail: Expected items is not present under inputComboForDependentDataFlow when selecting 'A' from outputComboForDependentDataFlow.");
                FrameworkUnitTestAssertion.Assert(comboBoxOutput.HasNoValidations(), "Fail: Required validation is still shown on outputComboForDependentDataFlow, even after selecting a item from list.");
                FrameworkUnitTestAssertion.Assert(comboBoxInput.HasNoValidations(), "Fail: Required validation is still shown on inputComboForDependentDataFlow, even after selecting a item from outputComboForDependentDataFlow list on which it is dependent.");

                // Changing the output combo from "A" to "C" must swap the input's list. The
                // expectation becomes the three C items instead of the two A items, so the input's
                // list has to follow the latest parent selection and not the first one.
                comboBoxOutput.SelectedItem = "C";
                comboBoxOutput.AssertSelectedItem("C", "Fail: Correct item under outputComboForDependentDataFlow is not selected.");
                listItems = new string[] { "Cat", "Car", "Cartar" };
                comboBoxInput.AssertListItems(listItems, "Fail: Expected items is not present under inputComboForDependentDataFlow when selecting 'C' from outputComboForDependentDataFlow.");
            });
        }

        /// <summary>
        /// Drives the combos with ExecuteKeyTrigger letters and no clicks. Going by the assertions
        /// that follow each key, "D" precedes the data-flow check, "A" precedes the validation
        /// check and "B" precedes the action-control check. "C" is sent once before the first
        /// selection of each source combo.
        /// </summary>
        [Test]
        public void KeyTriggerTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                //Arrange
                MobileRunFlowPage flow = new MobileRunFlowPage(driver, "db62d946-9f54-11e7-9c00-902b34b41aa4");
                //getting components
                SilverMobileCombo valueTypeCountryComboBox = flow.GetComponentByID<SilverMobileCombo>("b1fce198-8f6b-4f06-980c-df481ac35cce");
                // The GotDataFlow combos only receive values. They are read by the assertions,
                // while every selection and key trigger goes to the matching source combo.
                SilverMobileCombo valueTypeGotDataFlowComboBox = flow.GetComponentByID<SilverMobileCombo>("6b6d3449-df14-4412-ae82-35e8d85a2f06");
                SilverMobileCombo complexTypeCountryComboBox = flow.GetComponentByID<SilverMobileCombo>("6541f5f5-dc3c-4ff1-987d-bf9ee43be6f3");
                SilverMobileCombo complexTypeGotDataFlowComboBox = flow.GetComponentByID<SilverMobileCombo>("221b3da4-4129-437b-9b01-586ae43eda85");
                SilverButton button = flow.GetComponentByID<SilverButton>("f23eb33e-cfef-4922-887a-69e4a1b4359c");
                // The button's Validation has to be in place before GetAllFatalValidations is
                // called on it. Its provider is built from whatever the button's own
                // InitializeValidationParam returns.
                button.Validation = ValidationProvider(button.InitializeValidationParam());
                //Run Data Flow
                valueTypeCountryComboBox.ExecuteKeyTrigger("C");
                valueTypeCountryComboBox.SelectItem("India");
                valueTypeCountryComboBox.ExecuteKeyTrigger("D");
                // The expected value is read from the source's SelectedItem when the call is made,
                // and HasValueWithWait is given two seconds for the target to match it. C#
                // evaluates arguments left to right, so the Actual and Expected format values are
                // read after that wait has returned.
                FrameworkUnitTestAssertion.Assert(valueTypeGotDataFlowComboBox.HasValueWithWait(valueTypeCountryComboBox.SelectedItem, TimeSpan.FromSeconds(2)), "Fail: Unable to run key trigger RunDataFlow on value type. CountryComboBox doesn't got data flow value." +
                          "Actual value {0} & Expected value {1}", valueTypeGotDataFlowComboBox.SelectedItem, valueTypeCountryComboBox.SelectedItem);
                //Run Validation
                valueTypeCountryComboBox.ExecuteKeyTrigger("A");
                // First value-type pass: with "India" selected, the "A" trigger must put the
                // rule's message on the target combo. The message text asks for UK, so this
                // selection breaks the rule.
                FrameworkUnitTestAssertion.Assert(valueTypeGotDataFlowComboBox.HasValidationWithMessage("Validation Rule Broken Selected item should be UK."), "Fail: Fatal validation not shown " +
                         "for value type when rule run on KeyTrigger.");


                // Second value-type pass: selecting "UK" and repeating "D" then "A" must satisfy
                // the rule. The check therefore switches to WaitUntilAllValidationsGone, and the
                // HasFatalValidations result appears only in the failure message.
                valueTypeCountryComboBox.SelectItem("UK");
                valueTypeCountryComboBox.ExecuteKeyTrigger("D");
                FrameworkUnitTestAssertion.Assert(valueTypeGotDataFlowComboBox.HasValueWithWait(valueTypeCountryComboBox.SelectedItem, TimeSpan.FromSeconds(2)), "Fail: Unable to run key trigger RunDataFlow on value type. CountryComboBox doesn't got data flow value." +
                          "Actual value {0} & Expected value {1}", valueTypeGotDataFlowComboBox.SelectedItem, valueTypeCountryComboBox.SelectedItem);
                //Run Validation
                valueTypeCountryComboBox.ExecuteKeyTrigger("A");
                FrameworkUnitTestAssertion.Assert(valueTypeGotDataFlowComboBox.WaitUntilAllValidationsGone(), "Fail: Unable to run key trigger RunValidation on value type. CountryComboBox still shows validation error." +
                         "Actual value {0} & Expected value False", valueTypeGotDataFlowComboBox.HasFatalValidations());
                //Run ActionControl
                valueTypeCountryComboBox.ExecuteKeyTrigger("B");
                // Count() is the System.Linq extension applied to what GetAllFatalValidations
                // returns. The check passes when at least one fatal validation is present on the
                // button, which is how the action-control trigger sent by "B" is detected.
                FrameworkUnitTestAssertion.Assert(button.GetAllFatalValidations().Count() > 0, "Fail: Unable to run key trigger ActionControl on value type. ActionControl trigger doesn't click Exit button.");

                //Run Data Flow
                complexTypeCountryComboBox.ExecuteKeyTrigger("C");
                // The complex-type pass reverses the value-type order. Here the first selection
                // must leave the target free of validations and the second must raise the rule
                // message, because the expected message asks for the item chosen first.
                complexTypeCountryComboBox.SelectItem("Aaron");
                complexTypeCountryComboBox.ExecuteKeyTrigger("D");
                FrameworkUnitTestAssertion.Assert(complexTypeGotDataFlowComboBox.HasValueWithWait(complexTypeCountryComboBox.SelectedItem, TimeSpan.FromSeconds(2)), "Fail: Unable to run key trigger RunDataFlow on Complex type. ComplexTypeComboBox doesn't got data flow value." +
                          "Actual value {0} & Expected value {1}", complexTypeCountryComboBox.SelectedItem, complexTypeGotDataFlowComboBox.SelectedItem);
                //Run Validation
                complexTypeCountryComboBox.ExecuteKeyTrigger("A");
                FrameworkUnitTestAssertion.Assert(complexTypeGotDataFlowComboBox.WaitUntilAllValidationsGone(), "Fail: Unable to run key trigger RunValidation on Complex type. ComplexTypeComboBox does show validation error." +
                         "Actual value {0} & Expected value False", complexTypeGotDataFlowComboBox.HasFatalValidations());

                // The second complex selection is followed by "D" again, so the target must take
                // on the new value before "A" is sent. Only after that does the validation check
                // run on the changed value.
                complexTypeCountryComboBox.SelectItem("Dmitri");
                complexTypeCountryComboBox.ExecuteKeyTrigger("D");
                FrameworkUnitTestAssertion.Assert(complexTypeGotDataFlowComboBox.HasValueWithWait(complexTypeCountryComboBox.SelectedItem, TimeSpan.FromSeconds(2)), "Fail: Unable to run key trigger RunDataFlow on Complex type. ComplexTypeComboBox doesn't got data flow value." +
                          "Actual value {0} & Expected value {1}", complexTypeCountryComboBox.SelectedItem, complexTypeGotDataFlowComboBox.SelectedItem);
                //Run Validation
                complexTypeCountryComboBox.ExecuteKeyTrigger("A");
                FrameworkUnitTestAssertion.Assert(complexTypeGotDataFlowComboBox.HasValidationWithMessage("Validation Rule Broken Selected Item Should be Aaron"), "Fail: Fatal validation not shown " +
                         "for Complex type when rule run On KeyTrigger.");

                //Run ActionControl
                complexTypeCountryComboBox.ExecuteKeyTrigger("B");
                // This is the same action-control check as in the value-type pass, reading the
                // same button after "B" is sent to the complex source combo.
                FrameworkUnitTestAssertion.Assert(button.GetAllFatalValidations().Count() > 0, "Fail: Unable to run key trigger ActionControl on Complex type. ActionControl trigger doesn't click Exit button.");
            });
        }

        /// <summary>
        /// The legacy and active-form variants differ only in the flow id they open. Both hand the
        /// page to DataFlow, so each flow must contain controls with every id that DataFlow looks
        /// up.
        /// </summary>
        [Test]
        public void DataFlowTestWithLegacyFormRules()
        {
            WebTestRunner.RunTest((driver) =>
            {
                //Arrange
                MobileRunFlowPage flow = new MobileRunFlowPage(driver, "5a30097f-8fd6-11ea-9cc3-902b34b3f4ae");
                // DataFlow receives the page without a spinner wait in front of it. Its own
                // IsLoaded assertions are the first checks on the form.
                DataFlow(flow);
            });
        }

        [Test]
        public void DataFlowTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest((driver) =>
            {
                //Arrange
                MobileRunFlowPage flow = new MobileRunFlowPage(driver, "2fb4e76e-8fe1-11ea-9cc3-902b34b3f4ae");
                DataFlow(flow);
            });
        }

        /// <summary>
        /// Covers four data-flow triggers for value and complex types: value change, selection
        /// change, startup and auto-run. Each trigger combo feeds one receiver. Value-type
        /// receivers are two combos and two text boxes, while all complex-type receivers are
        /// combos. IsLoaded is asserted only on the trigger combos; the receivers are looked up
        /// without a load check.
        /// </summary>
        private void DataFlow(MobileRunFlowPage runFlowPage)
        {
            //getting components
            //data flow silver combo value type
            SilverMobileCombo comboBoxRunOnValueChange = runFlowPage.GetComponentByID<SilverMobileCombo>("aae8c852-60c4-4f9c-92c9-ff47045a19a9");
            // If a trigger combo fails to load, the run stops here with a message naming that
            // trigger, before any selection is made.
            FrameworkUnitTestAssertion.Assert(comboBoxRunOnValueChange.IsLoaded, "Fail: 'First Drop Down' as value type which trigger data flow on 'Run Rule On Value Change' event does not load on form");
            SilverMobileCombo comboBoxGotDataFlowTwo = runFlowPage.GetComponentByID<SilverMobileCombo>("4f7c07ae-15bf-46e5-b47f-0e48eaf5bb5d");
            SilverMobileCombo comboBoxRunOnSelectionChange = runFlowPage.GetComponentByID<SilverMobileCombo>("5f3ba6f3-b3ec-42fc-babe-c2af0bf33856");
            FrameworkUnitTestAssertion.Assert(comboBoxRunOnSelectionChange.IsLoaded, "Fail: 'Second Drop Down' as value type which trigger data flow on 'Selection Change' event does not load on form");
            SilverMobileCombo comboBoxOnFormStartUp = runFlowPage.GetComponentByID<SilverMobileCombo>("25ddb2f7-da93-4ae7-b19e-ed17d1ed8b7f");
            FrameworkUnitTestAssertion.Assert(comboBoxOnFormStartUp.IsLoaded, "Fail: 'Third Drop Down' as value type which trigger data flow on 'Startup' does not load on form");
            SilverMobileCombo comboBoxGotDataFlowSix = runFlowPage.GetComponentByID<SilverMobileCombo>("2e5c0ae1-e62b-4d2d-8bf5-327c2969a86d");
            SilverMobileCombo comboBoxAutoRun = runFlowPage.GetComponentByID<SilverMobileCombo>("c3191781-ad0c-42e7-a5b9-8cb0aeeab0e8");
            FrameworkUnitTestAssertion.Assert(comboBoxAutoRun.IsLoaded, "Fail: 'Fourth Drop Down' as value type which trigger data flow on 'AutoRun' does not load on form");
            // Two receivers are SilverTextBox wrappers and are later checked with
            // AssertUntilTextMatch. Combo receivers use AssertSelectedItem instead.
            SilverTextBox TextBoxGotDataFlowFour = runFlowPage.GetComponentByID<SilverTextBox>("3a6e7ebd-d1e8-474d-b6e6-d764a84556c8");
            SilverTextBox TextBoxGotDataFlowEight = runFlowPage.GetComponentByID<SilverTextBox>("15c11ce3-6a91-43f5-ab70-bcf339cd117f");

            //data flow silver combo complex type
            SilverMobileCombo complexComboBoxRunOnValueChange = runFlowPage.GetComponentByID<SilverMobileCombo>("07c24036-3163-43ed-b933-c15a117bb26f");
            FrameworkUnitTestAssertion.Assert(complexComboBoxRunOnValueChange.IsLoaded, "Fail: 'Complex Type First Drop Down' which trigger data flow on 'Run Rule On Value Change' event does not load on form");
            SilverMobileCombo complexComboBoxGotDataFlowTwo = runFlowPage.GetComponentByID<SilverMobileCombo>("2e3138b5-92d4-4021-ac84-d902e2285bdb");
            SilverMobileCombo complexComboBoxRunOnSelectionChange = runFlowPage.GetComponentByID<SilverMobileCombo>("69a67d4c-b9fe-4157-ab74-2f3de26e9e2d");
            FrameworkUnitTestAssertion.Assert(complexComboBoxRunOnSelectionChange.IsLoaded, "Fail: 'Complex Type Second Drop Down' which trigger data flow on 'Selection Change' event does not load on form");
            SilverMobileCombo complexComboBoxGotDataFlowFour = runFlowPage.GetComponentByID<SilverMobileCombo>("5c025f10-b151-4f47-93c9-f86f8be4cf56");
            SilverMobileCombo complexComboBoxOnFormStartUp = runFlowPage.GetComponentByID<SilverMobileCombo>("41525029-0183-43f9-bfa8-bfa4929fa689");
            FrameworkUnitTestAssertion.Assert(complexComboBoxOnFormStartUp.IsLoaded, "Fail: 'Complex Type Third Drop Down' which trigger data flow on 'Startup' does not load on form");
            SilverMobileCombo complexComboBoxGotDataFlowSix = runFlowPage.GetComponentByID<SilverMobileCombo>("08f2ccc5-4426-482c-96ed-7322b8a6f9e9");
            SilverMobileCombo complexComboBoxAutoRun = runFlowPage.GetComponentByID<SilverMobileCombo>("19876e35-8441-4118-9898-a2632a403f7e");
            FrameworkUnitTestAssertion.Assert(complexComboBoxAutoRun.IsLoaded, "Fail: 'Complex Fourth Drop Down' which trigger data flow on 'AutoRun' does not load on form");
            // This receiver is wrapped as SilverMobileCombo, so the auto-run check below uses
            // AssertSelectedItem with an integer argument, not the TimeSpan overload of the
            // text-box check.
            SilverMobileCombo TextBoxComplexGotDataFlowEight = runFlowPage.GetComponentByID<SilverMobileCombo>("34009a88-16c2-4e28-82e7-6e01f551daa4");
            // doneButton is looked up here and not used again in this method.
            SilverButton doneButton = runFlowPage.GetComponentByID<SilverButton>("2fecbe03-1bac-4de2-b7b4-73a67163e450");

            //Act
            comboBoxRunOnValueChange.SelectedItem = "Hockey";
            // Setting SelectedItem on the source is the whole trigger; no click or key is sent.
            // The value-change flow must copy "Hockey" into the receiving combo.
            comboBoxGotDataFlowTwo.AssertSelectedItem("Hockey", "Fail: Silver combo list does not gets the selected item from other silver combo list via data flow run on value change of value type.");
            // The selection-change source is set to "65". Its receiver is a text box, checked next
            // against the combo's reported selection.
            comboBoxRunOnSelectionChange.SelectedItem = "65";

            // The expected text is taken from the source's SelectedItem after the setter has run,
            // not from the literal. For example, if the combo reports "65", the text box must show
            // "65".
            TextBoxGotDataFlowFour.AssertUntilTextMatch(comboBoxRunOnSelectionChange.SelectedItem, "Fail: Text box does not gets the selected item value from silver combo list via data flow run on selection change of value type.");
            // The startup case involves no action. The receiver must already hold the startup
            // combo's current selection, whatever that value is.
            comboBoxGotDataFlowSix.AssertSelectedItem(comboBoxOnFormStartUp.SelectedItem, "Fail: Fail : Silver combo list does not gets the selected item from other silver combo list via data flow run at start up of value type.");
            // The auto-run receiver is given a seven-second limit, which is two seconds more than
            // the five-second delay stated below.
            comboBoxAutoRun.SelectedItem = "Microsoft";
            //Added time out since data flow is getting trigger after 5 seconds of form load
            TextBoxGotDataFlowEight.AssertUntilTextMatch(comboBoxAutoRun.SelectedItem, "Fail: Text box does not gets the selected item value from silver combo list via data flow auto run after 5 seconds of value type.", TimeSpan.FromSeconds(7));


            // Two successive selections on the same complex source check that the value-change
            // flow runs on each change and not only the first. The receiver must follow to the
            // second item.
            complexComboBoxRunOnValueChange.SelectedItem = "Bruno";
            complexComboBoxGotDataFlowTwo.AssertSelectedItem("Bruno", "Fail: Silver combo list does not gets the selected item from other silver combo list via data flow run on value change of complex type.");
            complexComboBoxRunOnValueChange.SelectedItem = "Carlos";
            complexComboBoxGotDataFlowTwo.AssertSelectedItem("Carlos", "Fail: Silver combo list does not gets the selected item from other silver combo list via data flow run on value change of complex type.");

            // For the complex type, the selection-change receiver is a combo, so it is checked
            // with AssertSelectedItem against the literal "27" rather than with a text match.
            complexComboBoxRunOnSelectionChange.SelectedItem = "27";
            complexComboBoxGotDataFlowFour.AssertSelectedItem("27", "Fail: Silver combo list does not gets the selected item from other silver combo list via data flow run on selection change of complex type.");

            // This mirrors the value-type startup check: the receiver must equal the startup
            // combo's current selection, with no action taken first.
            complexComboBoxGotDataFlowSix.AssertSelectedItem(complexComboBoxOnFormStartUp.SelectedItem, "Fail: Fail : Silver combo list does not gets the selected item from other silver combo list via data flow run at start up of value type.");
            // The complex auto-run receiver is checked with the integer 7 passed to
            // AssertSelectedItem, the same figure as the seven-second TimeSpan used for the
            // value-type text box.
            complexComboBoxAutoRun.SelectedItem = "Dmitri";
            //Added time out since data flow is getting trigger after 5 seconds of form load
            TextBoxComplexGotDataFlowEight.AssertSelectedItem("Dmitri", "Fail: Text box does not gets the selected item value from silver combo list via data flow auto run after 5 seconds of value type.", 7);
        }

        /// <summary>
        /// Both dependency variants wait for the portal spinner before calling DependentTest.
        /// DependentTest is public and static, unlike the other shared helpers, so it needs no
        /// fixture instance.
        /// </summary>
        [Test]
        public void DependencyTestUsingLegacyFormFlows()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Only the flow id differs between the two dependency tests. DependentTest depends
                // on both flows using the same control ids on each of their forms.
                MobileRunFlowPage flow = new MobileRunFlowPage(driver, "60deda6e-910f-11e9-9c7f-902b34b3f4ae");
                flow.WaitForPortalSpinner();
                DependentTest(flow);
            });
        }

        [Test]
        public void DependencyTestUsingWithActiveFormFlows()
        {
            WebTestRunner.RunTest((driver) =>
            {
                MobileRunFlowPage flow = new MobileRunFlowPage(driver, "121f1d07-8faa-11ea-9cc3-902b34b3f4ae");
                flow.WaitForPortalSpinner();
                DependentTest(flow);
            });
        }

        /// <summary>
        /// Works through two forms. On the first, the parent/child cascade is checked, including
        /// clearing the parent through an event button. The form is then submitted, and on the
        /// second form a combo whose list comes from form input is checked. Every control of the
        /// second form is looked up only after WaitForFormSubmit returns, because the first form's
        /// wrappers do not cover it.
        /// </summary>
        public static void DependentTest(MobileRunFlowPage runFlowPage)
        {
            //Arrange
            //Choosing controls to be test
            SilverMobileCombo parentComboBox = runFlowPage.GetComponentByID<SilverMobileCombo>("25867486-49a3-4c02-94a4-37006c6545d5");
            // Each control of the first form has its IsLoaded asserted before use, except the
            // event button, which is looked up and only clicked.
            FrameworkUnitTestAssertion.Assert(parentComboBox.IsLoaded, "Fail: First Parent Combo Box not loaded on first form");
            SilverMobileCombo dependentChildComboBox = runFlowPage.GetComponentByID<SilverMobileCombo>("1b93ce94-f2be-40b8-9e55-e7de2404abd7");
            FrameworkUnitTestAssertion.Assert(dependentChildComboBox.IsLoaded, "Fail: First Dependent Combo Box not loaded on first form");
            SilverEventButton eventButton = runFlowPage.GetComponentByID<SilverEventButton>("12f5c393-81d2-447b-bdd7-927615597999");
            SilverButton doneButton = runFlowPage.GetComponentByID<SilverButton>("17e43294-3f13-49aa-af4c-d805fe22e5a4");
            FrameworkUnitTestAssertion.Assert(doneButton.IsLoaded, "Fail: Done silver button not loaded on first form");

            //Act
            //No Parent Selected
            parentComboBox.AssertSelectedItem("", "Fail: First Parent Combo Box is expected to have no value as selected on form load but it has some value.");
            dependentChildComboBox.AssertTotalItemsCount(0, "Fail: Dependent First Child Combo Box is expected to have no value on its list as no value is selected " +
               "on First Parent Combo Box.");

            //Parent 'A' Selected
            parentComboBox.SelectedItem = "A";
            // The checks after "A" and after the clear pass an extra argument of 20, while the
            // checks after "C" use the overloads without it.
            parentComboBox.AssertSelectedItem("A", "Fail: A is not selected on the first drop down control", 20);
            // The count and the item list must agree. "A" expects 2 items (Apple, Ant) and "C"
            // expects 3 (Cat, Car, Cartar), so a change to either expected list needs the matching
            // count change.
            dependentChildComboBox.AssertTotalItemsCount(2, "Fail: Item count on list does not match. Dependent First Child Combo Box does not get updated as per the selected value of " +
                "First Parent Combo Box", 20);
            dependentChildComboBox.AssertListItems(new string[] { "Apple", "Ant" }, "Fail: Dependent First Child Combo Box value does not match as per the selection made on " +
            "the First Parent Combo Box.");

            // The event button is expected to clear the parent through a data flow. After the
            // spinner wait, the parent must show an empty selection again and the child must drop
            // back to 0 items, the same as at load.
            eventButton.Click();
            runFlowPage.WaitUntilSpinnerGone();
            parentComboBox.AssertSelectedItem("", "Fail: Unable to set selected value as null via data flow on First Parent Combo Box", 20);
            dependentChildComboBox.AssertTotalItemsCount(0, "Fail: Item count on list does not match. Dependent First Child Combo Box does not get updated when " +
               "First Parent Combo Box selected value is cleared by data flow", 20);

            //Parent 'C' Selected
            parentComboBox.SelectedItem = "C";
            // After the clear, "C" is selected on the same parent. The child must now hold the
            // three C items, which shows the cascade still works after a cleared selection.
            parentComboBox.AssertSelectedItem("C", "Fail: C is not selected on the first drop down control");
            dependentChildComboBox.AssertTotalItemsCount(3, "Fail: Item count on list does not match. Dependent First Child Combo Box does not get updated as per the selected value of " +
                "First Parent Combo Box");
            dependentChildComboBox.AssertListItems(new string[] { "Cat", "Car", "Cartar" }, "Fail: Dependent First Child Combo Box value does not match as per the selection made on " +
            "the First Parent Combo Box.");

            //Moving to second form
            doneButton.Click();
            // After submitting, doneButton is later reassigned to the second form's button. The
            // earlier wrappers are not used again past this point.
            runFlowPage.WaitForFormSubmit();
            SilverMobileCombo dependentComboWithFormInput = runFlowPage.GetComponentByID<SilverMobileCombo>("fe83542f-ca09-4a0a-8ca5-dc5f80c32b79");
            FrameworkUnitTestAssertion.Assert(dependentComboWithFormInput.IsLoaded, "Fail: Combo Box with List Input Source as Flow and Flow Input Data - Source Type as TypedText" +
               " not loaded on second form");
            // The loaded checks on the second form cover three controls, but only this combo's
            // list is asserted. The other combo and the text box are checked only for being
            // present.
            SilverMobileCombo itemsListViaForminput = runFlowPage.GetComponentByID<SilverMobileCombo>("dd18b154-faa9-4c41-a285-5686b05141d8");
            FrameworkUnitTestAssertion.Assert(itemsListViaForminput.IsLoaded, "Fail: Combo Box with List Input Source as Flow and Flow Input Data - Source Type as Expose as Form Input" +
               " not loaded on second form");
            SilverTextBox textBox = runFlowPage.GetComponentByID<SilverTextBox>("2a4e9311-0c39-4c07-b72e-b7c2c49c3dd5");
            FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: Text box not loaded on second form");
            doneButton = runFlowPage.GetComponentByID<SilverButton>("a2be689e-47ed-4e45-ad12-beb22d77c50c");
            FrameworkUnitTestAssertion.Assert(doneButton.IsLoaded, "Fail: Done silver button not loaded on second form");

            // The form-input combo must hold 2 items, matching the two items expected for "A" on
            // the first form. This call passes 10 as its extra argument.
            itemsListViaForminput.AssertTotalItemsCount(2, "Fail: Item count on list does not match. Combo Box does not get value when its List Input Source is Flow and Flow Input Data" +
                " - Source Type is Expose as Form Input", 10);

            itemsListViaForminput.AssertListItems(new string[] { "Apple", "Ant" }, "Fail: Drop down list value does not match as per value provided at form input level when the combo box has List " +
                "Input Source as Flow and Flow Input Data - Source Type is Expose as Form Input");
        }

        /// <summary>
        /// The outcome-rule pair waits for the portal spinner and then passes the page to
        /// OutcomeRule. The two tests differ only in the flow id they open.
        /// </summary>
        [Test]
        public void OutcomeRuleTestWithLegacyFormRules()
        {
            WebTestRunner.RunTest((driver) =>
            {
                MobileRunFlowPage flow = new MobileRunFlowPage(driver, "002ea893-8d8b-11ea-9cc3-902b34b3f4ae");
                flow.WaitForPortalSpinner();
                OutcomeRule(flow);
            });
        }

        [Test]
        public void OutcomeRuleTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest((driver) =>
            {
                MobileRunFlowPage flow = new MobileRunFlowPage(driver, "bd5edb92-8d85-11ea-9cc3-902b34b3f4ae");
                flow.WaitForPortalSpinner();
                OutcomeRule(flow);
            });
        }

        /// <summary>
        /// Runs four stages, one per form. Each stage sets an item on a trigger combo, waits, looks
        /// up a button by the shared id in conntrolId, asserts that it loaded, and then, except at
        /// the last stage, clicks it to move on. Every form reached has to contain a button with
        /// that same id.
        /// </summary>
        private void OutcomeRule(MobileRunFlowPage runFlowPage)
        {
      //Arrange
      string conntrolId = "3dbf6e83-83a6-4669-8c23-227713033174";
            //Rule on Value Change value type of Silver combo
            //choosing control to be test
            SilverMobileCombo valueTypeCombo = runFlowPage.GetComponentByID<SilverMobileCombo>("188d57f6-c957-45f5-8760-409c51305c69");
            // The load check on each trigger combo comes before its selection, so a form that
            // fails to appear stops the run at that stage with a message naming the stage.
            FrameworkUnitTestAssertion.Assert(valueTypeCombo.IsLoaded, "Fail: Silver Combo with value type which triggers outcome rule on value change event does not load on form");
            //Act
            valueTypeCombo.SelectedItem = "63";
            //To handle sleep to let outcome rule do the job
            runFlowPage.WaitUntilSpinnerGone();
            // The button is fetched again from the current page at every stage instead of reusing
            // the earlier wrapper. Its IsLoaded result is what shows that the outcome rule
            // produced the expected form.
            SilverButton prevButton = runFlowPage.GetComponentByID<SilverButton>(conntrolId);
            FrameworkUnitTestAssertion.Assert(prevButton.IsLoaded, "Fail: Previous Button is not loaded on the form,after outcome rule trigger on value changed of " +
               "silver combo of value type.");
            //moving to next form
            prevButton.Click();
            // The spinner wait after each click comes before the next stage's lookup, so that
            // lookup runs against the page reached by the click.
            runFlowPage.WaitUntilSpinnerGone();

            //Rule on Selection Change value type of Silver combo
            //choosing control to be test
            SilverMobileCombo valueTypeComboChange = runFlowPage.GetComponentByID<SilverMobileCombo>("bb022af3-d4a7-4182-99bf-74570d5bfe8b");
            FrameworkUnitTestAssertion.Assert(valueTypeComboChange.IsLoaded, "Fail: Silver Combo with value type which triggers outcome rule on selection change event does not" +
               " load on form");
            //Act
            valueTypeComboChange.SelectedItem = "96";
            //To handle sleep to let outcome rule do the job
            runFlowPage.WaitUntilSpinnerGone();
            prevButton = runFlowPage.GetComponentByID<SilverButton>(conntrolId);
            FrameworkUnitTestAssertion.Assert(prevButton.IsLoaded, "Fail: Previous Button is not loaded on the form, after outcome rule trigger on selection changed of " +
               "silver combo of value type.");
            //moving to next form
            prevButton.Click();
            runFlowPage.WaitUntilSpinnerGone();

            //Rule on Value Change complex type of Silver combo.
            //choosing control to be test
            SilverMobileCombo complexTypecombo = runFlowPage.GetComponentByID<SilverMobileCombo>("6d8f8801-cf6f-400b-a07e-de2716495865");
            FrameworkUnitTestAssertion.Assert(complexTypecombo.IsLoaded, "Fail: Silver Combo with complex type which triggers outcome rule on value change event does " +
               "not load on form");
            //Act
            complexTypecombo.SelectedItem = "29";
            //To handle sleep to let outcome rule do the job
            runFlowPage.WaitUntilSpinnerGone();
            prevButton = runFlowPage.GetComponentByID<SilverButton>(conntrolId);
            FrameworkUnitTestAssertion.Assert(prevButton.IsLoaded, "Fail:Previous Button is not loaded on the form, after outcome rule trigger on value changed of " +
               "silver combo of complex type.");
            //moving to next form
            prevButton.Click();
            runFlowPage.WaitUntilSpinnerGone();

            //Rule on Selection Change complex type of Silver combo
            //choosing control to be test
            SilverMobileCombo complexTypecomboChange = runFlowPage.GetComponentByID<SilverMobileCombo>("fa9b20d6-45b5-4149-91b5-faabaa84398c");
            FrameworkUnitTestAssertion.Assert(complexTypecomboChange.IsLoaded, "Fail: Silver Combo with complex type which triggers outcome rule on selection change event " +
               "does not load on form");
            //Act
            complexTypecomboChange.SelectedItem = "27";
            //To handle sleep to let outcome rule do the job
            runFlowPage.WaitForFormSubmit();
            // The final stage waits with WaitForFormSubmit instead of WaitUntilSpinnerGone, and
            // the run ends with the load check; the button is not clicked.
            prevButton = runFlowPage.GetComponentByID<SilverButton>(conntrolId);
            FrameworkUnitTestAssertion.Assert(prevButton.IsLoaded, "Fail: Previous Button is not loaded on the form, after outcome rule trigger on selection changed of " +
               "silver combo of complex type. ");
        }

        /// <summary>
        /// The visibility pair waits for the portal spinner and then calls VisibilityRules. Only
        /// the flow id differs between the two tests.
        /// </summary>
        [Test]
        public void VisibilityRuleTestWithLegacyFormRules()
        {
            WebTestRunner.RunTest((driver) =>
            {
                MobileRunFlowPage flow = new MobileRunFlowPage(driver, "b04d1edf-9eb8-11e7-9c00-902b34b41aa4");
                flow.WaitForPortalSpinner();
                VisibilityRules(flow);
            });
        }

        [Test]
        public void VisibilityRuleTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest((driver) =>
            {
                MobileRunFlowPage flow = new MobileRunFlowPage(driver, "a5431430-8e4d-11ea-9cc3-902b34b3f4ae");
                flow.WaitForPortalSpinner();
                VisibilityRules(flow);
            });
        }

        /// <summary>
        /// Checks enable and visibility changes driven by rules. For each type there is first a
        /// startup check, then a selection that hides or disables two target combos, then a second
        /// selection that must reverse both. The value-type block runs to completion before the
        /// complex-type block, and each reversal check only means something after the triggering
        /// selection has been made.
        /// </summary>
        private void VisibilityRules(MobileRunFlowPage runFlowPage)
        {
            //Arrange
            SilverMobileCombo valueTypeStaticValueCombo = runFlowPage.GetComponentByID<SilverMobileCombo>("ff73467f-8da2-4671-b6ad-6fd46e4f6b64");
            FrameworkUnitTestAssertion.Assert(valueTypeStaticValueCombo.IsLoaded, "Fail: Silver Combo with value type with static values does not load on form");
            SilverMobileCombo valueTypeCombo = runFlowPage.GetComponentByID<SilverMobileCombo>("02831f4f-8eb8-4370-b9b9-bbdd3a766bba");
            FrameworkUnitTestAssertion.Assert(valueTypeCombo.IsLoaded, "Fail: Silver Combo with value type which triggers visibility rule on value change event does not " +
               "load on form");
            SilverMobileCombo valueTypeComboChange = runFlowPage.GetComponentByID<SilverMobileCombo>("b79253f2-9762-40f0-ae9e-ef8ed038f748");
            FrameworkUnitTestAssertion.Assert(valueTypeComboChange.IsLoaded, "Fail: Silver Combo with value type which triggers visibility rule on selection change event does" +
               " not load on form");
            // This startup target and its complex-type counterpart are looked up without IsLoaded
            // checks, because their expected states are disabled or hidden.
            SilverMobileCombo targetcomboBoxControlDisable = runFlowPage.GetComponentByID<SilverMobileCombo>("b900693b-5ea7-4b1e-a6f2-fe9882044683");
            //Complex Type
            SilverMobileCombo complexTypeStaticValueCombo = runFlowPage.GetComponentByID<SilverMobileCombo>("ff95e122-5d94-4d8d-8e18-1c06cd0fe889");
            FrameworkUnitTestAssertion.Assert(complexTypeStaticValueCombo.IsLoaded, "Fail: Silver Combo with complex type with static values does not load on form");
            SilverMobileCombo complexTypeCombo = runFlowPage.GetComponentByID<SilverMobileCombo>("a98229b6-e48f-462b-bff3-80aa6da88a48");
            FrameworkUnitTestAssertion.Assert(complexTypeCombo.IsLoaded, "Fail: Silver Combo with complex type which triggers visibility rule on value change event does" +
               " not load on form");
            SilverMobileCombo complexTypeComboChange = runFlowPage.GetComponentByID<SilverMobileCombo>("d6febadc-9446-46df-ab53-67264e9a8f97");
            FrameworkUnitTestAssertion.Assert(complexTypeComboChange.IsLoaded, "Fail: Silver Combo with complex type which triggers visibility rule on selection change event" +
               " does not load on form");

            // The hide and disable roles are swapped between the types. For the value type,
            // valueTypeCombo must hide and valueTypeComboChange must disable. For the complex
            // type, complexTypeCombo must disable and complexTypeComboChange must hide. The
            // restoring selection reverses whichever state each combo took.
            SilverMobileCombo targetcomboBoxControlComplexTypeHide = runFlowPage.GetComponentByID<SilverMobileCombo>("56d1d471-7e30-4d36-8d94-37b00e2d7154");

            //Assert that on form startup Target silver combo should be disabled
            //value type
            FrameworkUnitTestAssertion.Assert(targetcomboBoxControlDisable.IsDisabledWithWait(), "Fail: Value type silverCombo does not get disable via visibility rule trigger at form start up.");

            //Change selection channge value to  get visibility rule
            valueTypeStaticValueCombo.SelectedItem = "Hockey";
            //Assert that when selecting the value type trigger element data via selection change event Target silver combo should be hidden
            FrameworkUnitTestAssertion.Assert(valueTypeCombo.IsHiddenWithWait(), "Fail: Value type silverCombo does not get hidden via visibility rule trigger on value changed.");
            //Assert that when selecting the value type trigger element data via value change Event Target silver combo should be disable
            FrameworkUnitTestAssertion.Assert(valueTypeComboChange.IsDisabledWithWait(), "Fail: Value type silverCombo does not get disabled via visibility rule trigger on value changed.");

            //Selecting correct data type to hit correct visiblity rule
            valueTypeStaticValueCombo.SelectedItem = "Chess";
            //Assert that on selcting the correct data type on which Target silver combo is dependent Target silver comboBox should appear
            FrameworkUnitTestAssertion.Assert(valueTypeCombo.IsVisibleWithWait(), "Fail: Value type silverCombo does not get visible via visibility rule trigger on value changed, when providing correct value.");
            //Assert that on selcting the correct data type on which Target silver combo is dependent Target silver comboBox should get enabled
            FrameworkUnitTestAssertion.Assert(valueTypeComboChange.IsEnabledWithWait(), "Fail: Value type silverCombo does not get enabled via visibility rule trigger on value changed, when providing correct value.");

            //Assert that on form startup Target silver combo should be hidden
            ////complex type
            FrameworkUnitTestAssertion.Assert(targetcomboBoxControlComplexTypeHide.IsHiddenWithWait(), "Fail: Complex type silverCombo does not get hidden via visibility rule trigger at form start up.");

            //Change selection change value to  get visibility rule
            complexTypeStaticValueCombo.SelectedItem = "Bruno";
            //Assert that when selecting the Complex type trigger element data via value change Event Target silver combo should be disable
            FrameworkUnitTestAssertion.Assert(complexTypeCombo.IsDisabledWithWait(), "Fail: Complex type silverCombo does not get disable via visibility rule trigger on value changed.");
            //Assert that when selecting the complex type trigger element data via selection change event Target silver combo should be hidden
            FrameworkUnitTestAssertion.Assert(complexTypeComboChange.IsHiddenWithWait(), "Fail: Complex type silverCombo does not get hidden via visibility rule trigger on value changed.");


            //Selecting correct data type to hit correct visiblity rule
            complexTypeStaticValueCombo.SelectedItem = "Carlos";
            //Assert that on selcting the correct data type on which Target silver combo is dependent Target silver comboBox should get enabled
            FrameworkUnitTestAssertion.Assert(complexTypeCombo.IsEnabledWithWait(), "Fail: Value type silverCombo does not get enable via visibility rule trigger on value changed, when providing correct value.");
            //Assert that on selcting the correct data type on which Target silver combo is dependent Target silver comboBox should appear
            FrameworkUnitTestAssertion.Assert(complexTypeComboChange.IsVisibleWithWait(), "Fail: Value type silverCombo does not get visible via visibility rule trigger on value changed, when providing correct value.");
        }

        /// <summary>
        /// Reuses the six control ids from VisibilityRules on a different flow that gets its data
        /// from form input. There is no spinner wait, and each state check is given two seconds.
        /// </summary>
        [Test]
        public void VisibilityRuleUsingFormInputDataTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                //Arrange
                MobileRunFlowPage runFlowPage = new MobileRunFlowPage(driver, "24e9b303-a062-11e7-9c00-902b34b41aa4");
                // The ids match those in VisibilityRules, but the variable names differ. Here the
                // assertions, not the names, fix each target's expected state.
                SilverMobileCombo valueTypeStaticValueCombo = runFlowPage.GetComponentByID<SilverMobileCombo>("ff73467f-8da2-4671-b6ad-6fd46e4f6b64");
                // The combo held in targetcomboBoxControlHide is asserted disabled, and the one
                // held in targetcomboBoxControlDisable is asserted hidden, after the value-type
                // selection.
                SilverMobileCombo targetcomboBoxControlHide = runFlowPage.GetComponentByID<SilverMobileCombo>("b79253f2-9762-40f0-ae9e-ef8ed038f748");
                SilverMobileCombo targetcomboBoxControlDisable = runFlowPage.GetComponentByID<SilverMobileCombo>("b900693b-5ea7-4b1e-a6f2-fe9882044683");

                SilverMobileCombo complexTypeStaticValueCombo = runFlowPage.GetComponentByID<SilverMobileCombo>("ff95e122-5d94-4d8d-8e18-1c06cd0fe889");
                SilverMobileCombo targetcomboBoxControlComplexTypeDisable = runFlowPage.GetComponentByID<SilverMobileCombo>("d6febadc-9446-46df-ab53-67264e9a8f97");
                SilverMobileCombo targetcomboBoxControlComplexTypeHide = runFlowPage.GetComponentByID<SilverMobileCombo>("56d1d471-7e30-4d36-8d94-37b00e2d7154");

                //Act
                //Assert that when selecting the correct data type on which Target silver combo is dependent Target silver comboBox should appear
                valueTypeStaticValueCombo.SelectItem("Football");
                //Assert that Target silver combo should get disable
                FrameworkUnitTestAssertion.Assert(targetcomboBoxControlHide.IsDisabledWithWait(TimeSpan.FromSeconds(2)), "Fail: Unable to run visibility rule OnTrigger of value type. silver combo does not enable." +
                    " Actual value {0} & Expected value True", targetcomboBoxControlHide.IsDisabled());
                //Assert that Target silver combo should hidden
                FrameworkUnitTestAssertion.Assert(targetcomboBoxControlDisable.IsHiddenWithWait(TimeSpan.FromSeconds(2)), "Fail: Unable to run visibility rule AtStartup of value type. silver combo still visible" +
                " atstartup. Actual value {0} & Expected value False", !targetcomboBoxControlDisable.IsVisible());

                //Assert that when selecting the correct data type on which Target silver combo is dependent Target silver comboBox should appear
                complexTypeStaticValueCombo.SelectItem("Bruno");
                // After the complex-type selection, one target must become hidden and the other
                // visible. The format arguments are read after the two-second wait, so they report
                // the state as it was when the wait ended.
                FrameworkUnitTestAssertion.Assert(targetcomboBoxControlComplexTypeDisable.IsHiddenWithWait(TimeSpan.FromSeconds(2)), "Fail: Unable to run visibility rule OnTrigger of complex type. silver combo still" +
                    " visible. Actual value {0} & Expected value False", targetcomboBoxControlComplexTypeDisable.IsVisible());

                FrameworkUnitTestAssertion.Assert(targetcomboBoxControlComplexTypeHide.IsVisibleWithWait(TimeSpan.FromSeconds(2)), "Fail: Unable to run visibility rule AtStartup of value type. silver combo does not" +
                    " visible atstartup. Actual value {0} & Expected value True", targetcomboBoxControlComplexTypeHide.IsVisible());
            });
        }

        /// <summary>
        /// The fatal-validation pair waits for the portal spinner before FatalValidationRule. Only
        /// the flow id differs between the two tests.
        /// </summary>
        [Test]
        public void FatalValidationRuleTestWithLegacyFormRules()
        {
            WebTestRunner.RunTest((driver) =>
            {
                MobileRunFlowPage flow = new MobileRunFlowPage(driver, "1b4de5c3-9171-11ea-9cc3-902b34b3f4ae");
                flow.WaitForPortalSpinner();
                FatalValidationRule(flow);
            });
        }

        [Test]
        public void FatalValidationRuleTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest((driver) =>
            {
                MobileRunFlowPage flow = new MobileRunFlowPage(driver, "ecdc05ac-9173-11ea-9cc3-902b34b3f4ae");
                flow.WaitForPortalSpinner();
                FatalValidationRule(flow);
            });
        }

        /// <summary>
        /// Checks fatal validation on eight rule combos (four triggers each for value and complex
        /// types), on one combo validated by a flow, and on a required-message combo. One button
        /// drives all the click-based triggers. The steps run in a fixed order, because each pair
        /// of selections moves a combo from breaking its rule to meeting it, or the other way
        /// round.
        /// </summary>
        private void FatalValidationRule(MobileRunFlowPage runFlowPage)
        {
            //Arrange
            //Type value types
            SilverMobileCombo valueTypeValidationRuleOnValueChange = runFlowPage.GetComponentByID<SilverMobileCombo>("66d98b9c-8dfc-49ad-8e3b-14644006997e");
            // The Name strings set here are passed as controlName to the matching
            // HasValidationWithMessage calls below, so editing a Name changes what those checks
            // receive.
            valueTypeValidationRuleOnValueChange.Name = "ComboBox Validation Rule String Type On Value Change";
            SilverMobileCombo valueTypeValidationRuleOnTrigger = runFlowPage.GetComponentByID<SilverMobileCombo>("63a7dcb8-81d8-493e-8b69-cc4a9580f9ac");
            valueTypeValidationRuleOnTrigger.Name = "ComboBox Validation Rule Int Type On Trigger ";
            SilverMobileCombo valueTypeValidationRuleOnFormShow = runFlowPage.GetComponentByID<SilverMobileCombo>("bedefc8a-85fa-4f22-a251-9bba7f715283");
            valueTypeValidationRuleOnFormShow.Name = "ComboBox Validation Rule On Form Show";
            SilverMobileCombo valueTypeValidationRuleOnAllOutcomes = runFlowPage.GetComponentByID<SilverMobileCombo>("9564da00-5ee0-4dc1-8ff3-9eaba5d57a84");
            valueTypeValidationRuleOnAllOutcomes.Name = "ComboBox Int Value Type Validation Rule OnAllOutcomes";

            //Complex types
            SilverMobileCombo complexTypeValidationRuleOnValueChange = runFlowPage.GetComponentByID<SilverMobileCombo>("fd29c941-8177-43fd-ae0e-48190f92c20a");
            complexTypeValidationRuleOnValueChange.Name = "Complex Type Combo Box Validation Rule On Value Change";
            SilverMobileCombo complexTypeValidationRuleOnTrigger = runFlowPage.GetComponentByID<SilverMobileCombo>("74c235d8-8003-4e10-bc82-ddb5abce5132");
            complexTypeValidationRuleOnTrigger.Name = "Complex Type Combo Box Validation Rule On Trigger";
            SilverMobileCombo complexTypeValidationRuleOnFormShow = runFlowPage.GetComponentByID<SilverMobileCombo>("1b4bd0dc-8805-4bf8-a4bb-01cf36bcac5b");
            complexTypeValidationRuleOnFormShow.Name = "Complex Type Combo Box validation Rule On FormShow";
            SilverMobileCombo complexTypeValidationRuleOnAllOutcomes = runFlowPage.GetComponentByID<SilverMobileCombo>("a095db94-5722-4bc8-adc9-6a557fd392b8");
            complexTypeValidationRuleOnAllOutcomes.Name = "Complex Type Combo Box Validation Rule OnAllOutcomes";

            // fatalValidationFlow gets no Name here. Its first check passes whatever its Name
            // holds as controlName, and its last two checks omit controlName entirely.
            SilverMobileCombo fatalValidationFlow = runFlowPage.GetComponentByID<SilverMobileCombo>("87d4a469-a797-490f-889c-57b549cc39f3");

            // Some steps use ScrollAndClick and others use Click on this one button. Each click
            // runs every click-triggered rule on the form, not only the one being checked at that
            // step.
            SilverButton button = runFlowPage.GetComponentByID<SilverButton>("2fecbe03-1bac-4de2-b7b4-73a67163e450");

            //Act and Assert
            //Complex type assert
            FrameworkUnitTestAssertion.Assert(complexTypeValidationRuleOnFormShow.HasValidationWithMessage("Validation Rule Broken Person Name should be Aaron", controlName: complexTypeValidationRuleOnFormShow.Name), "Fail: Fatal validation not shown for complex type when rule runs at startup.");
            complexTypeValidationRuleOnFormShow.SelectedItem = "Aaron";
            button.ScrollAndClick();
            FrameworkUnitTestAssertion.Assert(complexTypeValidationRuleOnFormShow.HasNoValidations(), "Fail: Unable to run validation rule at startup of complex type silver combo, expected no validation on silver combo.");
            //Value Type Assert
            FrameworkUnitTestAssertion.Assert(valueTypeValidationRuleOnFormShow.HasNoValidations(), "Fail: Unable to run validation rule AtStartup of value type silver combo, expected no validation on silver combo at startup.");
            // The value-type form-show combo starts clean. Selecting "India" and clicking raises
            // the message that asks for UK, which is the opposite order to the complex case above.
            valueTypeValidationRuleOnFormShow.SelectedItem = "India";
            button.Click();
            FrameworkUnitTestAssertion.Assert(valueTypeValidationRuleOnFormShow.HasValidationWithMessage("Validation Rule Broken Selected Item should be Equal to UK", controlName: valueTypeValidationRuleOnFormShow.Name), "Fail: Fatal validation not shown for value type " +
                           "When rule runs at startup.");
            //Value Type Assert
            valueTypeValidationRuleOnValueChange.SelectedItem = "India";
            //Fatal Validation Assert
            FrameworkUnitTestAssertion.Assert(valueTypeValidationRuleOnValueChange.HasValidationWithMessage("Validation Rule Broken Selected Item should be UK", controlName: valueTypeValidationRuleOnValueChange.Name), "Fail: Fatal validation is not shown for value type " +
                            "When rule runs on value change.");
            // The value-change rule needs no click. "India" raises the UK message, and setting
            // "UK" through the setter alone must clear it.
            valueTypeValidationRuleOnValueChange.SelectedItem = "UK";
            //Fatal Validation Rule
            FrameworkUnitTestAssertion.Assert(valueTypeValidationRuleOnValueChange.HasNoValidations(), "Fail: Fatal validation is still shown on silver combo, " +
                "when selecting a correct item from combo list for value type.");

            //Value Type Assert
            valueTypeValidationRuleOnTrigger.SelectedItem = "15";
            //Fatal Validation Assert
            FrameworkUnitTestAssertion.Assert(valueTypeValidationRuleOnTrigger.HasValidationWithMessage("Validation Rule Broken Selected item value should be greater than 20", controlName: valueTypeValidationRuleOnTrigger.Name), "Fail: Fatal validation is not shown for value type " +
                      "When rule runs on selection change.");
            // Worked example of the greater-than-20 rule: "15" breaks it and raises the message,
            // and "23" meets it, so validations clear without any click.
            valueTypeValidationRuleOnTrigger.SelectedItem = "23";
            //Fatal Validation Rule
            FrameworkUnitTestAssertion.Assert(valueTypeValidationRuleOnTrigger.HasNoValidations(), "Fail: Fatal validation is still shown on silver combo, " +
                   "when selecting a correct item from combo list for value type.");

            //Value type
            valueTypeValidationRuleOnAllOutcomes.SelectedItem = "36";
            // On-all-outcomes boundary: "36" with a click passes, then "20" with a click fails,
            // because 20 is not greater than 20.
            button.ScrollAndClick();
            FrameworkUnitTestAssertion.Assert(valueTypeValidationRuleOnAllOutcomes.HasNoValidations(), "Fail: Unable to run validation rule OnAllOutcome(Button) of value type silver combo, expected no validation on silver combo.");

            valueTypeValidationRuleOnAllOutcomes.SelectedItem = "20";
            button.Click();
            FrameworkUnitTestAssertion.Assert(valueTypeValidationRuleOnAllOutcomes.HasValidationWithMessage("Validation Rule Broken selected item value should be greater than 20", controlName: valueTypeValidationRuleOnAllOutcomes.Name), "Fail: Fatal validation not shown for value type " +
                      "When rule runs on all outcomes.");

            //Complex Type
            complexTypeValidationRuleOnValueChange.SelectedItem = "Carlos";
            //Fatal Validation Assert
            FrameworkUnitTestAssertion.Assert(complexTypeValidationRuleOnValueChange.HasValidationWithMessage("Validation Rule Broken Person Name should be Aaron", controlName: complexTypeValidationRuleOnValueChange.Name), "Fail: Fatal validation not shown for complex type. " +
                               "When rule runs on value change.");

            // The complex value-change rule works like the value-type one. A non-matching item
            // raises the message asking for a specific name, and selecting that name clears it
            // without a click.
            complexTypeValidationRuleOnValueChange.SelectedItem = "Aaron";
            //Fatal Validation Rule
            FrameworkUnitTestAssertion.Assert(complexTypeValidationRuleOnValueChange.HasNoValidations(), "Fail: Fatal validation is still shown on silver combo, " +
                "when selecting a correct item from combo list for complex type.");

            //Complex type Assert
            complexTypeValidationRuleOnTrigger.SelectedItem = "19";
            //Fatal Validation Assert
            FrameworkUnitTestAssertion.Assert(complexTypeValidationRuleOnTrigger.HasValidationWithMessage("Validation Rule Broken Person Age should be Greater than 20", controlName: complexTypeValidationRuleOnTrigger.Name), "Fail: Fatal validation not shown for complex type " +
                      "when rule runs on selection change. ");
            // The complex age rule uses the same greater-than-20 boundary: "19" raises the message
            // and "27" clears it.
            complexTypeValidationRuleOnTrigger.SelectedItem = "27";
            //Fatal Validation Rule
            FrameworkUnitTestAssertion.Assert(complexTypeValidationRuleOnTrigger.HasNoValidations(), "Fail: Fatal validation is still shown on silver combo, " +
                   "when selecting a correct item from combo list for complex type.");

            //Complex Type
            complexTypeValidationRuleOnAllOutcomes.SelectedItem = "29";
            // The complex all-outcomes combo runs in the same order as the value type: "29" with a
            // click passes, and "19" with a click raises the age message.
            button.Click();
            FrameworkUnitTestAssertion.Assert(complexTypeValidationRuleOnAllOutcomes.HasNoValidations(), "Fail: Unable to run validation rule OnAllOutcome(Button) of complex type silver combo, expected no validation on silver combo.");

            complexTypeValidationRuleOnAllOutcomes.SelectedItem = "19";
            button.Click();
            FrameworkUnitTestAssertion.Assert(complexTypeValidationRuleOnAllOutcomes.HasValidationWithMessage("Validation Rule Broken Person Age should be greater than 20", controlName: complexTypeValidationRuleOnAllOutcomes.Name), "Fail: Fatal validation not shown for complex type " +
                      "when rule run OnAllOutcome(Button).");

            //Validation Flow
            fatalValidationFlow.SelectedItem = "India";
            // This combo is validated by a flow rather than a rule, so the expected text says
            // "Validation Flow Broken". "India" raises it, and "UK" must clear it without a click.
            FrameworkUnitTestAssertion.Assert(fatalValidationFlow.HasValidationWithMessage("Validation Flow Broken Selected Item should be UK", controlName: fatalValidationFlow.Name), "Fail: Fatal validation not shown on silver combo by validation " +
                  "source flow run on value change.");
            fatalValidationFlow.SelectedItem = "UK";
            //Fatal Validation Assert
            FrameworkUnitTestAssertion.Assert(fatalValidationFlow.HasNoValidations(), "Fail: Validation does not remove from silver combo after selection valid item from silver combo.");

            // The required-message combo is looked up and named only here. After ScrollAndClick,
            // it must show the configured required text, and selecting "day" must clear it.
            SilverMobileCombo requiredMessageCombo = runFlowPage.GetComponentByID<SilverMobileCombo>("5029dc1d-820c-4eb8-8a4e-385938bfadd1");
            requiredMessageCombo.Name = "ComboBox";
            button.ScrollAndClick();
            FrameworkUnitTestAssertion.Assert(requiredMessageCombo.HasValidationWithMessage("Testing Override Required Message", controlName: requiredMessageCombo.Name), "Default required Message is not getting override with given required Message ");
            requiredMessageCombo.SelectedItem = "day";
            FrameworkUnitTestAssertion.Assert(requiredMessageCombo.HasNoValidations(), "Fail: Fatal validation still visible on silverComboWithRequiredMessageProperty, when selecting a correct item from combo list.");
            // This second round on fatalValidationFlow uses SelectItem instead of the SelectedItem
            // setter. It ends with WaitUntilAllValidationsGone rather than the immediate
            // HasNoValidations check used in the first round.
            fatalValidationFlow.SelectItem("India");
            FrameworkUnitTestAssertion.Assert(fatalValidationFlow.HasValidationWithMessage("Validation Flow Broken Selected Item should be UK"), "Fail: Fatal validation not shown on silver combo by validation " +
                "source flow run on value change.");
            fatalValidationFlow.SelectItem("UK");
            //Fatal Validation Assert
            FrameworkUnitTestAssertion.Assert(fatalValidationFlow.WaitUntilAllValidationsGone(), "Fail: Validation does not remove from silver combo after selection valid item from silver combo.");
        }

        /// <summary>
        /// The warning-validation pair waits for the portal spinner and then calls
        /// WarningValidationRule. Only the flow id differs between the two tests.
        /// </summary>
        [Test]
        public void WarningValidationRuleTestWithLegacyFormRules()
        {
            WebTestRunner.RunTest((driver) =>
            {
                MobileRunFlowPage flow = new MobileRunFlowPage(driver, "c2b7f533-a27d-11e7-9c01-902b34b41aa4");
                flow.WaitForPortalSpinner();
                WarningValidationRule(flow);
            });
        }

        [Test]
        public void WarningValidationRuleTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest((driver) =>
            {
                MobileRunFlowPage flow = new MobileRunFlowPage(driver, "11db925e-940d-11ea-9cc3-902b34b3f4ae");
                flow.WaitForPortalSpinner();
                WarningValidationRule(flow);
            });
        }

        /// <summary>
        /// Takes a RunFlowPage while both callers pass a MobileRunFlowPage. It uses that page's
        /// WaitUntil with a lambda and a two-second limit. It follows the fatal-rule layout for
        /// value and complex types, uses warning messages throughout, and drives every selection
        /// through SelectItem.
        /// </summary>
        private void WarningValidationRule(RunFlowPage runFlowPage)
        {
            //Arrange
            //Types

            SilverMobileCombo silverComboWarningValidationOnValueChange = runFlowPage.GetComponentByID<SilverMobileCombo>("8ab673fe-5e76-453d-8857-79610058f8a6");
            SilverMobileCombo silverComboWarningValidationOnTrigger = runFlowPage.GetComponentByID<SilverMobileCombo>("4847bd55-223b-4e16-a517-d67e00165b0b");
            SilverMobileCombo silverComboWarningValidationOnFormShow = runFlowPage.GetComponentByID<SilverMobileCombo>("da14e1d2-5ece-48e3-a114-c79f6857b2a8");
            SilverMobileCombo silverComboWarningValidationOnAllOutcome = runFlowPage.GetComponentByID<SilverMobileCombo>("af1de92e-f7b7-4824-b645-ed1beb4bb7c5");

            SilverMobileCombo silverComboComplexTypeWarningValidationOnValueChange = runFlowPage.GetComponentByID<SilverMobileCombo>("e5ee8406-4bc1-4103-bdcc-9709939197f3");
            SilverMobileCombo silverComboComplexTypeWarningValidationOnTrigger = runFlowPage.GetComponentByID<SilverMobileCombo>("9bc1421a-75bc-4265-9d0c-3884056ecfd5");
            SilverMobileCombo silverComboComplexTypeWarningValidationOnFormShow = runFlowPage.GetComponentByID<SilverMobileCombo>("a8b56189-c3ed-4aec-91cf-03014027098f");
            SilverMobileCombo silverComboComplexTypeWarningValidationOnAllOutcome = runFlowPage.GetComponentByID<SilverMobileCombo>("4eea5071-9925-4b91-bbef-cc9555a327d7");

            // One button serves the form-show and on-all-outcomes triggers. The value-change and
            // selection-change cases are driven by SelectItem alone.
            SilverButton button = runFlowPage.GetComponentByID<SilverButton>("d1d9b54a-f027-4d72-b41b-126138f7f9d3");
            //Act and Assert
            silverComboWarningValidationOnValueChange.SelectItem("India");
            //Warning Validation Assert
            FrameworkUnitTestAssertion.Assert(silverComboWarningValidationOnValueChange.HasValidationWithMessage("Warning Validation Rule Broken Selected item should be UK"), "Fail: Warning validation not shown for value type " +
                           "When rule run onvaluechange.");
            silverComboWarningValidationOnValueChange.SelectItem("UK");
            // This wait-then-assert pattern repeats below. WaitUntil allows up to two seconds for
            // a warning to be present and its return value is not used. The assertion rests only
            // on WaitUntilAllValidationsGone.
            runFlowPage.WaitUntil(() => silverComboWarningValidationOnValueChange.HasWarningValidations(), TimeSpan.FromSeconds(2));
            FrameworkUnitTestAssertion.Assert(silverComboWarningValidationOnValueChange.WaitUntilAllValidationsGone(), "Fail: Unable to run warning validation rule onvaluechange of value type " +
                   "silver combo. Actual value {0} & Expected value False", silverComboWarningValidationOnValueChange.HasWarningValidations());

            // The selection-change warning follows the greater-than-20 rule: "15" raises the
            // message and "65" clears it, with no WaitUntil step in between.
            silverComboWarningValidationOnTrigger.SelectItem("15");
            //Warning Validation Assert
            FrameworkUnitTestAssertion.Assert(silverComboWarningValidationOnTrigger.HasValidationWithMessage("Warning Validation Rule Broken Selected item should be greater than 20"), "Fail: Warning validation not shown for value type " +
                       "When rule run OnTrigger(SelectionChange).");

            silverComboWarningValidationOnTrigger.SelectItem("65");
            //Warning Validation Rule
            FrameworkUnitTestAssertion.Assert(silverComboWarningValidationOnTrigger.WaitUntilAllValidationsGone(), "Fail: Unable to run warning validation rule ontrigger of value type " +
                "silver combo. Actual value {0} & Expected value False", silverComboWarningValidationOnTrigger.HasWarningValidations());

            // The form-show warning is present at load with no action taken. Selecting "UK" and
            // clicking must remove it.
            FrameworkUnitTestAssertion.Assert(silverComboWarningValidationOnFormShow.HasValidationWithMessage("Warning Validation Rule Broken Selected item should be UK"), "Fail: Warning validation not shown for value type " +
                 "When rule run OnFormShow.");
            silverComboWarningValidationOnFormShow.SelectItem("UK");
            button.Click();
            runFlowPage.WaitUntil(() => silverComboWarningValidationOnFormShow.HasWarningValidations(), TimeSpan.FromSeconds(2));
            //Warning Validation Rule
            FrameworkUnitTestAssertion.Assert(silverComboWarningValidationOnFormShow.WaitUntilAllValidationsGone(), "Fail: Unable to run warning validation rule OnFormShow of value type " +
                "silver combo. Actual value {0} & Expected value False", silverComboWarningValidationOnFormShow.HasWarningValidations());

            //silverComponents silver combo value type Rule On All Outcomes                  
            silverComboWarningValidationOnAllOutcome.SelectItem("25");
            // On-all-outcomes boundary: "25" with a click must leave no validations, and then "20"
            // with a click must raise the warning, because 20 is not greater than 20.
            button.Click();
            runFlowPage.WaitUntil(() => silverComboWarningValidationOnAllOutcome.HasWarningValidations(), TimeSpan.FromSeconds(2));
            FrameworkUnitTestAssertion.Assert(silverComboWarningValidationOnAllOutcome.WaitUntilAllValidationsGone(), "Fail: Unable to run warning validation rule OnAllOutcomes of value type " +
                  "silver combo. Actual value {0} & Expected value False", silverComboWarningValidationOnAllOutcome.HasWarningValidations());

            silverComboWarningValidationOnAllOutcome.SelectItem("20");
            button.Click();
            FrameworkUnitTestAssertion.Assert(silverComboWarningValidationOnAllOutcome.HasValidationWithMessage("Warning Validation Rule Broken Selected item should be greater than 20"), "Fail: Warning validation not shown for value type " +
                      "When rule run OnAllOutcome.");

            //silverComponents silver combo complex type Rule On Value Change
            silverComboComplexTypeWarningValidationOnValueChange.SelectItem("Carlos");
            //Warning Validation Assert
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWarningValidationOnValueChange.HasValidationWithMessage("Warning Validation Rule Broken Selected person name should be Aaron"), "Fail: Warning validation not shown for Complex type " +
                           "When rule run OnValueChange.");

            // The complex value-change warning clears after the item named by the message is
            // selected. It uses the same WaitUntil step before the gone-check.
            silverComboComplexTypeWarningValidationOnValueChange.SelectItem("Aaron");
            runFlowPage.WaitUntil(() => silverComboComplexTypeWarningValidationOnValueChange.HasWarningValidations(), TimeSpan.FromSeconds(2));
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWarningValidationOnValueChange.WaitUntilAllValidationsGone(), "Fail: Unable to run warning validation rule onvaluechange of Complex type " +
                "silver combo. Actual value {0} & Expected value False", silverComboComplexTypeWarningValidationOnValueChange.HasWarningValidations());

            //silverComponents silver combo complex type Rule On Trigger
            silverComboComplexTypeWarningValidationOnTrigger.SelectItem("19");
            //Warning Validation Assert
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWarningValidationOnTrigger.HasValidationWithMessage("Warning Validation Rule Broken Person Age should be greater than 20"), "Fail: Warning validation not shown for Complex type " +
                       "When rule run OnTrigger(SelectionChange).");

            // "19" raised the age warning above. "29" meets the greater-than-20 rule, so all
            // validations must go.
            silverComboComplexTypeWarningValidationOnTrigger.SelectItem("29");
            //Warning Validation Rule
            runFlowPage.WaitUntil(() => silverComboComplexTypeWarningValidationOnTrigger.HasWarningValidations(), TimeSpan.FromSeconds(2));
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWarningValidationOnTrigger.WaitUntilAllValidationsGone(), "Fail: Unable to run warning validation rule ontrigger of value type " +
                "silver combo. Actual value {0} & Expected value False", silverComboComplexTypeWarningValidationOnTrigger.HasWarningValidations());

            //silverComponents silver combo complex type Rule On FormShow
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWarningValidationOnFormShow.HasValidationWithMessage("Warning Validation Rule Broken Selected person name should be Aaron"), "Fail: Warning validation not shown for Complex type " +
                 "When rule run OnFormShow.");
            // The complex form-show warning is already shown at load. Selecting the item the
            // message asks for and clicking must clear it.
            silverComboComplexTypeWarningValidationOnFormShow.SelectItem("Aaron");
            button.Click();
            runFlowPage.WaitUntil(() => silverComboComplexTypeWarningValidationOnFormShow.HasWarningValidations(), TimeSpan.FromSeconds(2));
            //Warning Validation Rule
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWarningValidationOnFormShow.WaitUntilAllValidationsGone(), "Fail: Unable to run warning validation rule OnFormShow of value type" +
                " silver combo. Actual value {0} & Expected value False", silverComboComplexTypeWarningValidationOnFormShow.HasWarningValidations());

            //silverComponents silver combo complex type Rule On All Outcomes                
            silverComboComplexTypeWarningValidationOnAllOutcome.SelectItem("29");
            // The complex on-all-outcomes case runs in the same order as the value type: "29" with
            // a click passes, and then "19" with a click raises the age warning.
            button.Click();
            runFlowPage.WaitUntil(() => silverComboComplexTypeWarningValidationOnAllOutcome.HasWarningValidations(), TimeSpan.FromSeconds(2));
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWarningValidationOnAllOutcome.WaitUntilAllValidationsGone(), "Fail: Unable to run warning validation rule OnAllOutcomes of complex type " +
                   "silver combo. Actual value {0} & Expected value False", silverComboComplexTypeWarningValidationOnAllOutcome.HasWarningValidations());

            silverComboComplexTypeWarningValidationOnAllOutcome.SelectItem("19");
            button.Click();
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWarningValidationOnAllOutcome.HasValidationWithMessage("Warning Validation Rule Broken person age should be greater than 20"), "Fail: Warning validation not shown for Complex type " +
                      "When rule run OnAllOutcomes.");
        }

        /// <summary>
        /// Expects a required-style message on both the combo and the button as soon as the form
        /// loads, before any click. Selecting any item must then clear both.
        /// </summary>
        [Test]
        public void RunAssumingOutcomeTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest((driver) =>
            {
                MobileRunFlowPage flow = new MobileRunFlowPage(driver, "543232c0-930a-11ea-9cc3-902b34b3f4ae");
                flow.WaitForPortalSpinner();
                SilverMobileCombo runAssumingOutcomeCombo = flow.GetComponentByID<SilverMobileCombo>("e6ae5f78-1ae0-449d-ba63-3a2d9f89aa14");
                FrameworkUnitTestAssertion.Assert(runAssumingOutcomeCombo.IsLoaded, "Fail: ComboBox not loaded on form");
                SilverButton runAssumingOutcomeButton = flow.GetComponentByID<SilverButton>("524145bc-7991-4c42-a4dc-ab14f0ca4246");
                // The button's Validation and Name are both set before its first validation check.
                // The check passes Name as controlName and relies on Validation for the lookup.
                runAssumingOutcomeButton.Validation = ValidationProvider(runAssumingOutcomeButton.InitializeValidationParam());
                runAssumingOutcomeButton.Name = "Button";
                FrameworkUnitTestAssertion.Assert(runAssumingOutcomeButton.IsLoaded, "Fail: Button not loaded on form");
            //Act and Assert
            FrameworkUnitTestAssertion.Assert(runAssumingOutcomeCombo.HasValidationWithMessage("'selectedComboBox' must be specified"), "Fail: Validation is not shown on the combo box. 'Run Assuming Outcome' does not work.");
                // The same message text is expected on the button and on the combo. Only the
                // button's check passes controlName.
                FrameworkUnitTestAssertion.Assert(runAssumingOutcomeButton.HasValidationWithMessage("'selectedComboBox' must be specified", controlName: runAssumingOutcomeButton.Name), "Fail: Validation is not shown on the button. 'Run Assuming Outcome' does not work.");
                // "B" is just one item from the list. The failure message states that any
                // selection should clear the validations on both controls.
                runAssumingOutcomeCombo.SelectItem("B");
                FrameworkUnitTestAssertion.Assert(runAssumingOutcomeCombo.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from comboBox after selecting any value from the list");
                FrameworkUnitTestAssertion.Assert(runAssumingOutcomeButton.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from button after selecting any value from the list.");
            });
        }
    }
}
