/*
 * Drives a number box form control in a live browser through NUnit tests built on Selenium. Each
 * test opens one flow run with RunFlowPage inside WebTestRunner.RunTest, waits for the portal
 * spinner, looks up controls by their IDs and asserts that each is loaded. It then copies Culture
 * onto every number box wrapper, types values, moves focus and checks what the page shows. Tests
 * that span several forms call WaitForFormSubmit after each submit and look up controls again,
 * because wrappers taken from one form are not reused on the next. The tests share no fields; only
 * the three virtual properties are common to them.
 */
using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    /// <summary>
    /// Every test builds its own RunFlowPage and its own control wrappers, so one test's state does
    /// not carry into another through this class. The category attribute groups the fixture with
    /// the other simple form control tests, and NUnit's TestFixture attribute marks the class for
    /// discovery.
    /// </summary>
    [FrameworkUnitTestCategory("Simple Form Controls")]
    [TestFixture]
    public class NumberBoxCompositeControlTest : BaseUnitTest
    {

        /// <summary>
        /// This culture name is copied onto each number box wrapper before any ValueAs read or
        /// write on it. The messages below are written for "en-US" output, for example
        /// '2,147,483,647.00' with comma group separators. The property is virtual, so a derived
        /// fixture can override it and run every test under another culture.
        /// </summary>
        public virtual string Culture { get => "en-US"; }
        /// <summary>
        /// These credentials go to RunFlowPage only in the tests that open their flow with a login:
        /// BasicTest, MinMaxValueTest, BadInputTest, VisibilityRuleTest and OtherPropertyTest. The
        /// other tests start their flows without them. Both properties are virtual, so a derived
        /// fixture can supply another account.
        /// </summary>
        public virtual string UserId { get => "admin@sample.example"; }
        public virtual string Password { get => "<password>"; }

        /// <summary>
        /// Covers load defaults, rounding of typed values to the type each box holds, carrying
        /// values to a second form after submit, and mapping between int and decimal boxes.
        /// Rounding is checked on the first form. The carried and cross-mapped values are checked
        /// on the form that appears after the submit click.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // All browser work runs inside the lambda, which receives the Selenium driver from
            // WebTestRunner.RunTest. Every test in the fixture follows this same shape, so a new
            // test should keep its page and control work inside such a lambda.
            WebTestRunner.RunTest(driver =>
            {
                // Starts the flow named by this ID under the fixture's login. BadInputTest opens
                // the same flow and reuses the same control IDs, so changing the flow affects both
                // tests.
                var runFlowPage = new RunFlowPage(driver, "947d7898-3b14-11eb-9cfd-902b34b3f4ae", userId: UserId, password: Password);
                // Waiting for the spinner comes before the first GetComponentByID call, so the
                // lookups below run once the form has loaded rather than while the portal is still
                // busy.
                runFlowPage.WaitForPortalSpinner();

                // The type argument chooses the wrapper class. NumberBoxCompositeControl gives the
                // ValueAsInt, ValueAsDecimal and ValueAsDouble accessors used below;
                // ButtonCompositeControl gives Click.
                var intNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("7d8989f7-d496-4668-8540-2f8be2a0a4c1");
                var decimalNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("35fec468-89aa-447d-82ac-cfb6cf3f52ab");
                var doubleNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("7b0ad16e-628b-49fd-bd68-8a30060926fc");
                var submitButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("c0c87c2f-385c-4b29-853a-73f1d51a2231");
                // These two boxes take input of the other numeric type. The int-typed one is fed a
                // decimal and the two-decimal one is fed three fraction digits, so the display
                // must round what is typed.
                var intBoxButMappedWithDecimalBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("591fc450-0d7e-4d38-a4f0-3ace8af1f786");
                var decimalBoxButMappedWithIntBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("3981ccee-9805-4e18-9e8b-7712633dd9a4");

                // Every wrapper's IsLoaded is asserted before any interaction. A missing control
                // then fails with its own name instead of failing later on a value read or a
                // click.
                FrameworkUnitTestAssertion.Assert(intNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl as 'intNumberBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(decimalNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl as 'decimalNumberBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(doubleNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl as 'doubleNumberBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: ButtonCompositeControl is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(intBoxButMappedWithDecimalBox.IsLoaded, "Fail: NumberBoxCompositeControl as 'intBoxButMappedWithDecimalBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(decimalBoxButMappedWithIntBox.IsLoaded, "Fail: NumberBoxCompositeControl as 'decimalBoxButMappedWithIntBox' is not loaded on the form");

                // Culture is set after the loaded checks and before the first ValueAs read, so
                // every read and write below goes through the fixture's Culture.
                intNumberBox.Culture = Culture;
                decimalNumberBox.Culture = Culture;
                doubleNumberBox.Culture = Culture;
                intBoxButMappedWithDecimalBox.Culture = Culture;
                decimalBoxButMappedWithIntBox.Culture = Culture;

                // On load the boxes must show zero in their own format: 0 for int, 0.00 for
                // decimal and double. Text is appended to each message so a failure shows the raw
                // display, not a parsed number.
                FrameworkUnitTestAssertion.Assert(intNumberBox.ValueAsInt == 0, "IntNumberBox value does not match on form load. Expected 0 received " + intNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(decimalNumberBox.ValueAsDecimal == 0.00m, "DecimalNumberBox value does not match on form load. Expected 0.00 received " + decimalNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(doubleNumberBox.ValueAsDouble == 0.00, "DoubleNumberBox value does not match on form load. Expected 0.00 received " + doubleNumberBox.Text);

                // Tabout moves focus off the box so the value is committed and redisplayed. Only
                // after that can the rounded 6 be read. Worked example: 5.89 has a fraction of
                // .89, which is at least .5, so the int box rounds it up to 6.
                intBoxButMappedWithDecimalBox.ValueAsDecimal = 5.89m;
                intBoxButMappedWithDecimalBox.Tabout();
                // Worked example: 5.789 in a box that shows two decimals rounds on the third
                // digit, 9, so .789 becomes .79 and the box reads 5.79.
                decimalBoxButMappedWithIntBox.ValueAsDecimal = 5.789m;
                decimalBoxButMappedWithIntBox.Tabout();

                // No Tabout follows these writes. The three values are next read only on the
                // second form, after the submit click, where they must appear unchanged as 80,
                // 9.99 and 87.33.
                intNumberBox.ValueAsInt = 80;
                decimalNumberBox.ValueAsDecimal = 9.99m;
                doubleNumberBox.ValueAsDouble = 87.33;

                // The expected 6 is 5.89 rounded to a whole number. The message quotes Text so a
                // failure shows how the box actually displayed the rounded value.
                FrameworkUnitTestAssertion.Assert(intBoxButMappedWithDecimalBox.IsIntValueMatched(6), "Fail: Round off not working when providing decimal value on the control which takes input as Int. " +
                                                                                                      "Value provided: '5.89', Expected value: '6' but Actual Value: '" + intBoxButMappedWithDecimalBox.Text + "'.");
                // The expected 5.79 is the typed 5.789 cut to two decimals with the last digit
                // rounded up.
                FrameworkUnitTestAssertion.Assert(decimalBoxButMappedWithIntBox.IsDecimalValueMatched(5.79m), "Fail: Round off not working when providing decimal value on the control which takes input as decimal. " +
                                                                                                              "Value provided: '5.79', Expected value: '5.79' but Actual Value: '" + decimalBoxButMappedWithIntBox.Text + "'."); 

                // Every lookup after the submit targets the second form, so the lookups must stay
                // below WaitForFormSubmit.
                submitButton.Click();
                runFlowPage.WaitForFormSubmit(); // 2nd form completion is required to make data items avaialble to form for displaying

                // Cross-mapped boxes on the second form. Both checks further down expect a 6,
                // which matches the first form either way. The int box showed 6, and the decimal
                // box's 5.79 rounded to a whole number is also 6. A 6 shown in a decimal box reads
                // 6.00.
                var isDecimalButMappedWithInt = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("1a797916-8514-44fe-bfc1-21bd46e7a034");
                FrameworkUnitTestAssertion.Assert(isDecimalButMappedWithInt.IsLoaded, "Fail: NumberBoxCompositeControl as 'isDecimalButMappedWithInt' is not loaded on the 2nd form");
                var isIntButMappedWithDecimal = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("74f741e7-654a-4253-90af-631ef2b702d4");
                FrameworkUnitTestAssertion.Assert(isIntButMappedWithDecimal.IsLoaded, "Fail: NumberBoxCompositeControl as 'isIntButMappedWithDecimal' is not loaded on the 2nd form");

                // The second form's boxes must hold the values typed on the first form before the
                // submit click, one per numeric type.
                var intNumberBoxAfterSubmit = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("c6946cf8-67e2-4e3e-84db-3ca397f374e8");
                FrameworkUnitTestAssertion.Assert(intNumberBoxAfterSubmit.IsLoaded, "Fail: NumberBoxCompositeControl as 'intNumberBoxAfterSubmit' is not loaded on the 2nd form");
                var decimalNumberBoxAfterSubmit = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("cd1c5322-7cc3-4b6a-a480-1deed631de0f");
                FrameworkUnitTestAssertion.Assert(decimalNumberBoxAfterSubmit.IsLoaded, "Fail: NumberBoxCompositeControl as 'decimalNumberBoxAfterSubmit' is not loaded on the 2nd form");
                // This lookup uses the same ID as doubleNumberBox on the first form. The wrapper
                // is still fetched again here, after the form submit, instead of reusing the
                // earlier object.
                var doubleNumberBoxAfterSubmit = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("7b0ad16e-628b-49fd-bd68-8a30060926fc");
                FrameworkUnitTestAssertion.Assert(doubleNumberBoxAfterSubmit.IsLoaded, "Fail: NumberBoxCompositeControl as 'doubleNumberBoxAfterSubmit' is not loaded on the 2nd form");

                // These wrappers are new objects created after the submit, so each one needs
                // Culture set again before its value is read.
                intNumberBoxAfterSubmit.Culture = Culture;
                decimalNumberBoxAfterSubmit.Culture = Culture;
                doubleNumberBoxAfterSubmit.Culture = Culture;
                isDecimalButMappedWithInt.Culture = Culture;
                isIntButMappedWithDecimal.Culture = Culture;

                // The comparisons are exact, ==, not tolerance based. The double check therefore
                // depends on the display parsing back to exactly 87.33.
                FrameworkUnitTestAssertion.Assert(intNumberBoxAfterSubmit.ValueAsInt == 80, "NumberBoxCompositeControl as IntNumberBoxAfterSubmit value does not match on mapping form. Expected 80 received " + intNumberBoxAfterSubmit.Text);
                FrameworkUnitTestAssertion.Assert(decimalNumberBoxAfterSubmit.ValueAsDecimal == 9.99m, "NumberBoxCompositeControl as DecimalNumberBoxAfterSubmit value does not match on mapping form. Expected 9.99 received " + decimalNumberBoxAfterSubmit.Text);
                FrameworkUnitTestAssertion.Assert(doubleNumberBoxAfterSubmit.ValueAsDouble == 87.33, "NumberBoxCompositeControl as DoubleNumberBoxAfterSubmit value does not match on mapping form. Expected 87.33 received " + doubleNumberBoxAfterSubmit.Text);

                // The int value arrives in the decimal-typed box and must show with two decimals
                // as 6.00. The converse check expects a plain whole 6.
                FrameworkUnitTestAssertion.Assert(isDecimalButMappedWithInt.ValueAsDecimal == 6.00m, "Fail: Value does not match when mapping between int type control to decimal type control. Expected value: '6.00' but Actual Value: '" + isDecimalButMappedWithInt.Text + "'.");
                FrameworkUnitTestAssertion.Assert(isIntButMappedWithDecimal.ValueAsInt == 6, "Fail: Value does not match when mapping between decimal type control to int type control. Expected value: '6' but Actual Value: '" + isIntButMappedWithDecimal.Text + "'.");
            });
        }

        /// <summary>
        /// Each of four number boxes carries a key trigger bound to one letter. AppendText sends
        /// that letter to the box, and every effect is observed on the single text box. The checks
        /// run in a fixed order because the data flow step writes the text box value and the focus
        /// step moves focus onto it.
        /// </summary>
        [Test]
        public void KeyTriggerTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This flow is opened without the fixture's credentials.
                var runFlowPage = new RunFlowPage(driver, "a48778e2-3b23-11eb-9cfd-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();

                // Each box is asserted loaded right after its lookup, so a missing control stops
                // the test before the next lookup.
                var numberBoxWithKeyTriggerValidationRule = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("d656e691-a96d-4f8a-9732-08c2a2237ae4");
                FrameworkUnitTestAssertion.Assert(numberBoxWithKeyTriggerValidationRule.IsLoaded, "Fail: NumberBoxCompositeControl which triggers validation rule via key is not loaded on the form");
                var numberBoxWithKeyTriggerDF = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("a394c8fe-08cb-4722-a373-7bbdd2b48392");
                FrameworkUnitTestAssertion.Assert(numberBoxWithKeyTriggerDF.IsLoaded, "Fail: NumberBoxCompositeControl which triggers data flow via key is not loaded on the form");
                var numberBoxKeyTriggerActionControl = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("077c5ddb-f803-4bda-ada4-8c048a63bb69");
                FrameworkUnitTestAssertion.Assert(numberBoxKeyTriggerActionControl.IsLoaded, "Fail: NumberBoxCompositeControl which triggers action control via key is not loaded on the form");
                var numberBoxKeyTriggerSetFocus = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("b1c5228f-7e81-48ac-9d9c-58bb885c9f49");
                FrameworkUnitTestAssertion.Assert(numberBoxKeyTriggerSetFocus.IsLoaded, "Fail: NumberBoxCompositeControl which sets focus on control via key is not loaded on the form");
                var textBox = runFlowPage.GetComponentByID<TextBoxCompositeControl>("b5fa4dd7-ee98-4db4-912e-25079a8a7fcf");
                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: TextBox is not loaded on the form");
                var trackControl = runFlowPage.GetComponentByID<ButtonCompositeControl>("c0c87c2f-385c-4b29-853a-73f1d51a2231");
                FrameworkUnitTestAssertion.Assert(trackControl.IsLoaded, "Fail: SilverButton as 'Button' is not loaded on the form");

                // Culture is set only on the four number boxes. The text box wrapper is read and
                // written as plain text.
                numberBoxWithKeyTriggerValidationRule.Culture = Culture;
                numberBoxWithKeyTriggerDF.Culture = Culture;
                numberBoxKeyTriggerActionControl.Culture = Culture;
                numberBoxKeyTriggerSetFocus.Culture = Culture;

                // The 'V' key runs a validation rule. The text box must then show the message
                // within the 10 second wait passed to HasValidationWithMessage.
                numberBoxWithKeyTriggerValidationRule.AppendText("V");
                FrameworkUnitTestAssertion.Assert(textBox.HasValidationWithMessage("Value Should Be Admin", TimeSpan.FromSeconds(10)), "Fail: Key Trigger as Run Validation does not get trigger when focusing on control and pressing 'V' key");

                // The 'D' key runs a data flow that writes "admin" into the text box.
                // AssertUntilTextMatch keeps checking up to its limit of 10 rather than reading
                // the text once.
                numberBoxWithKeyTriggerDF.AppendText("D");
                textBox.AssertUntilTextMatch("admin", 10, "Key Trigger as Run Data Flow does not get trigger data flow when focusing on control and pressing 'D' key");

                // The 'F' key moves focus to the text box. IsActiveWithWait allows for the move
                // not being immediate after the key is sent.
                numberBoxKeyTriggerSetFocus.AppendText("F");
                FrameworkUnitTestAssertion.Assert(textBox.IsActiveWithWait(), "Fail: Key Trigger as GoToControl does not work. TextBox does not have focus.");

                // The text box is given "Hello", replacing the "admin" written by the data flow,
                // so the action triggered by 'A' again has a value that fails the rule's "Value
                // Should Be Admin" check.
                textBox.Text = "Hello";
                // Focus is on the text box at this point, after the 'F' trigger and the typing. It
                // is put back on the action box first, so the 'A' key reaches that box's trigger.
                numberBoxKeyTriggerActionControl.SetFocus();
                numberBoxKeyTriggerActionControl.AppendText("A");
                FrameworkUnitTestAssertion.Assert(textBox.HasValidationWithMessage("Value Should Be Admin", TimeSpan.FromSeconds(10)), "Fail: Key Trigger as Trigger Action does not get trigger when focusing on control and pressing 'A' key");
            });
        }

        /// <summary>
        /// Walks through four forms in turn. On each, one number box event (value change, stopped
        /// typing, focus, exit) should fire an outcome rule that submits the form on its own.
        /// Reaching a form that has the button with the fixed ID is taken as proof the rule fired.
        /// Clicking that button and waiting leads to the form holding the next event's box.
        /// </summary>
        [Test]
        public void OutcomeRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This flow is opened without the fixture's credentials.
                var runFlowPage = new RunFlowPage(driver, "8ad9a551-3b25-11eb-9cfd-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();

                var numberBoxWithValueChangeEvent = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("6300271d-716b-4459-af23-9b068c1f786d");
                FrameworkUnitTestAssertion.Assert(numberBoxWithValueChangeEvent.IsLoaded, "Fail: NumberBoxCompositeControl as 'numberBoxWithValueChangeEvent' is not loaded on the form");

                numberBoxWithValueChangeEvent.Culture = Culture;
                // Writing 5 changes the box value, which fires the value change event. No click is
                // made, so the WaitForFormSubmit that follows waits for the submit caused by the
                // outcome rule.
                numberBoxWithValueChangeEvent.ValueAsInt = 5;
                runFlowPage.WaitForFormSubmit();

                // The button is fetched again after each submit instead of reusing the earlier
                // wrapper, because each lookup must run against the form that is now current.
                var validationResult = runFlowPage.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(validationResult.IsLoaded, "Fail: ButtonCompositeControl as 'backButton' is not loaded on the form. Outcome rule does not get trigger on Value Change event of number box");

                // Clicking the result button and waiting for its submit leads to the form with the
                // next event's number box. The following lookup must therefore come after this
                // wait.
                validationResult.Click();
                runFlowPage.WaitForFormSubmit();

                var numberBoxWithStoppedTypingEvent = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("f86b85f0-1769-47d9-905d-9b71317c0135");
                FrameworkUnitTestAssertion.Assert(numberBoxWithStoppedTypingEvent.IsLoaded, "Fail: NumberBoxCompositeControl as 'numberBoxWithStoppedTypingEvent' is not loaded on the form");
                numberBoxWithStoppedTypingEvent.Culture = Culture;
                // The value is set with no Tabout. The stopped typing event, not an exit, has to
                // be what submits the form.
                numberBoxWithStoppedTypingEvent.ValueAsInt = 5;
                runFlowPage.WaitForFormSubmit();
                validationResult = runFlowPage.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(validationResult.IsLoaded, "Fail: ButtonCompositeControl as 'backButton' is not loaded on the form. Outcome rule does not get trigger on stopped typing event of number box");

                validationResult.Click();
                runFlowPage.WaitForFormSubmit();

                var numberBoxWithFocusEvent = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("acd10209-1cb7-442e-9e4b-5b1c1eb15bff");
                FrameworkUnitTestAssertion.Assert(numberBoxWithFocusEvent.IsLoaded, "Fail: NumberBoxCompositeControl as 'numberBoxWithFocusEvent' is not loaded on the form");
                numberBoxWithFocusEvent.Culture = Culture;
                // Focusing the box is the only action here, so a submit can only come from the
                // focus event's outcome rule.
                numberBoxWithFocusEvent.SetFocus();
                runFlowPage.WaitForFormSubmit();
                validationResult = runFlowPage.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(validationResult.IsLoaded, "Fail: ButtonCompositeControl as 'backButton' is not loaded on the form. Outcome rule does not get trigger on focus event of number box");

                validationResult.Click();
                runFlowPage.WaitForFormSubmit();


                var numberBoxWithExitEvent = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("551aaa26-6988-49ea-8e8a-ba3f7c2a929a");
                FrameworkUnitTestAssertion.Assert(numberBoxWithExitEvent.IsLoaded, "Fail: NumberBoxCompositeControl as 'numberBoxWithExitEvent' is not loaded on the form");
                numberBoxWithExitEvent.Culture = Culture;
                // For the exit event the value alone is not enough. Tabout leaves the box, and
                // that exit is what fires the rule.
                numberBoxWithExitEvent.ValueAsInt = 5;
                numberBoxWithExitEvent.Tabout();
                runFlowPage.WaitForFormSubmit();
                validationResult = runFlowPage.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(validationResult.IsLoaded, "Fail: SilverButton as 'backButton' is not loaded on the form. Outcome rule does not get trigger on Exit event of number box");
            });
        }

        /// <summary>
        /// Source boxes each run a data flow on a different event and write into receiving boxes.
        /// Two more boxes share one data name and must mirror each other. All the data flow results
        /// land in one shared receiver, numberBoxReceivingValueFromDFViaAll. Each step overwrites
        /// it, so the expected values depend on the steps staying in this order.
        /// </summary>
        [Test]
        public void DataFlowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The flow opens without credentials, and the spinner wait comes before the first
                // control lookup.
                var runFlowPage = new RunFlowPage(driver, "b75cf7e8-3cb6-11eb-9cfd-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();
                var numberBoxTriggeringDFOnAutoRun = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("ccb7ab4f-ee74-42ea-9a9d-40132236d709");
                FrameworkUnitTestAssertion.Assert(numberBoxTriggeringDFOnAutoRun.IsLoaded, "Fail: NumberBoxCompositeControl as 'TriggerDFOnAutoRun' is not loaded on the form");
                var numberBoxTriggeringDFOnstartup = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("825f7188-caa9-47d0-a1a9-6afb5cd5caa9");
                FrameworkUnitTestAssertion.Assert(numberBoxTriggeringDFOnstartup.IsLoaded, "Fail: NumberBoxCompositeControl as 'TriggerDFOnStartup' is not loaded on the form");
                var numberBoxTriggeringDFOnFocus = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("a7c5dc71-8483-4f06-bc21-82b426343708");
                FrameworkUnitTestAssertion.Assert(numberBoxTriggeringDFOnFocus.IsLoaded, "Fail: NumberBoxCompositeControl as 'TriggerDFOnFocus' is not loaded on the form");
                var numberBoxTriggeringDFOnExit = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("7f7be064-ef90-400d-98e1-27718995b90c");
                FrameworkUnitTestAssertion.Assert(numberBoxTriggeringDFOnExit.IsLoaded, "Fail: NumberBoxCompositeControl as 'TriggerDFOnExit' is not loaded on the form");
                var numberBoxTriggeringDFOnValueChange = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("ce0666c8-7655-4076-b7ba-dbc11fd89153");
                FrameworkUnitTestAssertion.Assert(numberBoxTriggeringDFOnValueChange.IsLoaded, "Fail: NumberBoxCompositeControl as 'TriggerDFOnValueChange' is not loaded on the form");
                var numberBoxTriggeringDFOnStoppedTyping = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("3c5429cb-1390-49bb-8fd3-0701af9bcf70");
                FrameworkUnitTestAssertion.Assert(numberBoxTriggeringDFOnStoppedTyping.IsLoaded, "Fail: NumberBoxCompositeControl as 'TriggerDFOnStoppedTyping' is not loaded on the form");
                var numberBoxReceivingValueFromDFAutoRun = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("b2e61565-d5af-4a2f-949d-18232c8b9ebb");
                FrameworkUnitTestAssertion.Assert(numberBoxReceivingValueFromDFAutoRun.IsLoaded, "Fail: NumberBoxCompositeControl as 'RecieveValueFromNumberBoxWhichTriggersAutoRunDF' is not loaded on the form");
                var numberBoxReceivingValueFromDFViaAll = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("daab43cb-e5cc-4338-90df-3def89e70d4c");
                FrameworkUnitTestAssertion.Assert(numberBoxReceivingValueFromDFViaAll.IsLoaded, "Fail: NumberBoxCompositeControl as 'RecieveValueFromAllViaDF' is not loaded on the form");
                var numberBox1 = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("c4d5035e-b88d-49a4-a2d6-9005e7e032ea");
                FrameworkUnitTestAssertion.Assert(numberBox1.IsLoaded,"Fail: NumberBox1 with same data name with NumberBox2 is not loaded on the form");
                var numberBox2 = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("c2a1b68a-4a2c-4675-aeb7-9c72f39d534d");
                FrameworkUnitTestAssertion.Assert(numberBox2.IsLoaded, "Fail: NumberBox2 with same data name with NumberBox1 is not loaded on the form");

                // Culture is set on every number box, receivers included, before any value on them
                // is read.
                numberBoxTriggeringDFOnAutoRun.Culture = Culture;
                numberBoxTriggeringDFOnstartup.Culture = Culture;
                numberBoxTriggeringDFOnFocus.Culture = Culture;
                numberBoxTriggeringDFOnExit.Culture = Culture;
                numberBoxTriggeringDFOnValueChange.Culture = Culture;
                numberBoxTriggeringDFOnStoppedTyping.Culture = Culture;
                numberBoxReceivingValueFromDFAutoRun.Culture = Culture;
                numberBoxReceivingValueFromDFViaAll.Culture = Culture;
                numberBox1.Culture = Culture;
                numberBox2.Culture = Culture;


                // The auto run data flow has already filled its receiver with 1 when the form
                // loads. Changing the source to 11 must run the flow again and carry 11 into the
                // receiver.
                FrameworkUnitTestAssertion.Assert(numberBoxReceivingValueFromDFAutoRun.IsIntValueMatched(1), string.Format("Fail: Data flow does not get trigger by AutoRun data flow. Value does not match. Expected value: '1' but Actual Value: '{0}'.", numberBoxReceivingValueFromDFAutoRun.ValueAsInt), 8);
                numberBoxTriggeringDFOnAutoRun.ValueAsInt = 11;
                FrameworkUnitTestAssertion.Assert(numberBoxReceivingValueFromDFAutoRun.IsIntValueMatched(11), string.Format("Fail: Data flow does not get trigger by AutoRun data flow when changing value at runtime. Value does not match. Expected value: '1' but Actual Value: '{0}'.", numberBoxReceivingValueFromDFAutoRun.ValueAsInt));

                // At load the shared receiver holds 2, written by the startup trigger. Focusing
                // the focus-trigger box then overwrites it with 3.
                FrameworkUnitTestAssertion.Assert(numberBoxReceivingValueFromDFViaAll.IsIntValueMatched(2), string.Format("Fail: Data flow does not get trigger on startup. Value does not match. Expected value: '2' but Actual Value: '{0}'.", numberBoxReceivingValueFromDFViaAll.ValueAsInt));
                numberBoxTriggeringDFOnFocus.SetFocus();
                FrameworkUnitTestAssertion.Assert(numberBoxReceivingValueFromDFViaAll.IsIntValueMatched(3), string.Format("Fail: Data flow does not get trigger on startup. Value does not match. Expected value: '3' but Actual Value: '{0}'.", numberBoxReceivingValueFromDFViaAll.ValueAsInt));

                // The focus box is given 33, left with Tabout, and focused again. The next focus
                // event now carries 33 to the receiver. Without the Tabout the box would still be
                // focused, and SetFocus would raise no new focus event.
                numberBoxTriggeringDFOnFocus.ValueAsInt = 33; 
                numberBoxTriggeringDFOnFocus.Tabout(); 
                numberBoxTriggeringDFOnFocus.SetFocus();
                FrameworkUnitTestAssertion.Assert(numberBoxReceivingValueFromDFViaAll.IsIntValueMatched(33), string.Format("Fail: Data flow does not get trigger on startup. Value does not match. Expected value: '33' but Actual Value: '{0}'.", numberBoxReceivingValueFromDFViaAll.ValueAsInt));
                // Entering and leaving the exit box without typing anything must still run its
                // data flow, which sets the receiver to 4. Typing 44 before the next Tabout then
                // carries 44.
                numberBoxTriggeringDFOnExit.SetFocus();
                numberBoxTriggeringDFOnExit.Tabout();
                FrameworkUnitTestAssertion.Assert(numberBoxReceivingValueFromDFViaAll.IsIntValueMatched(4), string.Format("Fail: Data flow does not get trigger on exit event. Value does not match. Expected value: '4' but Actual Value: '{0}'.", numberBoxReceivingValueFromDFViaAll.ValueAsInt));

                numberBoxTriggeringDFOnExit.SetFocus();
                numberBoxTriggeringDFOnExit.ValueAsInt = 44; 
                numberBoxTriggeringDFOnExit.Tabout();
                FrameworkUnitTestAssertion.Assert(numberBoxReceivingValueFromDFViaAll.IsIntValueMatched(44), string.Format("Fail: Data flow does not get trigger on exit event. Value does not match. Expected value: '44' but Actual Value: '{0}'.", numberBoxReceivingValueFromDFViaAll.ValueAsInt));
                
                // The value change box sends 55 as soon as its value changes. The stopped typing
                // box sends 66 once typing stops. Neither needs a Tabout.
                numberBoxTriggeringDFOnValueChange.ValueAsInt = 55; 
                FrameworkUnitTestAssertion.Assert(numberBoxReceivingValueFromDFViaAll.IsIntValueMatched(55), string.Format("Fail: Data flow does not get trigger on value change event. Value does not match. Expected value: '55' but Actual Value: '{0}'.", numberBoxReceivingValueFromDFViaAll.ValueAsInt));
                
                numberBoxTriggeringDFOnStoppedTyping.ValueAsInt = 66; 
                FrameworkUnitTestAssertion.Assert(numberBoxReceivingValueFromDFViaAll.IsIntValueMatched(66), string.Format("Fail: Data flow does not get trigger on value change event. Value does not match. Expected value: '66' but Actual Value: '{0}'.", numberBoxReceivingValueFromDFViaAll.ValueAsInt));
                
                // The receiver is focused and cleared before 99 is written, so 99 replaces the old
                // 66 instead of being appended to it. The next step needs this known value to
                // detect whether the flow ran again.
                numberBoxReceivingValueFromDFViaAll.SetFocus();
                numberBoxReceivingValueFromDFViaAll.Clear();
                numberBoxReceivingValueFromDFViaAll.ValueAsInt = 99; 
                FrameworkUnitTestAssertion.Assert(numberBoxReceivingValueFromDFViaAll.IsIntValueMatched(99), string.Format("Fail: Unable to set value. Value does not match. Expected value: '99' but Actual Value: '{0}'.", numberBoxReceivingValueFromDFViaAll.ValueAsInt));
                numberBoxTriggeringDFOnValueChange.SetFocus(); 
                // Keys.Control + "A" forms a Selenium key chord that selects all text in the box.
                // Typing "55" then replaces the existing 55 with the same number. Because the
                // value does not change, no data flow may run, and the receiver must keep 99.
                numberBoxTriggeringDFOnValueChange.AppendText($"{Keys.Control + "A"}"); 
                numberBoxTriggeringDFOnValueChange.AppendText("55");
                FrameworkUnitTestAssertion.Assert(numberBoxReceivingValueFromDFViaAll.IsIntValueMatched(99), string.Format("Fail: Data flow should not get trigger when providing same value but here it is getting triggered. Value does not match. Expected value: '99' but Actual Value: '{0}'.", numberBoxReceivingValueFromDFViaAll.ValueAsInt));


                // Both boxes are bound to one data name and start at 7. A write to either box must
                // appear in the other, first 77 from box 1 and then 777 from box 2. The second
                // check of each pair reads the box that was not typed into.
                FrameworkUnitTestAssertion.Assert(numberBox1.ValueAsInt == 7 && numberBox1.ValueAsInt == numberBox2.ValueAsInt, string.Format("Fail: Value on both NumberSpinner 1 and 2 does not match, when both control has same data name. " +
                                                                                                                                               "Expected constant value: '7', value On First NumberSpinner:'{0}' and Value On Second NumberSpinner:{1}.", numberBox1.ValueAsInt, numberBox2.ValueAsInt));
                numberBox1.ValueAsInt = 77;
                FrameworkUnitTestAssertion.Assert(numberBox1.IsIntValueMatched(77), string.Format("Fail: NumberSpinner 1 value not changed when providing on it. Expected value: '77' but Actual value: '{0}'.", numberBox1.ValueAsInt));
                FrameworkUnitTestAssertion.Assert(numberBox2.IsIntValueMatched(77), string.Format("Fail: NumberSpinner 2 does not get updated when changing value on the NumberSpinner 1 when both have same input data name. Expected value: '77' but Actual value: '{0}'.", numberBox2.ValueAsInt));
                numberBox2.ValueAsInt = 777;
                FrameworkUnitTestAssertion.Assert(numberBox2.IsIntValueMatched(777), string.Format("Fail: NumberSpinner 2 value not changed when providing on it. Expected value: '777' but Actual value: '{0}'.", numberBox2.ValueAsInt));
                FrameworkUnitTestAssertion.Assert(numberBox1.IsIntValueMatched(777), string.Format("Fail: NumberSpinner 1 does not get updated when changing value on the NumberSpinner 2 when both have same input data name. Expected value: '777' but Actual value: '{0}'.", numberBox1.ValueAsInt));
            });
        }

        /// <summary>
        /// Checks the keyboard tab order: box 1, then box 3 (the disabled box 2 is skipped), then
        /// the button, then back to box 1. Each check waits up to five seconds for focus to arrive.
        /// </summary>
        [Test]
        public void TabbingTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This flow is opened without the fixture's credentials.
                var runFlowPage = new RunFlowPage(driver, "2c6a071e-3cbd-11eb-9cfd-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();

                var numberBoxWithTabIndex1 = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("ce0666c8-7655-4076-b7ba-dbc11fd89153");
                FrameworkUnitTestAssertion.Assert(numberBoxWithTabIndex1.IsLoaded, "Fail: NumberBoxCompositeControl as 'NB - TabIndex - 1' is not loaded on the form");
                var numberBoxDisabledWithTabIndex2 = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("080c49e2-83d3-4107-8f98-4da25687f4c5");
                FrameworkUnitTestAssertion.Assert(numberBoxDisabledWithTabIndex2.IsLoaded, "Fail: NumberBoxCompositeControl as 'Disabled NB - TabIndex - 2' is not loaded on the form");
                var numberBoxWithTabIndex3 = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("3c5429cb-1390-49bb-8fd3-0701af9bcf70");
                FrameworkUnitTestAssertion.Assert(numberBoxWithTabIndex3.IsLoaded, "Fail: NumberBoxCompositeControl as 'NB - TabIndex - 3' is not loaded on the form");
                var submitButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("c0c87c2f-385c-4b29-853a-73f1d51a2231");
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: ButtonCompositeControl as 'Button' is not loaded on the form");

                // Box 1 must already hold focus after the form loads, with no SetFocus call. Every
                // tab step below starts from that focus.
                FrameworkUnitTestAssertion.Assert(numberBoxWithTabIndex1.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Fail: NumberBoxCompositeControl as 'NB - TabIndex - 1' does not have focus on the form load");

                // The tab is sent from the page rather than a control, and it leaves whatever has
                // focus, which is box 1. The disabled box between the two must not receive focus.
                runFlowPage.Tabout(); 
                FrameworkUnitTestAssertion.Assert(numberBoxWithTabIndex3.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Fail: NumberBoxCompositeControl as 'NB - TabIndex - 3' does not get focus when tabbing out from 'NB - TabIndex - 1' when 'Disabled NB - TabIndex - 2' is present between both of them.");

                numberBoxWithTabIndex3.Tabout();
                FrameworkUnitTestAssertion.Assert(submitButton.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Fail: ButtonCompositeControl as 'Button' with tab index as 4 does not get focus when tabbing out from 'NB - TabIndex - 3'.");

                // Tabbing out of the last control in the order must wrap around to box 1.
                submitButton.Tabout();
                FrameworkUnitTestAssertion.Assert(numberBoxWithTabIndex1.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Fail: NumberBoxCompositeControl as 'NB - TabIndex - 1' does not get focus when tabbing out from the button.");
            });
        }

        /// <summary>
        /// Values outside a box's bounds are clamped when the box is left. Each box is tested once
        /// below its minimum, once above its maximum and once with a negative value. Then come
        /// bounds supplied by the flow, including values pushed in from another box. Last, arrow
        /// key stepping is checked, which must stop at both ends of the range.
        /// </summary>
        [Test]
        public void MinMaxValueTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This test opens its flow with the fixture's credentials.
                var runFlowPage = new RunFlowPage(driver, "84d2eb88-3d3a-11eb-9cfd-902b34b3f4ae", userId: UserId, password: Password);
                runFlowPage.WaitForPortalSpinner();
                var submitButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("c0c87c2f-385c-4b29-853a-73f1d51a2231");
                var minMaxDecimalNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("79d6d267-b7d8-4fff-9fb8-dc952d7dc31c");
                var minMaxIntegerTypeNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("45ccb69b-f423-4ac6-aa58-47bb0eb9da3a");
                var minMaxDoubleTypeNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("e1012085-7e6b-43ad-b107-ce44fccae9bb");
                var negativeMinValueNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("8d568874-6835-4fe1-8db5-c5ac681a9639");
                var minMaxFromFlowNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("ab98fd7b-8205-4063-944a-114bd0c8da42");
                var senderNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("1673d21e-7a1b-448a-8a73-1d6d74347a54");
                var keyUpDownTestingNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("87d0373a-6272-4329-adf9-7a0778add061");

                FrameworkUnitTestAssertion.Assert(minMaxDecimalNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl as 'minMaxDecimalNumberBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(minMaxIntegerTypeNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl as 'minMaxIntegerTypeNumberBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(minMaxDoubleTypeNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl as 'minMaxDoubleTypeNumberBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(negativeMinValueNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl as 'negativeMinValueNumberBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(minMaxFromFlowNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl as 'minMaxFromFlowNumberBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(senderNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl as 'senderNumberBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(keyUpDownTestingNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl with label text as 'Min Value As -5, Max Value As +5, And Initial Value As -2' is not loaded on the form");

                // Culture is set on all seven number boxes before their starting values are read.
                minMaxDecimalNumberBox.Culture = Culture;
                minMaxIntegerTypeNumberBox.Culture = Culture;
                minMaxDoubleTypeNumberBox.Culture = Culture;
                negativeMinValueNumberBox.Culture = Culture;
                minMaxFromFlowNumberBox.Culture = Culture;
                senderNumberBox.Culture = Culture;
                keyUpDownTestingNumberBox.Culture = Culture;

                // Initial values matching
                FrameworkUnitTestAssertion.Assert(minMaxDecimalNumberBox.ValueAsDecimal == 10.00m, "Initial Value Of Decimal Type NumberBox. Expected '10.00' received " + minMaxDecimalNumberBox.Text);
                // The int box starts at 100 and the double box at 500.00, which are their lower
                // bounds according to the clamp results below.
                FrameworkUnitTestAssertion.Assert(minMaxIntegerTypeNumberBox.ValueAsInt == 100, "Initial Value Of Integer Type NumberBox. Expected '100' received " + minMaxIntegerTypeNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(minMaxDoubleTypeNumberBox.ValueAsDouble == 500.00, "Initial Value Of Double Type NumberBox. Expected '500.00' received " + minMaxDoubleTypeNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(negativeMinValueNumberBox.ValueAsDecimal == 0.00m, "Initial Value Of NumberBox. Expected '0.00' received " + negativeMinValueNumberBox.Text);

                // Each write is followed by Tabout so the clamp is applied before the read. Worked
                // example for the decimal box: 9.00 is raised to its minimum of 10.00,
                // 2147483650.00 is lowered to 2147483647.00 (the largest 32-bit signed integer),
                // and -99.00 is raised back to 10.00.
                minMaxDecimalNumberBox.ValueAsDecimal = 9.00m;
                minMaxDecimalNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxDecimalNumberBox.ValueAsDecimal == 10.00m, "Value Of Decimal Type NumberBox. Expected '10.00' received " + minMaxDecimalNumberBox.Text);
                minMaxDecimalNumberBox.ValueAsDecimal = 2147483650.00m;
                minMaxDecimalNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxDecimalNumberBox.ValueAsDecimal == 2147483647.00m, "Value Of Decimal Type NumberBox. Expected '2,147,483,647.00' received " + minMaxDecimalNumberBox.Text);
                minMaxDecimalNumberBox.ValueAsDecimal = -99.00m;
                minMaxDecimalNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxDecimalNumberBox.ValueAsDecimal == 10.00m, "Value Of Decimal Type NumberBox. Expected '10.00m' received " + minMaxDecimalNumberBox.Text);

                // Int box bounds are 100 to 5000. 99 becomes 100, 5001 becomes 5000, and -99
                // becomes 100.
                minMaxIntegerTypeNumberBox.ValueAsInt = 99;
                minMaxIntegerTypeNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxIntegerTypeNumberBox.ValueAsInt == 100, "Value Of Integer Type NumberBox. Expected '100' received " + minMaxIntegerTypeNumberBox.Text);
                minMaxIntegerTypeNumberBox.ValueAsInt = 5001;
                minMaxIntegerTypeNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxIntegerTypeNumberBox.ValueAsInt == 5000, "Value Of Integer Type NumberBox. Expected '5,000' received " + minMaxIntegerTypeNumberBox.Text);
                minMaxIntegerTypeNumberBox.ValueAsInt = -99;
                minMaxIntegerTypeNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxIntegerTypeNumberBox.ValueAsInt == 100, "Value Of Integer Type NumberBox. Expected '100' received " + minMaxIntegerTypeNumberBox.Text);

                // Double box bounds are 500.00 to 2000.00. 499.99 rises to 500.00, 2000.123 falls
                // to 2000.00, and -111.123 rises to 500.00.
                minMaxDoubleTypeNumberBox.ValueAsDouble = 499.99;
                minMaxDoubleTypeNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxDoubleTypeNumberBox.ValueAsDouble == 500.00, "Value Of Double Type NumberBox. Expected '500.00' received " + minMaxDoubleTypeNumberBox.Text);
                minMaxDoubleTypeNumberBox.ValueAsDouble = 2000.123;
                minMaxDoubleTypeNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxDoubleTypeNumberBox.ValueAsDouble == 2000.00, "Value Of Double Type NumberBox. Expected '2,000.00' received " + minMaxDoubleTypeNumberBox.Text);
                minMaxDoubleTypeNumberBox.ValueAsDouble = -111.123;
                minMaxDoubleTypeNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxDoubleTypeNumberBox.ValueAsDouble == 500.00, "Value Of Double Type NumberBox. Expected '500.00' received " + minMaxDoubleTypeNumberBox.Text);
                // This box's lower bound is negative. -30.00 is raised to -20.00 and 400.00 is
                // lowered to 300.00, so negative values inside the range are kept, not forced to
                // zero.
                negativeMinValueNumberBox.ValueAsDecimal = -30.00m;
                negativeMinValueNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(negativeMinValueNumberBox.ValueAsDecimal == -20.00m, "Value Of Double Type NumberBox. Expected '500.00' received " + negativeMinValueNumberBox.Text);
                negativeMinValueNumberBox.ValueAsDecimal = 400.00m;
                negativeMinValueNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(negativeMinValueNumberBox.ValueAsDecimal == 300.00m, "Value Of Double Type NumberBox. Expected '500.00' received " + negativeMinValueNumberBox.Text);

                // Min Max value logic through flow
                minMaxFromFlowNumberBox.ValueAsInt = 5;
                // The bounds of 10 and 50 come from the flow, not the form designer. After Tabout,
                // 5 is raised to 10 and 60 is lowered to 50.
                minMaxFromFlowNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxFromFlowNumberBox.ValueAsInt == 10, "Fail: When minimum value limit '10' is set from flow. Expected: 10, Received: " + minMaxFromFlowNumberBox.Text);
                minMaxFromFlowNumberBox.ValueAsInt = 60;
                minMaxFromFlowNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxFromFlowNumberBox.ValueAsInt == 50, "Fail: When max value limit '50' is set from flow. Expected: 50, Received: " + minMaxFromFlowNumberBox.Text);

                // The sender box passes its value to the flow-bounded box with no user input
                // there. 35 lies inside 10 to 50 and is kept. 4 must arrive clamped to 10, and 75
                // clamped to 50. Clamping therefore applies to values arriving from the flow as
                // well as to typed ones.
                senderNumberBox.ValueAsInt = 35;
                FrameworkUnitTestAssertion.Assert(minMaxFromFlowNumberBox.IsIntValueMatched(35), "Fail: When minimum value limit '10' is set from flow." +
                                                                                                                 "Expected: 35, Received: " + minMaxFromFlowNumberBox.Text);
                senderNumberBox.ValueAsInt = 4;
                FrameworkUnitTestAssertion.Assert(minMaxFromFlowNumberBox.IsIntValueMatched(10), "Fail: When minimum value limit '10' is set from flow. Expected: 10, Received: " + minMaxFromFlowNumberBox.Text);
                senderNumberBox.ValueAsInt = 75;
                FrameworkUnitTestAssertion.Assert(minMaxFromFlowNumberBox.IsIntValueMatched(50), "Fail:  When minimum value limit '10' is set from flow. Expected: 50, Received: " + minMaxFromFlowNumberBox.Text);

                // UpDown
                FrameworkUnitTestAssertion.Assert(keyUpDownTestingNumberBox.ValueAsInt == -2, "Initial value Of NumberBox does not match. Expected '-2' received " + keyUpDownTestingNumberBox.Text);
                // The box is focused first so the arrow keys reach it. Each key moves the value by
                // 1 from the starting -2.
                keyUpDownTestingNumberBox.SetFocus();

                keyUpDownTestingNumberBox.KeyDown();
                FrameworkUnitTestAssertion.Assert(keyUpDownTestingNumberBox.IsIntValueMatched(-3), $"Fail: Value does not match when decrement is done by keyboard down arrow. Expected value: '-3' but Actual Value: '{keyUpDownTestingNumberBox.ValueAsInt}'.");
                keyUpDownTestingNumberBox.KeyDown();
                FrameworkUnitTestAssertion.Assert(keyUpDownTestingNumberBox.IsIntValueMatched(-4), $"Fail: Value does not match when decrement is done by keyboard down arrow. Expected value: '-4' but Actual Value: '{keyUpDownTestingNumberBox.ValueAsInt}'.");
                // The value is already -4, the lowest value this box allows, so a third down arrow
                // must leave it unchanged.
                keyUpDownTestingNumberBox.KeyDown();
                FrameworkUnitTestAssertion.Assert(keyUpDownTestingNumberBox.IsIntValueMatched(-4), $"Fail: Value goes beyond min limit when decrement is done by keyboard down arrow. Expected value: '-4' but Actual Value: '{keyUpDownTestingNumberBox.ValueAsInt}'.");
                // Six up arrows walk -4 through -3, -2, -1, 0 and 1 to 2. A seventh must leave it
                // at 2, the highest value reached.
                keyUpDownTestingNumberBox.KeyUp();
                FrameworkUnitTestAssertion.Assert(keyUpDownTestingNumberBox.IsIntValueMatched(-3), $"Fail: Value does not match when increment is done by keyboard up arrow. Expected value: '-3' but Actual Value: '{keyUpDownTestingNumberBox.ValueAsInt}'.");
                keyUpDownTestingNumberBox.KeyUp();
                FrameworkUnitTestAssertion.Assert(keyUpDownTestingNumberBox.IsIntValueMatched(-2), $"Fail: Value does not match when increment is done by keyboard up arrow. Expected value: '-2' but Actual Value: '{keyUpDownTestingNumberBox.ValueAsInt}'.");
                keyUpDownTestingNumberBox.KeyUp();
                FrameworkUnitTestAssertion.Assert(keyUpDownTestingNumberBox.IsIntValueMatched(-1), $"Fail: Value does not match when increment is done by keyboard up arrow. Expected value: '-1' but Actual Value: '{keyUpDownTestingNumberBox.ValueAsInt}'.");
                keyUpDownTestingNumberBox.KeyUp();
                FrameworkUnitTestAssertion.Assert(keyUpDownTestingNumberBox.IsIntValueMatched(0), $"Fail: Value does not match when increment is done by keyboard up arrow. Expected value: '0' but Actual Value: '{keyUpDownTestingNumberBox.ValueAsInt}'.");
                keyUpDownTestingNumberBox.KeyUp();
                FrameworkUnitTestAssertion.Assert(keyUpDownTestingNumberBox.IsIntValueMatched(1), $"Fail: Value does not match when increment is done by keyboard up arrow. Expected value: '1' but Actual Value: '{keyUpDownTestingNumberBox.ValueAsInt}'.");
                keyUpDownTestingNumberBox.KeyUp();
                FrameworkUnitTestAssertion.Assert(keyUpDownTestingNumberBox.IsIntValueMatched(2), $"Fail: Value does not match when increment is done by keyboard up arrow. Expected value: '2' but Actual Value: '{keyUpDownTestingNumberBox.ValueAsInt}'.");
                keyUpDownTestingNumberBox.KeyUp();
                FrameworkUnitTestAssertion.Assert(keyUpDownTestingNumberBox.IsIntValueMatched(2), $"Fail: Value goes beyond max limit increment is done by keyboard up arrow. Expected value: '2' but Actual Value: '{keyUpDownTestingNumberBox.ValueAsInt}'.");
            });
        }

        /// <summary>
        /// Checks when validation rules show and hide messages. Covered are rules run at startup,
        /// by the outcome path, and by value change, stopped typing, exit and focus events. Also
        /// covered are a warning rule and required-field messages. Rules fail on any value other
        /// than 5, so each event is tried with 8 and then with 5.
        /// </summary>
        [Test]
        public void ValidationRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This flow is opened without the fixture's credentials.
                var runFlowPage = new RunFlowPage(driver, "0459e667-3e3c-11eb-9cfd-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();

                var triggerOnStartupNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("825f7188-caa9-47d0-a1a9-6afb5cd5caa9");
                // The warning box is looked up here. It is used only for its warning checks, after
                // the fatal startup check.
                var warningValidationNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("b37f5e54-e650-489b-a7e5-1492959632d8");
                FrameworkUnitTestAssertion.Assert(triggerOnStartupNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl which triggers rule at startup is not loaded on the form");
                var triggerOnValueChangeNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("ce0666c8-7655-4076-b7ba-dbc11fd89153");
                FrameworkUnitTestAssertion.Assert(triggerOnValueChangeNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl which triggers rule at value change event is not loaded on the form");

                var triggerOnStoppedTypingNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("3c5429cb-1390-49bb-8fd3-0701af9bcf70");
                FrameworkUnitTestAssertion.Assert(triggerOnStoppedTypingNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl which triggers rule at stopped typing event is not loaded on the form");
                var triggerOnFocusNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("a7c5dc71-8483-4f06-bc21-82b426343708");
                FrameworkUnitTestAssertion.Assert(triggerOnFocusNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl which triggers rule at focus event is not loaded on the form");

                var triggerOnExitNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("7f7be064-ef90-400d-98e1-27718995b90c");
                FrameworkUnitTestAssertion.Assert(triggerOnExitNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl which triggers rule at exit event is not loaded on the form");
                var triggerOnValidationResult = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("dfedc228-1a64-41c1-a8b8-805427eb65d5");
                FrameworkUnitTestAssertion.Assert(triggerOnValidationResult.IsLoaded, "Fail: NumberBoxCompositeControl which triggers rule on all outcome path is not loaded on the form");
                var submitButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("c0c87c2f-385c-4b29-853a-73f1d51a2231");
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: SilverButton is not loaded on the first form");
                var requiredRuleOutcomeTrueNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("92aaea3e-c488-4529-b84f-9103f69cb460");
                FrameworkUnitTestAssertion.Assert(requiredRuleOutcomeTrueNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl which is marked as required outcome scenario with allow null value as true is not loaded on the form");
                var requiredRuleOutcomeTrueAndOverrideMessageNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("1ec8688a-681a-412e-a5a1-68427a81d681");
                FrameworkUnitTestAssertion.Assert(requiredRuleOutcomeTrueAndOverrideMessageNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl which is marked as required outcome scenario with override message allow null value as true is not loaded on the form");

                // Culture is set on every number box, the warning box included, before any value
                // is read or written.
                triggerOnStartupNumberBox.Culture = Culture;
                triggerOnValueChangeNumberBox.Culture = Culture;
                triggerOnStoppedTypingNumberBox.Culture = Culture;
                triggerOnFocusNumberBox.Culture = Culture;
                triggerOnExitNumberBox.Culture = Culture;
                triggerOnValidationResult.Culture = Culture;
                requiredRuleOutcomeTrueNumberBox.Culture = Culture;
                requiredRuleOutcomeTrueAndOverrideMessageNumberBox.Culture = Culture;
                warningValidationNumberBox.Culture = Culture;

                // Before any input, only the startup-rule box and the warning box may show a
                // message. Every box checked here must be clean on load.
                triggerOnValueChangeNumberBox.EnsureNoValidation();
                triggerOnStoppedTypingNumberBox.EnsureNoValidation();
                triggerOnFocusNumberBox.EnsureNoValidation();
                triggerOnExitNumberBox.EnsureNoValidation();
                triggerOnValidationResult.EnsureNoValidation();
                requiredRuleOutcomeTrueNumberBox.EnsureNoValidation();
                requiredRuleOutcomeTrueAndOverrideMessageNumberBox.EnsureNoValidation();

                // The startup rule runs on load and fails, so the box must carry a fatal
                // validation with the rule's message.
                triggerOnStartupNumberBox.AssertHasFatalValidation();
                FrameworkUnitTestAssertion.Assert(triggerOnStartupNumberBox.HasValidationWithMessage("Value should be 5", TimeSpan.FromSeconds(10)), 
                    "Fail: Validation rule does not get trigger on startup. Fatal validation is not shown on the control when rule evaluates false.");

                // This box's rule raises a warning, not a fatal validation, and the warning check
                // also matches its message text.
                warningValidationNumberBox.AssertHasWarningValidation();
                warningValidationNumberBox.AssertHasWarningValidationWithMessage("Value is not equals to 12");
                // The first click runs the outcome path's rule on triggerOnValidationResult. Its
                // value is not 5, so the message must appear. The box is then given 5 before the
                // second click.
                submitButton.Click();
                FrameworkUnitTestAssertion.Assert(triggerOnValidationResult.HasValidationWithMessage("Value should be 5", TimeSpan.FromSeconds(10)), 
                    "Fail: Validation rule does not trigger via outcome path. Fatal validation is not shown on the control  when rule evaluates false.");
                triggerOnValidationResult.ValueAsInt = 5;
                submitButton.Click(); // On click of outcome path on flow, validation should get hide

                // After the second click the value change box must still be clean. The two
                // required boxes must show their messages: the default "'Required' must be
                // specified" and the overridden "Should have some value".
                triggerOnValueChangeNumberBox.EnsureNoValidation();
                FrameworkUnitTestAssertion.Assert(requiredRuleOutcomeTrueNumberBox.HasValidationWithMessage("'Required' must be specified", TimeSpan.FromSeconds(10)), "Fail: Fatal validation is not shown on the control when no value is present and marked as required.");
                FrameworkUnitTestAssertion.Assert(requiredRuleOutcomeTrueAndOverrideMessageNumberBox.HasValidationWithMessage("Should have some value", TimeSpan.FromSeconds(10)), "Fail: Fatal validation is not shown on the control when no value is present and marked as required along with override validation message.");

                // 8 fails the rule and must show the message. Changing to 5 must remove it.
                // WaitUntilAllValidationsGone allows for removal not being immediate.
                triggerOnValueChangeNumberBox.ValueAsInt = 8; // Value Change event
                FrameworkUnitTestAssertion.Assert(triggerOnValueChangeNumberBox.HasValidationWithMessage("Value should be 5", TimeSpan.FromSeconds(10)), 
                    "Fail: Validation rule does not trigger via value change event. Validation is not shown on the control when rule evaluates false.");
                triggerOnValueChangeNumberBox.ValueAsInt = 5;
                FrameworkUnitTestAssertion.Assert(triggerOnValueChangeNumberBox.WaitUntilAllValidationsGone(), 
                    "Fail: Validation rule does not trigger via value change event. Validation should get hide when rule evaluates true.");

                // The same 8 then 5 pattern is used, but the values are only set and never tabbed
                // out of. The stopped typing event alone has to run the rule.
                triggerOnStoppedTypingNumberBox.ValueAsInt = 8; // Stopped Typing event
                FrameworkUnitTestAssertion.Assert(triggerOnStoppedTypingNumberBox.HasValidationWithMessage("Value should be 5", TimeSpan.FromSeconds(10)), 
                    "Fail: Validation rule does not trigger via stopped typing event. Validation is not shown on the control when rule evaluates false.");
                triggerOnStoppedTypingNumberBox.ValueAsInt = 5;
                FrameworkUnitTestAssertion.Assert(triggerOnStoppedTypingNumberBox.WaitUntilAllValidationsGone(), 
                    "Fail: Validation rule does not trigger via stopped typing event. Validation should get hide when rule evaluates true.");

                // The exit rule runs only on leaving the box, so every write is followed by
                // Tabout. The sequence is 8 (message), 5 (gone), then 8 again to show the rule
                // fires on a second exit too.
                triggerOnExitNumberBox.ValueAsInt = 8; // Exit event
                triggerOnExitNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(triggerOnExitNumberBox.HasValidationWithMessage("Value should be 5", TimeSpan.FromSeconds(10)), 
                    "Fail: Validation rule does not trigger via exit event. Validation is not shown on the control when rule evaluates false.");
                triggerOnExitNumberBox.ValueAsInt = 5;
                triggerOnExitNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(triggerOnExitNumberBox.WaitUntilAllValidationsGone(), 
                    "Fail: Validation rule does not trigger via exit event. Validation should get hide when rule evaluates true.");
                triggerOnExitNumberBox.ValueAsInt = 8;
                triggerOnExitNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(triggerOnExitNumberBox.HasValidationWithMessage("Value should be 5", TimeSpan.FromSeconds(10)), 
                    "Fail: Validation rule does not trigger via exit event for the second time. Validation is not shown on the control when rule evaluates false.");

                // Focusing the box runs its rule against the value it holds, which is not 5, so
                // the message appears. The box is then given 5, left with Tabout, and focused
                // again so a new focus event evaluates 5 and clears the message.
                triggerOnFocusNumberBox.SetFocus(); // Focus event
                FrameworkUnitTestAssertion.Assert(triggerOnFocusNumberBox.HasValidationWithMessage("Value should be 5", TimeSpan.FromSeconds(10)), 
                    "Fail: Validation rule does not trigger via focus event. Validation is not shown on the control when rule evaluates false.");
                triggerOnFocusNumberBox.ValueAsInt = 5;
                triggerOnFocusNumberBox.Tabout();

                triggerOnFocusNumberBox.SetFocus();

                FrameworkUnitTestAssertion.Assert(triggerOnFocusNumberBox.WaitUntilAllValidationsGone(), 
                    "Fail: Validation rule does not trigger via focus event. Validation should get hide when rule evaluates true.");
                // The message from the exit box's last 8 must still be shown after the focus box
                // steps. The message is then cleared by writing 5 and leaving the box.
                FrameworkUnitTestAssertion.Assert(triggerOnExitNumberBox.HasValidationWithMessage("Value should be 5", TimeSpan.FromSeconds(10)), 
                    "Fail: Validation trigger via exit event gets hide after sometime. Validation is not shown on the control when rule evaluates false.");                    
                triggerOnExitNumberBox.ValueAsInt = 5;
                triggerOnExitNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(triggerOnExitNumberBox.WaitUntilAllValidationsGone(), 
                    "Fail: Validation rule does not trigger via exit event. Validation should get hide when rule evaluates true.");
            });
        }

        /// <summary>
        /// Uses the same flow and control IDs as BasicTest. Typing symbols and letters into each
        /// number box must leave the value at zero. The zeros must also carry over to the second
        /// form after submit.
        /// </summary>
        [Test]
        public void BadInputTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This test opens its flow with the fixture's credentials.
                var runFlowPage = new RunFlowPage(driver, "947d7898-3b14-11eb-9cfd-902b34b3f4ae", userId: UserId, password: Password);
                runFlowPage.WaitForPortalSpinner();

                var intNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("7d8989f7-d496-4668-8540-2f8be2a0a4c1");
                var decimalNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("35fec468-89aa-447d-82ac-cfb6cf3f52ab");
                var doubleNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("7b0ad16e-628b-49fd-bd68-8a30060926fc");
                var submitButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("c0c87c2f-385c-4b29-853a-73f1d51a2231");

                FrameworkUnitTestAssertion.Assert(intNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl as 'intNumberBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(decimalNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl as 'decimalNumberBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(doubleNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl as 'doubleNumberBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: ButtonCompositeControl is not loaded on the form");

                // Culture is set on the three number boxes before the bad input is typed and read
                // back.
                intNumberBox.Culture = Culture;
                decimalNumberBox.Culture = Culture;
                doubleNumberBox.Culture = Culture;

                // Setting Text types the raw characters rather than going through ValueAsInt, so
                // input that is not a number actually reaches the control. After Tabout the box
                // must read back as its load value of 0.
                intNumberBox.Text = "A~!@#$%^&*()_+|{}:<>?";
                intNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(intNumberBox.IsIntValueMatched(0), $"Fail: Initial value of int type number box does not matched for the bad input. Expected '0' received {intNumberBox.ValueAsInt}");
                decimalNumberBox.Text = "A~!@#$%^&*()_+|{}:<>?";
                decimalNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(decimalNumberBox.IsDecimalValueMatched(0.00m), $"Fail: Initial value of decimal type number box does not matched for the bad input. Expected '0.00' received {decimalNumberBox.ValueAsDecimal}");
                doubleNumberBox.Text = "A~!@#$%^&*()_+|{}:<>?";
                doubleNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(doubleNumberBox.IsDoubleValueMatched(0.00), $"Fail: Initial value of double type number box does not matched for the bad input. Expected '0.00' received {doubleNumberBox.ValueAsDouble}");

                // Submitting after the bad input shows that the boxes held zero, not the typed
                // characters. Each box on the second form must read 0 or 0.00.
                submitButton.Click(); 
                runFlowPage.WaitForFormSubmit(); // 2nd form completion is required to make data items avaialble to form for displaying

                var intNumberBoxAfterSubmit = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("c6946cf8-67e2-4e3e-84db-3ca397f374e8");
                var decimalNumberBoxAfterSubmit = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("cd1c5322-7cc3-4b6a-a480-1deed631de0f");
                var doubleNumberBoxAfterSubmit = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("7b0ad16e-628b-49fd-bd68-8a30060926fc");
                FrameworkUnitTestAssertion.Assert(intNumberBoxAfterSubmit.IsLoaded, "Fail: NumberBoxCompositeControl as 'intNumberBoxAfterSubmit' is not loaded on the 2nd form");
                FrameworkUnitTestAssertion.Assert(decimalNumberBoxAfterSubmit.IsLoaded, "Fail: NumberBoxCompositeControl as 'decimalNumberBoxAfterSubmit' is not loaded on the 2nd form");
                FrameworkUnitTestAssertion.Assert(doubleNumberBoxAfterSubmit.IsLoaded, "Fail: NumberBoxCompositeControl as 'doubleNumberBoxAfterSubmit' is not loaded on the 2nd form");
                intNumberBoxAfterSubmit.Culture = Culture;
                decimalNumberBoxAfterSubmit.Culture = Culture;
                doubleNumberBoxAfterSubmit.Culture = Culture;

                FrameworkUnitTestAssertion.Assert(intNumberBoxAfterSubmit.ValueAsInt == 0, "IntNumberBoxAfterSubmit Expected 0 received " + intNumberBoxAfterSubmit.Text);
                FrameworkUnitTestAssertion.Assert(decimalNumberBoxAfterSubmit.ValueAsDecimal == 0.00m, "DecimalNumberBoxAfterSubmit Expected 0.00 received " + decimalNumberBoxAfterSubmit.Text);
                FrameworkUnitTestAssertion.Assert(doubleNumberBoxAfterSubmit.ValueAsDouble == 0.00, "DoubleNumberBoxAfterSubmit Expected 0.00 received " + doubleNumberBoxAfterSubmit.Text);
            });
        }

        /// <summary>
        /// The first form checks enabling and disabling; the second form checks showing and hiding.
        /// Rules pass when the trigger value is 5 and fail at 55, so each trigger is set to 5 and
        /// then to 55. The target controls start in states set either by behavior or by a rule run
        /// at startup.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This test opens its flow with the fixture's credentials.
                var runFlowPage = new RunFlowPage(driver, "36159355-3e48-11eb-9cfd-902b34b3f4ae", userId: UserId, password: Password);
                runFlowPage.WaitForPortalSpinner();

                var triggerOnValueChangeNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("ce0666c8-7655-4076-b7ba-dbc11fd89153");
                FrameworkUnitTestAssertion.Assert(triggerOnValueChangeNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl which triggers rule at value change event is not loaded on the form");
                var triggerOnStoppedTypingNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("3c5429cb-1390-49bb-8fd3-0701af9bcf70");
                FrameworkUnitTestAssertion.Assert(triggerOnStoppedTypingNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl which triggers rule at stopped typing event is not loaded on the form");
                var triggerOnFocusNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("a7c5dc71-8483-4f06-bc21-82b426343708");
                FrameworkUnitTestAssertion.Assert(triggerOnFocusNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl which triggers rule at focus event is not loaded on the form");
                var triggerOnExitNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("7f7be064-ef90-400d-98e1-27718995b90c");
                FrameworkUnitTestAssertion.Assert(triggerOnExitNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl which triggers rule at exit event is not loaded on the form");
                var submitButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("c0c87c2f-385c-4b29-853a-73f1d51a2231");
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: SilverButton is not loaded on the first form");

                var valueHiddenOnDisableTriggerNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("825f7188-caa9-47d0-a1a9-6afb5cd5caa9");
                FrameworkUnitTestAssertion.Assert(valueHiddenOnDisableTriggerNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl which make control as disable and value as hidden is not loaded on the form");
                var valueHiddenOnDisableNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("5802e044-bf67-41b6-9e51-bc577d7fb529");
                FrameworkUnitTestAssertion.Assert(valueHiddenOnDisableNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl whose value gets hide on disable is not loaded on the form");

                var makeControlDisableViaRuleAtStartupValueChangeEvent = runFlowPage.GetComponentByID<TextBoxCompositeControl>("ad05709f-e623-47d8-996a-778946ba65b4");
                FrameworkUnitTestAssertion.Assert(makeControlDisableViaRuleAtStartupValueChangeEvent.IsLoaded, "Fail: TextBoxCompositeControl as 'DisabledViaRuleAtStartup-GetsEnable/DisableViaValueChangeEvent' is not loaded on the form");
                var makeControlEnableDisableViaBehaviorStoppedTypingEvent = runFlowPage.GetComponentByID<TextBoxCompositeControl>("eb7dd5dd-d570-4955-97ea-16e0a2d0379f");
                FrameworkUnitTestAssertion.Assert(makeControlEnableDisableViaBehaviorStoppedTypingEvent.IsLoaded, "Fail: TextBoxCompositeControl as 'DisabledViaBehavior-GetsEnable/DisableViaStoppedTyping' is not loaded on the form");
                var makeControlEnableDisableViaBehaviorViaFocusEvent = runFlowPage.GetComponentByID<TextBoxCompositeControl>("86b3aa8e-eda9-4b3f-9785-2d61ae9fa8ab");
                FrameworkUnitTestAssertion.Assert(makeControlEnableDisableViaBehaviorViaFocusEvent.IsLoaded, "Fail: TextBoxCompositeControl as 'InitiallyEnableViaBehavior-GetsEnable/DisableViaFocusEvent' is not loaded on the form");
                var makeControlEnableDisableViaBehaviorViaExitEvent = runFlowPage.GetComponentByID<TextBoxCompositeControl>("c63bc3ad-fb8b-4c2d-814e-d548c7d0a409");
                FrameworkUnitTestAssertion.Assert(makeControlEnableDisableViaBehaviorViaExitEvent.IsLoaded, "Fail: TextBoxCompositeControl as 'InitiallyEnableViaBehavior-GetsEnable/DisableViaExitEvent' is not loaded on the form");


                // Culture is set only on the number boxes. The targets are text boxes, which are
                // checked only for enabled, disabled, visible or hidden state.
                triggerOnValueChangeNumberBox.Culture = Culture;
                triggerOnStoppedTypingNumberBox.Culture = Culture;
                triggerOnFocusNumberBox.Culture = Culture;
                triggerOnExitNumberBox.Culture = Culture;
                valueHiddenOnDisableTriggerNumberBox.Culture = Culture;
                valueHiddenOnDisableNumberBox.Culture = Culture;

                // Start states come before any trigger fires. The stopped typing target is
                // disabled by behavior, and the focus and exit targets start enabled.
                makeControlEnableDisableViaBehaviorStoppedTypingEvent.EnsureControlIsDisabled("Control 'disableViaBehaviorAndEnableDisableViaStoppedTypingEvent' is not disabled via behavior");
                makeControlEnableDisableViaBehaviorViaFocusEvent.EnsureControlIsEnabled("Control 'initiallyEnableViaBehavioAndGetsEnableDisableViaFocusEvent' is not disabled via behavior");
                makeControlEnableDisableViaBehaviorViaExitEvent.EnsureControlIsEnabled("Control 'initiallyEnableViaBehavioAndGetsEnableDisableViaExitEvent' is not disabled via behavior");

                // The value change target starts disabled because its rule ran at startup and
                // evaluated false.
                makeControlDisableViaRuleAtStartupValueChangeEvent.EnsureControlIsDisabled("Control 'disableViaRuleAtStartupAndEnableDisableViaValueChangeEvent' is not disabled via rule at startup when rule evaluates false");

                // Writing 5 makes the rule true and the target must become enabled. Writing 55
                // makes it false and the target must be disabled again.
                triggerOnValueChangeNumberBox.ValueAsInt = 5;
                makeControlDisableViaRuleAtStartupValueChangeEvent.EnsureControlIsEnabled("Rule does not get trigger on value change event" +
                                                                                          " making control as enable when rule evaluates true where control was disable via rule at startup. ");
                triggerOnValueChangeNumberBox.ValueAsInt = 55;
                makeControlDisableViaRuleAtStartupValueChangeEvent.EnsureControlIsDisabled("Rule does not get trigger on value change event making " +
                                                                                           "control as disable when rule evaluates false.");

                // The stopped typing trigger follows the same 5 then 55 pattern. Its target starts
                // disabled by behavior instead of by a startup rule.
                triggerOnStoppedTypingNumberBox.ValueAsInt = 5;
                makeControlEnableDisableViaBehaviorStoppedTypingEvent.EnsureControlIsEnabled("Rule does not get trigger on stopped typing event" +
                                                                                             " making control as enable when rule evaluates true where control was disable via behavior. ");
                triggerOnStoppedTypingNumberBox.ValueAsInt = 55;
                makeControlEnableDisableViaBehaviorStoppedTypingEvent.EnsureControlIsDisabled("Rule does not get trigger on stopped typing event" +
                                                                                              " making control as disable when rule evaluates false.");

                // Focusing the trigger runs the rule on the value it holds, which must make the
                // target enabled. For the false case the box is given 55, left with Tabout, and
                // focused again, so a new focus event evaluates 55.
                triggerOnFocusNumberBox.SetFocus();
                makeControlEnableDisableViaBehaviorViaFocusEvent.EnsureControlIsEnabled("Rule does not get trigger on focus event" +
                                                                                         " making control as enable when rule evaluates true where control");
                triggerOnFocusNumberBox.ValueAsInt = 55;
                triggerOnFocusNumberBox.Tabout();
                triggerOnFocusNumberBox.SetFocus();
                makeControlEnableDisableViaBehaviorViaFocusEvent.EnsureControlIsDisabled("Rule does not get trigger on focus event making control as disable when rule evaluates false.");

                // While enabled, this box shows 4. Setting 44 on its trigger disables it, and once
                // disabled its value must no longer be shown.
                FrameworkUnitTestAssertion.Assert(valueHiddenOnDisableNumberBox.IsIntValueMatched(4), string.Format("Fail: Value does not match when control is enabled. Expected value: '4' but Actual Value: '{0}'.", valueHiddenOnDisableNumberBox.ValueAsInt));
                valueHiddenOnDisableTriggerNumberBox.ValueAsInt = 44;
                valueHiddenOnDisableNumberBox.EnsureControlIsDisabled("Rule does not get trigger on value change event making control as disable when rule evaluates false.");
                valueHiddenOnDisableNumberBox.EnsureValueIsHiddenWhenControlIsDisabled();

                // After the submit all controls are looked up again on the second form. Only the
                // value change trigger has a different ID from its first-form counterpart; the
                // other IDs repeat.
                submitButton.Click();
                runFlowPage.WaitForFormSubmit();

                triggerOnValueChangeNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("9ad7aabe-d43d-4c0e-a73d-5e4eb21f360d");
                FrameworkUnitTestAssertion.Assert(triggerOnValueChangeNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl which triggers rule at value change event is not loaded on the form");
                triggerOnStoppedTypingNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("3c5429cb-1390-49bb-8fd3-0701af9bcf70");
                FrameworkUnitTestAssertion.Assert(triggerOnStoppedTypingNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl which triggers rule at stopped typing event is not loaded on the form");
                triggerOnFocusNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("a7c5dc71-8483-4f06-bc21-82b426343708");
                FrameworkUnitTestAssertion.Assert(triggerOnFocusNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl which triggers rule at focus event is not loaded on the form");
                triggerOnExitNumberBox = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("7f7be064-ef90-400d-98e1-27718995b90c");
                FrameworkUnitTestAssertion.Assert(triggerOnExitNumberBox.IsLoaded, "Fail: NumberBoxCompositeControl which triggers rule at exit event is not loaded on the form");
                submitButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("c0c87c2f-385c-4b29-853a-73f1d51a2231");
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: SilverButton is not loaded on the first form");

                var makeControlHiddenViaRuleAtStartupValueChangeEvent = runFlowPage.GetComponentByID<TextBoxCompositeControl>("ad05709f-e623-47d8-996a-778946ba65b4");
                var makeControlHiddenViaBehaviorShowHideViaStoppedTypingEvent = runFlowPage.GetComponentByID<TextBoxCompositeControl>("eb7dd5dd-d570-4955-97ea-16e0a2d0379f");
                var makeControlHiddenViaBehaviorShowHideViaFocusEvent = runFlowPage.GetComponentByID<TextBoxCompositeControl>("86b3aa8e-eda9-4b3f-9785-2d61ae9fa8ab");
                FrameworkUnitTestAssertion.Assert(makeControlHiddenViaBehaviorShowHideViaFocusEvent.IsLoaded, "Fail: TextBoxCompositeControl as 'InitiallyVisibleViaBehavior-GetsHideShowViaFocusEvent' is not loaded on the form");
                var makeControlHiddenViaBehaviorShowHideViaExitEvent = runFlowPage.GetComponentByID<TextBoxCompositeControl>("c63bc3ad-fb8b-4c2d-814e-d548c7d0a409");
                FrameworkUnitTestAssertion.Assert(makeControlHiddenViaBehaviorShowHideViaExitEvent.IsLoaded, "Fail: TextBoxCompositeControl as 'InitiallyVisibleViaBehavior-GetsHideShowViaExitEvent' is not loaded on the form");

                // The show and hide checks mirror the enable and disable checks. The stopped
                // typing target starts hidden by behavior, the focus and exit targets start
                // visible, and the value change target starts hidden by its startup rule.
                makeControlHiddenViaBehaviorShowHideViaStoppedTypingEvent.EnsureControlIsHidden("Control 'hiddenViaBehaviorAndHideShowViaStoppedTypingEvent' is not hidden via behavior");
                makeControlHiddenViaBehaviorShowHideViaFocusEvent.EnsureControlIsVisible("Control 'initiallyVisibleViaBehavioAndGetsHideShowViaFocusEvent' is not visible via behavior");
                makeControlHiddenViaBehaviorShowHideViaExitEvent.EnsureControlIsVisible("Control 'initiallyVisibleViaBehavioAndGetsHideShowViaExitEvent' is not visible via behavior");

                makeControlHiddenViaRuleAtStartupValueChangeEvent.EnsureControlIsHidden("Control 'HiddenViaRuleAtStartup-GetsHideShowViaValueChangeEvent' is not hidden via rule at startup when rule evaluates false");

                // As on the first form, 5 shows the target and 55 hides it, for both the value
                // change and stopped typing triggers.
                triggerOnValueChangeNumberBox.ValueAsInt = 5;
                makeControlHiddenViaRuleAtStartupValueChangeEvent.EnsureControlIsVisible("Rule does not get trigger on value change event" +
                                                                                          " making control as visible when rule evaluates true where control was hidden via rule at startup. ");
                triggerOnValueChangeNumberBox.ValueAsInt = 55;
                makeControlHiddenViaRuleAtStartupValueChangeEvent.EnsureControlIsHidden("Rule does not get trigger on value change event making " +
                                                                                           "control as hidden when rule evaluates false.");

                triggerOnStoppedTypingNumberBox.ValueAsInt = 5;
                makeControlHiddenViaBehaviorShowHideViaStoppedTypingEvent.EnsureControlIsVisible("Rule does not get trigger on stopped typing event" +
                                                                                             " making control as visible when rule evaluates true where control was hidden via behavior. ");
                triggerOnStoppedTypingNumberBox.ValueAsInt = 55;
                makeControlHiddenViaBehaviorShowHideViaStoppedTypingEvent.EnsureControlIsHidden("Rule does not get trigger on stopped typing event" +
                                                                                              " making control as hidden when rule evaluates false.");

                // The focus trigger follows the first form's sequence. A focus shows the target,
                // then 55, Tabout and a new focus hide it.
                triggerOnFocusNumberBox.SetFocus();
                makeControlHiddenViaBehaviorShowHideViaFocusEvent.EnsureControlIsVisible("Rule does not get trigger on focus event" +
                                                                                         " making control as visible when rule evaluates true where control");
                triggerOnFocusNumberBox.ValueAsInt = 55;
                triggerOnFocusNumberBox.Tabout();
                triggerOnFocusNumberBox.SetFocus();
                makeControlHiddenViaBehaviorShowHideViaFocusEvent.EnsureControlIsHidden("Rule does not get trigger on focus event making control as hidden when rule evaluates false.");
            });                       
        }

        /// <summary>
        /// Checks a set of display and behavior settings: auto populate, help message, editability,
        /// select on focus, whole number formatting, allowing a null value with a watermark, label
        /// sources, step size, decimal digits with group separator, and a value change raised only
        /// on exit. Several boxes are reused for more than the setting their names mention.
        /// </summary>
        [Test]
        public void OtherPropertyTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This test opens its flow with the fixture's credentials.
                var runFlowPage = new RunFlowPage(driver, "0cb90ae5-4f66-11eb-9d06-902b34b3f4ae", userId: UserId, password: Password);
                runFlowPage.WaitForPortalSpinner();

                var helpMessageAndAutoPopulateOff = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("6def02a2-59b7-423c-b5e8-c6446015cd2f");
                FrameworkUnitTestAssertion.Assert(helpMessageAndAutoPopulateOff.IsLoaded, "Fail: NumberBoxCompositeControl as 'Help Message & Auto Populate Off' is not loaded on the form");
                var autoSelectOnFocusTrue = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("28085cb8-b8bf-44f1-8108-dab2f65376a3");
                FrameworkUnitTestAssertion.Assert(autoSelectOnFocusTrue.IsLoaded, "Fail: NumberBoxCompositeControl as 'Auto Select On Focus as True' is not loaded on the form");
                var autoSelectOnFocusFalse = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("fae531f4-dbf6-4d4c-b46f-68d57e08e642");
                FrameworkUnitTestAssertion.Assert(autoSelectOnFocusFalse.IsLoaded, "Fail: NumberBoxCompositeControl as 'Auto Select On Focus as False' is not loaded on the form");
                var allowNullValueAsTrueAndWatermark = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("20fadce7-3684-44ad-ac5c-f96fb985d407");
                FrameworkUnitTestAssertion.Assert(allowNullValueAsTrueAndWatermark.IsLoaded, "Fail: NumberBoxCompositeControl as 'Allow Null Value As True And Watermark' is not loaded on the form");
                var labelTextFromDataName = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("9b3075ba-671a-47ac-9477-8e82bf9346f8");
                FrameworkUnitTestAssertion.Assert(labelTextFromDataName.IsLoaded, "Fail: NumberBoxCompositeControl which gets label text from the data name is not loaded on the form");
                var labelTextFromFlow = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("1453a705-c08a-4e0e-9eb2-31e4e9bd2873");
                FrameworkUnitTestAssertion.Assert(labelTextFromFlow.IsLoaded, "Fail: NumberBoxCompositeControl which gets label text from the data flow is not loaded on the form");
                var decimalFormatAndGroupSeparator = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("717a6657-b793-4017-9c3a-164b70c4f1ea");
                FrameworkUnitTestAssertion.Assert(decimalFormatAndGroupSeparator.IsLoaded, "Fail: NumberBoxCompositeControl as 'Format As Custom, With 3 Decimal Digits And Group Separator' is not loaded on the form");
                var decimalFormatAndNoGroupSeparator = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("449f489f-e94e-4a20-9377-e905d8ba4387");
                FrameworkUnitTestAssertion.Assert(decimalFormatAndNoGroupSeparator.IsLoaded, "Fail: NumberBoxCompositeControl as 'Format As Custom, With 3 Decimal Digits And Group Separator' is not loaded on the form");
                var decimalFormatNone = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("3ed6714e-53ad-4d2e-84a0-b58affbe7622");
                FrameworkUnitTestAssertion.Assert(decimalFormatNone.IsLoaded, "Fail: NumberBoxCompositeControl as 'Format As None' is not loaded on the form");
                var noFormatForWholeNumber = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("ea87d37f-7faf-44be-8ecf-cde39437b8c8");
                FrameworkUnitTestAssertion.Assert(noFormatForWholeNumber.IsLoaded, "Fail: NumberBoxCompositeControl as 'FormatWholeNumber' is not loaded on the form");
                var editable = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("e29bd634-a0dc-40b9-a97e-1bf7e997c25f");
                FrameworkUnitTestAssertion.Assert(editable.IsLoaded, "Fail: NumberBoxCompositeControl as 'NonEditableNumberBox' is not loaded on the form");
                var raiseValueChangeOnExit = runFlowPage.GetComponentByID<NumberBoxCompositeControl>("3cdd3b3d-96c7-4369-a6b2-4ec879bfc45c");
                FrameworkUnitTestAssertion.Assert(raiseValueChangeOnExit.IsLoaded, "Fail: NumberBoxCompositeControl as 'RaiseValueChangeEventOnlyOnExit' is not loaded on the form");

                var submitButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("c0c87c2f-385c-4b29-853a-73f1d51a2231");
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: ButtonCompositeControl is not loaded on the form");

                // Culture is set on all twelve number boxes before any of their values are read.
                helpMessageAndAutoPopulateOff.Culture = Culture;
                autoSelectOnFocusTrue.Culture = Culture;
                autoSelectOnFocusFalse.Culture = Culture;
                allowNullValueAsTrueAndWatermark.Culture = Culture;
                labelTextFromDataName.Culture = Culture;
                labelTextFromFlow.Culture = Culture;
                decimalFormatAndGroupSeparator.Culture = Culture;
                decimalFormatAndNoGroupSeparator.Culture = Culture;
                decimalFormatNone.Culture = Culture;
                noFormatForWholeNumber.Culture = Culture;
                editable.Culture = Culture;
                raiseValueChangeOnExit.Culture = Culture;

                // Checking autopopulate off and help message is present
                decimalFormatAndGroupSeparator.GroupSeparator = "#"; // default is "," now it is a different value

                // With auto populate off, the box stays empty even though data exists for it. The
                // box with auto populate on shows 123. The help message is compared with a shared
                // constant rather than a literal.
                FrameworkUnitTestAssertion.Assert(helpMessageAndAutoPopulateOff.Text == string.Empty, "Fail: Auto Populate property as false not working. Expected no value on the control but Actual Value: '" + helpMessageAndAutoPopulateOff.Text + "'.");
                FrameworkUnitTestAssertion.Assert(autoSelectOnFocusTrue.ValueAsInt == 123, "Fail: Auto Populate property as true not working. Expected value: '123' but Actual Value: '" + autoSelectOnFocusTrue.Text + "'.");
                FrameworkUnitTestAssertion.Assert(helpMessageAndAutoPopulateOff.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + helpMessageAndAutoPopulateOff.HelpMessage + "'");
                // The box must refuse input because its editable setting is false. A later data
                // flow check shows it can still receive values from the flow.
                editable.AssertAsNonEditable("The number box labeled as 'NonEditableNumberBox' is not in a read only mode even after setting 'Is Editable' property set to false.");

                // AutoSelectOnFocus as True
                FrameworkUnitTestAssertion.Assert(autoSelectOnFocusTrue.ValueAsInt == 123, "Fail: Value of autoSelectOnFocusAsTrue does not matched. Expected '123' received " + autoSelectOnFocusTrue.Text);
                // Focusing the box must make it active and select its whole content.
                // GetSelectedNumber then reads the selection as the full 123.
                autoSelectOnFocusTrue.SetFocus();
                FrameworkUnitTestAssertion.Assert(autoSelectOnFocusTrue.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Fail: Number box does not get active after focusing on it");
                FrameworkUnitTestAssertion.Assert(autoSelectOnFocusTrue.GetSelectedNumber() == 123, "Fail: Auto select property as true is not working correctly");

                // The box shows whole numbers without decimals. Typing "123", stepping up and
                // stepping down must give '123', '124' and '123' as the messages show, each with
                // no decimal part.
                noFormatForWholeNumber.Text = "123";
                noFormatForWholeNumber.Tabout();
                FrameworkUnitTestAssertion.Assert(noFormatForWholeNumber.IsWholeNumber(),
                    "'Do Not Format Whole Number' property is not working on NumberBox. Expected:'123' Getting:'" + noFormatForWholeNumber.Text + "'");
                noFormatForWholeNumber.KeyUp();
                FrameworkUnitTestAssertion.Assert(noFormatForWholeNumber.IsWholeNumber(),
                    "'Do Not Format Whole Number' property is not working with up arrow key on NumberBox. Expected:'124' Getting:'" + noFormatForWholeNumber.Text + "'");
                noFormatForWholeNumber.KeyDown();
                FrameworkUnitTestAssertion.Assert(noFormatForWholeNumber.IsWholeNumber(),
                    "'Do Not Format Whole Number' property is not working with down arrow key on NumberBox. Expected:'123' Getting:'" + noFormatForWholeNumber.Text + "'");

                // Allow Null Value and Watermark
                FrameworkUnitTestAssertion.Assert(allowNullValueAsTrueAndWatermark.ValueAsDecimal == 789.12m, $"Fail: Value of allowNullValueAsTrueAndWatermark does not matched. Expected '{789.12m}' and Actual '{allowNullValueAsTrueAndWatermark.Text}'");
                // Null values are allowed here, so clearing the box and leaving it must leave it
                // empty, not put a 0 in it.
                allowNullValueAsTrueAndWatermark.SetFocus();
                allowNullValueAsTrueAndWatermark.Clear();
                allowNullValueAsTrueAndWatermark.Tabout();
                FrameworkUnitTestAssertion.Assert(allowNullValueAsTrueAndWatermark.Text == string.Empty, "Fail: Allow null value as true property not working correctly. Expected empty control but received '" + allowNullValueAsTrueAndWatermark.Text + "'");

                // AutoSelectOnFocus As False
                FrameworkUnitTestAssertion.Assert(autoSelectOnFocusFalse.ValueAsInt == 456, "Fail: Value of autoSelectOnFocusAsFalse does not matched. Expected '456' and Actual '" + autoSelectOnFocusFalse.Text + "'");
                // This box does not accept null, so clearing and leaving it must bring back the
                // text "0", unlike the box above.
                autoSelectOnFocusFalse.SetFocus();
                autoSelectOnFocusFalse.Clear();
                autoSelectOnFocusFalse.Tabout();
                FrameworkUnitTestAssertion.Assert(autoSelectOnFocusFalse.Text == "0", "Fail: Allow null value as false property not working correctly. Expected value '0' but received '" + autoSelectOnFocusFalse.Text + "'");

                // The watermark is checked on the emptied null-allowed box. It has been focused
                // again first, and the assert confirms it holds focus.
                allowNullValueAsTrueAndWatermark.SetFocus();
                FrameworkUnitTestAssertion.Assert(allowNullValueAsTrueAndWatermark.IsActiveWithWait(), "Fail: NumberBoxCompositeControl as 'Allow Null Value As True And Watermark' does not get focus."); 
                allowNullValueAsTrueAndWatermark.AssertWatermark("Watermark");

                // One label comes from the data name set in the flow designer, one is static from
                // the form designer, and one is supplied by a data flow.
                labelTextFromDataName.AssertLabelText("hello", "when provided via data name from flow designer level");
                autoSelectOnFocusTrue.AssertLabelText("Auto Select On Focus as True", "when provided as Static from form designer level");
                labelTextFromFlow.AssertLabelText("Hello", "when provided via data flow");

                // KeyUp Down
                autoSelectOnFocusTrue.ValueAsInt = 10;
                // The value 10 is committed with Tabout, and focus returns before stepping, so the
                // arrows act on 10. One up arrow gives 11 and one down arrow gives 10 again.
                autoSelectOnFocusTrue.Tabout();
                autoSelectOnFocusTrue.SetFocus();
                FrameworkUnitTestAssertion.Assert(autoSelectOnFocusTrue.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Fail: Number box does not get active after focusing on it");
                autoSelectOnFocusTrue.KeyUp();
                FrameworkUnitTestAssertion.Assert(autoSelectOnFocusTrue.IsIntValueMatched(11), $"Fail: Value does not match when increment is done by keyboard up arrow. Expected value: '11' but Actual Value: '{autoSelectOnFocusTrue.ValueAsInt}'.");
                autoSelectOnFocusTrue.KeyDown();
                FrameworkUnitTestAssertion.Assert(autoSelectOnFocusTrue.IsIntValueMatched(10), $"Fail: Value does not match when decrement is done by keyboard down arrow. Expected value: '10' but Actual Value: '{autoSelectOnFocusTrue.ValueAsInt}'.");

                // This box steps by 5. KeyUp giving 10 means it held 5 before. Three down arrows
                // then go 5, 0 and -5, so stepping goes below zero.
                labelTextFromFlow.SetFocus();
                FrameworkUnitTestAssertion.Assert(labelTextFromFlow.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Fail: Number box does not get active after focusing on it");
                labelTextFromFlow.KeyUp();
                FrameworkUnitTestAssertion.Assert(labelTextFromFlow.IsIntValueMatched(10), $"Fail: Value does not match when increment is done by keyboard up arrow when Increment value is set as 5. Expected value: '10' but Actual Value: '{labelTextFromFlow.ValueAsInt}'.");
                labelTextFromFlow.KeyDown();
                FrameworkUnitTestAssertion.Assert(labelTextFromFlow.IsIntValueMatched(5), $"Fail: Value does not match when decrement is done by keyboard down arrow when Increment value is set as 5. Expected value: '5' but Actual Value: '{labelTextFromFlow.ValueAsInt}'.");
                labelTextFromFlow.KeyDown();
                FrameworkUnitTestAssertion.Assert(labelTextFromFlow.IsIntValueMatched(0), $"Fail: Value does not match when decrement is done by keyboard down arrow when Increment value is set as 5. Expected value: '0' but Actual Value: '{labelTextFromFlow.ValueAsInt}'.");
                labelTextFromFlow.KeyDown();
                FrameworkUnitTestAssertion.Assert(labelTextFromFlow.IsIntValueMatched(-5), $"Fail: Value does not match when decrement is done by keyboard down arrow when Increment value is set as 5. Expected value: '-5' but Actual Value: '{labelTextFromFlow.ValueAsInt}'.");

                // Decimal formate
                decimalFormatAndGroupSeparator.ValueAsDecimal = 123456.6546m;
                // The custom format keeps three decimal digits and uses the "#" group separator
                // set earlier. Worked example: 123456.6546 rounds on its fourth fraction digit, 6,
                // so .6546 becomes .655 and the value reads 123456.655.
                decimalFormatAndGroupSeparator.Tabout();
                FrameworkUnitTestAssertion.Assert(decimalFormatAndGroupSeparator.DigitsAfterDecimal == 3, $" Fail: Expecting digits after decimal for customFormatWithThreeDecimalAndGroupSeparator is 3 ,  but actual is '{decimalFormatAndGroupSeparator.DigitsAfterDecimal}'");
                FrameworkUnitTestAssertion.Assert(decimalFormatAndGroupSeparator.HasGroupSeparator(), " Fail: customFormatWithThreeDecimalAndGroupSeparator group separator does not matched with expected separator");
                FrameworkUnitTestAssertion.Assert(decimalFormatAndGroupSeparator.ValueAsDecimal == 123456.655m, $"Fail: Value of customFormatWithThreeDecimalAndGroupSeparator does not matched. Expected '{123456.655m}' received {decimalFormatAndGroupSeparator.Text}");

                // With one decimal digit, .689 rounds on its second digit, 8, up to .7, giving
                // 123456.7. The display must have no group separator at all.
                decimalFormatAndNoGroupSeparator.ValueAsDecimal = 123456.689m; // should round off to 1 decimal
                decimalFormatAndNoGroupSeparator.Tabout();
                FrameworkUnitTestAssertion.Assert(!decimalFormatAndNoGroupSeparator.HasGroupSeparator(), " Fail: customFormatWithOneDecimalAndNoGroupSeparator has group separator, even when 'Group separator' property set as false");
                FrameworkUnitTestAssertion.Assert(decimalFormatAndNoGroupSeparator.DigitsAfterDecimal == 1, $" Fail: Expecting digits after decimal for customFormatWithOneDecimalAndNoGroupSeparator = 1 ,  but actual is '{decimalFormatAndNoGroupSeparator.DigitsAfterDecimal}'");
                FrameworkUnitTestAssertion.Assert(decimalFormatAndNoGroupSeparator.IsDecimalValueMatched(123456.7m), "'customFormatWithOneDecimalAndNoGroupSeparator' number box value does not matched. It is visible with decimal digit and group separator. Expected '123456.7' received " + decimalFormatAndNoGroupSeparator.Text);

                // Editable Property
                raiseValueChangeOnExit.ValueAsInt = 5;
                // Setting the value must leave this box focused with 5 in it. Because its value
                // change is raised only on exit, the non-editable box must still hold 0 at this
                // point.
                FrameworkUnitTestAssertion.Assert(raiseValueChangeOnExit.IsActiveWithWait(), "NumberBoxCompositeControl as 'RaiseValueChangeEventOnlyOnExit' looses focus after performing send keys on it");
                FrameworkUnitTestAssertion.Assert(raiseValueChangeOnExit.IsIntValueMatched(5), "Fail: NumberBoxCompositeControl as 'RaiseValueChangeEventOnlyOnExit' does not gets value when providing value on it.");
                FrameworkUnitTestAssertion.Assert(editable.ValueAsInt == 0, $"NumberBoxCompositeControl as 'NonEditableNumberBox' get value via data flow even when control does not looses focus, Expected:'0', Getting:{editable.ValueAsInt}.");
                // After Tabout, focus must move to the submit button. The exit must then carry 5
                // into the non-editable box through the data flow.
                raiseValueChangeOnExit.Tabout();
                FrameworkUnitTestAssertion.Assert(submitButton.IsActiveWithWait(), "ButtonCompositeControl as 'Next' does not get focus after tabbing out form MaskedTextBoxCompositeControl as 'RaiseValueChangeEventOnlyOnExit'");
                FrameworkUnitTestAssertion.Assert(editable.IsIntValueMatched(5), $"Fail: RaiseValueChangeEventOnlyOnExit property not working correctly. NumberBoxCompositeControl as 'NonEditableNumberBox' does not get value via DF after exit event.");
            });
        }
    }
}
