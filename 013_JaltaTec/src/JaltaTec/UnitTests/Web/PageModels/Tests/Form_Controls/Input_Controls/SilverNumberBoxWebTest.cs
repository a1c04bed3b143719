/*
 * Drives a browser through hosted flow forms to check how the number box page model behaves:
 * reading and writing values as int, decimal and double, min/max clamping, formatting, rules,
 * validation, data flow, styling, tabbing and null handling. Each test hands a lambda to
 * WebTestRunner.RunTest, opens one flow through a RunFlowPage, looks up controls by component id,
 * sets Culture on every number box it reads or writes, then acts and asserts. Whenever a form is
 * submitted and the flow moves on, the test waits for the next form and looks the controls up
 * again by id instead of reusing the earlier page-model objects. Some tests route their checks
 * through an ExceptionHolder and call its Assert near the end, while the rest call
 * FrameworkUnitTestAssertion.Assert directly.
 */
using System;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium;
using System.Text.RegularExpressions;
using JaltaTec.UnitTests.Web.PageModels.Controls;


/// <summary>
/// Test Class To Test The Web Page Model :  SilverNumberBox.cs
/// </summary>
namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    /// <summary>
    /// Each public [Test] method below opens its own flow run through WebTestRunner.RunTest, so no
    /// browser state carries from one test to the next; the only values the tests share are the
    /// three virtual settings that follow.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Input Controls")]
    [TestFixture]
    public class SilverNumberBoxWebTest : BaseUnitTest
    {
        /// <summary>
        /// Culture copied onto every number and currency box page model before its values are read
        /// or written. With "en-US" a period is the decimal mark and a comma the group mark, which
        /// is what the expected texts such as "2,147,483,647.00" and "465.1" assume. Being virtual,
        /// a derived fixture can override it and rerun every test under another culture, though the
        /// literal texts compared in several tests would then need to match that culture.
        /// </summary>
        public virtual string Culture { get {return "en-US"; } }
        /// <summary>
        /// Login handed to each RunFlowPage constructor in this fixture except the one in
        /// FlowWithInputCanBeNullTest, which opens its flow without credentials. Virtual, so a
        /// derived fixture can run the same tests under a different account.
        /// </summary>
        public virtual string UserId { get { return "admin@company.example"; } }
        /// <summary>
        /// Paired with UserId in every credentialed RunFlowPage call; overriding one without the
        /// other in a derived fixture would pass a mismatched login.
        /// </summary>
        public virtual string Password { get { return "admin"; } }

        /// <summary>
        /// Round trip of the three basic box types: a fresh form shows zero in each, the test types
        /// 80, 9.99 and 87.33, submits, and expects the form that comes back to hold the same three
        /// values under the same component ids.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // The lambda receives the Selenium driver from the runner; every page object in the
            // test is built from it, so nothing here outlives this call.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the flow with the fixture credentials; the same flow id is used again by
                // TabbingTest and BadInputTest, which work with the same three boxes and button.
                RunFlowPage page = new RunFlowPage(driver, "0b93acc3-9c49-11e7-b72d-9cb6d0e06c46", UserId, Password);

                // Component ids are fixed by the flow design, so any change to the form in the
                // designer must keep these ids or update them here. The three boxes are bound to
                // int, decimal and double data respectively, which is why each is later read
                // through a different ValueAs property.
                SilverNumberBox intNumberBox = page.GetComponentByID<SilverNumberBox>("c14d937a-f319-4855-a6af-6a934ac4542c");
                SilverNumberBox decimalNumberBox = page.GetComponentByID<SilverNumberBox>("b3bf40f4-03ad-4b3c-b98b-4a019c0e2ef0");
                SilverNumberBox doubleNumberBox = page.GetComponentByID<SilverNumberBox>("f436eaf9-c803-4244-afd2-d6c64ddb33a9");
                SilverButton submitbutton = page.GetComponentByID<SilverButton>("19532f16-f58e-4f00-bd7f-9981a36df9f7");                
                
                // Load checks come before Culture is set and before any value is read, so a
                // missing control fails with a clear message instead of an error inside a value
                // read.
                FrameworkUnitTestAssertion.Assert(intNumberBox.IsLoaded, "Fail: SilverNumberBox as 'intNumberBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(decimalNumberBox.IsLoaded, "Fail: SilverNumberBox as 'decimalNumberBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(doubleNumberBox.IsLoaded, "Fail: SilverNumberBox as 'doubleNumberBox' is not loaded on the form");

                // Culture must be set before the ValueAs reads below, because each read turns the
                // displayed text into a number and the displayed text uses the form's grouping and
                // decimal marks.
                intNumberBox.Culture = Culture;
                decimalNumberBox.Culture = Culture;
                doubleNumberBox.Culture = Culture;

                // A freshly opened form is expected to show zero in all three boxes. On failure
                // the message prints Text rather than the parsed value, so the raw displayed
                // string is visible in the report.
                FrameworkUnitTestAssertion.Assert(intNumberBox.ValueAsInt == 0, "IntNumberBox Expected 0 received " + intNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(decimalNumberBox.ValueAsDecimal == 0.00M, "DecimalNumberBox Expected 0.00 received " + decimalNumberBox.Text);
                // The double is compared with the float literal 0.00f; zero converts exactly
                // between float and double, so the comparison behaves as a plain zero check.
                FrameworkUnitTestAssertion.Assert(doubleNumberBox.ValueAsDouble == 0.00f, "DoubleNumberBox Expected 0.00 received " + doubleNumberBox.Text);
                // Only the int box's help message is compared, against the shared
                // WebTestConstants.HelpMessage, so the other two boxes' help text is not covered
                // by this test.
                FrameworkUnitTestAssertion.Assert(intNumberBox.HelpMessage == WebTestConstants.HelpMessage,"Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + intNumberBox.HelpMessage + "'");

                // One value per type: 80 for int, 9.99M for decimal and 87.33 for double. These
                // same numbers are what the assertions after the submit expect to see again.
                intNumberBox.ValueAsInt = 80;
                decimalNumberBox.ValueAsDecimal = 9.99M;
                doubleNumberBox.ValueAsDouble = 87.33;
                // The click is followed at once by WaitForFormSubmit; every lookup after this
                // point must come after that wait, since the controls are taken from the form
                // shown once the submit finishes.
                submitbutton.Click();
                page.WaitForFormSubmit();

                SilverLabel resultLabel = page.GetComponentByID<SilverLabel>("503310b7-931c-4a9c-ad75-ca2a857ebbb9");
                // The same component ids are looked up again rather than reusing intNumberBox and
                // friends, because those objects were bound to the form shown before the submit.
                SilverNumberBox intNumberBoxAfterSubmit = page.GetComponentByID<SilverNumberBox>("c14d937a-f319-4855-a6af-6a934ac4542c");
                SilverNumberBox decimalNumberBoxAfterSubmit = page.GetComponentByID<SilverNumberBox>("b3bf40f4-03ad-4b3c-b98b-4a019c0e2ef0");
                SilverNumberBox doubleNumberBoxAfterSubmit = page.GetComponentByID<SilverNumberBox>("f436eaf9-c803-4244-afd2-d6c64ddb33a9");
                
                // Load checks on the new objects come first, mirroring the first form, so a form
                // that failed to come back reports which box is absent.
                FrameworkUnitTestAssertion.Assert(intNumberBoxAfterSubmit.IsLoaded, "Fail: SilverNumberBox as 'intNumberBoxAfterSubmit' is not loaded on the 2nd form");
                FrameworkUnitTestAssertion.Assert(decimalNumberBoxAfterSubmit.IsLoaded, "Fail: SilverNumberBox as 'decimalNumberBoxAfterSubmit' is not loaded on the 2nd form");
                FrameworkUnitTestAssertion.Assert(doubleNumberBoxAfterSubmit.IsLoaded, "Fail: SilverNumberBox as 'doubleNumberBoxAfterSubmit' is not loaded on the 2nd form");

                // Culture lives on each page-model instance, so the new objects need it set again
                // before their values are read.
                intNumberBoxAfterSubmit.Culture = Culture;
                decimalNumberBoxAfterSubmit.Culture = Culture;
                doubleNumberBoxAfterSubmit.Culture = Culture;

                // 80, 9.99 and 87.33 are expected back unchanged, which confirms the values
                // travelled through the submit and were shown again by the flow.
                FrameworkUnitTestAssertion.Assert(intNumberBoxAfterSubmit.ValueAsInt == 80, "IntNumberBoxAfterSubmit Expected 80 received " + intNumberBoxAfterSubmit.Text);
                FrameworkUnitTestAssertion.Assert(decimalNumberBoxAfterSubmit.ValueAsDecimal == 9.99M, "DecimalNumberBoxAfterSubmit Expected 9.99 received " + decimalNumberBoxAfterSubmit.Text);
                // An exact double equality is used here; it holds only if the text shown parses
                // back to the same double as the literal 87.33.
                FrameworkUnitTestAssertion.Assert(doubleNumberBoxAfterSubmit.ValueAsDouble == 87.33, "DoubleNumberBoxAfterSubmit Expected 87.33 received " + doubleNumberBoxAfterSubmit.Text);
            });
        }

        /// <summary>
        /// Checks rules attached to number boxes on one form: a custom validation rule, a data flow
        /// from a number box into a text box, consumers that fill three typed boxes, and
        /// enable/disable and hide/show rules driven by a trigger text box.
        /// </summary>
        [Test]
        public void FormRulesTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The same flow id is opened by OutcomeRuleTest and KeyTriggerTest, which share
                // several of the controls used here.
                RunFlowPage page = new RunFlowPage(driver, "8c4808aa-9f63-11e7-9c0e-902b34b80ee3", UserId, Password);
                // Waits for the portal spinner before any lookup, so the controls are read only
                // after the flow has finished loading the form.
                page.WaitForPortalSpinner();

                /*****************************************Text box control labeled as Textbox To Execute Rule***********************************************************/
                SilverTextBox ruleTriggerTextbox = page.GetComponentByID<SilverTextBox>("0fee57ac-fbbd-4b36-8df9-35eb6390fffb");

                /*****************************************Number Box To Test Different Validation Rules Supplied*********************************************/
                SilverNumberBox numberBoxWithCustomValidation = page.GetComponentByID<SilverNumberBox>("d1e9790c-6f90-49f9-ae5e-788d46e0ad9e");
                // The validation sequence that follows goes fail, pass, fail: 9.99 breaks the
                // rule, 11.00 clears it and 7.00 breaks it again, which shows the rule re-runs on
                // each change rather than only once.
                FrameworkUnitTestAssertion.Assert(numberBoxWithCustomValidation.IsLoaded, "Fail: SilverNumberBox as 'customValidationNumberBox' is not loaded on the form");

                /**********Number box with custome validation rule with breaking& no issue******************************/
                numberBoxWithCustomValidation.Culture = Culture;
                // 9.99 sits just below the 10 named in the expected message, so the rule must
                // reject it even though it rounds to 10 when shown without decimals.
                numberBoxWithCustomValidation.ValueAsDecimal = 9.99M;
                // HasValidationWithMessage matches the exact message text; changing the rule's
                // message in the flow designer breaks this and every other check in the fixture
                // that uses "Value should be greater than 10".
                FrameworkUnitTestAssertion.Assert(numberBoxWithCustomValidation.HasValidationWithMessage("Value should be greater than 10"), "no custom validation on number box.");
                numberBoxWithCustomValidation.ValueAsDecimal = 11.00M;
                // After a passing value the check is that every validation has gone, not only the
                // one with this message, so any other validation left on the box would also fail
                // this step.
                FrameworkUnitTestAssertion.Assert(numberBoxWithCustomValidation.WaitUntilAllValidationsGone(), "Fail: Validation does not gone even after correct value sent to validation rule.");
                // 7.00 is set after 11.00 to prove the message can come back once removed,
                // catching a rule that fires only on the first failure.
                numberBoxWithCustomValidation.ValueAsDecimal = 7.00M;
                FrameworkUnitTestAssertion.Assert(numberBoxWithCustomValidation.HasValidationWithMessage("Value should be greater than 10"), "no custom validation on number box.");

                /*****************************************Number Box To Test TriggerEventRunAtStartUp = false equal to RunOnValueChange in firstDataName DataProducer*********************************************/
                SilverNumberBox dataProducerNumberBox = page.GetComponentByID<SilverNumberBox>("107a40db-e825-4b9c-b518-976bfef9d059");
                // The consumer text box is written by a data flow fed from dataProducerNumberBox;
                // its expected texts "Decisions" and "Invalid Data" are the two branches of that
                // flow.
                SilverTextBox consumerTextBox = page.GetComponentByID<SilverTextBox>("e6ca3a46-f460-46d1-a5cd-32d119a08a32");

                /*****************************Value box control level rule working *************************************/
                FrameworkUnitTestAssertion.Assert(dataProducerNumberBox.IsLoaded, "Fail: SilverNumberBox as 'dataProducerNumberBox' is not loaded on the form");

                // Culture is set on the producer before its value is written, since writing a
                // decimal turns it into the text the box shows.
                dataProducerNumberBox.Culture = Culture;
                // 11.00 is expected to take the "Decisions" branch and 9.00 below to take the
                // "Invalid Data" branch, so the flow's choice switches somewhere between 9 and 11.
                dataProducerNumberBox.ValueAsDecimal = 11.00M;
                // The Until form of the text check is used because the consumer text is written by
                // a flow that runs after the value change rather than by the test itself.
                consumerTextBox.AssertUntilTextMatch("Decisions", "Fail: Data flow does not work for correct input triggered on number box value change");
                dataProducerNumberBox.ValueAsDecimal = 9.00M;
                // Going back to 9.00 checks that the flow runs again on a later change and
                // replaces the earlier "Decisions" text.
                consumerTextBox.AssertUntilTextMatch("Invalid Data", "Fail: Data flow does not work for the incorrect input triggered on number box value change.");

                /*****************************Consumer of NumberBoxes*******************************************/
                SilverNumberBox numberBoxWithIntType = page.GetComponentByID<SilverNumberBox>("069d7e4b-dddc-41a9-a647-46e9df7f0ed3");
                // Each consumer box is checked for load right after its lookup, so a failure
                // points at the exact box that did not appear.
                FrameworkUnitTestAssertion.Assert(numberBoxWithIntType.IsLoaded, "Fail: SilverNumberBox as 'consumeNumberBoxAsIntType' is not loaded on the form");
                SilverNumberBox numberBoxWithDecimalType = page.GetComponentByID<SilverNumberBox>("7a1bed48-32e8-4499-bfee-bdc2f4a5e5e0");
                FrameworkUnitTestAssertion.Assert(numberBoxWithDecimalType.IsLoaded, "Fail: SilverNumberBox as 'consumeNumberBoxAsDecimalType' is not loaded on the form");
                SilverNumberBox numberBoxWithDoubleType = page.GetComponentByID<SilverNumberBox>("3df3d83a-8ef8-4cf9-86e6-9dcad5e4acb0");
                // The three consumers stay empty of data until the trigger text below is set;
                // their values come from the flow, not from the test.
                FrameworkUnitTestAssertion.Assert(numberBoxWithDoubleType.IsLoaded, "Fail: SilverNumberBox as 'consumeNumberBoxAsDoubleType' is not loaded on the form");

                // Culture is set before the trigger fires so that the matched values below are
                // read with the expected grouping and decimal marks.
                numberBoxWithIntType.Culture = Culture;
                numberBoxWithDecimalType.Culture = Culture;
                numberBoxWithDoubleType.Culture = Culture;

                // Typing "Decisions" into the trigger text box starts the flow that writes 123456,
                // 123.46 and 123456789.12 into the three consumers; these checks must come after
                // this line.
                ruleTriggerTextbox.Text = "Decisions";

                // The IsIntValueMatched family is used rather than a direct ValueAs comparison;
                // the failure message reads ValueAsInt separately to show what the box held when
                // the message was built.
                FrameworkUnitTestAssertion.Assert(numberBoxWithIntType.IsIntValueMatched(123456),"Number box value labeled as 'Consumer Number Box As Int Type' does not matched. Expected 123,456 received " + numberBoxWithIntType.ValueAsInt);
                // 123.46 is expected on the decimal consumer, two decimal places, while the double
                // consumer below expects 123456789.12 with a larger whole part.
                FrameworkUnitTestAssertion.Assert(numberBoxWithDecimalType.IsDecimalValueMatched(123.46M), "Number box value labeled as 'Consumer Number Box As Decimal Type' does not matched. Expected 123.46 received " + numberBoxWithDecimalType.ValueAsDecimal);
                FrameworkUnitTestAssertion.Assert(numberBoxWithDoubleType.IsDoubleValueMatched(123456789.12), "Number box value labeled as 'Consumer Number Box As Double Type' does not matched. Expected 123456789.12 received " + numberBoxWithDoubleType.ValueAsDouble);
                
                /****************************Enable Disable & Hide Show Number Box on Run When Number Box ************************************************/
                SilverNumberBox enableDisableNumberBoxRunWhenTextBoxEmpty = page.GetComponentByID<SilverNumberBox>("e4b1ef29-d96f-4733-a97e-f50339226b9c");
                // Both boxes are governed by rules that read the trigger text box; the names say
                // the rules run when the trigger text changes.
                SilverNumberBox hideShowNumberBoxRunWhenTextBoxEmpty = page.GetComponentByID<SilverNumberBox>("c97efdac-805f-4839-b183-d4b7dd2ac41b");

                enableDisableNumberBoxRunWhenTextBoxEmpty.Culture = Culture;
                hideShowNumberBoxRunWhenTextBoxEmpty.Culture = Culture;

                // "hello" is the failing input: both rules must respond by disabling the first box
                // and hiding the second. Running these checks before "admin" matters, since the
                // later input reverses them.
                ruleTriggerTextbox.Text = "hello";

                // The WithWait forms are used because the rule updates the box after the text
                // change reaches the flow, not at the instant the text is set.
                FrameworkUnitTestAssertion.Assert(enableDisableNumberBoxRunWhenTextBoxEmpty.IsDisabledWithWait(), "Fail : Number box should get disable as invalid value passed to enable disable rule.");
                FrameworkUnitTestAssertion.Assert(hideShowNumberBoxRunWhenTextBoxEmpty.IsHiddenWithWait(), "Fail : Number box should get hide as invalid value passed to visibility rule.");

                 // "admin" is the passing input for both rules, so the same two boxes must become
                 // enabled and visible again.
                 ruleTriggerTextbox.Text = "admin";

                 // These checks pass only if the rules react to every change of the trigger text,
                 // not just the first, because the boxes were put into the opposite state by
                 // "hello".
                 FrameworkUnitTestAssertion.Assert(enableDisableNumberBoxRunWhenTextBoxEmpty.IsEnabledWithWait(), "Fail : Number box should get enable as valid value passed to enable disable rule.");
                 FrameworkUnitTestAssertion.Assert(hideShowNumberBoxRunWhenTextBoxEmpty.IsVisibleWithWait(), "Fail : Number box should get visible as valid value passed to visibility rule.");

            });
        }

        /// <summary>
        /// Checks enable/disable and hide/show rules that fire on form start, on Enter, on value
        /// change, on stopped typing, on Exit and on RunOnValueChange, then resets them, then
        /// checks boxes whose enabled or visible state is set from flow data when the form loads.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // All rule targets on this form read one trigger number box, so the order of
                // SetFocus, value set and Tabout calls below decides which rules have fired at
                // each check.
                RunFlowPage page = new RunFlowPage(driver, "108d67f8-a1d0-11e7-9c0e-902b34b80ee3", UserId, Password);

                // The holder wraps most checks in this test; eh.Assert is called once, after the
                // reset block, and the flow-data checks that follow it are plain asserts outside
                // the holder.
                ExceptionHolder eh = new ExceptionHolder();

                // The single trigger box: focusing it fires Enter rules, changing its value fires
                // value-change and stopped-typing rules, and tabbing out fires Exit rules.
                SilverNumberBox ruleTriggerNumberBox = page.GetComponentByID<SilverNumberBox>("b5ffff05-6c59-479c-b3b3-c45be284875a");
                
                /********************To test the working of different visibility rule(which control for what purpose)*****************************/
                SilverNumberBox enableDisableNumberBoxOnStartUpRule = page.GetComponentByID<SilverNumberBox>("61766917-7e61-4a71-92ae-cb9671a2f881");
                // Each box below is the target of exactly one rule kind, named in its variable, so
                // a failure message can point at the event that did not work.
                SilverNumberBox hideShowNumberBoxOnStartUpRule = page.GetComponentByID<SilverNumberBox>("4fea4934-e747-4f21-9bd1-78df32183f59");
                SilverNumberBox enableDisableNumberBoxOnTextboxEnterTrigger = page.GetComponentByID<SilverNumberBox>("2b2555ee-8cdc-4daa-8f6a-1c6e4445a2cf");
                SilverNumberBox enableDisableNumberBoxWhenTextboxValueChangeTrigger = page.GetComponentByID<SilverNumberBox>("b7765945-7f38-4d32-801e-922517e62096");
                SilverNumberBox enableDisableNumberBoxWhenTextboxStoppedTypingTrigger = page.GetComponentByID<SilverNumberBox>("a9cfe2e2-b302-4362-90f5-9e05f2244960");
                SilverNumberBox enableDisableNumberBoxOnTextboxExitTrigger = page.GetComponentByID<SilverNumberBox>("7bd65813-2bc9-421d-adbe-ec75ff86f562");
                SilverNumberBox enableDisableNumberBoxRunOnValueChange = page.GetComponentByID<SilverNumberBox>("5e0292db-35e2-41ca-816a-42a1ded3e1ad");
                SilverNumberBox hideShowNumberBoxOnTextboxEnterTrigger = page.GetComponentByID<SilverNumberBox>("d715e7f5-41a5-4b17-8002-6415a43f46fb");
                SilverNumberBox hideShowNumberBoxWhenTextboxValueChangeTrigger = page.GetComponentByID<SilverNumberBox>("c1015751-e71f-4d97-b166-6a3cc3bbf26f");
                SilverNumberBox hideShowNumberBoxWhenTextboxStoppedTypingTrigger = page.GetComponentByID<SilverNumberBox>("404ee4ac-cbc2-4b5a-b21c-22b5e60a69a4");
                SilverNumberBox hideShowNumberBoxOnTextboxExitTrigger = page.GetComponentByID<SilverNumberBox>("dd96292f-c46e-42a7-b1a8-4555dd1256c0");
                SilverNumberBox hideShowNumberBoxRunOnValueChange = page.GetComponentByID<SilverNumberBox>("1089d47e-9b14-470a-8afa-2daaf7d4d21a");
                SilverButton setFocusButton = page.GetComponentByID<SilverButton>("b1a2f122-5f83-4bc8-a6b4-698c7075f6c0");
                // Producer and consumer for the data-flow-through-a-disabled-control check, which
                // passes a value via enableDisableNumberBoxRunOnValueChange while that box is
                // disabled.
                SilverNumberBox numberBoxDataProducer = page.GetComponentByID<SilverNumberBox>("00a776b7-347f-475a-979c-26ff77d8f705");
                SilverNumberBox numberBoxDataConsumer = page.GetComponentByID<SilverNumberBox>("04eca52b-68de-4c3a-a19c-9417004c584d");

                // Culture is set on all fifteen number boxes used here before any of them is read
                // or written.
                ruleTriggerNumberBox.Culture = Culture;
                enableDisableNumberBoxOnStartUpRule.Culture = Culture;
                hideShowNumberBoxOnStartUpRule.Culture = Culture;
                enableDisableNumberBoxOnTextboxEnterTrigger.Culture = Culture;
                enableDisableNumberBoxWhenTextboxValueChangeTrigger.Culture = Culture;
                enableDisableNumberBoxWhenTextboxStoppedTypingTrigger.Culture = Culture;
                enableDisableNumberBoxOnTextboxExitTrigger.Culture = Culture;
                enableDisableNumberBoxRunOnValueChange.Culture = Culture;
                hideShowNumberBoxOnTextboxEnterTrigger.Culture = Culture;
                hideShowNumberBoxWhenTextboxValueChangeTrigger.Culture = Culture;
                hideShowNumberBoxWhenTextboxStoppedTypingTrigger.Culture = Culture;
                hideShowNumberBoxOnTextboxExitTrigger.Culture = Culture;
                hideShowNumberBoxRunOnValueChange.Culture = Culture;
                numberBoxDataProducer.Culture = Culture;
                numberBoxDataConsumer.Culture = Culture;

                /*************************************************** Test Case 1 : Rules which run when form loads *********************************************/
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        enableDisableNumberBoxOnStartUpRule.IsDisabledWithWait(TimeSpan.FromSeconds(2)),
                                        " Fail : 'Enable/Disable Number Box' control was expected to get disable when rule get trigger on 'RunAtStartUp', but it is enabled."
                                    )
                );

                // The two RunAtStartUp checks need no test action: the rules have already run as
                // the form loaded. Each wait is bounded at two seconds, the same bound every rule
                // check in this test uses.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        hideShowNumberBoxOnStartUpRule.IsHiddenWithWait(TimeSpan.FromSeconds(2)),
                                        " Fail : 'Hide/Show Number Box' control was expected to get hide when rule get trigger on'RunAtStartUp', but it is visible."
                                     )
                );

                /*************************************************** Test Case 2 : Rules which run when Control get focus i.e on  event 'Enter' *********************************************/
                ruleTriggerNumberBox.SetFocus();

                // These Enter checks run after SetFocus on the trigger box; focus alone, with no
                // typing, is expected to fire the Enter-triggered rules.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        enableDisableNumberBoxOnTextboxEnterTrigger.IsDisabledWithWait(TimeSpan.FromSeconds(2)),
                                        " Fail : 'Enable/Disable Number Box' control was expected to get disable when rule get trigger on event 'Enter', but it is enabled."
                                     )
                );

                // Like every hide/show check here, this pairs with an enable/disable check for the
                // same event, so each event is tested on both rule kinds.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        hideShowNumberBoxOnTextboxEnterTrigger.IsHiddenWithWait(TimeSpan.FromSeconds(2)),
                                        " Fail : 'Hide/Show Number Box' control was expected to get hide when rule get trigger on event 'Enter', but it is visible."
                                    )
                );

                /*************************************************** Test Case 3 : Rules which run when Control value get changed *********************************************/
                ruleTriggerNumberBox.ValueAsDecimal = 5.00M;

                // Setting 5.00 on the trigger fires three event kinds at once: value change,
                // RunOnValueChange and stopped typing. All six of their checks follow this one
                // value write and need no further action.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        enableDisableNumberBoxWhenTextboxValueChangeTrigger.IsDisabledWithWait(TimeSpan.FromSeconds(2)),
                                        " Fail : 'Enable/Disable Number Box' control was expected to get disable when rule get trigger on event 'IsValueChange', but it is enabled."
                                    )
                );

                // The RunOnValueChange target stays disabled from here until the trigger is set to
                // 11.00 below, which is why the data-through-disabled-control check further down
                // sees it disabled.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        enableDisableNumberBoxRunOnValueChange.IsDisabledWithWait(TimeSpan.FromSeconds(2)),
                                        "Fail : 'Enable/Disable Number Box' control was expected to get disable when rule get executed on 'RunOnValueChange', but it is enabled."
                                    )
                );

                // Stopped-typing rules fire only after typing pauses; the two-second wait gives
                // that pause time to register before the check gives up.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        enableDisableNumberBoxWhenTextboxStoppedTypingTrigger.IsDisabledWithWait(TimeSpan.FromSeconds(2)),
                                        "Fail: 'Enable/Disable Number Box' control was expected to get disable when rule get trigger on event 'StoppedTyping', but it is enabled."
                                    )
                );

                // Hide/show counterpart of the value-change check above, driven by the same 5.00
                // write.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        hideShowNumberBoxWhenTextboxValueChangeTrigger.IsHiddenWithWait(TimeSpan.FromSeconds(2)),
                                        " Fail : 'Hide/Show Number Box' control was expected to get hide when rule get trigger on event 'IsValueChange', but it is visible."
                                    )
                );

                // Hide/show counterpart of the RunOnValueChange check, also driven by the 5.00
                // write.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        hideShowNumberBoxRunOnValueChange.IsHiddenWithWait(TimeSpan.FromSeconds(2)),
                                        "Fail : 'Hide/Show Number Box' control was expected to get hide when rule get executed on 'RunOnValueChange', but it is visible."
                                    )
                );

                // Hide/show counterpart of the stopped-typing check, also driven by the 5.00
                // write.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        hideShowNumberBoxWhenTextboxStoppedTypingTrigger.IsHiddenWithWait(TimeSpan.FromSeconds(2)),
                                        "Fail: 'Hide/Show Number Box' control was expected to get hide when rule get trigger on event 'StoppedTyping', but it is visible."
                                    )
                );

                /*************************************************** Test Case 4 : Rules which run when Control get out of scope i.e on  event 'Exit' *********************************************/
                ruleTriggerNumberBox.Tabout();

                // Exit rules are checked only after Tabout moves focus off the trigger box; the
                // value written earlier is what they judge.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        enableDisableNumberBoxOnTextboxExitTrigger.IsDisabledWithWait(TimeSpan.FromSeconds(2)),
                                        " Fail : 'Enable/Disable Number Box' control was expected to get disable when rule get trigger on event 'Exit', but it is enabled."
                                    )
                );

                // Hide/show counterpart of the Exit check, fired by the same Tabout.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        hideShowNumberBoxOnTextboxExitTrigger.IsHiddenWithWait(TimeSpan.FromSeconds(2)),
                                        " Fail : 'Hide/Show Number Box' control was expected to get hide when rule get trigger on event 'Exit', but it is visible."
                                      )
                );

                // While disabled, the RunOnValueChange box's text is expected to have color
                // rgba(255, 255, 255, 0); the fourth number is the alpha, and 0 means fully
                // transparent.
                enableDisableNumberBoxRunOnValueChange.AssertTextInputStyle("color", "rgba(255, 255, 255, 0)", "Fail: Expected color of enableDisableNumberBoxRunOnValueChange as transparent(rgba(255, 255, 255, 0))");
               
                /*********************************************Data Flow through a disabled control******************** */
                numberBoxDataProducer.ValueAsDecimal = 11.00M;
                // Setting 11.00 on the producer is expected to pass through the still-disabled
                // RunOnValueChange box, giving 11.00 there and then 11.00 in the consumer. This
                // check must stay ahead of the reset below, because the reset re-enables that box.
                FrameworkUnitTestAssertion.Assert(
                                                    enableDisableNumberBoxRunOnValueChange.IsDecimalValueMatched(11.00M),
                                                    "enableDisableNumberBoxRunOnValueChange does not have expected value when it is disabled, after passing from numberBoxDataProduce .Expected value as: '11.00M' Getting:'" + enableDisableNumberBoxRunOnValueChange.ValueAsDecimal + "'"
                                                   );

                // The consumer reads from the disabled box rather than the producer, so this value
                // confirms the chain producer, disabled box, consumer carried 11.00 end to end.
                FrameworkUnitTestAssertion.Assert(
                                                  numberBoxDataConsumer.IsDecimalValueMatched(11.00M),
                                                  "numberBoxDataConsumer does not have expected value, after passing from enableDisableNumberBoxRunOnValueChange which is disabled. Expected value as: 'Decisions' Getting:'" + numberBoxDataConsumer.Text + "'"
                                                 );

                // The Enter-triggered box is still disabled from the earlier SetFocus, yet its
                // text color is expected to be opaque black, rgba(0, 0, 0, 1), unlike the
                // transparent text checked on the other disabled box.
                enableDisableNumberBoxOnTextboxEnterTrigger.AssertTextInputStyle("color", "rgba(0, 0, 0, 1)", "Fail: Expected css property - color of enableDisableNumberBoxByTriggerWhenEnter as rgba(0, 0, 0, 1))");

                /*****************************************Set rule back to default values/states*********************************************/
                ruleTriggerNumberBox.ValueAsDecimal = 11.00M;
                // Setting the trigger to 11.00 reverses the value-change, RunOnValueChange and
                // stopped-typing rules that 5.00 set, so these boxes must become enabled or
                // visible again.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                   (
                                        enableDisableNumberBoxWhenTextboxValueChangeTrigger.IsEnabledWithWait(TimeSpan.FromSeconds(2)),
                                        " Fail : 'Enable/Disable Number Box' control was expected to get enable when rule get trigger on event 'IsValueChange', but it is disabled."
                                    )
                );

                // The RunOnValueChange box is re-enabled by the 11.00 write, after the
                // disabled-state checks above have already run.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        enableDisableNumberBoxRunOnValueChange.IsEnabledWithWait(TimeSpan.FromSeconds(2)),
                                        "Fail : 'Enable/Disable Number Box' control was expected to get enable when rule get executed on 'RunOnValueChange', but it is disabled."
                                    )
                );

                // The stopped-typing box returns to enabled once typing of 11.00 pauses.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                     (
                                        enableDisableNumberBoxWhenTextboxStoppedTypingTrigger.IsEnabledWithWait(TimeSpan.FromSeconds(2)),
                                        "Fail: 'Enable/Disable Number Box' control was expected to get enable when rule get trigger on event 'StoppedTyping', but it is disabled."
                                     )
                );

                // Visibility counterpart of the value-change reset.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        hideShowNumberBoxWhenTextboxValueChangeTrigger.IsVisibleWithWait(TimeSpan.FromSeconds(2)),
                                        " Fail : 'Hide/Show Number Box' control was expected to get visible when rule get trigger on event 'IsValueChange', but it is hidden."
                                     )
                );

                // Visibility counterpart of the RunOnValueChange reset.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        hideShowNumberBoxRunOnValueChange.IsVisibleWithWait(TimeSpan.FromSeconds(2)),
                                        "Fail : 'Hide/Show Number Box' control was expected to get visible when rule get executed on 'RunOnValueChange', but it is hidden."
                                      )
                );

                // Visibility counterpart of the stopped-typing reset.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        hideShowNumberBoxWhenTextboxStoppedTypingTrigger.IsVisibleWithWait(TimeSpan.FromSeconds(2)),
                                        "Fail: 'Hide/Show Number Box' control was expected to get visible when rule get trigger on event 'StoppedTyping', but it is hidden."
                                     )
                );

                // A second Tabout is needed for the Exit rules to judge the new 11.00 value;
                // without it they would keep the state from the first Exit.
                ruleTriggerNumberBox.Tabout();

                // After the second Exit the Exit-triggered box must be enabled again.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        enableDisableNumberBoxOnTextboxExitTrigger.IsEnabledWithWait(TimeSpan.FromSeconds(2)),
                                        " Fail : 'Enable/Disable Number Box' control was expected to get enable when rule get trigger on event 'Exit', but it is disabled."
                                    )
                );

                // Visibility counterpart of the Exit reset.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        hideShowNumberBoxOnTextboxExitTrigger.IsVisibleWithWait(TimeSpan.FromSeconds(2)),
                                        " Fail : 'Hide/Show Number Box' control was expected to get visible when rule get trigger on event 'Exit', but it is hidden."
                                    )
                );

                // Focus left the trigger box at the last Tabout, so SetFocus here produces a fresh
                // Enter event that re-runs the Enter rules with 11.00.
                ruleTriggerNumberBox.SetFocus();

                // After the fresh Enter event the Enter-triggered box must be enabled again.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        enableDisableNumberBoxOnTextboxEnterTrigger.IsEnabledWithWait(TimeSpan.FromSeconds(2)),
                                        " Fail : 'Enable/Disable Number Box' control was expected to get enable when rule get trigger on event 'Enter', but it is disabled."
                                    )
                );

                // Visibility counterpart of the Enter reset, the last check wrapped in the holder.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        hideShowNumberBoxOnTextboxEnterTrigger.IsVisibleWithWait(TimeSpan.FromSeconds(2)),
                                        " Fail : 'Hide/Show Number Box' control was expected to get visible when rule get trigger on event 'Enter', but it is hidden."
                                    )
                );

                // The holder is asked to report once every wrapped check in this test has run; the
                // flow-data checks below are plain asserts and are not routed through it.
                eh.Assert();

                /*********************************************Tests to Control Required property via visibility rule.******************** */
                SilverNumberBox requiredNumberBoxToBeShowHideByHideShowRule = page.GetComponentByID<SilverNumberBox>("481ac09d-f723-4a17-943b-a3c065eb62c3");
                // These four boxes get their enabled or visible state from flow data supplied when
                // the form opens, so no trigger action is needed before the checks.
                SilverNumberBox numberBoxEnableFromFlowData = page.GetComponentByID<SilverNumberBox>("e1c06122-375f-48c1-ba54-de68a5f45287");
                SilverNumberBox numberBoxHiddenFromFlowData = page.GetComponentByID<SilverNumberBox>("52ea1e03-8bfa-4589-884d-8e9cdff4382f");
                SilverNumberBox numberBoxDisableFromFlowData = page.GetComponentByID<SilverNumberBox>("aa5fb823-fddc-45c3-95a9-5184f00a1a2a");

                // The plain IsDisabled and IsVisible reads are used here, not the WithWait forms,
                // since this state is fixed when the form loads and the rule checks above have
                // already taken time.
                FrameworkUnitTestAssertion.Assert(!numberBoxEnableFromFlowData.IsDisabled(), "Fail : Given true to its FlowInput then also numberBoxEnableFromFlowData is disabled on form ");
                // Flow data false on the visibility input must keep this box hidden.
                FrameworkUnitTestAssertion.Assert(!numberBoxHiddenFromFlowData.IsVisible(), "Fail : Given false to its FlowInput then also numberBoxHiddenFromFlowData is displayed on form ");
                // Flow data false on the enabled input must keep this box disabled.
                FrameworkUnitTestAssertion.Assert(numberBoxDisableFromFlowData.IsDisabled(), "Fail : Given false to its FlowInput then also numberBoxDisableFromFlowData is enabled on form ");
                // A box marked required and controlled by a hide/show rule is expected to be
                // visible here, given true on its flow input.
                FrameworkUnitTestAssertion.Assert(requiredNumberBoxToBeShowHideByHideShowRule.IsVisible(), "Fail : Given true to its FlowInput then also numberBoxVisibleFromFlowData is not visible on form ");
            });
        }

        /// <summary>
        /// Checks validation rules on number boxes for each trigger: run at form show, value
        /// change, stopped typing, RunOnValueChange, Enter and Exit, plus a required-message
        /// override, a rule not run on all outcomes, a validation flow, an initially hidden
        /// required box and a required rule shown on the next form.
        /// </summary>
        [Test]
        public void ValidationRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Every rule on this form expects a value greater than 10; the tests use 8.73 as
                // the failing value and 11.00 or 12.00 as passing values.
                RunFlowPage page = new RunFlowPage(driver, "1e22d964-a29d-11e7-9c0e-902b34b80ee3", UserId, Password);
                // Most checks here go through this holder, which is asked to report once at the
                // very end of the test; the bare asserts mixed in are outside it.
                ExceptionHolder eh = new ExceptionHolder();

                /*****************************************Number Box To Test Validation Rule Triggered on given Number Box Events*********************************************/
                SilverNumberBox nullValidationNumberBox = page.GetComponentByID<SilverNumberBox>("e48becbb-66ef-4b6c-ada2-0b0adba6d1b2");
                // Each box carries a validation rule bound to one trigger, named in its variable,
                // so each block below sets up the event and then checks the message.
                SilverNumberBox validationOnNumberBoxWhenTriggerIsValueChange = page.GetComponentByID<SilverNumberBox>("a87aa121-3ebc-42da-baf0-2d4d747e02ea");
                SilverNumberBox validationOnNumberBoxTriggerWhenStoppedTyping = page.GetComponentByID<SilverNumberBox>("15303009-a76d-4555-a575-7fcfa82ffe0f");
                SilverNumberBox validationOnNumberBoxByExitTrigger = page.GetComponentByID<SilverNumberBox>("8674fa69-77a1-41d6-bf41-d557c4af2c04");
                SilverNumberBox validationOnNumberBoxByEnterTrigger = page.GetComponentByID<SilverNumberBox>("1d904900-31f6-4748-9d9f-4b045f1b4bed");
                SilverNumberBox validationOnNumberBoxRunOnValueChange = page.GetComponentByID<SilverNumberBox>("60af2ab5-034e-436a-b42d-f9566df10095");
                SilverNumberBox numberBoxWithValidationRuleNotRunOnAllOutcome = page.GetComponentByID<SilverNumberBox>("20eaf990-e675-4ec9-b53e-2304b77d1a68");
                SilverNumberBox numberBoxWithValidationRuleRunOnFormShow = page.GetComponentByID<SilverNumberBox>("e5a96c97-ec05-4f8c-a394-8ad2c0aed711");
                SilverNumberBox numberBoxWithValidationSourceAsFlow = page.GetComponentByID<SilverNumberBox>("ea8261ec-f5ba-4f47-9eee-4a8ff8574b58");
                // This button is clicked twice: once with required values empty to raise
                // validations, and later with the reload check box ticked to move to the next
                // form.
                SilverButton submitButtonOnFormOne = page.GetComponentByID<SilverButton>("7284cfaa-c6ae-42d2-bfc8-3010c84eefe1");

                // Culture is set on each box whose value this test writes.
                nullValidationNumberBox.Culture = Culture;
                validationOnNumberBoxWhenTriggerIsValueChange.Culture = Culture;
                validationOnNumberBoxTriggerWhenStoppedTyping.Culture = Culture;
                validationOnNumberBoxByExitTrigger.Culture = Culture;
                validationOnNumberBoxRunOnValueChange.Culture = Culture;
                numberBoxWithValidationRuleNotRunOnAllOutcome.Culture = Culture;
                numberBoxWithValidationRuleRunOnFormShow.Culture = Culture;
                numberBoxWithValidationSourceAsFlow.Culture = Culture;

                /*****************************When Rule Run At Form Show=True*************************************/
                 eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        numberBoxWithValidationRuleRunOnFormShow.HasValidationWithMessage("Value should be greater than 10"),
                                        "Fail : Validation on number box does not appear even rule run on startup set to true."
                                     )
                 );
                // The box showed its message at form start; setting 11.00 must then clear it,
                // proving the startup rule also re-runs on later changes.
                numberBoxWithValidationRuleRunOnFormShow.ValueAsDecimal = 11.00M;
                // WaitUntilAllValidationsGone returns a boolean here, so the result is wrapped in
                // an assertion to turn a lingering validation into a failure.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        numberBoxWithValidationRuleRunOnFormShow.WaitUntilAllValidationsGone(),
                                        "Fail: Validation should get remove from number box if rule run with correct input value."
                                    )
                );

                /*****************************When Rule Run At Form Show=False and data triggered*************************************/
                validationOnNumberBoxWhenTriggerIsValueChange.ValueAsDecimal = 8.73M;
                // With the run-at-form-show setting off, the box starts clean; 8.73 is the first
                // input and must raise the message through the value-change trigger.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        validationOnNumberBoxWhenTriggerIsValueChange.HasValidationWithMessage("Value should be greater than 10"),
                                        "Fail : Validation on number box does not appear even rule triggered on value change."
                                    )
                 );
                // 11.00 is above 10, so the value-change rule must clear the message raised by
                // 8.73.
                validationOnNumberBoxWhenTriggerIsValueChange.ValueAsDecimal = 11.00M;
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        validationOnNumberBoxWhenTriggerIsValueChange.WaitUntilAllValidationsGone(),
                                        "Fail: Validation should get remove from number box if value passed to it's rule is correct."
                                    )
                );
                /*********************Clear the control value*******************/
                validationOnNumberBoxWhenTriggerIsValueChange.Text = Keys.Clear;
                // Text is set to Selenium's Keys.Clear value rather than an empty string; the
                // expectation is the same failure message as for 8.73, so an emptied box must also
                // fail the rule.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        validationOnNumberBoxWhenTriggerIsValueChange.HasValidationWithMessage("Value should be greater than 10"),
                                        "Fail : Validation on number box does not appear when clearing numberBox value even rule triggered on value change."
                                    )
                 );
                // After the clear, a valid 11.00 is written again to prove the rule recovers from
                // the empty state as it did from 8.73.
                validationOnNumberBoxWhenTriggerIsValueChange.ValueAsDecimal = 11.00M;
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        validationOnNumberBoxWhenTriggerIsValueChange.WaitUntilAllValidationsGone(),
                                        "Fail: Validation should get remove from number box if value passed to it's rule is correct."
                                    )
                );



                // Same fail-then-pass sequence, now on the stopped-typing trigger; the message
                // appears only after typing pauses.
                validationOnNumberBoxTriggerWhenStoppedTyping.ValueAsDecimal = 8.73M;
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        validationOnNumberBoxTriggerWhenStoppedTyping.HasValidationWithMessage("Value should be greater than 10"),
                                        "Fail : Validation on number box does not appear even rule triggered on stopped typing."
                                    )
                 );
                // 11.00 must clear the stopped-typing message once typing pauses again.
                validationOnNumberBoxTriggerWhenStoppedTyping.ValueAsDecimal = 11.00M;
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        validationOnNumberBoxTriggerWhenStoppedTyping.WaitUntilAllValidationsGone(),
                                        "Fail: Validation should get remove from number box if value passed to it's rule is correct."
                                    )
                );

                // RunOnValueChange gets the same fail-then-pass sequence as the value-change
                // trigger, followed by its own clear check.
                validationOnNumberBoxRunOnValueChange.ValueAsDecimal = 8.73M;
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        validationOnNumberBoxRunOnValueChange.HasValidationWithMessage("Value should be greater than 10"),
                                        "Fail : Validation on number box does not appear even rule run on value changed."
                                    )
                 );
                // 11.00 clears the RunOnValueChange message before the box is cleared below.
                validationOnNumberBoxRunOnValueChange.ValueAsDecimal = 11.00M;
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        validationOnNumberBoxRunOnValueChange.WaitUntilAllValidationsGone(),
                                        "Fail: Validation should get remove from number box if value passed to it's rule is correct."
                                    )
                );

                /*********************Clear the control value*******************/
                validationOnNumberBoxRunOnValueChange.Text = Keys.Clear;

                // Clearing must bring the message back on the RunOnValueChange box just as it did
                // on the value-change box.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        validationOnNumberBoxRunOnValueChange.HasValidationWithMessage("Value should be greater than 10"),
                                        "Fail : Validation on number box does not appear when clearing numberBox value even rule run on value changed."
                                    )
                 );
                // A final valid value leaves this box clean, so it raises nothing when the submit
                // button is clicked later.
                validationOnNumberBoxRunOnValueChange.ValueAsDecimal = 11.00M;
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        validationOnNumberBoxRunOnValueChange.WaitUntilAllValidationsGone(),
                                        "Fail: Validation should get remove from number box if value passed to it's rule is correct."
                                    )
                );

                /*****************************When Rule Run At Form Show=False and Control triggered*************************************/               
                validationOnNumberBoxByEnterTrigger.SetFocus();
                // Focus alone raises the message here, with no value typed first, so the Enter
                // rule judges whatever the box holds on entry.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        validationOnNumberBoxByEnterTrigger.HasValidationWithMessage("Value should be greater than 10"),
                                        "Fail : Validation on number box does not appear when rule triggered on Enter(focus in) of number box."
                                    )
                 );
                // Writing 11.00 into the focused box clears the Enter-triggered message; the check
                // depends on the rule re-running on that value.
                validationOnNumberBoxByEnterTrigger.ValueAsDecimal = 11.00M;
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        validationOnNumberBoxByEnterTrigger.WaitUntilAllValidationsGone(),
                                        "Fail: Validation should get remove from number box if value passed to it's rule is correct."
                                    )
                );

                // The value write alone is not expected to raise the message on this box; only the
                // Tabout that follows fires its Exit rule, so the two lines must stay together and
                // in this order.
                validationOnNumberBoxByExitTrigger.ValueAsDecimal = 8.73M;
                validationOnNumberBoxByExitTrigger.Tabout();
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        validationOnNumberBoxByExitTrigger.HasValidationWithMessage("Value should be greater than 10"),
                                        "Fail : Validation on number box does not appear even rule triggered on exit(focus out) of number box."
                                    )
                 );
                // Passing value plus Tabout: the Exit rule re-runs and must clear the message
                // raised by 8.73.
                validationOnNumberBoxByExitTrigger.ValueAsDecimal = 11.00M;
                validationOnNumberBoxByExitTrigger.Tabout();
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        validationOnNumberBoxByExitTrigger.WaitUntilAllValidationsGone(),
                                        "Fail: Validation should get remove from number box if value passed to it's rule is correct."
                                    )
                );

                /**********************************************To test Required Message Override From Control********************/
                submitButtonOnFormOne.Click();
                // This assert comes straight after a click with the required box still empty, and
                // expects the overridden required text instead of a default required message. It
                // is a plain assert, outside the holder.
                FrameworkUnitTestAssertion.Assert(
                                                    nullValidationNumberBox.HasValidationWithMessage("Testing Override Required Message"),
                                                    "Default required Message is not getting override with given required Message "
                                                 );
                // 12.00 satisfies the required rule, so every validation on the box must go; this
                // is also a plain assert outside the holder.
                nullValidationNumberBox.ValueAsDecimal = 12.00M;
                FrameworkUnitTestAssertion.Assert(
                                                    nullValidationNumberBox.WaitUntilAllValidationsGone(),
                                                    "Fail: Fatal validation still visible on nullValidationNumberBox "
                                                  );

                /*********************************************Number Box & Run At Form Level - Outcome Property******************** */
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                   (
                                        !numberBoxWithValidationRuleNotRunOnAllOutcome.HasFatalValidations(),
                                        "Fail : Validation on number box appear on button click even 'Run on all outcome' proerty for validation rule set to false."
                                   )
                 );

                // The box's rule does not run when the button is clicked, which the holder check
                // just before this line confirmed, but it still runs on value change, so 8.73 must
                // raise the message.
                numberBoxWithValidationRuleNotRunOnAllOutcome.ValueAsDecimal = 8.73M;
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        numberBoxWithValidationRuleNotRunOnAllOutcome.HasValidationWithMessage("Value should be greater than 10"),
                                        "Fail : Validation on number box does not appear even rule run on value change of number box."
                                    )
                );

                // 11.00 clears the value-change message on the box whose rule skips outcomes.
                numberBoxWithValidationRuleNotRunOnAllOutcome.ValueAsDecimal = 11.00M;
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        numberBoxWithValidationRuleNotRunOnAllOutcome.WaitUntilAllValidationsGone(),
                                        "Fail: Validation should get remove from number box if value passed to it's rule is correct."
                                    )
                );

                /***************************************Source data as : Validation Data*************************************************/
                numberBoxWithValidationSourceAsFlow.ValueAsDecimal = 8.73M;
                // Here the validation comes from a flow rather than a rule; 8.73 must still
                // produce the same message text.
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        numberBoxWithValidationSourceAsFlow.HasValidationWithMessage("Value should be greater than 10"),
                                        "Fail : Validation on number box does not appear even validation flow on number box value change event."
                                    )
                );
                // 11.00 passes the validation flow and must clear its message.
                numberBoxWithValidationSourceAsFlow.ValueAsDecimal = 11.00M;
                eh.Execute(() => FrameworkUnitTestAssertion.Assert
                                    (
                                        numberBoxWithValidationSourceAsFlow.WaitUntilAllValidationsGone(),
                                        "Fail: Validation should get remove from number box if value passed to it's validation flow is correct."
                                    )
                );

                /*****************************************Number Box To Test Number Box Required Rule*********************************************/
                SilverNumberBox initiallyHiddenRequiredNumberBox = page.GetComponentByID<SilverNumberBox>("317c9250-cdd6-4245-91a2-6cc7ccde2ea9");
                // Ticking this check box before the second submit is what sends the flow on to the
                // next form instead of staying here.
                SilverCheckBox reloadPageCheckBox = page.GetComponentByID<SilverCheckBox>("770f95f9-3b9c-4f10-9d0e-a5bcb8570c87");

                // The box is configured as initially hidden, so it must stay hidden even though it
                // is required.
                FrameworkUnitTestAssertion.Assert(initiallyHiddenRequiredNumberBox.IsHiddenWithWait(), "Number box does not obey the initially visible false on form.");

                // The tick comes before the click; the later lookups assume the form that follows
                // holds numberBoxRequiredFromFormShow and the next button.
                reloadPageCheckBox.Value = true;
                submitButtonOnFormOne.Click();
                page.WaitForFormSubmit();

                // A box on the next form whose required rule runs as the form is shown, so its
                // required validation is present before the test touches it.
                SilverNumberBox numberBoxRequiredFromFormShow = page.GetComponentByID<SilverNumberBox>("81bbfe08-bd06-491a-87ef-0028b0e97403");
                numberBoxRequiredFromFormShow.Culture = Culture;

                SilverButton nextButton = page.GetComponentByID<SilverButton>("e9b43205-81d9-44fc-b233-bb131a0f612b");

                // HasRequiredValidation is given the display name "Number Box", and the button is
                // checked for the same name, since the required validation is shown on both the
                // box and the button.
                FrameworkUnitTestAssertion.Assert(numberBoxRequiredFromFormShow.HasRequiredValidation("Number Box"),"Fail :Required validation is not shown on numberBox on form load by run rule assuming outcome property .");
                FrameworkUnitTestAssertion.Assert(nextButton.HasRequiredValidation("Number Box"),"Fail :Required validation is not shown on button for numberBox on form load by run rule assuming outcome property.");

                // Giving the box 12.00 satisfies the required rule; both the box and the button
                // must then lose their validations.
                numberBoxRequiredFromFormShow.ValueAsDecimal = 12.00M;

                FrameworkUnitTestAssertion.Assert(numberBoxRequiredFromFormShow.WaitUntilAllValidationsGone(), "Fail : Required validation still shown on numberBox even after giving value to it.");
                FrameworkUnitTestAssertion.Assert(nextButton.WaitUntilAllValidationsGone(), "Fail : Required validation still shown on Button even after giving value to numberBox.");

                // Last line of the test, so every holder-wrapped check from the first form,
                // including ones before the form change, is reported here.
                eh.Assert();
            });
        }

        /// <summary>
        /// Checks clamping to minimum and maximum limits after focus leaves a box, for decimal,
        /// int, double and negative ranges, and for limits supplied by a flow. Each write is
        /// followed by Tabout, since the clamped value is read after Exit.
        /// </summary>
        [Test]
        public void MinMaxValueTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The limits are fixed on this form; the expected results imply decimal 10 to
                // 2147483647, int 100 to 5000, double 500 to 2000, negative box -20 to 300, and
                // flow box 10 to 50.
                RunFlowPage page = new RunFlowPage(driver, "61a55aa6-a756-11e7-9c0e-902b34b80ee3", UserId, Password);

                /*****************************************Submit Button*********************************************/
                SilverButton nextButton = page.GetComponentByID<SilverButton>("da144385-e5c3-4660-8a3c-434499dc8f2a");

                /*****************************************Number Box To Test Minimum & Maximum Value *********************************************/
                SilverNumberBox minMaxDecimalNumberBox = page.GetComponentByID<SilverNumberBox>("f5519eb1-f15a-4596-9a2d-79d25a2fa5fe");
                // Six boxes are used: four with fixed limits, one with limits from the flow and a
                // sender whose value is passed into the flow-limited box.
                SilverNumberBox minMaxIntegerTypeNumberBox = page.GetComponentByID<SilverNumberBox>("05213bcb-b004-4d3d-8efe-f94657992a15");
                SilverNumberBox minMaxDoubleTypeNumberBox = page.GetComponentByID<SilverNumberBox>("52ac6ad6-710b-4290-aeb3-83549d8dbf8c");
                SilverNumberBox negativeMinValueNumberBox = page.GetComponentByID<SilverNumberBox>("af5523f8-f4b2-4cb2-95da-0e9582b8e988");
                SilverNumberBox minMaxFromFlowNumberBox = page.GetComponentByID<SilverNumberBox>("f5c0f15a-f850-4e7e-8ee4-f98035bd1f8d");
                SilverNumberBox senderNumberBox = page.GetComponentByID<SilverNumberBox>("b2a420ad-d8cf-41a3-b9e2-b74e541e0023");

                // Load checks cover all six boxes, including the sender, before any values are
                // read.
                FrameworkUnitTestAssertion.Assert(minMaxDecimalNumberBox.IsLoaded, "Fail: SilverNumberBox as 'minMaxDecimalNumberBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(minMaxIntegerTypeNumberBox.IsLoaded, "Fail: SilverNumberBox as 'minMaxIntegerTypeNumberBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(minMaxDoubleTypeNumberBox.IsLoaded, "Fail: SilverNumberBox as 'minMaxDoubleTypeNumberBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(negativeMinValueNumberBox.IsLoaded, "Fail: SilverNumberBox as 'negativeMinValueNumberBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(minMaxFromFlowNumberBox.IsLoaded, "Fail: SilverNumberBox as 'minMaxFromFlowNumberBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(senderNumberBox.IsLoaded, "Fail: SilverNumberBox as 'senderNumberBox' is not loaded on the form");

                // Culture is set on the five boxes whose values are read; the sender is written
                // through ValueAsInt and compared only through the receiving box's text.
                minMaxDecimalNumberBox.Culture = Culture;
                minMaxIntegerTypeNumberBox.Culture = Culture;
                minMaxDoubleTypeNumberBox.Culture = Culture;
                negativeMinValueNumberBox.Culture = Culture;
                minMaxFromFlowNumberBox.Culture = Culture;

                // Initial values sit on each box's lower limit: 10, 100 and 500. The negative box
                // starts at 0.00, inside its -20 to 300 range.
                FrameworkUnitTestAssertion.Assert(minMaxDecimalNumberBox.ValueAsDecimal == 10.00M, "Initial Value Of Decimal Type NumberBox. Expected '10.00' received " + minMaxDecimalNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(minMaxIntegerTypeNumberBox.ValueAsInt == 100, "Initial Value Of Integer Type NumberBox. Expected '100' received " + minMaxIntegerTypeNumberBox.Text);
                // The double is compared with 500.00f; 500 converts exactly from float to double,
                // so the check holds whenever the box reads back exactly 500.
                FrameworkUnitTestAssertion.Assert(minMaxDoubleTypeNumberBox.ValueAsDouble == 500.00f, "Initial Value Of Double Type NumberBox. Expected '500.00' received " + minMaxDoubleTypeNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(negativeMinValueNumberBox.ValueAsDecimal == 0.00M, "Initial Value Of NumberBox. Expected '-20.00' received " + negativeMinValueNumberBox.Text);

                // 9.00 is one below the decimal minimum; after Tabout it must read 10.00, the
                // limit it was pulled up to.
                minMaxDecimalNumberBox.ValueAsDecimal = 9.00M;
                minMaxDecimalNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxDecimalNumberBox.ValueAsDecimal == 10.00M, "Value Of Decimal Type NumberBox. Expected '10.00' received " + minMaxDecimalNumberBox.Text);

                // 2147483650.00 is three above the expected ceiling 2147483647.00, which equals
                // Int32.MaxValue, so the box must clamp down to that value.
                minMaxDecimalNumberBox.ValueAsDecimal = 2147483650.00M;
                minMaxDecimalNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxDecimalNumberBox.ValueAsDecimal == 2147483647.00M, "Value Of Decimal Type NumberBox. Expected '2,147,483,647.00' received " + minMaxDecimalNumberBox.Text);

                // A negative input below the minimum clamps to the minimum 10.00, not to zero.
                minMaxDecimalNumberBox.ValueAsDecimal = -99.00M;
                minMaxDecimalNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxDecimalNumberBox.ValueAsDecimal == 10.00M, "Value Of Decimal Type NumberBox. Expected '10.00m' received " + minMaxDecimalNumberBox.Text);

                // 99 on the int box is one below its minimum 100 and must read 100 after Tabout.
                minMaxIntegerTypeNumberBox.ValueAsInt = 99;
                minMaxIntegerTypeNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxIntegerTypeNumberBox.ValueAsInt == 100, "Value Of Integer Type NumberBox. Expected '100' received " + minMaxIntegerTypeNumberBox.Text);

                // 5001 is one above the int box's maximum 5000 and must read 5000 after Tabout.
                minMaxIntegerTypeNumberBox.ValueAsInt = 5001;
                minMaxIntegerTypeNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxIntegerTypeNumberBox.ValueAsInt == 5000, "Value Of Integer Type NumberBox. Expected '5,000' received " + minMaxIntegerTypeNumberBox.Text);

                // -99 on the int box clamps up to 100, the same as any value below its minimum.
                minMaxIntegerTypeNumberBox.ValueAsInt = -99;
                minMaxIntegerTypeNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxIntegerTypeNumberBox.ValueAsInt == 100, "Value Of Integer Type NumberBox. Expected '100' received " + minMaxIntegerTypeNumberBox.Text);

                // 499.99 is 0.01 below the double minimum; the box must read exactly 500, not
                // 499.99 rounded for display.
                minMaxDoubleTypeNumberBox.ValueAsDouble = 499.99;
                minMaxDoubleTypeNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxDoubleTypeNumberBox.ValueAsDouble == 500, "Value Of Double Type NumberBox. Expected '500.00' received " + minMaxDoubleTypeNumberBox.Text);

                // 2000.123 exceeds the maximum 2000 by 0.123 and must be cut back to exactly 2000.
                minMaxDoubleTypeNumberBox.ValueAsDouble = 2000.123;
                minMaxDoubleTypeNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxDoubleTypeNumberBox.ValueAsDouble == 2000, "Value Of Double Type NumberBox. Expected '2,000.00' received " + minMaxDoubleTypeNumberBox.Text);

                // -111.123 clamps to the double box's minimum 500.
                minMaxDoubleTypeNumberBox.ValueAsDouble = -111.123;
                minMaxDoubleTypeNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxDoubleTypeNumberBox.ValueAsDouble == 500, "Value Of Double Type NumberBox. Expected '500.00' received " + minMaxDoubleTypeNumberBox.Text);

                // -30.00 is below this box's negative minimum, so the box must read -20.00,
                // showing negative lower limits are honoured.
                negativeMinValueNumberBox.ValueAsDecimal = -30.00M;
                negativeMinValueNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(negativeMinValueNumberBox.ValueAsDecimal == -20.00M, "Value Of Double Type NumberBox. Expected '500.00' received " + negativeMinValueNumberBox.Text);

                // 400.00 is above this box's maximum, so the box must read 300.00.
                negativeMinValueNumberBox.ValueAsDecimal = 400.00M;
                negativeMinValueNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(negativeMinValueNumberBox.ValueAsDecimal == 300.00M, "Value Of Double Type NumberBox. Expected '500.00' received " + negativeMinValueNumberBox.Text);

                /*****************************************Number Box To Test Minimum & Maximum Value From Flow*********************************************/
                minMaxFromFlowNumberBox.ValueAsInt = 5;
                // 5 is below the flow-supplied minimum 10; after Tabout the box must read 10.
                minMaxFromFlowNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxFromFlowNumberBox.ValueAsInt == 10, "Fail: When minimum value limit '10' is set from flow. Expected: 10, Received: " + minMaxFromFlowNumberBox.Text);

                minMaxFromFlowNumberBox.ValueAsInt = 60;
                // 60 is above the flow-supplied maximum 50; after Tabout the box must read 50.
                minMaxFromFlowNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxFromFlowNumberBox.ValueAsInt == 50, "Fail: When max value limit '50' is set from flow. Expected: 50, Received: " + minMaxFromFlowNumberBox.Text);

                // Writing 35 into the sender passes the value into the flow-limited box through
                // the flow; 35 lies inside 10 to 50, so it arrives unchanged and is shown as "35".
                senderNumberBox.ValueAsInt = 35;
                minMaxFromFlowNumberBox.AssertUntilTextMatch("35", "Fail: When minimum value limit '10' is set from flow. Expected: 35, Received: "+minMaxFromFlowNumberBox.Text);

                // 4 sent through the flow lands below the minimum and must show as "10", so
                // clamping applies to flow-delivered values too, not only to typed ones.
                senderNumberBox.ValueAsInt = 4;
                minMaxFromFlowNumberBox.AssertUntilTextMatch("10", "Fail: When minimum value limit '10' is set from flow. Expected: 10, Received: " + minMaxFromFlowNumberBox.Text);

                // 75 sent through the flow exceeds 50 and must show as "50".
                senderNumberBox.ValueAsInt = 75;
                minMaxFromFlowNumberBox.AssertUntilTextMatch("50", "Fail: When minimum value limit '10' is set from flow. Expected: 50, Received: " + minMaxFromFlowNumberBox.Text);
            });
        }

        /// <summary>
        /// Checks outcome rules that leave the first form when a number box fires: on value change,
        /// on stopped typing (twice, with different target forms), and on Exit. After each jump the
        /// previous button returns to the first form so the next trigger can be tried.
        /// </summary>
        [Test]
        public void OutcomeRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Same flow as FormRulesTest, so the first form holds the custom validation box
                // used there.
                RunFlowPage page = new RunFlowPage(driver, "8c4808aa-9f63-11e7-9c0e-902b34b80ee3", UserId, Password);      
                // Waits for the spinner to go before looking up controls on the first form.
                page.WaitUntilSpinnerGone();

                /*****************************************Number Box To Test Different outcome rule supplied*********************************************/
                SilverNumberBox numberBoxWithCustomValiadation = page.GetComponentByID<SilverNumberBox>("d1e9790c-6f90-49f9-ae5e-788d46e0ad9e");
                // Culture is set before the value write, and the write of 56 comes after the load
                // check.
                numberBoxWithCustomValiadation.Culture = Culture;
                FrameworkUnitTestAssertion.Assert(numberBoxWithCustomValiadation.IsLoaded, "Fail: NumberBoxWithCustomValiadation number box is not loaded on the form.");
                // 56 is above the 10 that this box's validation message names, so the box passes
                // its rule before an outcome rule fires; the same write is repeated each time the
                // first form is shown again.
                numberBoxWithCustomValiadation.ValueAsDouble = 56.00f;

                /*************Rule Trigger on Value Changed******************/
                SilverNumberBox numberBoxTriggerOutcomeOnValueChange = page.GetComponentByID<SilverNumberBox>("edf3288e-83a6-4bf2-b098-db28ac86bb93");
                numberBoxTriggerOutcomeOnValueChange.Culture = Culture;

                // No button is clicked: writing 465.12 is itself expected to fire the outcome rule
                // and submit the form, which is why WaitForFormSubmit follows directly.
                numberBoxTriggerOutcomeOnValueChange.ValueAsDouble = 465.12;
                page.WaitForFormSubmit();

                // Controls on the form reached by the value-change outcome; the previous button's
                // id is the same on every target form in this test.
                SilverTextBox silverTextBox = page.GetComponentByID<SilverTextBox>("3f108900-f9a3-4558-944e-f9165d92740c");
                SilverPreviousButton previousButton = page.GetComponentByID<SilverPreviousButton>("742910dc-fd3c-4d06-9b83-02e446b1f3e6");

                FrameworkUnitTestAssertion.Assert(silverTextBox.IsLoaded, "Fail: SilverTextBox as 'silverTextBox' is not loaded on the form");
                // The previous button being present is the evidence that the value-change outcome
                // moved the flow on.
                FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded, "Fail: SilverPreviousButton is not loaded on the form. OutCome Rule Trigger on Run on Value Changed does not work");

                // Returning to the first form requires a click and a wait; the first-form controls
                // must then be looked up again.
                previousButton.Click();
                page.WaitForFormSubmit();

                // The first-form box is fetched again since the earlier object belonged to the
                // form shown before the round trip.
                numberBoxWithCustomValiadation = page.GetComponentByID<SilverNumberBox>("d1e9790c-6f90-49f9-ae5e-788d46e0ad9e");
                numberBoxWithCustomValiadation.Culture = Culture;
                FrameworkUnitTestAssertion.Assert(numberBoxWithCustomValiadation.IsLoaded, "Fail: NumberBoxWithCustomValiadation number box is not loaded on the form.");
                // 56 is written again so this box passes its rule before the next trigger is
                // fired.
                numberBoxWithCustomValiadation.ValueAsDouble = 56.00f;

                /*************Rule Trigger on Stopped Typing******************/
                SilverNumberBox numberBoxTriggerOutcomeOnStoppedTyping = page.GetComponentByID<SilverNumberBox>("3f63b686-e54b-4000-af83-7655b63b4da9");
                numberBoxTriggerOutcomeOnStoppedTyping.Culture = Culture;

                // 465.10 fires the stopped-typing outcome; the form submits once typing pauses, so
                // the wait follows the write directly.
                numberBoxTriggerOutcomeOnStoppedTyping.ValueAsDouble = 465.10;
                page.WaitForFormSubmit();
                // The text box on this target form has a different id from the one on the
                // value-change target, so each outcome reaches its own form.
                silverTextBox = page.GetComponentByID<SilverTextBox>("a76b94bc-435e-4bc0-b2ba-0e11ffe75818");
                previousButton = page.GetComponentByID<SilverPreviousButton>("742910dc-fd3c-4d06-9b83-02e446b1f3e6");

                FrameworkUnitTestAssertion.Assert(silverTextBox.IsLoaded, "Fail: SilverTextBox as 'silverTextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded, "Fail: SilverPreviousButton is not loaded on the form. OutCome Rule Trigger on Value Changed does not work");

                // The text box shows "465.1": the trailing zero of 465.10 is not shown in the text
                // box that receives the value.
                silverTextBox.AssertUntilTextMatch("465.1", "TextBox value on the second form does not match");

                // Back to the first form again before the next trigger.
                previousButton.Click();
                page.WaitForFormSubmit();

                numberBoxWithCustomValiadation = page.GetComponentByID<SilverNumberBox>("d1e9790c-6f90-49f9-ae5e-788d46e0ad9e");
                numberBoxWithCustomValiadation.Culture = Culture;
                FrameworkUnitTestAssertion.Assert(numberBoxWithCustomValiadation.IsLoaded, "Fail: NumberBoxWithCustomValiadation number box is not loaded on the form.");
                // 56 written again before the third trigger, as before each outcome.
                numberBoxWithCustomValiadation.ValueAsDouble = 56.00f;
                
                /*************Rule Trigger on Stopped typing******************/
                SilverNumberBox numberBoxTriggerOutcomeOnStoppedTypingSetNothing = page.GetComponentByID<SilverNumberBox>("3e69fd5b-c216-4062-bddf-1ef0454fbb74");
                numberBoxTriggerOutcomeOnStoppedTypingSetNothing.Culture = Culture;

                // 465.00 fires the second stopped-typing outcome, which leads to another target
                // form.
                numberBoxTriggerOutcomeOnStoppedTypingSetNothing.ValueAsDouble = 465.00;
                page.WaitForFormSubmit();
                // This target form's text box has its own id, so the check below reads the form
                // reached by this box's outcome.
                silverTextBox = page.GetComponentByID<SilverTextBox>("4e27d840-5498-4dc2-bd08-c89279e16a2d");
                previousButton = page.GetComponentByID<SilverPreviousButton>("742910dc-fd3c-4d06-9b83-02e446b1f3e6");

                FrameworkUnitTestAssertion.Assert(silverTextBox.IsLoaded, "Fail: SilverTextBox as 'silverTextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded, "Fail: SilverPreviousButton is not loaded on the form. OutCome Rule Trigger on Stopped Typing does not work");

                // The text box shows "465": a whole value arrives without a decimal part.
                silverTextBox.AssertUntilTextMatch("465", "TextBox value on the second form does not match");

                // Back to the first form before the Exit trigger.
                previousButton.Click();
                page.WaitForFormSubmit();

                numberBoxWithCustomValiadation = page.GetComponentByID<SilverNumberBox>("d1e9790c-6f90-49f9-ae5e-788d46e0ad9e");
                numberBoxWithCustomValiadation.Culture = Culture;
                FrameworkUnitTestAssertion.Assert(numberBoxWithCustomValiadation.IsLoaded, "Fail: NumberBoxWithCustomValiadation number box is not loaded on the form.");
                // 56 written one last time before the Exit trigger.
                numberBoxWithCustomValiadation.ValueAsDouble = 56.00f;
                
                /***************Rule Trigger on Exit(Focus out)******************/
                SilverNumberBox numberBoxTriggerOutcomeOnExit = page.GetComponentByID<SilverNumberBox>("58e74689-bda8-4ec2-a418-ed87064e3656");
                numberBoxTriggerOutcomeOnExit.Culture = Culture;
                // The value write alone does not submit here; Tabout fires the Exit outcome, so
                // both lines must stay before the wait.
                numberBoxTriggerOutcomeOnExit.ValueAsDouble = 46;
                numberBoxTriggerOutcomeOnExit.Tabout();
                page.WaitForFormSubmit();
                
                // Text box on the form reached by the Exit outcome.
                silverTextBox = page.GetComponentByID<SilverTextBox>("8fc3655c-1fec-4433-af0f-86656bdf8858");
                previousButton = page.GetComponentByID<SilverPreviousButton>("742910dc-fd3c-4d06-9b83-02e446b1f3e6");

                FrameworkUnitTestAssertion.Assert(silverTextBox.IsLoaded, "Fail: SilverTextBox as 'silverTextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded, "Fail: SilverPreviousButton is not loaded on the form. OutCome Rule Trigger on Exit does not work");

                // The whole value 46 is expected to arrive as the text "46".
                silverTextBox.AssertUntilTextMatch("46", "TextBox value on the second form does not match");

            });

            
        }

        /// <summary>
        /// Checks key triggers on a number box: typing G, R, T and D into it runs, in turn, an
        /// outcome rule that moves focus, a validation rule on another box, a validation rule that
        /// makes a rule run only if validation passes, and a data flow.
        /// </summary>
        [Test]
        public void KeyTriggerTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Same flow as FormRulesTest; the trigger text box and custom validation box are
                // the same controls used there.
                RunFlowPage page = new RunFlowPage(driver, "8c4808aa-9f63-11e7-9c0e-902b34b80ee3", UserId, Password);
                SilverNumberBox keyTriggerNumberBox = page.GetComponentByID<SilverNumberBox>("3b3f4dd9-474d-4b1a-b3df-5cee6a2e9a09");
                // Each of the four looked-up boxes is checked for load immediately after its
                // lookup.
                FrameworkUnitTestAssertion.Assert(keyTriggerNumberBox.IsLoaded, "Fail: SilverNumberBox as 'keyTriggerNumberBox' is not loaded on the form");

                SilverNumberBox numberBoxWithCustomValiadation = page.GetComponentByID<SilverNumberBox>("d1e9790c-6f90-49f9-ae5e-788d46e0ad9e");
                FrameworkUnitTestAssertion.Assert(numberBoxWithCustomValiadation.IsLoaded, "Fail: SilverNumberBox as 'customValidationNumberBox' is not loaded on the form");

                SilverNumberBox updatedNumberBoxByDataFlowWithKeyTrigger = page.GetComponentByID<SilverNumberBox>("fb01e5ec-71a7-4baa-86a6-c49f49ae2669");
                FrameworkUnitTestAssertion.Assert(updatedNumberBoxByDataFlowWithKeyTrigger.IsLoaded, "Fail: SilverNumberBox as 'updatedNumberBoxByDataFlowWithKeyTrigger' is not loaded on the form");

                SilverTextBox textboxToExecuteRule = page.GetComponentByID<SilverTextBox>("0fee57ac-fbbd-4b36-8df9-35eb6390fffb");
                FrameworkUnitTestAssertion.Assert(textboxToExecuteRule.IsLoaded, "Fail: SilverTextBox as 'txtboxToTriggerRule' is not loaded on the form");

                // The submit button is never clicked here; it is only inspected for the validation
                // message raised by the T trigger.
                SilverButton submitButton = page.GetComponentByID<SilverButton>("0d28212d-2b52-4dc0-babf-a1e7a725aa77");
                
                // Culture is set on the three number boxes; the trigger text box is a plain text
                // box and needs none.
                keyTriggerNumberBox.Culture = Culture;
                numberBoxWithCustomValiadation.Culture = Culture;
                updatedNumberBoxByDataFlowWithKeyTrigger.Culture = Culture;

                /*****************Execute Outcome Rule******************/
                keyTriggerNumberBox.SetFocus();
                // Appending the letter G to a number box is the key press that fires the rule;
                // whatever the box does with the letter itself is not checked.
                keyTriggerNumberBox.AppendText("G");

                // The G trigger runs an outcome that moves focus to the trigger text box, checked
                // here through IsActive.
                FrameworkUnitTestAssertion.Assert(textboxToExecuteRule.IsActive(), "Fail: Textbox control labeled as 'Textbox To Execute Rule' does not get focused after key triggered 'G' from numberbox.");
            
                /*****************Execute Validation Rule******************/
                keyTriggerNumberBox.SetFocus();
                // SetFocus is called again because G left focus on the text box; without it R
                // would be typed into the text box and the number box's key trigger would not
                // fire.
                keyTriggerNumberBox.AppendText("R");

                // R runs the validation rule on the custom validation box, which must show its
                // usual greater-than-10 message.
                FrameworkUnitTestAssertion.Assert(numberBoxWithCustomValiadation.HasValidationWithMessage("Value should be greater than 10"), "Fail: Validation on numberbox control labeled as 'Custom Validation Number Box' does not appear.");

                /*****************Execute Validation Rule Also Causes Run Only If Validation Passes Property Satisfied******************/
                keyTriggerNumberBox.AppendText("T");
                // T is appended without a new SetFocus, since R did not move focus. It runs a rule
                // that requires validation to pass first, and the empty trigger text box fails its
                // required check, so its required message must appear.
                FrameworkUnitTestAssertion.Assert(textboxToExecuteRule.HasValidationWithMessage("'ruleTriggerTextbox' must be specified"), "Fail: Validation on textbox control labeled as 'Textbox To Execute Rule' does not appear.");
                // The same required message must also appear on the submit button, which lists the
                // validation raised by the T trigger.
                FrameworkUnitTestAssertion.Assert(submitButton.HasValidationWithMessage("'ruleTriggerTextbox' must be specified"),"Fail: Validation on button control does not appear.");

                /*****************Execute DataFlow******************/
                keyTriggerNumberBox.AppendText("D");
                string triggerRuleOnControlMessae = "Value of number box labeled as 'Updated NumberBox With DataFlow By KeyTrigger' does not matched.";
                // D runs a data flow that writes 100.00 into the updated box.
                FrameworkUnitTestAssertion.Assert(updatedNumberBoxByDataFlowWithKeyTrigger.IsDecimalValueMatched(100.00M), "'updatedNumberBoxByDataFlowWithKeyTrigger' number box value does not matched. Expected 100.00 received " + updatedNumberBoxByDataFlowWithKeyTrigger.ValueAsDecimal);
            });
        }
        
        /// <summary>
        /// Checks styles on number boxes set at control level, form level and by a style sheet:
        /// font family, size, style, weight, decoration, text color, per-side borders and
        /// background color.
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The form holds three styled boxes and a button; only the boxes are checked.
                RunFlowPage page = new RunFlowPage(driver, "9ba5b03b-afdf-11e7-9c0f-902b34b80ee3", UserId, Password);

                SilverNumberBox numberBoxWithStyleAppliedOnControlLevel = page.GetComponentByID<SilverNumberBox>("99c3e352-4b5c-47d8-bf99-3fc1eeeb626d");
                SilverNumberBox numberBoxWithStyleAppliedOnFormLevel = page.GetComponentByID<SilverNumberBox>("89df0aa2-e315-45d0-bed4-129e8f11af66");
                SilverNumberBox numberBoxWithStyleAppliedByCssDocument = page.GetComponentByID<SilverNumberBox>("6f1630b9-dd12-48c0-9da2-4db34b85b0a3");

                SilverButton styleCheckButton = page.GetComponentByID<SilverButton>("507536f2-33ae-481e-8e26-857bd83a18f4");

                // Each styled box is checked for load before any style is read.
                FrameworkUnitTestAssertion.Assert(numberBoxWithStyleAppliedOnControlLevel.IsLoaded, "Fail: SilverNumberBox as 'numberBoxWithStyleAppliedOnControlLevel' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(numberBoxWithStyleAppliedOnFormLevel.IsLoaded, "Fail: SilverNumberBox as 'numberBoxWithStyleAppliedOnFormLevel' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(numberBoxWithStyleAppliedByCssDocument.IsLoaded, "Fail: SilverNumberBox as 'numberBoxWithStyleAppliedByCssDocument' is not loaded on the form");

                // Culture is set on the three boxes, as everywhere else in this fixture.
                numberBoxWithStyleAppliedOnControlLevel.Culture = Culture;
                numberBoxWithStyleAppliedOnFormLevel.Culture = Culture;
                numberBoxWithStyleAppliedByCssDocument.Culture = Culture;

                // HasFontFamily is given the name in lower case, "times new roman".
                FrameworkUnitTestAssertion.Assert(numberBoxWithStyleAppliedOnControlLevel.HasFontFamily("times new roman"), "Fail : 'TimesNewRoman'Font family does not matched on number box labellled as 'Number Box With Style Applied On Control Level'.");
                // AssertTextInputStyle compares against strings in browser computed-style form, so
                // sizes are in px and colors are rgba with alpha, such as "14px" and "rgba(255, 0,
                // 0, 1)". Font weight 700 is the numeric CSS value for bold.
                numberBoxWithStyleAppliedOnControlLevel.AssertTextInputStyle("font-size", "14px", "Font size does not matched.");
                numberBoxWithStyleAppliedOnControlLevel.AssertTextInputStyle("font-style", "italic", "Font style does not matched.");
                numberBoxWithStyleAppliedOnControlLevel.AssertTextInputStyle("font-weight", "700", "Font weight does not matched.");
                numberBoxWithStyleAppliedOnControlLevel.AssertTextInputStyle("text-decoration", "underline", "Text decoration does not matched.");
                numberBoxWithStyleAppliedOnControlLevel.AssertTextInputStyle("color", "rgba(255, 0, 0, 1)", "Color value does not matched.");

                // Form-level styling must give the same font, size, style, weight and decoration
                // as the control-level box; only the color differs.
                FrameworkUnitTestAssertion.Assert(numberBoxWithStyleAppliedOnFormLevel.HasFontFamily("times new roman"), "Fail : 'TimesNewRoman'Font family does not matched on number box labellled as 'Number Box With Style Applied On Form Level'.");
                numberBoxWithStyleAppliedOnFormLevel.AssertTextInputStyle("font-size", "14px", "Font size does not matched.");
                numberBoxWithStyleAppliedOnFormLevel.AssertTextInputStyle("font-style", "italic", "Font style does not matched.");
                numberBoxWithStyleAppliedOnFormLevel.AssertTextInputStyle("font-weight", "700", "Font weight does not matched.");
                numberBoxWithStyleAppliedOnFormLevel.AssertTextInputStyle("text-decoration", "underline", "Text decoration does not matched.");
                // The form-level color is rgba(0, 176, 80, 1), distinct from the control-level
                // red, so the two boxes show which setting took effect.
                numberBoxWithStyleAppliedOnFormLevel.AssertTextInputStyle("color", "rgba(0, 176, 80, 1)", "Color value does not matched.");

                // Border checks are split per side and per property, since computed styles are
                // reported for each side separately rather than as a shorthand.
                numberBoxWithStyleAppliedByCssDocument.AssertTextInputStyle("border-top-width", "5px", "Border top width on numberbox labeled as 'Number Box With Style Applied By Css Document' does not matched.");
                numberBoxWithStyleAppliedByCssDocument.AssertTextInputStyle("border-top-style", "solid", "Border top style on numberbox labeled as 'Number Box With Style Applied By Css Document' does not matched.");
                numberBoxWithStyleAppliedByCssDocument.AssertTextInputStyle("border-top-color", "rgba(204, 204, 204, 1)", "Border top color on numberbox labeled as 'Number Box With Style Applied By Css Document' does not matched.");
                numberBoxWithStyleAppliedByCssDocument.AssertTextInputStyle("border-right-width", "5px", "Border right width on numberbox labeled as 'Number Box With Style Applied By Css Document' does not matched.");
                numberBoxWithStyleAppliedByCssDocument.AssertTextInputStyle("border-right-style", "solid", "Border right style on numberbox labeled as 'Number Box With Style Applied By Css Document' does not matched.");
                numberBoxWithStyleAppliedByCssDocument.AssertTextInputStyle("border-right-color", "rgba(204, 204, 204, 1)", "Border right color on numberbox labeled as 'Number Box With Style Applied By Css Document' does not matched.");
                numberBoxWithStyleAppliedByCssDocument.AssertTextInputStyle("border-bottom-width", "5px", "Border bottom width on numberbox labeled as 'Number Box With Style Applied By Css Document' does not matched.");
                numberBoxWithStyleAppliedByCssDocument.AssertTextInputStyle("border-bottom-style", "solid", "Border bottom style on numberbox labeled as 'Number Box With Style Applied By Css Document' does not matched.");
                numberBoxWithStyleAppliedByCssDocument.AssertTextInputStyle("border-bottom-color", "rgba(204, 204, 204, 1)", "Border bottom color on numberbox labeled as 'Number Box With Style Applied By Css Document' does not matched.");
                // The left border differs from the other three: 2px wide in rgba(0, 128, 0, 1),
                // while top, right and bottom are 5px in rgba(204, 204, 204, 1).
                numberBoxWithStyleAppliedByCssDocument.AssertTextInputStyle("border-left-width", "2px", "Border left width on numberbox labeled as 'Number Box With Style Applied By Css Document' does not matched.");
                numberBoxWithStyleAppliedByCssDocument.AssertTextInputStyle("border-left-style", "solid", "Border left style on numberbox labeled as 'Number Box With Style Applied By Css Document' does not matched.");
                numberBoxWithStyleAppliedByCssDocument.AssertTextInputStyle("border-left-color", "rgba(0, 128, 0, 1)", "Border left color on numberbox labeled as 'Number Box With Style Applied By Css Document' does not matched.");
                // Background color is checked last, again in rgba form.
                numberBoxWithStyleAppliedByCssDocument.AssertTextInputStyle("background-color", "rgba(122, 237, 199, 1)", "Background color on numberbox labeled as 'Number Box With Style Applied By Css Document' does not matched.");     
            });
        }

        /// <summary>
        /// Checks number box properties across three forms: read-only, auto populate, auto select
        /// on focus, increment, whole-number formatting, decimal digits, group separators,
        /// watermark, format None, initial value, required outcome settings and values kept when
        /// moving back and forth between forms.
        /// </summary>
        [Test]
        public void PropertyTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The test moves through forms in order: first form, submit rejected by a required
                // validation, submit accepted, a second form whose save button leads back to the
                // first form, and a next button that leads to the second form again.
                RunFlowPage page = new RunFlowPage(driver, "6e692353-9f72-11e7-9c0e-902b34b80ee3", UserId, Password);

                /*****************************************Number Box To Test Different Properties *********************************************/
                SilverNumberBox doNotFormatWholeValueNumberBox = page.GetComponentByID<SilverNumberBox>("040dbb5b-5c84-4a2a-9715-0cdcb57ae9e2");
                // Each box below is configured for one property, named in its variable, and is
                // checked for that property alone.
                SilverNumberBox uneditableNumberBox = page.GetComponentByID<SilverNumberBox>("f25e8587-f806-4a21-a8a5-8433cced5dfa");
                SilverNumberBox autoSelectTrueOnFocusNumberBox = page.GetComponentByID<SilverNumberBox>("7c362592-7901-4d53-a32e-168e9a942149");
                SilverNumberBox decimalNumberBoxWithZeroDecimalDigitAndNoSeparator = page.GetComponentByID<SilverNumberBox>("d282ad40-4b02-441d-b4b9-2a9ba1ff6dfd");
                SilverNumberBox numberBoxWithThreeDecimalDigitAndSeparator = page.GetComponentByID<SilverNumberBox>("5eb39994-4861-4d46-9501-270abdfb18a1");
                SilverNumberBox decimalNumberBoxWithIncrementOfTwo = page.GetComponentByID<SilverNumberBox>("036156ac-5422-47ec-9b99-4f5b1d8105b6");
                SilverNumberBox numberBoxWithWatermark = page.GetComponentByID<SilverNumberBox>("105323c1-2c82-4bc5-a45a-e033aa24b2fa");
                SilverNumberBox autoPopulateFalseNumberBox = page.GetComponentByID<SilverNumberBox>("71fb6233-ba0b-44ec-87a4-60269fab7b0e");
                SilverNumberBox numberBoxWithRequiredAsTrueAndGetRequiredOutcomeAsFalse = page.GetComponentByID<SilverNumberBox>("33880d7e-09fb-4d16-91aa-783f9b7c3cc3");
                SilverNumberBox negativeValueFromFlowWithAutoPopulateOFF = page.GetComponentByID<SilverNumberBox>("cb562994-5c8f-4e31-a54a-daadf8c5de6f");
                SilverNumberBox negativeValueFromFlowWithminimumValueLimit = page.GetComponentByID<SilverNumberBox>("81129cf0-1133-460a-98bb-0399b7806812");
                SilverTextBox textbox = page.GetComponentByID<SilverTextBox>("5910740d-35ca-48ff-8da3-1250e693ed0a");
                SilverNumberBox numberBoxWithNumberFormatAsNone = page.GetComponentByID<SilverNumberBox>("e49bdf1a-b2e2-472b-84ac-a6ab21140dd5");
                SilverNumberBox numberBoxWithInitialValue = page.GetComponentByID<SilverNumberBox>("cb818566-8a0e-4e21-a815-95e191fe591b");
                // DataName is assigned only on these two page models in this fixture; both are
                // later checked with HasRequiredValidation called without a name, whereas
                // elsewhere a name string is passed.
                numberBoxWithRequiredAsTrueAndGetRequiredOutcomeAsFalse.DataName = "requiredNumberBoxWithOptionalOutcome";
                SilverNumberBox numberBoxWithRequiredAsFalseAndGetRequiredOutcomeAsFalse = page.GetComponentByID<SilverNumberBox>("6524df0c-411e-4110-b454-bc37b5cf0dd2");
                numberBoxWithRequiredAsFalseAndGetRequiredOutcomeAsFalse.DataName = "nonRequiredNumberBoxWithOptionalOutcome";
                // The submit button is clicked twice on this form: first with a required box
                // empty, then after that box is filled.
                SilverButton submitButton = page.GetComponentByID<SilverButton>("fe3f875e-ab05-4ef7-adae-95e095fc924d");

                // Culture is set on all fourteen number boxes before any of them is read or
                // written.
                doNotFormatWholeValueNumberBox.Culture = Culture;
                uneditableNumberBox.Culture = Culture;
                autoSelectTrueOnFocusNumberBox.Culture = Culture;
                decimalNumberBoxWithZeroDecimalDigitAndNoSeparator.Culture = Culture;
                numberBoxWithThreeDecimalDigitAndSeparator.Culture = Culture;
                decimalNumberBoxWithIncrementOfTwo.Culture = Culture;
                numberBoxWithWatermark.Culture = Culture;
                autoPopulateFalseNumberBox.Culture = Culture;
                numberBoxWithRequiredAsTrueAndGetRequiredOutcomeAsFalse.Culture = Culture;
                numberBoxWithRequiredAsFalseAndGetRequiredOutcomeAsFalse.Culture = Culture;
                negativeValueFromFlowWithAutoPopulateOFF.Culture = Culture;
                negativeValueFromFlowWithminimumValueLimit.Culture = Culture;
                numberBoxWithNumberFormatAsNone.Culture = Culture;
                numberBoxWithInitialValue.Culture = Culture;

                // Load checks cover every property box on the first form before any property is
                // checked.
                FrameworkUnitTestAssertion.Assert(doNotFormatWholeValueNumberBox.IsLoaded, "NumberBox labeled as 'Do Not Format Whole Value NumberBox' does not loaded.");
                FrameworkUnitTestAssertion.Assert(uneditableNumberBox.IsLoaded, "NumberBox labeled as 'Non Editable NumberBox' does not loaded.");
                FrameworkUnitTestAssertion.Assert(autoSelectTrueOnFocusNumberBox.IsLoaded, "NumberBox labeled as 'autoSelectNumberBoxOnFocus' does not loaded.");
                FrameworkUnitTestAssertion.Assert(decimalNumberBoxWithZeroDecimalDigitAndNoSeparator.IsLoaded, "NumberBox labeled as 'NumberBox With Zero Decimal Digit And No Separator' does not loaded.");
                FrameworkUnitTestAssertion.Assert(decimalNumberBoxWithIncrementOfTwo.IsLoaded, "NumberBox labeled as 'NumberBox With Increment Of Two' does not loaded.");
                FrameworkUnitTestAssertion.Assert(autoPopulateFalseNumberBox.IsLoaded, "NumberBox labeled as 'autoPopulateFalseNumberBox' does not loaded.");
                FrameworkUnitTestAssertion.Assert(numberBoxWithWatermark.IsLoaded, "NumberBox labeled as 'numberBoxWithWatermark' does not loaded.");
                FrameworkUnitTestAssertion.Assert(numberBoxWithRequiredAsTrueAndGetRequiredOutcomeAsFalse.IsLoaded, "NumberBox labeled as 'requiredNumberBoxWithOptionalOutcome' does not loaded.");
                FrameworkUnitTestAssertion.Assert(numberBoxWithRequiredAsFalseAndGetRequiredOutcomeAsFalse.IsLoaded, "NumberBox labeled as 'nonRequiredNumberBoxWithOptionalOutcome' does not loaded.");
                FrameworkUnitTestAssertion.Assert(negativeValueFromFlowWithAutoPopulateOFF.IsLoaded, "NumberBox labeled as 'negativeInputFromFlowWithAutoPopulateOFF' does not loaded.");
                FrameworkUnitTestAssertion.Assert(negativeValueFromFlowWithminimumValueLimit.IsLoaded, "NumberBox labeled as 'higherNegativeInputFromFlowWithLowerMinimumValueLimit' does not loaded.");
                FrameworkUnitTestAssertion.Assert(numberBoxWithNumberFormatAsNone.IsLoaded, "NumberBox labeled as 'numberBoxWithNumberFormatAsNone' does not loaded.");
                FrameworkUnitTestAssertion.Assert(numberBoxWithInitialValue.IsLoaded, "NumberBox labeled as 'numberBoxWithInitialValue' does not loaded.");
                // The non-editable box must report read-only, while the whole-number box must not,
                // since it is typed into later.
                FrameworkUnitTestAssertion.Assert(uneditableNumberBox.IsReadOnly, "Fail: The non-editable number box should be readonly.");
                FrameworkUnitTestAssertion.Assert(!doNotFormatWholeValueNumberBox.IsReadOnly, "Fail: The 'Do Not Format Whole Value NumberBox' should be editable as it's IsEditable property set to false.");

                // With auto populate off, the box starts with empty text rather than 0.00.
                FrameworkUnitTestAssertion.Assert(autoPopulateFalseNumberBox.Text == "", "Fail: AutoPopulateFalseNumberbox value should be empty initially as auto populate set to false.");
                // Invalid text followed by Tabout must leave the box at 0.00, which the message
                // calls its initial value.
                autoPopulateFalseNumberBox.Text = "Invalid";
                autoPopulateFalseNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(autoPopulateFalseNumberBox.ValueAsDecimal == 0.00M, "Fail: AutoPopulateFalseNumberbox value should be '0.00' (initial value) after entering invalid value and focus out from it.");
                // A valid 50.00 followed by Tabout must be kept as typed.
                autoPopulateFalseNumberBox.ValueAsDecimal = 50.00M;
                autoPopulateFalseNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(autoPopulateFalseNumberBox.ValueAsDecimal == 50.00M, "Fail: AutoPopulateFalseNumberbox value should be '50.00' after entering valid value and focus out from it.");
                // A negative value from the flow, -9, must appear even with auto populate off.
                FrameworkUnitTestAssertion.Assert(negativeValueFromFlowWithAutoPopulateOFF.ValueAsInt == -9, "Fail : Negative value taken from flow does not get populated in 'negativeInputFromFlowWithAutoPopulateOFF' number box when auto populate property is set to false");
                // The flow supplies a negative value and the box has a minimum limit; -5 is
                // expected, so the box shows a value that respects that limit.
                FrameworkUnitTestAssertion.Assert(negativeValueFromFlowWithminimumValueLimit.ValueAsInt == -5, "Fail : Negative value taken from flow into 'higherNegativeInputFromFlowWithLowerMinimumValueLimit' number box does not respect minimum limit property");
                // The watermark is read from the input's placeholder attribute and must equal
                // "Enter decimal value".
                FrameworkUnitTestAssertion.Assert(numberBoxWithWatermark.GetTextInputAttribute("placeholder") == "Enter decimal value", "Invalid watermark on numberbox, Expected:'Watermark Text Box', Getting:" + numberBoxWithWatermark.GetTextInputAttribute("placeholder") + ".");

                /*****************************Number Box To Test Key Press Event*********************************************/
                decimalNumberBoxWithIncrementOfTwo.KeyUp();
                // The increment is 2: from 0.00, KeyUp gives 2.00 and again 4.00, then KeyDown
                // gives 2.00 and again 0.00. Each step is checked, so a wrong increment fails at
                // the first press.
                FrameworkUnitTestAssertion.Assert(decimalNumberBoxWithIncrementOfTwo.ValueAsDecimal == 2.00M, "Fail: Value does not matched. It must increment and decrement by 2. Expected '2.00' and actual is '" + decimalNumberBoxWithIncrementOfTwo.Text + "'");
                decimalNumberBoxWithIncrementOfTwo.KeyUp();
                FrameworkUnitTestAssertion.Assert(decimalNumberBoxWithIncrementOfTwo.ValueAsDecimal == 4.00M, "Fail: Value does not matched. It must increment and decrement by 2. Expected '4.00' and actual is '" + decimalNumberBoxWithIncrementOfTwo.Text + "'");
                decimalNumberBoxWithIncrementOfTwo.KeyDown();
                FrameworkUnitTestAssertion.Assert(decimalNumberBoxWithIncrementOfTwo.ValueAsDecimal == 2.00M, "Fail: Value does not matched. It must increment and decrement by 2. Expected '2.00' and actual is '" + decimalNumberBoxWithIncrementOfTwo.Text + "'");
                decimalNumberBoxWithIncrementOfTwo.KeyDown();
                FrameworkUnitTestAssertion.Assert(decimalNumberBoxWithIncrementOfTwo.ValueAsDecimal == 0.00M, "Fail: Value does not matched. It must increment and decrement by 2. Expected '0.00' and actual is '" + decimalNumberBoxWithIncrementOfTwo.Text + "'");
                
                // "123" is typed as text and must stay a whole number after Tabout, with no
                // decimal part added.
                doNotFormatWholeValueNumberBox.Text = "123";
                doNotFormatWholeValueNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(doNotFormatWholeValueNumberBox.IsWholeNumber(),"'Do Not Format Whole Number' property is not working on NumberBox. Expected:'123' Getting:'" + doNotFormatWholeValueNumberBox.Text + "'");
                // The up and down keys must also keep the value whole; the messages expect 124 and
                // then 123.
                doNotFormatWholeValueNumberBox.KeyUp();
                FrameworkUnitTestAssertion.Assert(doNotFormatWholeValueNumberBox.IsWholeNumber(), "'Do Not Format Whole Number' property is not working with up arrow key on NumberBox. Expected:'124' Getting:'" + doNotFormatWholeValueNumberBox.Text + "'");
                doNotFormatWholeValueNumberBox.KeyDown();
                FrameworkUnitTestAssertion.Assert(doNotFormatWholeValueNumberBox.IsWholeNumber(), "'Do Not Format Whole Number' property is not working with down arrow key on NumberBox. Expected:'123' Getting:'" + doNotFormatWholeValueNumberBox.Text + "'");

                /*****************************Number Box To Test Decimal Digit*********************************************/
                decimalNumberBoxWithZeroDecimalDigitAndNoSeparator.ValueAsDecimal = 123456.654M;
                // 123456.654 with zero decimal digits rounds to 123457, since .654 is above one
                // half; IsDecimalValueMatched checks the value and AssertUntilTextMatch checks the
                // text.
                decimalNumberBoxWithZeroDecimalDigitAndNoSeparator.Tabout();
                FrameworkUnitTestAssertion.Assert(decimalNumberBoxWithZeroDecimalDigitAndNoSeparator.IsDecimalValueMatched(123457),
                     "'numberBoxWithZeroDecimalDigitAndNoSeparator' number box value does not matched. It is visible with decimal digit and group separator. Expected 123457 received " + decimalNumberBoxWithZeroDecimalDigitAndNoSeparator.Text);
                // The text must be exactly "123457": no decimal part and no group separator, so
                // "123,457" fails.
                decimalNumberBoxWithZeroDecimalDigitAndNoSeparator.AssertUntilTextMatch("123457", "Number is appear with decimal digit and group separator");

                /*****************************Number Box To Test FormatSeparator*********************************************/
                numberBoxWithThreeDecimalDigitAndSeparator.ValueAsDecimal = 123456.23M;
                // 123456.23 with three decimal digits and a separator shows as text such as
                // "123'456.230", per the failure message.
                numberBoxWithThreeDecimalDigitAndSeparator.Tabout();
                // The regex character class matches any one of period, vertical bar, apostrophe or
                // comma. "123'456.230" yields exactly two matches, the apostrophe and the period,
                // so a count of 2 means one group separator and one decimal mark.
                MatchCollection separatorMatchesCollection = new Regex("[.|'|,]").Matches(numberBoxWithThreeDecimalDigitAndSeparator.Text);
                FrameworkUnitTestAssertion.Assert(separatorMatchesCollection.Count == 2,"'numberBoxWithThreeDecimalDigitAndSeparator' number box value does not contain the group separator(as '). Expected '123'456.230' received " + numberBoxWithThreeDecimalDigitAndSeparator.Text);

                // With format None the box shows "0" initially, with no decimal part.
                numberBoxWithNumberFormatAsNone.AssertUntilTextMatch("0", "Fail: Not getting expected initial value on numberBox with number format as None");
                // Each text write is read back unchanged: "55.678", "55" and even "455.23,12" stay
                // as typed, so format None neither reformats nor rejects text.
                numberBoxWithNumberFormatAsNone.Text = "55.678";
                numberBoxWithNumberFormatAsNone.AssertUntilTextMatch("55.678", "Fail: Not getting expected initial value on numberBox with number format as None");
                numberBoxWithNumberFormatAsNone.Text = "55";
                numberBoxWithNumberFormatAsNone.AssertUntilTextMatch("55", "Fail: Not getting expected initial value on numberBox with number format as None");
                numberBoxWithNumberFormatAsNone.Text = "455.23,12";
                numberBoxWithNumberFormatAsNone.AssertUntilTextMatch("455.23,12", "Fail: Not getting expected initial value on numberBox with number format as None");

                // The flow passes null into this box's input, and the box must fall back to its
                // configured initial value 10.00.
                FrameworkUnitTestAssertion.Assert(numberBoxWithInitialValue.ValueAsDecimal == 10.00M, "Fail: Given initial value is not displayed on number box when passing value as 'Null' to its input, expected value as '10.00' but getting '" + numberBoxWithInitialValue.Text+ "'");

                // The click is expected to be held back by the required box, since the page models
                // fetched before this click are still used for the checks that follow.
                submitButton.Click();
                page.WaitForFormSubmit();

                // The required box must show a required validation after the blocked submit; it is
                // then given 51.65.
                FrameworkUnitTestAssertion.Assert(numberBoxWithRequiredAsTrueAndGetRequiredOutcomeAsFalse.HasRequiredValidation(),"No required validation on number box for which has Get Required Outcome set to true from form level.");
                numberBoxWithRequiredAsTrueAndGetRequiredOutcomeAsFalse.ValueAsDecimal = 51.65M;
                // The non-required box must show no required validation, before and after it
                // receives 23.54.
                FrameworkUnitTestAssertion.Assert(!numberBoxWithRequiredAsFalseAndGetRequiredOutcomeAsFalse.HasRequiredValidation(), "Required validation is appear on number box for which has Get Required Outcome set to false from form level.");
                numberBoxWithRequiredAsFalseAndGetRequiredOutcomeAsFalse.ValueAsDecimal = 23.54M;
                // After the required box received 51.65 its required validation must be gone.
                FrameworkUnitTestAssertion.Assert(!numberBoxWithRequiredAsTrueAndGetRequiredOutcomeAsFalse.HasRequiredValidation(), "Required validation still appears on 'requiredNumberBoxWithOptionalOutcome' number box even after sending the value to it.");

                // The text box value "Decisions" is set here and checked again after the flow
                // returns to this form, to prove it is kept.
                textbox.Text = "Decisions";
                FrameworkUnitTestAssertion.Assert(textbox.Text == "Decisions", "Fail: Textbox value does not matched. Expected is 'Decisions' and actual is '" + textbox.Text + "'");

                // This second click is expected to pass, so both the spinner wait and the submit
                // wait follow before the next form is read.
                submitButton.Click();
                page.WaitForPortalSpinner();
                page.WaitForFormSubmit();

                /****************Submitting Required Number Box Without Value************/
                SilverNumberBox numberBoxWhichDoNotAutoPopulate = page.GetComponentByID<SilverNumberBox>("ac58c455-71b6-467d-ac79-7d8e545e43dc");
                // The second form holds two auto populate boxes, two auto select boxes, a save
                // button and a next button.
                SilverNumberBox numberBoxWhichAutoPopulate = page.GetComponentByID<SilverNumberBox>("52a0a7d7-fd39-40b3-b92b-54c7b99618b7");
                SilverButton saveButton = page.GetComponentByID<SilverButton>("f0bb798f-11ab-4be4-acc6-f51ff9e71400");
                // The next button has the same component id as the first form's submit button.
                SilverButton nextButton = page.GetComponentByID<SilverButton>("fe3f875e-ab05-4ef7-adae-95e095fc924d");
                SilverNumberBox numberBoxWhichAutoSelectContentOniinitialFocus = page.GetComponentByID<SilverNumberBox>("86389f07-c0c4-4d04-8fa1-5e70c9488155");
                SilverNumberBox numberBoxWhichDoNotAutoSelectContentOniinitialFocus = page.GetComponentByID<SilverNumberBox>("31df5556-7a5f-4a39-b939-ea4b88025cc8");

                // Culture is set on the four number boxes of the second form.
                numberBoxWhichDoNotAutoPopulate.Culture = Culture;
                numberBoxWhichAutoPopulate.Culture = Culture;
                numberBoxWhichAutoSelectContentOniinitialFocus.Culture = Culture;
                numberBoxWhichDoNotAutoSelectContentOniinitialFocus.Culture = Culture;

                // All six second-form controls are checked for load before values are read.
                FrameworkUnitTestAssertion.Assert(numberBoxWhichDoNotAutoPopulate.IsLoaded, "Fail: SilverNumberBox as 'donNotAutoPopulateNumberBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(numberBoxWhichAutoPopulate.IsLoaded, "Fail: SilverNumberBox as 'autoPopulateNumberBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(saveButton.IsLoaded, "Fail: SilverButton as 'saveButton' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded, "Fail: SilverButton as 'nextButton' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(numberBoxWhichDoNotAutoSelectContentOniinitialFocus.IsLoaded, "Fail: SilverNumberBox as 'autoSelectOnFocusAsFalse' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(numberBoxWhichAutoSelectContentOniinitialFocus.IsLoaded, "Fail: autoSelectOnFocusAsTrue number box is not loaded on the form.");
                // The auto select box holds 500.00; after focus its selection must read 500,
                // proving the whole content was selected.
                FrameworkUnitTestAssertion.Assert(numberBoxWhichAutoSelectContentOniinitialFocus.ValueAsDouble == 500.00f, "Fail: Static value of number box does not matched. Expected 500.00 received "+ numberBoxWhichAutoSelectContentOniinitialFocus.Text);
                
                // IsActiveWithWait makes sure focus has landed before GetSelectedNumber reads the
                // selection.
                numberBoxWhichAutoSelectContentOniinitialFocus.SetFocus();
                FrameworkUnitTestAssertion.Assert(numberBoxWhichAutoSelectContentOniinitialFocus.IsActiveWithWait(), "Fail: Number box does not get active after focusing on it");
                FrameworkUnitTestAssertion.Assert(numberBoxWhichAutoSelectContentOniinitialFocus.GetSelectedNumber() == 500, "Fail: Auto select property as true is not working correctly");
                // The other box holds 100.00 but must not select it on focus, so the selected
                // number must differ from 100.
                FrameworkUnitTestAssertion.Assert(numberBoxWhichDoNotAutoSelectContentOniinitialFocus.ValueAsDouble == 100.00f, "Fail: Static value of number box does not matched. Expected 100.00 received " + numberBoxWhichDoNotAutoSelectContentOniinitialFocus.Text);
                numberBoxWhichDoNotAutoSelectContentOniinitialFocus.SetFocus();
                FrameworkUnitTestAssertion.Assert(numberBoxWhichDoNotAutoSelectContentOniinitialFocus.IsActiveWithWait(TimeSpan.FromSeconds(2)), "Fail: Number box does not get active after focusing on it");
                FrameworkUnitTestAssertion.Assert(numberBoxWhichDoNotAutoSelectContentOniinitialFocus.GetSelectedNumber() != 100, "Fail: Auto select property as false is not working correctly");

                // Both auto populate boxes take the typed values, 150.23 and 250.42, whether auto
                // populate is on or off.
                numberBoxWhichDoNotAutoPopulate.ValueAsDecimal = 150.23M;
                numberBoxWhichAutoPopulate.ValueAsDecimal = 250.42M;
                FrameworkUnitTestAssertion.Assert(numberBoxWhichDoNotAutoPopulate.ValueAsDecimal == 150.23M, "Fail: 'DonNotAutoPopulateNumberBox' value does not matched. Expected is '150.23' and actual is '" + numberBoxWhichDoNotAutoPopulate.ValueAsDecimal + "'");
                FrameworkUnitTestAssertion.Assert(numberBoxWhichAutoPopulate.ValueAsDecimal == 250.42M, "Fail: 'AutoPopulateNumberBox' value does not matched. Expected is '250.42m' and actual is '" + numberBoxWhichAutoPopulate.ValueAsDecimal + "'");
                
                // The save button is expected to lead back to the first form, whose text box and
                // required box are looked up again by their first-form ids.
                saveButton.Click();                
                page.WaitForFormSubmit();

                textbox = page.GetComponentByID<SilverTextBox>("5910740d-35ca-48ff-8da3-1250e693ed0a");
                numberBoxWithRequiredAsTrueAndGetRequiredOutcomeAsFalse = page.GetComponentByID<SilverNumberBox>("33880d7e-09fb-4d16-91aa-783f9b7c3cc3");
                nextButton = page.GetComponentByID<SilverButton>("fe3f875e-ab05-4ef7-adae-95e095fc924d");

                numberBoxWithRequiredAsTrueAndGetRequiredOutcomeAsFalse.Culture = Culture;

                // All three first-form controls must have loaded again after the save.
                FrameworkUnitTestAssertion.Assert(textbox.IsLoaded, "Fail: SilverTextBox as 'textboxControl' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(numberBoxWithRequiredAsTrueAndGetRequiredOutcomeAsFalse.IsLoaded, "Fail: SilverNumberBox as 'requiredNumberBoxWithOptionalOutcome' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded, "Fail: SilverButton as 'button' is not loaded on the form");

                // The required box is given 150.23 so the next click is not held back by it; the
                // text box must still show "Decisions" from before.
                numberBoxWithRequiredAsTrueAndGetRequiredOutcomeAsFalse.ValueAsDecimal = 150.23M;
                FrameworkUnitTestAssertion.Assert(textbox.Text == "Decisions", "Fail: Textbox value does not matched. Expected is 'Decisions' and actual is '" + textbox.Text + "'");

                // The next click leads to the second form again, whose two auto populate boxes are
                // fetched afresh.
                nextButton.Click();
                page.WaitForFormSubmit();

                numberBoxWhichDoNotAutoPopulate = page.GetComponentByID<SilverNumberBox>("ac58c455-71b6-467d-ac79-7d8e545e43dc");
                numberBoxWhichAutoPopulate = page.GetComponentByID<SilverNumberBox>("52a0a7d7-fd39-40b3-b92b-54c7b99618b7");
                
                // Culture is set again on the new objects before their values are read.
                numberBoxWhichDoNotAutoPopulate.Culture = Culture;
                numberBoxWhichAutoPopulate.Culture = Culture;
                
                FrameworkUnitTestAssertion.Assert(numberBoxWhichDoNotAutoPopulate.IsLoaded, "Fail: SilverNumberBox as 'donNotAutoPopulateNumberBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(numberBoxWhichAutoPopulate.IsLoaded, "Fail: SilverNumberBox as 'autoPopulateNumberBox' is not loaded on the form");
                // The values typed before the save, 150.23 and 250.42, must still be there after
                // going back and forward.
                FrameworkUnitTestAssertion.Assert(numberBoxWhichDoNotAutoPopulate.ValueAsDecimal == 150.23M, "Fail: 'DonNotAutoPopulateNumberBox' value does not matched. Expected is '150.23' and actual is '" + numberBoxWhichDoNotAutoPopulate.ValueAsDecimal + "'");
                FrameworkUnitTestAssertion.Assert(numberBoxWhichAutoPopulate.ValueAsDecimal == 250.42M, "Fail: 'AutoPopulateNumberBox' value does not matched. Expected is '250.42m' and actual is '" + numberBoxWhichAutoPopulate.ValueAsDecimal + "'");
            });
        }

        /// <summary>
        /// Checks the tab order of the basic form: focus starts on the int box and each Tabout
        /// moves to the decimal box, the double box and then the next button.
        /// </summary>
        [Test]
        public void TabbingTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Same flow and ids as BasicTest; here only focus is checked.
                RunFlowPage page = new RunFlowPage(driver, "0b93acc3-9c49-11e7-b72d-9cb6d0e06c46", UserId, Password);
                
                // Waits for the spinner so the initial focus check runs once the form has settled.
                page.WaitForPortalSpinner();

                SilverNumberBox intNumberBox = page.GetComponentByID<SilverNumberBox>("c14d937a-f319-4855-a6af-6a934ac4542c");
                SilverNumberBox decimalNumberBox = page.GetComponentByID<SilverNumberBox>("b3bf40f4-03ad-4b3c-b98b-4a019c0e2ef0");
                SilverNumberBox doubleNumberBox = page.GetComponentByID<SilverNumberBox>("f436eaf9-c803-4244-afd2-d6c64ddb33a9");
                SilverButton submitbutton = page.GetComponentByID<SilverButton>("19532f16-f58e-4f00-bd7f-9981a36df9f7");

                FrameworkUnitTestAssertion.Assert(intNumberBox.IsLoaded, "Fail: SilverNumberBox as 'intNumberBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(decimalNumberBox.IsLoaded, "Fail: SilverNumberBox as 'decimalNumberBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(doubleNumberBox.IsLoaded, "Fail: SilverNumberBox as 'doubleNumberBox' is not loaded on the form");

                intNumberBox.Culture = Culture;
                decimalNumberBox.Culture = Culture;
                doubleNumberBox.Culture = Culture;

                // The int box must hold focus on load with no SetFocus call, so the form's initial
                // focus is what is tested.
                FrameworkUnitTestAssertion.Assert(intNumberBox.IsActive(), "Fail: 'Int Type Number Box' does not have focus on it initially.");
                // Each Tabout acts on the box that currently has focus, so the order of these
                // calls must match the expected tab order.
                intNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(decimalNumberBox.IsActive(), "Fail: 'Decimal Type Number Box' does not have focus on it after tabbing from the 'Int Type Number Box'.");
                decimalNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(doubleNumberBox.IsActive(), "Fail: 'Double Type Number Box' does not have focus on it after tabbing from the 'Decimal Type Number Box'.");
                doubleNumberBox.Tabout();
                // After the three boxes, focus must land on the next button.
                FrameworkUnitTestAssertion.Assert(submitbutton.IsActive(), "Fail: 'Next Button' does not have focus on it after tabbing from the 'Double Type Number Box'.");
            });
        }

        /// <summary>
        /// Checks that a string of letters and symbols typed into each basic box leaves it at zero
        /// after Tabout, and that zero is what comes back after submit.
        /// </summary>
        [Test]
        public void BadInputTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Same flow and ids as BasicTest.
                RunFlowPage page = new RunFlowPage(driver, "0b93acc3-9c49-11e7-b72d-9cb6d0e06c46", UserId, Password);
               
                SilverNumberBox intNumberBox = page.GetComponentByID<SilverNumberBox>("c14d937a-f319-4855-a6af-6a934ac4542c");
                SilverNumberBox decimalNumberBox = page.GetComponentByID<SilverNumberBox>("b3bf40f4-03ad-4b3c-b98b-4a019c0e2ef0");
                SilverNumberBox doubleNumberBox = page.GetComponentByID<SilverNumberBox>("f436eaf9-c803-4244-afd2-d6c64ddb33a9");
                SilverButton submitbutton = page.GetComponentByID<SilverButton>("19532f16-f58e-4f00-bd7f-9981a36df9f7");
                
                // The button is checked for load too, since it is clicked later.
                FrameworkUnitTestAssertion.Assert(intNumberBox.IsLoaded, "Fail: Number Box as Int not loaded");
                FrameworkUnitTestAssertion.Assert(decimalNumberBox.IsLoaded, "Fail: Number Box as Decimal not loaded");
                FrameworkUnitTestAssertion.Assert(doubleNumberBox.IsLoaded, "Fail: Number Box as Double not loaded");
                FrameworkUnitTestAssertion.Assert(submitbutton.IsLoaded, "Fail: Next Button not loaded");

                intNumberBox.Culture = Culture;
                decimalNumberBox.Culture = Culture;
                doubleNumberBox.Culture = Culture;

                // The same string of a letter and symbols is typed into each box; after Tabout the
                // int box must hold 0.
                intNumberBox.Text = "A~!@#$%^&*()_+|{}:<>?";
                intNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(intNumberBox.IsIntValueMatched(0), "Fail: Initial value of int type number box does not matched for the bad input. Expected '0' received " + intNumberBox.ValueAsInt);
                
                // The decimal box must hold 0.00 after the same bad input.
                decimalNumberBox.Text = "A~!@#$%^&*()_+|{}:<>?";
                decimalNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(decimalNumberBox.IsDecimalValueMatched(0.00M), "Fail: Initial value of decimal type number box does not matched for the bad input. Expected '0.00' received " + decimalNumberBox.ValueAsDecimal);

                // The double box must hold 0.00 after the same bad input.
                doubleNumberBox.Text = "A~!@#$%^&*()_+|{}:<>?";
                doubleNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(doubleNumberBox.IsDoubleValueMatched(0.00d), "Fail: Initial value of double type number box does not matched for the bad input. Expected '0.00' received " + doubleNumberBox.ValueAsDouble);
                
                // After submit the boxes are fetched again by their ids on the form that comes
                // back.
                submitbutton.Click();
                page.WaitForFormSubmit();

                SilverLabel resultLabel = page.GetComponentByID<SilverLabel>("503310b7-931c-4a9c-ad75-ca2a857ebbb9");
                SilverNumberBox intNumberBoxAfterSubmit = page.GetComponentByID<SilverNumberBox>("c14d937a-f319-4855-a6af-6a934ac4542c");
                SilverNumberBox decimalNumberBoxAfterSubmit = page.GetComponentByID<SilverNumberBox>("b3bf40f4-03ad-4b3c-b98b-4a019c0e2ef0");
                SilverNumberBox doubleNumberBoxAfterSubmit = page.GetComponentByID<SilverNumberBox>("f436eaf9-c803-4244-afd2-d6c64ddb33a9");

                // Load checks on the new objects come before Culture is set.
                FrameworkUnitTestAssertion.Assert(intNumberBoxAfterSubmit.IsLoaded, "Fail: Number Box as Int not loaded");
                FrameworkUnitTestAssertion.Assert(decimalNumberBoxAfterSubmit.IsLoaded, "Fail: Number Box as Decimal not loaded");
                FrameworkUnitTestAssertion.Assert(doubleNumberBoxAfterSubmit.IsLoaded, "Fail: Number Box as Double not loaded");

                intNumberBoxAfterSubmit.Culture = Culture;
                decimalNumberBoxAfterSubmit.Culture = Culture;
                doubleNumberBoxAfterSubmit.Culture = Culture;

                // Zero must be what travelled through the submit, not the bad text.
                FrameworkUnitTestAssertion.Assert(intNumberBoxAfterSubmit.ValueAsInt == 0, "IntNumberBoxAfterSubmit Expected 0 received " + intNumberBoxAfterSubmit.Text);
                FrameworkUnitTestAssertion.Assert(decimalNumberBoxAfterSubmit.ValueAsDecimal == 0.00M, "DecimalNumberBoxAfterSubmit Expected 0.00 received " + decimalNumberBoxAfterSubmit.Text);
                FrameworkUnitTestAssertion.Assert(doubleNumberBoxAfterSubmit.ValueAsDouble == 0.00d, "DoubleNumberBoxAfterSubmit Expected 0.00 received " + doubleNumberBoxAfterSubmit.Text);
            });
        }

        /// <summary>
        /// Checks validation styling: break and warning levels set at control and form level,
        /// outline and display modes, and the colors used both while a validation fails and after a
        /// valid value clears it.
        /// </summary>
        [Test]
        public void CustomValidationSettings()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Every box on this form carries a greater-than-10 rule that fails until a value
                // is typed.
                RunFlowPage page = new RunFlowPage(driver, "f95cc55c-1620-11e8-9c1c-902b34b80ee3", UserId, Password);

                SilverNumberBox breakLevelNumberBoxAtControlLevel = page.GetComponentByID<SilverNumberBox>("6fef3cce-6af3-4df6-bc6f-fad3aac2799a");
                SilverNumberBox warningLevelNumberBoxAtControlLevel = page.GetComponentByID<SilverNumberBox>("79fb160e-03b9-4588-a5f9-bd0c4aa4b9ad");
                SilverNumberBox validationSurroundingOffNumberBoxAtControlLevel = page.GetComponentByID<SilverNumberBox>("a029e73c-891e-4092-9f83-7be53cb3ba21");
                SilverNumberBox breakLevelNumberBoxAtFormLevel = page.GetComponentByID<SilverNumberBox>("5e1d3999-b2e9-434a-a988-ef42684c5d81");
                SilverNumberBox warningLevelNumberBoxAtFormLevel = page.GetComponentByID<SilverNumberBox>("b622d625-ca1f-4efc-9f36-f7c769bcef6a");
                SilverButton submitButton = page.GetComponentByID<SilverButton>("e93686d9-6202-4e33-b22b-e0be846f9065");

                // Load checks cover the five boxes and the button.
                FrameworkUnitTestAssertion.Assert(breakLevelNumberBoxAtControlLevel.IsLoaded, "Fail: SilverNumberBox as 'breakLevelNumberBoxAtControlLevel' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(warningLevelNumberBoxAtControlLevel.IsLoaded, "Fail: SilverNumberBox as 'warningLevelNumberBoxAtControlLevel' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(validationSurroundingOffNumberBoxAtControlLevel.IsLoaded, "Fail: SilverNumberBox as 'validationSurroundingOffNumberBoxAtControlLevel' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(breakLevelNumberBoxAtFormLevel.IsLoaded, "Fail: SilverNumberBox as 'breakLevelNumberBoxAtFormLevel' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(warningLevelNumberBoxAtFormLevel.IsLoaded, "Fail: SilverNumberBox as 'warningLevelNumberBoxAtFormLevel' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: SilverButton as 'doneButton' is not loaded on the form");

                // Culture is set on the five boxes before the submit and value writes.
                breakLevelNumberBoxAtControlLevel.Culture = Culture;
                warningLevelNumberBoxAtControlLevel.Culture = Culture;
                validationSurroundingOffNumberBoxAtControlLevel.Culture = Culture;
                breakLevelNumberBoxAtFormLevel.Culture = Culture;
                warningLevelNumberBoxAtFormLevel.Culture = Culture;

                /************************Click Submit Button*************************/
                submitButton.Click();

                // After the click, four boxes and the button must show the greater-than-10
                // message.
                FrameworkUnitTestAssertion.Assert(breakLevelNumberBoxAtControlLevel.HasValidationWithMessage("Value should be greater than 10"), "Fail : Validation on number box labeled as 'Break Level Validation On Number Box (Outline - Surround & Display - IconText)' does not appear even validation rule failed.");
                FrameworkUnitTestAssertion.Assert(validationSurroundingOffNumberBoxAtControlLevel.HasValidationWithMessage("Value should be greater than 10"), "Fail : Validation on number box labeled as 'Break Level Validation On Number Box (Outline - Off & Display - Text)' does not appear even validation rule failed.");
                FrameworkUnitTestAssertion.Assert(breakLevelNumberBoxAtFormLevel.HasValidationWithMessage("Value should be greater than 10"), "Fail : Validation on number box labeled as 'Break Level Validation On Number Box' does not appear even validation rule failed.");
                FrameworkUnitTestAssertion.Assert(warningLevelNumberBoxAtFormLevel.HasValidationWithMessage("Value should be greater than 10"), "Fail : Validation on number box labeled as 'Warning Level Validation On Number Box' does not appear even validation rule failed.");
                FrameworkUnitTestAssertion.Assert(submitButton.HasValidationWithMessage("Value should be greater than 10"), "Fail : Validation on button control does not appear even validation rule failed.");

                // AssertCustomValidation takes the outline mode, the display mode and two rgba
                // colors; the failing break-level boxes expect Surround, IconAndText, rgba(255, 0,
                // 0, 1) and rgba(255, 255, 0, 1).
                breakLevelNumberBoxAtControlLevel.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(255, 0, 0, 1)", "rgba(255, 255, 0, 1)");
                // Outline Off with Text display uses grey rgba(128, 128, 128, 1) and rgba(93, 212,
                // 255, 1).
                validationSurroundingOffNumberBoxAtControlLevel.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.Text, "rgba(128, 128, 128, 1)", "rgba(93, 212, 255, 1)");
                breakLevelNumberBoxAtFormLevel.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(255, 0, 0, 1)", "rgba(255, 255, 0, 1)");
                // The warning box at control level uses Underline with Icon, while the warning box
                // at form level uses Surround with IconAndText; both use rgba(0, 112, 192, 1) and
                // rgba(188, 255, 219, 1).
                warningLevelNumberBoxAtControlLevel.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Icon, "rgba(0, 112, 192, 1)", "rgba(188, 255, 219, 1)");
                warningLevelNumberBoxAtFormLevel.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(0, 112, 192, 1)", "rgba(188, 255, 219, 1)");

                /************************Numer box validation gone******************/
                breakLevelNumberBoxAtControlLevel.ValueAsInt = 15;
                // 15 is above 10, so both break-level boxes clear their failing validations and
                // must show the message "Number box value is valid.".
                breakLevelNumberBoxAtFormLevel.ValueAsInt = 15;
                // The clear check comes before the valid-message check for each box.
                FrameworkUnitTestAssertion.Assert(breakLevelNumberBoxAtFormLevel.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from number box if rule run with correct input value.");
                FrameworkUnitTestAssertion.Assert(breakLevelNumberBoxAtFormLevel.HasValidMessage("Number box value is valid."), "Fail : Valid validation message on number box labeled as 'Break Level Number Box At Form Level' does not found after sending valid value to it.");
                FrameworkUnitTestAssertion.Assert(breakLevelNumberBoxAtControlLevel.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from number box if rule run with correct input value.");
                FrameworkUnitTestAssertion.Assert(breakLevelNumberBoxAtControlLevel.HasValidMessage("Number box value is valid."), "Fail : Valid validation message on number box labeled as 'Break Level Number Box At Control Level' does not found after sending valid value to it.");

                // In the valid state the styles change: the control-level box uses rgba(0, 132,
                // 180, 1) and rgba(190, 227, 150, 1), the form-level box rgba(128, 0, 0, 1) and
                // rgba(255, 242, 204, 1), while outline and display modes stay Surround and
                // IconAndText.
                breakLevelNumberBoxAtControlLevel.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(0, 132, 180, 1)", "rgba(190, 227, 150, 1)");
                breakLevelNumberBoxAtFormLevel.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(128, 0, 0, 1)","rgba(255, 242, 204, 1)");

            });
        }

        /// <summary>
        /// Checks boxes that allow null: initial values with auto populate on or off, a default
        /// value, a null passed through a flow, a null set by an event button, and required checks
        /// on submit.
        /// </summary>
        [Test]
        public void AllowNullValueTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The boxes' names give their settings; the expected initial values below follow
                // from those settings.
                RunFlowPage page = new RunFlowPage(driver, "6a803a6c-1706-11e8-9c1c-902b34b80ee3", UserId, Password);

                SilverNumberBox allowNullTrueAutoPopulateTrueWithRequiredOutcomeNumberbox = page.GetComponentByID<SilverNumberBox>("7969837b-0b5f-4f08-98ce-0c65a86b2fc4");
                SilverNumberBox allowNullTrueAutoPopulateFalseWithRequiredOutcomeNumberbox = page.GetComponentByID<SilverNumberBox>("46bb41aa-b5f5-417a-af07-b7240cb334ce");
                SilverNumberBox allowNullTrueAutoPopulateTrueWithRequiredOutcomeWithDefaultValueNumberbox = page.GetComponentByID<SilverNumberBox>("9299d8eb-f4c7-47ca-9e6c-52c2a2d8a8b0");
                SilverNumberBox allowNullTrueAutoPopulateFalseWithoutRequiredOutcomeNumberbox = page.GetComponentByID<SilverNumberBox>("c0b3d52a-ca6a-4d77-af95-6f093ef84b7a");
                SilverNumberBox nullableNumberbox = page.GetComponentByID<SilverNumberBox>("6931906d-f40b-44b0-bef9-e3402244fbe3");
                SilverNumberBox sendNullValueToNumberbox = page.GetComponentByID<SilverNumberBox>("99093ae2-2f13-418a-8893-3ee8391740c1");
                SilverNumberBox numberboxWithAllowNull = page.GetComponentByID<SilverNumberBox>("8031c16e-ba90-4740-8c5c-5adce01f1b1e");
                SilverNumberBox numberboxWithNotAllowNull = page.GetComponentByID<SilverNumberBox>("50905daf-5967-4699-9e60-becbc82ab4a9");
                // The event button sets null through the flow; it is the only event button in this
                // fixture.
                SilverEventButton nullButton = page.GetComponentByID<SilverEventButton>("ac6f8ece-2639-4e51-9218-2ab8aec850ac");
                SilverButton submitButton = page.GetComponentByID<SilverButton>("b4cc9ec1-4025-496e-b12e-dd08336a35a4");

                // Culture is set on all eight number boxes.
                allowNullTrueAutoPopulateTrueWithRequiredOutcomeNumberbox.Culture = Culture;
                allowNullTrueAutoPopulateFalseWithRequiredOutcomeNumberbox.Culture = Culture;
                allowNullTrueAutoPopulateTrueWithRequiredOutcomeWithDefaultValueNumberbox.Culture = Culture;
                allowNullTrueAutoPopulateFalseWithoutRequiredOutcomeNumberbox.Culture = Culture;
                nullableNumberbox.Culture = Culture;
                sendNullValueToNumberbox.Culture = Culture;
                numberboxWithAllowNull.Culture = Culture;
                numberboxWithNotAllowNull.Culture = Culture;

                // With allow null and auto populate on, the box starts at 0.00; with a default
                // value it starts at 20.00; with auto populate off it starts empty.
                FrameworkUnitTestAssertion.Assert(allowNullTrueAutoPopulateTrueWithRequiredOutcomeNumberbox.ValueAsDecimal == 0.00M, "Number box with data name 'AllowNullTrueAutoPopulateTrueWithRequiredOutcome' initial value does not matched. Expected '0.00' and actual is '" + allowNullTrueAutoPopulateTrueWithRequiredOutcomeNumberbox.Text+"'");
                FrameworkUnitTestAssertion.Assert(allowNullTrueAutoPopulateTrueWithRequiredOutcomeWithDefaultValueNumberbox.ValueAsDecimal == 20.00M, "Number box with data name 'AllowNullTrueAutoPopulateTrueWithRequiredOutcomeWithDefaultValue' initial value does not matched. Expected '20.00' and actual is '" + allowNullTrueAutoPopulateTrueWithRequiredOutcomeWithDefaultValueNumberbox.Text + "'");
                FrameworkUnitTestAssertion.Assert(allowNullTrueAutoPopulateFalseWithoutRequiredOutcomeNumberbox.Text == "", "Number box with data name 'AllowNullTrueAutoPopulateFalseWithOptionalOutcome' initial value does not matched. Expected null or empty and actual is '" + allowNullTrueAutoPopulateFalseWithoutRequiredOutcomeNumberbox.Text + "'");
                // The sender starts at 12 and the nullable box receives 12 through the flow.
                FrameworkUnitTestAssertion.Assert(sendNullValueToNumberbox.ValueAsInt == 12, "Number box with data name 'sendNullValueToNumberbox' initial value does not matched. Expected '12' and actual is '" + sendNullValueToNumberbox.Text + "'");
                FrameworkUnitTestAssertion.Assert(nullableNumberbox.ValueAsInt == 12, "Number box with data name 'nullableNumberbox' value does not matched that coming from data flow. Expected '12' and actual is '" + nullableNumberbox.Text + "'");
                
                // Writing 18 into the sender must show "18" in the nullable box.
                sendNullValueToNumberbox.ValueAsInt = 18;
                nullableNumberbox.AssertUntilTextMatch("18", "Number box with data name 'nullableNumberbox' value does not matched that coming from data flow.");
                // Control+Backspace is sent to empty the sender; the nullable box must then show
                // empty text, meaning the empty value reached it as null rather than as 0.
                sendNullValueToNumberbox.SendKey(Keys.Control + Keys.Backspace);
                nullableNumberbox.AssertUntilTextMatch("", "Number box with data name 'nullableNumberbox' value does not matched that coming from data flow.");

                // Both boxes start at 11, compared through the float literal 11.00f, which
                // converts exactly to double.
                FrameworkUnitTestAssertion.Assert(numberboxWithAllowNull.ValueAsDouble == 11.00f,"Number box with data name 'numberboxWithAllowNull' initial value does not matched. Expected '11.0' and actual is '" + numberboxWithAllowNull.Text + "'");
                FrameworkUnitTestAssertion.Assert(numberboxWithNotAllowNull.ValueAsDouble == 11.00f, "Number box with data name 'numberboxWithNotAllowNull' initial value does not matched. Expected '11.0' and actual is '" + numberboxWithNotAllowNull.Text + "'");
                
                // After the null button, the allow-null box must show empty text, while the
                // not-allow-null box must read 0.00.
                nullButton.Click();
                numberboxWithAllowNull.AssertUntilTextMatch(string.Empty, "Number box with data name 'numberboxWithAllowNull' value does not matched when set null from data flow. Expected <EmptyValue> and actual is '" + numberboxWithAllowNull.Text + "'");
                FrameworkUnitTestAssertion.Assert(numberboxWithNotAllowNull.ValueAsDouble == 0.00f, "Number box with data name 'numberboxWithNotAllowNull' value does not matched when set null from data flow. Expected '0.0' and actual is '" + numberboxWithNotAllowNull.Text + "'");
                
                // The auto populate box is emptied before the click, so both required-outcome
                // boxes are empty and both must show a must-be-specified message naming their data
                // names.
                allowNullTrueAutoPopulateTrueWithRequiredOutcomeNumberbox.Text = "";
                submitButton.Click();
                FrameworkUnitTestAssertion.Assert(allowNullTrueAutoPopulateFalseWithRequiredOutcomeNumberbox.HasValidationWithMessage("'AllowNullTrueAutoPopulateFalseWithRequiredOutcome' must be specified"), "Fail : Validation on number box appear on button click even 'Run on all outcome' proerty for validation rule set to false.");
                FrameworkUnitTestAssertion.Assert(allowNullTrueAutoPopulateTrueWithRequiredOutcomeNumberbox.HasValidationWithMessage("'AllowNullTrueAutoPopulateTrueWithRequiredOutcome' must be specified"), "Fail : Validation on number box appear on button click even 'Run on all outcome' proerty for validation rule set to false.");

                // Filling 11.00 and 15.00 satisfies both required boxes, so this click passes and
                // the form changes.
                allowNullTrueAutoPopulateTrueWithRequiredOutcomeNumberbox.ValueAsDecimal = 11.00M;
                allowNullTrueAutoPopulateFalseWithRequiredOutcomeNumberbox.ValueAsDecimal = 15.00M;
                submitButton.Click();
                page.WaitForFormSubmit();
                
                SilverLabel resultLabel = page.GetComponentByID<SilverLabel>("05957823-382c-4b24-a5d6-603e20a10565");
                // The three boxes are fetched again from the returned form by their ids.
                allowNullTrueAutoPopulateTrueWithRequiredOutcomeNumberbox = page.GetComponentByID<SilverNumberBox>("7969837b-0b5f-4f08-98ce-0c65a86b2fc4");
                allowNullTrueAutoPopulateFalseWithRequiredOutcomeNumberbox = page.GetComponentByID<SilverNumberBox>("46bb41aa-b5f5-417a-af07-b7240cb334ce");
                allowNullTrueAutoPopulateTrueWithRequiredOutcomeWithDefaultValueNumberbox = page.GetComponentByID<SilverNumberBox>("9299d8eb-f4c7-47ca-9e6c-52c2a2d8a8b0");

                // Culture is set again on the new objects.
                allowNullTrueAutoPopulateTrueWithRequiredOutcomeNumberbox.Culture = Culture;
                allowNullTrueAutoPopulateFalseWithRequiredOutcomeNumberbox.Culture = Culture;
                allowNullTrueAutoPopulateTrueWithRequiredOutcomeWithDefaultValueNumberbox.Culture = Culture;

                // 11.00 and 15.00 must be kept; the default-value box, never touched, keeps 20.00.
                FrameworkUnitTestAssertion.Assert(allowNullTrueAutoPopulateTrueWithRequiredOutcomeNumberbox.ValueAsDecimal == 11.00M, "AllowNullTrueAutoPopulateTrueWithRequiredOutcome Expected '11.00' received " + allowNullTrueAutoPopulateTrueWithRequiredOutcomeNumberbox.Text);
                FrameworkUnitTestAssertion.Assert(allowNullTrueAutoPopulateFalseWithRequiredOutcomeNumberbox.ValueAsDecimal == 15.00M, "AllowNullTrueAutoPopulateFalseWithRequiredOutcome Expected '15.00' received " + allowNullTrueAutoPopulateFalseWithRequiredOutcomeNumberbox.Text);
                FrameworkUnitTestAssertion.Assert(allowNullTrueAutoPopulateTrueWithRequiredOutcomeWithDefaultValueNumberbox.ValueAsDecimal == 20.00M, "Number box with data name 'AllowNullTrueAutoPopulateTrueWithRequiredOutcomeWithDefaultValue' value does not matched. Expected '20.00' and actual is '" + allowNullTrueAutoPopulateTrueWithRequiredOutcomeWithDefaultValueNumberbox.Text + "'");

            });
        }

        /// <summary>
        /// Checks data flows across three forms: from number boxes into currency boxes and a text
        /// box on each trigger kind, auto-run and startup flows, a counter that must rise only on
        /// real value changes, and two boxes sharing one data name.
        /// </summary>
        [Test]
        public void DataFlowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The first form holds the producers, consumers and trigger boxes; the submit
                // button leads to the second form and then to the third.
                RunFlowPage page = new RunFlowPage(driver, "0beea059-75fa-11e8-9e84-902b34b80ee3", UserId, Password);

                /**********Elements Assertion of first Form************/
                SilverNumberBox dataProducerNumberBox = page.GetComponentByID<SilverNumberBox>("235952ff-a40b-4f59-9017-618fea95dbbc");
                // Each control is checked for load right after its lookup.
                FrameworkUnitTestAssertion.Assert(dataProducerNumberBox.IsLoaded, "Fail: SilverNumberBox as 'dataProducerNumberBox' is not loaded on the form");

                SilverNumberBox dataConsumerNumberBox = page.GetComponentByID<SilverNumberBox>("2a1f6bcd-90f9-437c-a966-92bd7c7f3a4c");
                FrameworkUnitTestAssertion.Assert(dataConsumerNumberBox.IsLoaded, "Fail: SilverNumberBox as 'dataConsumerNumberBox' is not loaded on the form");

                SilverNumberBox numberBoxToTriggerDataFlow = page.GetComponentByID<SilverNumberBox>("de621508-fef2-4c9b-9752-d0a7510c3187");
                FrameworkUnitTestAssertion.Assert(numberBoxToTriggerDataFlow.IsLoaded, "Fail: SilverNumberBox as 'numberBoxToTriggerDataFlow' is not loaded on the form");

                // Currency boxes are used as consumers; they are read through IsDoubleValueMatched
                // like the number boxes.
                SilverCurrencyBox consumerCurrencyBox = page.GetComponentByID<SilverCurrencyBox>("b96eb69c-8cf5-4afb-8ae6-68f47eded2ef");
                FrameworkUnitTestAssertion.Assert(consumerCurrencyBox.IsLoaded, "Fail: SilverCurrencyBox as 'consumerCurrencyBox' is not loaded on the form");

                SilverCurrencyBox currencyBoxUpdateOnNumberBoxValueChangeEvent = page.GetComponentByID<SilverCurrencyBox>("fb600a45-fa54-45cd-bd79-7a682ab91b68");
                FrameworkUnitTestAssertion.Assert(currencyBoxUpdateOnNumberBoxValueChangeEvent.IsLoaded, "Fail: SilverCurrencyBox as 'currencyBoxUpdateOnNumberBoxValueChangeEvent' is not loaded on the form");

                SilverCurrencyBox currencyBoxUpdateOnNumberBoxStoppedTypingEvent = page.GetComponentByID<SilverCurrencyBox>("a77e148f-b7c0-417d-a299-6858ee5dca3a");
                FrameworkUnitTestAssertion.Assert(currencyBoxUpdateOnNumberBoxStoppedTypingEvent.IsLoaded, "Fail: SilverCurrencyBox as 'currencyBoxUpdateOnNumberBoxStoppedTypingEvent' is not loaded on the form");

                SilverCurrencyBox currencyBoxUpdateOnNumberBoxExitEvent = page.GetComponentByID<SilverCurrencyBox>("6977cfa9-a5bf-43f4-9727-ed98e61c6a84");
                FrameworkUnitTestAssertion.Assert(currencyBoxUpdateOnNumberBoxExitEvent.IsLoaded, "Fail: SilverCurrencyBox as 'currencyBoxUpdateOnNumberBoxExitEvent' is not loaded on the form");

                SilverCurrencyBox currencyBoxUpdateOnNumberBoxEnterEvent = page.GetComponentByID<SilverCurrencyBox>("eb050e23-8ba0-4426-9741-7c0b770a9a02");
                FrameworkUnitTestAssertion.Assert(currencyBoxUpdateOnNumberBoxEnterEvent.IsLoaded, "Fail: SilverCurrencyBox as 'currencyBoxUpdateOnNumberBoxEnterEvent' is not loaded on the form");

                // The trigger text box drives the flow that fills dataConsumerNumberBox.
                SilverTextBox ruleTriggerTextbox = page.GetComponentByID<SilverTextBox>("381a78fc-bceb-4965-9405-3de79127d25b");
                SilverNumberBox numberBoxToUpdateTextbox = page.GetComponentByID<SilverNumberBox>("91c3382a-932b-448f-a08d-25055de56a80");
                SilverTextBox textboxUpdatedByDataFlow = page.GetComponentByID<SilverTextBox>("55b9c11c-1f3f-4fac-8ff4-758be598c34a");
                SilverButton submitButton = page.GetComponentByID<SilverButton>("c75cd2a8-59a6-4393-8d0d-2c3cbb350fdb");

                // Culture is set on every number and currency box read or written on the first
                // form.
                dataProducerNumberBox.Culture = Culture;
                dataConsumerNumberBox.Culture = Culture;
                numberBoxToTriggerDataFlow.Culture = Culture;
                consumerCurrencyBox.Culture = Culture;
                currencyBoxUpdateOnNumberBoxValueChangeEvent.Culture = Culture;
                currencyBoxUpdateOnNumberBoxStoppedTypingEvent.Culture = Culture;
                currencyBoxUpdateOnNumberBoxExitEvent.Culture = Culture;
                numberBoxToUpdateTextbox.Culture = Culture;
                currencyBoxUpdateOnNumberBoxEnterEvent.Culture = Culture;

                // 115.00 in the producer must arrive as 115.00 in the consumer currency box
                // through a flow with RunOnValueChange on its input.
                dataProducerNumberBox.ValueAsDecimal = 115.00M;
                FrameworkUnitTestAssertion.Assert(consumerCurrencyBox.IsDoubleValueMatched(115.00), "Currency box value does not matched by updating in numberbox (RunOnValueChange in dataflow input). Expected is '115.00' but getting '" + consumerCurrencyBox.ValueAsDouble + "'.");

                // Typing "Decisions" must fill the consumer number box with 123456789.12.
                ruleTriggerTextbox.Text = "Decisions";
                FrameworkUnitTestAssertion.Assert(dataConsumerNumberBox.IsDecimalValueMatched(123456789.12M), "Numberbox value does not matched after triggering data flow on value change of textbox. Expected is '123456789.12', but getting '" + dataConsumerNumberBox.ValueAsDecimal + "'.");

                // Focus alone fires the Enter flow, which fills its currency box with
                // 1231656615.32.
                numberBoxToTriggerDataFlow.SetFocus();
                FrameworkUnitTestAssertion.Assert(currencyBoxUpdateOnNumberBoxEnterEvent.IsDoubleValueMatched(1231656615.32), "Currencybox value does not matched after triggering dataflow on 'Enter' event of numberbox. Expected is '1231656615.32' but getting '" + currencyBoxUpdateOnNumberBoxEnterEvent.ValueAsDouble + "'.");
                // The trigger box still holds its initial 123.00, and the value-change currency
                // box still reads 0.00, because focusing has changed no value yet.
                FrameworkUnitTestAssertion.Assert(numberBoxToTriggerDataFlow.IsDoubleValueMatched(123.00), "Fail: numberBoxToTriggerDataFlow not have initial value, expected:'123.00' Getting:'" + numberBoxToTriggerDataFlow.ValueAsDecimal + "'");
                FrameworkUnitTestAssertion.Assert(currencyBoxUpdateOnNumberBoxValueChangeEvent.IsDoubleValueMatched(0.00), "Fail:Expected value for currencyBoxUpdateOnNumberBoxValueChangeEvent as '0.00', but Getting:'" + currencyBoxUpdateOnNumberBoxValueChangeEvent.ValueAsDecimal + "'");

                // Writing 152.456 fires both the value-change and stopped-typing flows; both
                // currency boxes must now read 1231656615.32.
                numberBoxToTriggerDataFlow.ValueAsDecimal = 152.456M;
                FrameworkUnitTestAssertion.Assert(currencyBoxUpdateOnNumberBoxValueChangeEvent.IsDoubleValueMatched(1231656615.32), "Currencybox value does not matched after triggering dataflow on value changed of numberbox. Expected is '1231656615.32' but getting '" + currencyBoxUpdateOnNumberBoxValueChangeEvent.ValueAsDouble + "'");
                FrameworkUnitTestAssertion.Assert(currencyBoxUpdateOnNumberBoxStoppedTypingEvent.IsDoubleValueMatched(1231656615.32), "Currencybox value does not matched after triggering dataflow on stopped typing of numberbox. Expected is '1231656615.32' but getting '" + currencyBoxUpdateOnNumberBoxStoppedTypingEvent.ValueAsDouble + "'.");

                // Tabout fires the Exit flow, which fills its own currency box with the same
                // value.
                numberBoxToTriggerDataFlow.Tabout();
                FrameworkUnitTestAssertion.Assert(currencyBoxUpdateOnNumberBoxExitEvent.IsDoubleValueMatched(1231656615.32), "Currencybox value does not matched after triggering dataflow on exit of numberbox. Expected is '1231656615.32' but getting '" + currencyBoxUpdateOnNumberBoxExitEvent.ValueAsDouble + "'.");

                // The value plus Tabout sends the result to the text box, which must show
                // "1231656615.32" with no group separators.
                numberBoxToUpdateTextbox.ValueAsDecimal = 123.43M;
                numberBoxToUpdateTextbox.Tabout();
                textboxUpdatedByDataFlow.AssertUntilTextMatch("1231656615.32", "Value does not update on textbox via data flow.");

                // Submitting moves to the second form.
                submitButton.Click();
                page.WaitForFormSubmit();

                /**********Elements Assertion of second Form************/
                SilverNumberBox numberBoxToBeUpdatedWithTriggerEventRunAtStartUp = page.GetComponentByID<SilverNumberBox>("3ad9ba11-332d-4a7a-b7be-cbbcfda64c58");
                // The second form holds boxes filled by a startup flow, an auto-run flow and form
                // input data, plus a box whose value changes are counted by a spinner.
                FrameworkUnitTestAssertion.Assert(numberBoxToBeUpdatedWithTriggerEventRunAtStartUp.IsLoaded, "Fail: SilverNumberBox as 'numberBoxUpdateWithTriggerEventRunAtStartUp' is not loaded on the form");

                SilverNumberBox numberBoxToBeUpdatedWithTriggerEventAutoRun = page.GetComponentByID<SilverNumberBox>("b8a8063b-7252-4602-be0c-6fa0d0290eca");
                FrameworkUnitTestAssertion.Assert(numberBoxToBeUpdatedWithTriggerEventAutoRun.IsLoaded, "Fail: SilverNumberBox as 'numberBoxUpdateWithTriggerEventAutoRun' is not loaded on the form");

                SilverNumberBox numberBoxToBeUpdatedWithFormInputData = page.GetComponentByID<SilverNumberBox>("46aabc63-f2ba-404f-8b69-509b880a08e7");
                FrameworkUnitTestAssertion.Assert(numberBoxToBeUpdatedWithFormInputData.IsLoaded, "Fail: SilverNumberBox as 'numberBoxUpdateWithFormInputData' is not loaded on the form");

                SilverNumberBox generateValueChangedCounterNULB01 = page.GetComponentByID<SilverNumberBox>("3489d978-3315-45df-9d3e-1b3daff4616d");
                FrameworkUnitTestAssertion.Assert(generateValueChangedCounterNULB01.IsLoaded, "Fail: SilverNumberBox as 'valueChangeByDataFlow' is not loaded on the form");

                SilverNumberSpinner numberOfTimesDataFlowRunCounter = page.GetComponentByID<SilverNumberSpinner>("133ea52e-0073-4115-9c12-371517c728b0");
                FrameworkUnitTestAssertion.Assert(numberOfTimesDataFlowRunCounter.IsLoaded, "Fail: SilverNumberSpinner as 'valueChangeCounter' is not loaded on the form");

                // The submit button is fetched again by the same id on the second form.
                submitButton = page.GetComponentByID<SilverButton>("c75cd2a8-59a6-4393-8d0d-2c3cbb350fdb");

                // Culture is set on the four number boxes of the second form; the spinner is read
                // only through its text.
                numberBoxToBeUpdatedWithTriggerEventRunAtStartUp.Culture = Culture;
                numberBoxToBeUpdatedWithTriggerEventAutoRun.Culture = Culture;
                numberBoxToBeUpdatedWithFormInputData.Culture = Culture;
                generateValueChangedCounterNULB01.Culture = Culture;

                // The form-input box must hold 123456 and the startup box 1231656615.32 as soon as
                // the form opens.
                FrameworkUnitTestAssertion.Assert(numberBoxToBeUpdatedWithFormInputData.ValueAsInt == 123456, "NumberBox value which update by data flow which has input source as 'Form Input Data'and run at startup does not matched. Expected is '123456' and actual is '" + numberBoxToBeUpdatedWithFormInputData.ValueAsInt + "'");
                FrameworkUnitTestAssertion.Assert(numberBoxToBeUpdatedWithTriggerEventRunAtStartUp.ValueAsDecimal == 1231656615.32M, "NumberBox which value update at startup does not matched. Expected is '1,231,656,615.32' and actual is '" + numberBoxToBeUpdatedWithTriggerEventRunAtStartUp.ValueAsDecimal + "'");
                // The auto-run box gets a 6-second window because its flow writes the value on its
                // own schedule rather than in response to an action in the test.
                FrameworkUnitTestAssertion.Assert(numberBoxToBeUpdatedWithTriggerEventAutoRun.IsDecimalValueMatched(1231656615.32M, TimeSpan.FromSeconds(6)), "NumberBox value which update by auto run data flow at 5sec does not matched. Expected is '1231656615.32' but getting '" + numberBoxToBeUpdatedWithTriggerEventAutoRun.ValueAsDecimal + "'");

                // Writing 0.0 into the auto-run box must be overwritten by the flow within 6
                // seconds, back to 1231656615.32.
                numberBoxToBeUpdatedWithTriggerEventAutoRun.ValueAsDecimal = 0.0M;
                FrameworkUnitTestAssertion.Assert(numberBoxToBeUpdatedWithTriggerEventAutoRun.IsDecimalValueMatched(1231656615.32M, TimeSpan.FromSeconds(6)), "NumberBox value which update by auto run data flow does not matched. Expected is '1231656615.32' but getting '" + numberBoxToBeUpdatedWithTriggerEventAutoRun.ValueAsDecimal + "'");

                /********Value change counter must only increase when the value really changes**********/
                FrameworkUnitTestAssertion.Assert(generateValueChangedCounterNULB01.ValueAsInt == 1231656615, "Fail: Number box [NB-01] does not have expected value");
                // The counter reads "1" after the flow set the box's first value.
                numberOfTimesDataFlowRunCounter.AssertUntilTextMatch("1", "Fail: Number spinner to count how many times value change event triggered on [NB-01] doses not have expected number of count, Expected: 1, Actual: " + numberOfTimesDataFlowRunCounter.ValueAsInt, TimeSpan.FromSeconds(2));

                // Writing the value the box already holds must leave the counter at "1", since
                // nothing really changed.
                generateValueChangedCounterNULB01.ValueAsInt = 1231656615;
                FrameworkUnitTestAssertion.Assert(generateValueChangedCounterNULB01.ValueAsInt == 1231656615, "Fail: Number box [NB-01] does not have expected value");
                numberOfTimesDataFlowRunCounter.AssertUntilTextMatch("1", "Fail: Number spinner to count how many times value change event triggered on [NB-01] doses not have expected number of count, Expected: 1, Actual: " + numberOfTimesDataFlowRunCounter.ValueAsInt, TimeSpan.FromSeconds(2));

                // Writing a new value, 1231, must raise the counter to "2": one count per real
                // change.
                generateValueChangedCounterNULB01.ValueAsInt = 1231;
                FrameworkUnitTestAssertion.Assert(generateValueChangedCounterNULB01.ValueAsInt == 1231, "Fail: Number box [NB-01] does not have expected value");
                numberOfTimesDataFlowRunCounter.AssertUntilTextMatch("2", "Fail: Number spinner to count how many times value change event triggered on [NB-01] doses not have expected number of count, Expected: 2, Actual: " + numberOfTimesDataFlowRunCounter.ValueAsInt, TimeSpan.FromSeconds(2));

                // Submitting moves to the third form.
                submitButton.Click();
                page.WaitForFormSubmit();

                // Boxes one and two share an input data name; box three is fed by a flow triggered
                // by their value change.
                SilverNumberBox numberBoxOne = page.GetComponentByID<SilverNumberBox>("5e95b9e7-dd45-4d23-b9a6-e92774a01b85");
                SilverNumberBox numberBoxTwo = page.GetComponentByID<SilverNumberBox>("340ebb41-a3e7-4a82-b5eb-8a638965d524");
                SilverNumberBox numberBoxThree = page.GetComponentByID<SilverNumberBox>("3117b96a-0c6a-4a5a-ac02-d1837a1dbe2e");

                // Culture is set on the three boxes before their values are read.
                numberBoxOne.Culture = Culture;
                numberBoxTwo.Culture = Culture;
                numberBoxThree.Culture = Culture;

                FrameworkUnitTestAssertion.Assert(numberBoxOne.IsLoaded, "Fail: On Form 3: First NumberBox is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(numberBoxTwo.IsLoaded, "Fail: On Form 3: Second NumberBox is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(numberBoxThree.IsLoaded, "Fail: On Form 3: Third NumberBox is not loaded on form load");

                // Both shared-name boxes must hold 55 on load, and must equal each other.
                FrameworkUnitTestAssertion.Assert(numberBoxOne.ValueAsInt == 55 && numberBoxOne.ValueAsInt == numberBoxTwo.ValueAsInt, "Fail: On Form 3: Value on both NumberBox 1 and 2 does not match, when both control has same data name. Expected constant value: 'Hello', value On First NumberBox:'" + numberBoxOne.ValueAsInt + "' and Value On Second NumberBox:" + numberBoxTwo.ValueAsInt + ".");

                // Box three must read 0 on load, before any change has triggered its flow.
                FrameworkUnitTestAssertion.Assert(numberBoxThree.ValueAsInt == 0, "Fail: On Form 3: NumberBox 3 is expected to be empty on form load, but it has value '" + numberBoxThree.ValueAsInt + "'.");

                // Writing 44 into box one must update box two, which shares its data name, and box
                // three, which is fed by the flow.
                numberBoxOne.ValueAsInt = 44;
                FrameworkUnitTestAssertion.Assert(numberBoxTwo.IsIntValueMatched(44), "Fail: On Form 3: NumberBox 2 does not get updated when changing value on the NumberBox 1 when both have same input data name. Expected value: '44' but received: '" + numberBoxTwo.ValueAsInt + "'.");
                FrameworkUnitTestAssertion.Assert(numberBoxThree.IsIntValueMatched(44), "Fail: On Form 3: NumberBox 3 does not get updated value via data flow, which gets trigger via NumberBox 1 and 2 value change event where NumberBox 1 and 2 have same input data name. Expected value: '44' but received: '" + numberBoxThree.ValueAsInt + "'.");
            });
        }

        /// <summary>
        /// Checks that a number box and a currency box stay empty when a flow passes null to an
        /// input that can be null, with allow null on and auto populate off.
        /// </summary>
        [Test]
        public void FlowWithInputCanBeNullTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This flow is opened without credentials, unlike every other RunFlowPage call in
                // this fixture.
                RunFlowPage page = new RunFlowPage(driver, "94dd59e2-5c68-11ea-9edd-902b34b80ee3");

                // Waits for the portal spinner before looking up controls.
                page.WaitForPortalSpinner();

                SilverNumberBox numberboxToUpdateViaDataFlow = page.GetComponentByID<SilverNumberBox>("4431c1e9-a4d9-4e31-8f80-511950cca636");
                SilverCurrencyBox currencyBoxToUpdateViaDataFlow = page.GetComponentByID<SilverCurrencyBox>("436a3c9a-f631-46b8-9959-9e855f3d5b2e");

                // Culture is set on both boxes before their text is read.
                numberboxToUpdateViaDataFlow.Culture = Culture;
                currencyBoxToUpdateViaDataFlow.Culture = Culture;

                FrameworkUnitTestAssertion.Assert(numberboxToUpdateViaDataFlow.IsLoaded, "Number box is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(currencyBoxToUpdateViaDataFlow.IsLoaded, "Currency box is not loaded on the form");

                // Empty text means null was shown as nothing, not as 0 or 0.00.
                numberboxToUpdateViaDataFlow.AssertUntilTextMatch(string.Empty, "Number box value is not null, when its 'Allow Null' is True, 'Auto Populate' is false and passed Null to its input.");
                currencyBoxToUpdateViaDataFlow.AssertUntilTextMatch(string.Empty, "Currency box value is not null, when its 'Allow Null' is True, 'Auto Populate' is false and passed Null to its input.");
            });
        }
    }
}
