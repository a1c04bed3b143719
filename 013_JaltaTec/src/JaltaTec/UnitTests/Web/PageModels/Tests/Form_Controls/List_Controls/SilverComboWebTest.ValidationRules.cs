/*
 * Runs browser checks of combo box validation on live flow pages. Each public test opens a flow by
 * its ID through WebTestRunner, waits for the portal spinner where the code does so, and hands the
 * page to a shared private routine, so one set of assertions runs against two flow variants. The
 * private routines look up each control by its component ID and assert that it has loaded. They
 * then pair an invalid selection with an assertion that a validation message appears, and a valid
 * selection with an assertion that all validations clear. Rules set to fire on an outcome only run
 * when a button is clicked, so a click between selecting and asserting is part of those checks.
 * All steps share one page and run in order, so earlier selections and clicks are still in effect
 * for later checks.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverComboWebTest : BaseUnitTest
    {
        /// <summary>
        /// Checks fatal-level validation on value-type and complex-type combos, a combo whose
        /// validation comes from a flow, a combo with an overridden required message, and a
        /// not-null combo. It takes a page the caller has already opened. Every step changes that
        /// page, so moving a step changes the state that each later button click validates.
        /// </summary>
        private void FatalValidationRule(RunFlowPage runFlowPage)
        {
            #region Initialize All Controls
            // Each lookup uses a fixed component ID, so every ID must match a control in the flow
            // the caller opened. The variable names are the only record of which rule trigger each
            // control is set up with.
            SilverCombo silverComboWithValidationOnValueChange = runFlowPage.GetComponentByID<SilverCombo>("66d98b9c-8dfc-49ad-8e3b-14644006997e");
            SilverCombo silverComboWithValidationOnTrigger = runFlowPage.GetComponentByID<SilverCombo>("63a7dcb8-81d8-493e-8b69-cc4a9580f9ac");
            SilverCombo silverComboWithValidationOnFormShow = runFlowPage.GetComponentByID<SilverCombo>("bedefc8a-85fa-4f22-a251-9bba7f715283");
            SilverCombo silverComboWithValidationOnAllOutcomes = runFlowPage.GetComponentByID<SilverCombo>("9564da00-5ee0-4dc1-8ff3-9eaba5d57a84");

            // The complex-type combos are driven by the same string-based SelectItem calls as the
            // value-type ones. Here the strings are person names and ages, and the rules check a
            // property of the selected item.
            SilverCombo silverComboComplexTypeWithValidationOnValueChange = runFlowPage.GetComponentByID<SilverCombo>("fd29c941-8177-43fd-ae0e-48190f92c20a");
            SilverCombo silverComboComplexTypeWithValidationOnTrigger = runFlowPage.GetComponentByID<SilverCombo>("74c235d8-8003-4e10-bc82-ddb5abce5132");
            SilverCombo silverComboComplexTypeWithValidationOnFormShow = runFlowPage.GetComponentByID<SilverCombo>("1b4bd0dc-8805-4bf8-a4bb-01cf36bcac5b");
            SilverCombo silverComboComplexTypeWithValidationOnAllOutcomes = runFlowPage.GetComponentByID<SilverCombo>("a095db94-5722-4bc8-adc9-6a557fd392b8");

            // This combo takes its validation from a flow rather than a rule. The single button is
            // reused as the outcome that fires the on-outcome rules for every combo below.
            SilverCombo comboBoxWithValidationRuleAsFlow= runFlowPage.GetComponentByID<SilverCombo>("87d4a469-a797-490f-889c-57b549cc39f3");
            SilverButton silverButtonAsAllOutcomes = runFlowPage.GetComponentByID<SilverButton>("2fecbe03-1bac-4de2-b7b4-73a67163e450");
            SilverCombo comboBoxWithRequiredMessageProperty = runFlowPage.GetComponentByID<SilverCombo>("5029dc1d-820c-4eb8-8a4e-385938bfadd1");
            #endregion

            #region Initial Load 
            // Each IsLoaded check fails with a message naming the control before any interaction
            // takes place.
            FrameworkUnitTestAssertion.Assert(silverComboWithValidationOnTrigger.IsLoaded, "Fail: Silver Combo of Value Type which validation rule on selection change event is not displayed on form load");
            FrameworkUnitTestAssertion.Assert(silverComboWithValidationOnFormShow.IsLoaded, "Fail: Silver Combo of Value Type which shows validation on form load is not displayed on form load");
            FrameworkUnitTestAssertion.Assert(silverComboWithValidationOnAllOutcomes.IsLoaded, "Fail: Silver Combo of Value Type which shows validation when outcome path is triggered is not displayed on form load");
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWithValidationOnTrigger.IsLoaded, "Fail: Silver Combo of Complex Type which validation rule on selection change event is not displayed on form load");
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWithValidationOnFormShow.IsLoaded, "Fail: Silver Combo of Complex Type which shows validation on form load is not displayed on form load");
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWithValidationOnAllOutcomes.IsLoaded, "Fail: Silver Combo of Complex Type which shows validation when outcome path is triggered is not displayed on form load");
            FrameworkUnitTestAssertion.Assert(comboBoxWithValidationRuleAsFlow.IsLoaded, "Fail: Silver Combo with validation source as flow is not displayed on form load");
            FrameworkUnitTestAssertion.Assert(silverButtonAsAllOutcomes.IsLoaded, "Fail: Silver Button does not load on form");
            FrameworkUnitTestAssertion.Assert(comboBoxWithRequiredMessageProperty.IsLoaded, "Fail: Silver Combo which has override validation message property applied on it does not load on form");
            #endregion

            #region Test
            // The first click runs outcome validation while the required-message combo is still
            // empty, which is what makes the overridden required message appear. Selecting a value
            // afterwards must clear it.
            silverButtonAsAllOutcomes.Click();
            FrameworkUnitTestAssertion.Assert(comboBoxWithRequiredMessageProperty.HasValidationWithMessage("Testing Override Required Message"), "Default required Message is not getting override with given required Message ");
            comboBoxWithRequiredMessageProperty.SelectItem("day");
            FrameworkUnitTestAssertion.Assert(comboBoxWithRequiredMessageProperty.WaitUntilAllValidationsGone(), "Fail: Fatal validation still visible on silverComboWithRequiredMessageProperty ");

            // Each rule block follows the same pattern. A breaking value is chosen and its message
            // asserted, then a satisfying value is chosen and the test waits for all validations
            // to go. Here India breaks the 'should be UK' rule and UK satisfies it, with no click
            // needed on value change.
            silverComboWithValidationOnValueChange.SelectItem("India");
            FrameworkUnitTestAssertion.Assert(silverComboWithValidationOnValueChange.HasValidationWithMessage("Validation Rule Broken Selected Item should be UK"), "Fail: Fatal validation not shown for value type When rule run onvaluechange.");
            silverComboWithValidationOnValueChange.SelectItem("UK");
            FrameworkUnitTestAssertion.Assert(silverComboWithValidationOnValueChange.WaitUntilAllValidationsGone(), "Fail: Unable to run validation rule onvaluechange of value type silver combo. Expected no validation but we have some validation.");

            // Trace: 15 is not greater than 20, so the message is expected. 23 is greater than 20,
            // so validations must clear on selection change alone, without a click.
            silverComboWithValidationOnTrigger.SelectItem("15");
            FrameworkUnitTestAssertion.Assert(silverComboWithValidationOnTrigger.HasValidationWithMessage("Validation Rule Broken Selected item value should be greater than 20"), "Fail: Fatal validation not shown for value type When rule run OnTrigger.");
            silverComboWithValidationOnTrigger.SelectItem("23");
            FrameworkUnitTestAssertion.Assert(silverComboWithValidationOnTrigger.WaitUntilAllValidationsGone(), "Fail: Unable to run validation rule ontrigger(Selection Change) of value type silver combo. Expected no validation but we have some validation.");

            // The on-form-show combo is expected to start with no validation. Its rule is then
            // exercised by selecting India and clicking the button, which must show the 'Equal to
            // UK' message.
            FrameworkUnitTestAssertion.Assert(silverComboWithValidationOnFormShow.WaitUntilAllValidationsGone(), "Fail: Unable to run validation rule AtStartup of value type silver combo. Expected no validation but we have some validation.");
            silverComboWithValidationOnFormShow.SelectItem("India");
            silverButtonAsAllOutcomes.Click();
            FrameworkUnitTestAssertion.Assert(silverComboWithValidationOnFormShow.HasValidationWithMessage("Validation Rule Broken Selected Item should be Equal to UK"), "Fail: Fatal validation not shown for value type When rule run OnFormShow.");
            // Selecting UK and clicking again has no assertion after it. It only moves this combo
            // to a passing value before the later clicks in this routine.
            silverComboWithValidationOnFormShow.SelectItem("UK");
            silverButtonAsAllOutcomes.Click();

            // The outcome rule is a strict greater-than. 36 passes, so validations clear after the
            // click. 20 equals the bound and fails, so the message must appear only after the
            // second click.
            silverComboWithValidationOnAllOutcomes.SelectItem("36");
            silverButtonAsAllOutcomes.Click();
            FrameworkUnitTestAssertion.Assert(silverComboWithValidationOnAllOutcomes.WaitUntilAllValidationsGone(), "Fail: Unable to run validation rule OnAllOutcome(Button) of value type silver combo. Expected no validation but we have some validation.");
            silverComboWithValidationOnAllOutcomes.SelectItem("20");
            silverButtonAsAllOutcomes.Click();
            FrameworkUnitTestAssertion.Assert(silverComboWithValidationOnAllOutcomes.HasValidationWithMessage("Validation Rule Broken selected item value should be greater than 20"), "Fail: Fatal validation not shown for value type When rule run OnAllOutcomes.");

            // The complex-type blocks repeat the value-type pattern against the selected person.
            // The name must be Taylor, so Jordan fails and Taylor clears the message.
            silverComboComplexTypeWithValidationOnValueChange.SelectItem("Jordan");
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWithValidationOnValueChange.HasValidationWithMessage("Validation Rule Broken Person Name should be Taylor"), "Fail: Fatal validation not shown for complex type. When rule run onvaluechange.");
            silverComboComplexTypeWithValidationOnValueChange.SelectItem("Taylor");
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWithValidationOnValueChange.WaitUntilAllValidationsGone(), "Fail: Unable to run validation rule onvaluechange of complex type silver combo. Expected no validation but we have some validation.");

            // Age 19 is below the bound of 20 and fails. Age 27 passes, and both results must
            // appear on selection change alone.
            silverComboComplexTypeWithValidationOnTrigger.SelectItem("19");
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWithValidationOnTrigger.HasValidationWithMessage("Validation Rule Broken Person Age should be Greater than 20"), "Fail: Fatal validation not shown for complex type when rule run OnTrigger(Selection Change).");
            silverComboComplexTypeWithValidationOnTrigger.SelectItem("27");
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWithValidationOnTrigger.WaitUntilAllValidationsGone(), "Fail: Unable to run validation rule ontrigger(Selection Change) of complex type silver combo. Expected no validation but we have some validation.");

            // Unlike the value-type on-form-show combo, this one must already show its message on
            // load, before any selection. Selecting Taylor and clicking must then clear it.
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWithValidationOnFormShow.HasValidationWithMessage("Validation Rule Broken Person Name should be Taylor"), "Fail: Fatal validation not shown for complex type when rule run OnFormShow.");
            silverComboComplexTypeWithValidationOnFormShow.SelectItem("Taylor");
            silverButtonAsAllOutcomes.Click();
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWithValidationOnFormShow.WaitUntilAllValidationsGone(), "Fail: Unable to run validation rule AtStartup of complex type silver combo. Expected no validation but we have some validation.");

            // 29 passes the greater-than-20 rule on the click and 19 fails it. The pass is checked
            // first, so the later message can only come from the second selection and click.
            silverComboComplexTypeWithValidationOnAllOutcomes.SelectItem("29");
            silverButtonAsAllOutcomes.Click();
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWithValidationOnAllOutcomes.WaitUntilAllValidationsGone(), "Fail: Unable to run validation rule OnAllOutcome(Button) of complex type silver combo. Expected no validation but we have some validation.");
            silverComboComplexTypeWithValidationOnAllOutcomes.SelectItem("19");
            silverButtonAsAllOutcomes.Click();
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWithValidationOnAllOutcomes.HasValidationWithMessage("Validation Rule Broken Person Age should be greater than 20"), "Fail: Fatal validation not shown for complex type when rule run OnAllOutcome(Button).");

            // The flow-sourced validation must react on value change alone. India must raise the
            // flow's message, and UK must remove it without any button click.
            comboBoxWithValidationRuleAsFlow.SelectItem("India");
            FrameworkUnitTestAssertion.Assert(comboBoxWithValidationRuleAsFlow.HasValidationWithMessage("Validation Flow Broken Selected Item should be UK"), "Fail: Fatal validation not shown on silver combo by validation source flow run on value change.");
            comboBoxWithValidationRuleAsFlow.SelectItem("UK");
            FrameworkUnitTestAssertion.Assert(comboBoxWithValidationRuleAsFlow.WaitUntilAllValidationsGone(), "Fail: Validation does not remove from silver combo after selection valid item from silver combo.");
            #endregion
            #region Check For Value cannot be Null 
            // This combo is looked up only here, where it is used. On load its Text must be empty
            // and the not-null message must already be visible.
            SilverCombo comboBoxWithNotNullValidation = runFlowPage.GetComponentByID<SilverCombo>("c849bd87-9922-404c-a12c-0bd0cc2c573b");
            // The failure message includes the actual Text, so an unexpected non-empty value shows
            // up in the test output.
            FrameworkUnitTestAssertion.Assert(comboBoxWithNotNullValidation.Text == "", "Fail: Value present inside comboBoxWithNotNullValidation is not matching with expected value, Expected null value but getting '" + comboBoxWithNotNullValidation.Text + "'.");
            FrameworkUnitTestAssertion.Assert(comboBoxWithNotNullValidation.HasValidationWithMessage("Validation Rule Broken: Value can not be null."), "Fail: Fatal validation is not shown on comboBoxWithNotNullValidation, even after it has null value.");
            comboBoxWithNotNullValidation.SelectItem("B");
            // Selecting B and clicking must clear the message. Clearing the drop-down and clicking
            // again must bring the message back. This checks both directions of the rule through
            // the outcome path.
            silverButtonAsAllOutcomes.Click();
            FrameworkUnitTestAssertion.Assert(comboBoxWithNotNullValidation.WaitUntilAllValidationsGone(), "Fail: 'Value cannot be null' fatal validation is shown on comboBoxWithNotNullValidation when clicked on next button after selecting a value from the list.");
            comboBoxWithNotNullValidation.ClearDropDownValue();
            silverButtonAsAllOutcomes.Click();
            FrameworkUnitTestAssertion.Assert(comboBoxWithNotNullValidation.HasValidationWithMessage("Validation Rule Broken: Value can not be null."), "Fail: Fatal validation is not shown on comboBoxWithNotNullValidation, after clearing its selected value.");
            #endregion
        }

        /// <summary>
        /// Runs the warning checks against the flow variant that uses legacy form rules. The next
        /// test runs the same routine against the active form flows variant.
        /// </summary>
        [Test]
        public void WarningValidationRuleTestWithLegacyFormRules()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The page is built from a flow ID, and the spinner wait lets the controls appear
                // before WarningValidationRule looks them up by ID.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "c2b7f533-a27d-11e7-9c01-902b34b41aa4");
                runFlowPage.WaitForPortalSpinner();
                WarningValidationRule(runFlowPage);
            });
        }

        /// <summary>
        /// Same steps as the legacy-rules test against another flow ID. Both flows must therefore
        /// contain controls with the same component IDs and show the same warning texts for the
        /// shared routine to pass.
        /// </summary>
        [Test]
        public void WarningValidationRuleTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "11db925e-940d-11ea-9cc3-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();
                WarningValidationRule(runFlowPage);
            });
        }

        /// <summary>
        /// Mirrors the fatal routine at warning level. Warnings are asserted through
        /// AssertHasWarningValidationWithMessage, which takes its own failure text, while clearing
        /// is still checked with WaitUntilAllValidationsGone.
        /// </summary>
        private void WarningValidationRule(RunFlowPage runFlowPage)
        {
            #region Initialize All Controls 
            SilverCombo silverComboWarningValidationOnValueChange = runFlowPage.GetComponentByID<SilverCombo>("8ab673fe-5e76-453d-8857-79610058f8a6");
            SilverCombo silverComboWarningValidationOnTrigger = runFlowPage.GetComponentByID<SilverCombo>("4847bd55-223b-4e16-a517-d67e00165b0b");
            SilverCombo silverComboWarningValidationOnFormShow = runFlowPage.GetComponentByID<SilverCombo>("da14e1d2-5ece-48e3-a114-c79f6857b2a8");
            SilverCombo silverComboWarningValidationOnAllOutcome = runFlowPage.GetComponentByID<SilverCombo>("af1de92e-f7b7-4824-b645-ed1beb4bb7c5");

            SilverCombo silverComboComplexTypeWarningValidationOnValueChange = runFlowPage.GetComponentByID<SilverCombo>("e5ee8406-4bc1-4103-bdcc-9709939197f3");
            SilverCombo silverComboComplexTypeWarningValidationOnTrigger = runFlowPage.GetComponentByID<SilverCombo>("9bc1421a-75bc-4265-9d0c-3884056ecfd5");
            SilverCombo silverComboComplexTypeWarningValidationOnFormShow = runFlowPage.GetComponentByID<SilverCombo>("a8b56189-c3ed-4aec-91cf-03014027098f");
            SilverCombo silverComboComplexTypeWarningValidationOnAllOutcome = runFlowPage.GetComponentByID<SilverCombo>("4eea5071-9925-4b91-bbef-cc9555a327d7");

            // One button serves as the outcome for every on-outcome and on-form-show check in this
            // routine.
            SilverButton silverButton = runFlowPage.GetComponentByID<SilverButton>("d1d9b54a-f027-4d72-b41b-126138f7f9d3");
            #endregion 
            #region Initial Load 
            FrameworkUnitTestAssertion.Assert(silverComboWarningValidationOnValueChange.IsLoaded, "Fail: Combo box as 'silverComboWarningValidationOnValueChange' is not loaded.");
            FrameworkUnitTestAssertion.Assert(silverComboWarningValidationOnTrigger.IsLoaded, "Fail: Combo box as 'silverComboWarningValidationOnTrigger' is not loaded.");
            FrameworkUnitTestAssertion.Assert(silverComboWarningValidationOnFormShow.IsLoaded, "Fail: Combo box as 'silverComboWarningValidationOnFormShow' is not loaded.");
            FrameworkUnitTestAssertion.Assert(silverComboWarningValidationOnAllOutcome.IsLoaded, "Fail: Combo box as 'silverComboWarningValidationOnAllOutcome' is not loaded.");
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWarningValidationOnValueChange.IsLoaded, "Fail: Combo box as 'silverComboComplexTypeWarningValidationOnValueChange' is not loaded.");
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWarningValidationOnTrigger.IsLoaded, "Fail: Combo box as 'silverComboComplexTypeWarningValidationOnTrigger' is not loaded.");
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWarningValidationOnFormShow.IsLoaded, "Fail: Combo box as 'silverComboComplexTypeWarningValidationOnFormShow' is not loaded.");
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWarningValidationOnAllOutcome.IsLoaded, "Fail: Combo box as 'silverComboComplexTypeWarningValidationOnAllOutcome' is not loaded.");
            #endregion

            #region Test             
            // India breaks the 'should be UK' warning and UK clears it, both on value change
            // without a click.
            silverComboWarningValidationOnValueChange.SelectItem("India");
            silverComboWarningValidationOnValueChange.AssertHasWarningValidationWithMessage("Warning Validation Rule Broken Selected item should be UK", "Rule does not get trigger on value change event");
            silverComboWarningValidationOnValueChange.SelectItem("UK");
            FrameworkUnitTestAssertion.Assert(silverComboWarningValidationOnValueChange.WaitUntilAllValidationsGone(), "Fail: Unable to run warning validation rule onvaluechange of value type silver combo. Expected no validation but we are getting some validation.");

            // 15 fails the greater-than-20 warning and 65 passes it, both on selection change
            // alone.
            silverComboWarningValidationOnTrigger.SelectItem("15");
            silverComboWarningValidationOnTrigger.AssertHasWarningValidationWithMessage("Warning Validation Rule Broken Selected item should be greater than 20", "Rule does not get trigger on selection change event");
            silverComboWarningValidationOnTrigger.SelectItem("65");
            FrameworkUnitTestAssertion.Assert(silverComboWarningValidationOnTrigger.WaitUntilAllValidationsGone(), "Fail: Unable to run warning validation rule ontrigger of value type silver combo. Expected no validation but we are getting some validation.");

            // The on-form-show warning must be visible before any selection. After selecting UK
            // and clicking, it must be gone.
            silverComboWarningValidationOnFormShow.AssertHasWarningValidationWithMessage("Warning Validation Rule Broken Selected item should be UK", "Rule does not get trigger on startup");
            silverComboWarningValidationOnFormShow.SelectItem("UK");
            silverButton.Click();
            FrameworkUnitTestAssertion.Assert(silverComboWarningValidationOnFormShow.WaitUntilAllValidationsGone(), "Fail: Unable to run warning validation rule OnFormShow of value type silver combo. Expected no validation but we are getting some validation");

            // 20 fails because the bound is strict, and the warning is asserted only after the
            // click. Selecting 25 and clicking again must clear it.
            silverComboWarningValidationOnAllOutcome.SelectItem("20");
            silverButton.Click();
            silverComboWarningValidationOnAllOutcome.AssertHasWarningValidationWithMessage("Warning Validation Rule Broken Selected item should be greater than 20", "Rule does not get trigger on Outcome");
            silverComboWarningValidationOnAllOutcome.SelectItem("25");
            silverButton.Click();
            FrameworkUnitTestAssertion.Assert(silverComboWarningValidationOnAllOutcome.WaitUntilAllValidationsGone(), "Fail: Unable to run warning validation rule OnAllOutcomes of value type silver combo. Expected no validation but we are getting some validation.");

            // The complex-type warning checks the selected person's name. Jordan raises the
            // 'should be Taylor' warning and Taylor clears it on value change.
            silverComboComplexTypeWarningValidationOnValueChange.SelectItem("Jordan");
            silverComboComplexTypeWarningValidationOnValueChange.AssertHasWarningValidationWithMessage("Warning Validation Rule Broken Selected person name should be Taylor", "Rule does not get trigger on value change event");
            silverComboComplexTypeWarningValidationOnValueChange.SelectItem("Taylor");
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWarningValidationOnValueChange.WaitUntilAllValidationsGone(), "Fail: Unable to run warning validation rule onvaluechange of Complex type silver combo. Expected no validation but we are getting some validation.");

            // Person age 19 fails the greater-than-20 warning and 29 passes, both on selection
            // change without a click.
            silverComboComplexTypeWarningValidationOnTrigger.SelectItem("19");
            silverComboComplexTypeWarningValidationOnTrigger.AssertHasWarningValidationWithMessage("Warning Validation Rule Broken Person Age should be greater than 20", "Rule does not get trigger on selection change event");
            silverComboComplexTypeWarningValidationOnTrigger.SelectItem("29");
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWarningValidationOnTrigger.WaitUntilAllValidationsGone(), "Fail: Unable to run warning validation rule ontrigger of value type silver combo. Expected no validation but we are getting some validation");

            // This warning must already be visible on load. Selecting Taylor and clicking must
            // clear it.
            silverComboComplexTypeWarningValidationOnFormShow.AssertHasWarningValidationWithMessage("Warning Validation Rule Broken Selected person name should be Taylor", "Rule does not get trigger on start up");
            silverComboComplexTypeWarningValidationOnFormShow.SelectItem("Taylor");
            silverButton.Click();
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWarningValidationOnFormShow.WaitUntilAllValidationsGone(), "Fail: Unable to run warning validation rule OnFormShow of value type silver combo. Expected no validation but we are getting some validation.");

            // Age 19 raises the warning on the outcome click, and 29 clears it on the next click.
            silverComboComplexTypeWarningValidationOnAllOutcome.SelectItem("19");
            silverButton.Click();
            silverComboComplexTypeWarningValidationOnAllOutcome.AssertHasWarningValidationWithMessage("Warning Validation Rule Broken person age should be greater than 20", "Rule does not get trigger on outcome path");
            silverComboComplexTypeWarningValidationOnAllOutcome.SelectItem("29");
            silverButton.Click();
            FrameworkUnitTestAssertion.Assert(silverComboComplexTypeWarningValidationOnAllOutcome.WaitUntilAllValidationsGone(), "Fail: Unable to run warning validation rule OnAllOutcomes of complex type silver combo. Expected no validation but we are getting some validation");
            #endregion         
        }

        /// <summary>
        /// Checks how custom validation settings render: outline style, display mode and two
        /// colours per combo. It also checks the valid message shown once a rule passes.
        /// </summary>
        [Test]
        public void CustomValidationSettingsTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The combos differ by validation level and by their outline and display settings.
                // Their names record which settings each one is expected to carry.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "ab096283-ecc6-11e8-b39c-902b34b816c8");
                #region Initialise all Controls
                SilverCombo comboWithValidationRuleAtLeveOneAndOutlineSurroundIconAndTextType = runFlowPage.GetComponentByID<SilverCombo>("9535815b-368b-46d3-9f88-cc9e57d353b6");
                SilverCombo comboWithOutlineUnderlineAndIconDisplayType = runFlowPage.GetComponentByID<SilverCombo>("2aff0428-f081-4d59-aad8-44d175020eec");
                SilverCombo comboWithValidationRuleAtLeveOneAndOutlineOffDisplayTextType = runFlowPage.GetComponentByID<SilverCombo>("2fe6b2bb-6142-4582-9558-ab354793b48b");
                SilverCombo comboWithValidationRuleAtLevelTwo = runFlowPage.GetComponentByID<SilverCombo>("d6e26f63-6627-4ef2-bca0-01c5b2b778dc");
                SilverCombo comboWithValidationRuleAtLevelThreeAndOutlineOffDisplayTextType = runFlowPage.GetComponentByID<SilverCombo>("dd5ff2bb-4687-42c2-8fc5-cf78f7a040da");

                SilverButton validationRuleAppliedOnbutton = runFlowPage.GetComponentByID<SilverButton>("99da059a-284a-47e8-ab18-188bddf6bd56");
                #endregion

                #region Initial Load 
                // The click runs the rules first. Each listed combo and the button itself must
                // then show 'Selected Item Should Be UK' before their styling is inspected.
                validationRuleAppliedOnbutton.Click();
                FrameworkUnitTestAssertion.Assert(comboWithValidationRuleAtLeveOneAndOutlineSurroundIconAndTextType.HasValidationWithMessage("Selected Item Should Be UK"), "Fail: Validation on combo box labelled as 'Break Level Validation On Combo Box (Outline - Surround & Display- Icon and Text)' does not appear even validation rule failed.");
                FrameworkUnitTestAssertion.Assert(comboWithValidationRuleAtLeveOneAndOutlineOffDisplayTextType.HasValidationWithMessage("Selected Item Should Be UK"), "Fail: Validation on combo box labelled as 'Break Level Validation On Combo Box (Outline - Off & Display- Text)' does not appear even validation rule failed.");
                FrameworkUnitTestAssertion.Assert(comboWithValidationRuleAtLevelTwo.HasValidationWithMessage("Selected Item Should Be UK"), "Fail: Validation on combo box labelled as 'Break Level Validation On Combo Box (Outline - Surround & Display- Icon and Text)' does not appear even validation rule failed.");
                FrameworkUnitTestAssertion.Assert(comboWithValidationRuleAtLevelThreeAndOutlineOffDisplayTextType.HasValidationWithMessage("Selected Item Should Be UK"), "Fail: Validation on combo box labelled as 'Warning Level Validation On Combo Box (Outline - Surround & Display- Icon and Text)' does not appear even validation rule failed.");
                FrameworkUnitTestAssertion.Assert(validationRuleAppliedOnbutton.HasValidationWithMessage("Selected Item Should Be UK"), "Fail : Validation on button control does not appear even validation rule failed.");
                #endregion 

                #region Test 
                // Each call passes a combo's expected outline, display mode and two colours. The
                // colours use the rgba(r, g, b, a) form that browsers report for computed CSS
                // colour values.
                comboWithValidationRuleAtLeveOneAndOutlineSurroundIconAndTextType.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(255, 0, 0, 1)", "rgba(255, 255, 0, 1)");
                comboWithOutlineUnderlineAndIconDisplayType.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Icon, "rgba(0, 112, 192, 1)", "rgba(188, 255, 219, 1)");
                comboWithValidationRuleAtLeveOneAndOutlineOffDisplayTextType.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.Text, "rgba(0, 0, 0, 1)", "rgba(93, 212, 255, 1)");
                comboWithValidationRuleAtLevelTwo.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(255, 0, 0, 1)", "rgba(255, 255, 0, 1)");
                comboWithValidationRuleAtLevelThreeAndOutlineOffDisplayTextType.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(0, 112, 192, 1)", "rgba(188, 255, 219, 1)");
                
                // Only two combos are set to UK: the level-one surround combo and the level-two
                // combo. Both must then drop their validation and show 'Combo box value is valid'.
                // HasValidMessage is checked after the wait so that it runs against the passing
                // state.
                comboWithValidationRuleAtLeveOneAndOutlineSurroundIconAndTextType.SelectItem("UK");
                comboWithValidationRuleAtLevelTwo.SelectItem("UK");
                FrameworkUnitTestAssertion.Assert(comboWithValidationRuleAtLeveOneAndOutlineSurroundIconAndTextType.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from combo box if rule run with correct value");
                FrameworkUnitTestAssertion.Assert(comboWithValidationRuleAtLeveOneAndOutlineSurroundIconAndTextType.HasValidMessage("Combo box value is valid"), "Fail: valid validation message on combo box labelled as 'Break Level Combo Box At Control Level',does not found after sending valid value to it.");
                FrameworkUnitTestAssertion.Assert(comboWithValidationRuleAtLevelTwo.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from combo box if rule run with correct value");
                FrameworkUnitTestAssertion.Assert(comboWithValidationRuleAtLevelTwo.HasValidMessage("Combo box value is valid"), "Fail: valid validation message on combo box labelled as 'Break Level Combo Box At Form Level', does not found after sending valid value to it.");                
                #endregion
            });
        }

        /// <summary>
        /// Opens the legacy form rules flow, waits for the spinner, and passes the page to
        /// VisibilityRules.
        /// </summary>
        [Test]
        public void VisibilityRuleTestWithLegacyFormRules()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "b04d1edf-9eb8-11e7-9c00-902b34b41aa4");
                runFlowPage.WaitForPortalSpinner();
                VisibilityRules(runFlowPage);
            });
        }


        /// <summary>
        /// Runs the same VisibilityRules steps against the active form flows variant, so both flows
        /// go through identical checks.
        /// </summary>
        [Test]
        public void VisibilityRuleTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "a5431430-8e4d-11ea-9cc3-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();
                VisibilityRules(runFlowPage);
            });
        }

    }
}
