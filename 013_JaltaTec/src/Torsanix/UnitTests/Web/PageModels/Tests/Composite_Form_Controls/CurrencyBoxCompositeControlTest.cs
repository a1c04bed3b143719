/*
 * Drives a browser through Selenium to exercise currency box controls on forms built in a
 * designer. Each NUnit test covers one feature area: value types and cross-type mapping, tab
 * order, key triggers, outcome rules, data flows, min/max limits, validation rules, bad input,
 * enable and hide rules, and display properties. Every test follows the same path. It opens a form
 * by ID inside WebTestRunner.RunTest and waits for the portal spinner. It looks up each control by
 * component ID and asserts that it loaded, gives the currency boxes the class Culture, then acts
 * and asserts. After a submit it looks controls up again instead of reusing the earlier objects,
 * and the three virtual properties are the only state the tests share.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using TorveNor.Design.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using JaltaTec.UnitTests;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;

namespace Torsanix.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    /// <summary>
    /// Marks the class as an NUnit fixture and tags it with the framework's category attribute.
    /// Each test creates its own RunFlowPage inside its own WebTestRunner.RunTest call and keeps no
    /// instance fields, so a test reaches another form only through the flow it drives itself.
    /// </summary>
    [FrameworkUnitTestCategory("Simple Form Controls")]
    [TestFixture]
    public class CurrencyBoxCompositeControlTest : BaseUnitTest
    {
        /// <summary>
        /// Culture given to each currency box page model before its value is read or typed. It is
        /// virtual, so a derived fixture can rerun the tests with another culture. The expected
        /// numbers are compared as int, decimal or double, but a few failure messages quote en-US
        /// formatted text such as '2,147,483,647.00'.
        /// </summary>
        public virtual string Culture => "en-US";

        /// <summary>
        /// Account passed to RunFlowPage by BasicTest, MinMaxValueTest, BadInputTest,
        /// VisibilityRuleTest and OtherPropertyTest. The other tests use the RunFlowPage overload
        /// that takes only the driver and the form ID. The property is virtual, so a derived
        /// fixture can change the account for all of those tests at once.
        /// </summary>
        public virtual string UserId => "admin@tests.example";

        /// <summary>
        /// Password paired with UserId in the same RunFlowPage calls. It is virtual like UserId, so
        /// a derived fixture overrides both together.
        /// </summary>
        public virtual string Password => "<password>";

        /// <summary>
        /// Checks three things across two forms. Int, decimal and double boxes start at zero and
        /// keep typed values. A value typed into a box of another numeric type is rounded to that
        /// type. Values typed on the first form arrive on the second form, including mappings from
        /// an int field into a decimal control and back.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // BadInputTest opens the same form ID and looks up the same four components, so
            // changing this form affects both tests.
            string formId = "14429b7a-4228-11eb-9d00-902b34b3f4ae";
            WebTestRunner.RunTest(driver =>
            {
                // Opens the form with the class credentials. The spinner wait that follows must
                // finish before any component lookup.
                var runflow = new RunFlowPage(driver, formId, UserId, Password);

                //Wait for spinner to stop spinning.
                runflow.WaitForPortalSpinner();

                // Component IDs come from the form definition. The two boxes named 'ButMappedWith'
                // receive values of a type other than their own, and their results are checked
                // again on the second form after submit.
                var intCurrencyBox = runflow.GetComponentByID<CurrencyBoxCompositeControl>("8f4d0d2a-ff1b-4946-a5c6-bbd6a058f847");
                var decimalCurrencyBox = runflow.GetComponentByID<CurrencyBoxCompositeControl>("55788c73-17ea-40cc-8f09-cf411f04da71");
                var doubleCurrencyBox = runflow.GetComponentByID<CurrencyBoxCompositeControl>("9c929ad4-82a4-4be8-a762-ce88a4f39ad7");
                var submitButton = runflow.GetComponentByID<ButtonCompositeControl>("c0c87c2f-385c-4b29-853a-73f1d51a2231");
                var intBoxButMappedWithDecimalBox = runflow.GetComponentByID<CurrencyBoxCompositeControl>("5df32e8b-9c20-4517-90c6-517979b52896");
                var decimalBoxButMappedWithIntBox = runflow.GetComponentByID<CurrencyBoxCompositeControl>("442543f8-ab6d-487d-a561-5e0309d38c2c");

                // All six controls are asserted loaded before any interaction. A missing component
                // is therefore reported by its variable name before a value is read or typed.
                FrameworkUnitTestAssertion.Assert(intCurrencyBox.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'intCurrencyBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(decimalCurrencyBox.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'decimalCurrencyBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(doubleCurrencyBox.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'doubleCurrencyBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(intBoxButMappedWithDecimalBox.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'intBoxButMappedWithDecimalBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(decimalBoxButMappedWithIntBox.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'decimalBoxButMappedWithIntBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, $"Fail: ButtonCompositeControl is not loaded on the form");

                // Culture is assigned to all five currency boxes before the first ValueAs read at
                // the zero checks below, and before any value is typed.
                intCurrencyBox.Culture = Culture;
                decimalCurrencyBox.Culture = Culture;
                doubleCurrencyBox.Culture = Culture;
                intBoxButMappedWithDecimalBox.Culture = Culture;
                decimalBoxButMappedWithIntBox.Culture = Culture;

                // Each freshly loaded box must read zero in its own type: 0 as int, 0.00m as
                // decimal, 0.00 as double. The displayed Text goes into the message so a wrong
                // format shows up in the failure.
                FrameworkUnitTestAssertion.Assert(intCurrencyBox.ValueAsInt == 0, $"IntCurrencyBox value does not match on form load. Expected 0 received " + intCurrencyBox.Text);
                FrameworkUnitTestAssertion.Assert(decimalCurrencyBox.ValueAsDecimal == 0.00m, $"DecimalCurrencyBox value does not match on form load. Expected 0.00 received " + decimalCurrencyBox.Text);
                FrameworkUnitTestAssertion.Assert(doubleCurrencyBox.ValueAsDouble == 0.00, $"DoubleCurrencyBox value does not match on form load. Expected 0.00 received " + doubleCurrencyBox.Text);

                // Decimal values are typed into the mismatched boxes first, and each write is
                // followed by a Tabout that moves focus away. The rounding checks further down
                // read these boxes only after both tab-outs.
                intBoxButMappedWithDecimalBox.ValueAsDecimal = 5.89m;
                intBoxButMappedWithDecimalBox.Tabout();
                decimalBoxButMappedWithIntBox.ValueAsDecimal = 5.789m;
                decimalBoxButMappedWithIntBox.Tabout();

                // Plain values of each box's own type: 80, 9.99 and 87.33. After submit, the
                // second form must show exactly these values.
                intCurrencyBox.ValueAsInt = 80;
                intCurrencyBox.Tabout();
                decimalCurrencyBox.ValueAsDecimal = 9.99m;
                decimalCurrencyBox.Tabout();
                doubleCurrencyBox.ValueAsDouble = 87.33;
                doubleCurrencyBox.Tabout();

                // Trace of the integer box: 5.89 is typed into a box bound to an int, and the
                // expected stored value is 6. The fraction .89 rounds up to the next whole number.
                FrameworkUnitTestAssertion.Assert(intBoxButMappedWithDecimalBox.IsIntValueMatched(6), $"Fail: Round off not working when providing decimal value on the control which takes input as Int. Value provided: '5.89', Expected value: '6' but Actual Value: '{intBoxButMappedWithDecimalBox.Text}'.");
                // Trace of the decimal box: 5.789 is typed, and the expected value is 5.79. The
                // value keeps two decimal places, and the third digit 9 rounds .78 up.
                FrameworkUnitTestAssertion.Assert(decimalBoxButMappedWithIntBox.IsDecimalValueMatched(5.79m), $"Fail: Round off not working when providing decimal value on the control which takes input as decimal. Value provided: '5.79', Expected value: '5.79' but Actual Value: '{decimalBoxButMappedWithIntBox.Text}'.");

                // Submit moves the flow to the second form. WaitForFormSubmit must complete before
                // the lookups below, or they could run against the page that is being replaced.
                submitButton.Click();

                runflow.WaitForFormSubmit();
                // Two of the IDs looked up here, 55788c73 and 9c929ad4, equal the first form's
                // decimal and double box IDs. The lookups come after WaitForFormSubmit so that
                // they resolve on the second form.
                var intCurrencyBoxAfterSubmit = runflow.GetComponentByID<CurrencyBoxCompositeControl>("76945c3a-ad27-45cf-9340-13345505422c");
                FrameworkUnitTestAssertion.Assert(intCurrencyBoxAfterSubmit.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'intCurrencyBoxAfterSubmit' is not loaded on the 2nd form");
                var isIntButMappedWithDecimal = runflow.GetComponentByID<CurrencyBoxCompositeControl>("7498c991-26cf-468e-aac3-000664fb290f");
                FrameworkUnitTestAssertion.Assert(isIntButMappedWithDecimal.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'isDecimalButMappedWithInt' is not loaded on the 2nd form");
                var decimalButMappedWithInt = runflow.GetComponentByID<CurrencyBoxCompositeControl>("a681616d-3105-4157-8e57-c9b66acc96df");
                FrameworkUnitTestAssertion.Assert(decimalButMappedWithInt.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'isIntButMappedWithDecimal' is not loaded on the 2nd form");
                var isDecimalButMappedWithInt = runflow.GetComponentByID<CurrencyBoxCompositeControl>("55788c73-17ea-40cc-8f09-cf411f04da71");
                FrameworkUnitTestAssertion.Assert(isDecimalButMappedWithInt.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'decimalCurrencyBoxAfterSubmit' is not loaded on the 2nd form");
                var doubleBoxButMappedWithDecimal = runflow.GetComponentByID<CurrencyBoxCompositeControl>("9c929ad4-82a4-4be8-a762-ce88a4f39ad7");
                FrameworkUnitTestAssertion.Assert(doubleBoxButMappedWithDecimal.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'doubleCurrencyBoxAfterSubmit' is not loaded on the 2nd form");

                // The second form's boxes are new page-model objects, so Culture must be assigned
                // again before their values are read.
                intCurrencyBoxAfterSubmit.Culture = Culture;
                isDecimalButMappedWithInt.Culture = Culture;
                doubleBoxButMappedWithDecimal.Culture = Culture;
                isIntButMappedWithDecimal.Culture = Culture;
                decimalButMappedWithInt.Culture = Culture;

                // The int-mapped box held 6 after rounding, so the decimal field mapped from it
                // reads 6.00. The decimal box held 5.79, so the int field mapped from it reads 6,
                // which is 5.79 rounded to a whole number.
                FrameworkUnitTestAssertion.Assert(isIntButMappedWithDecimal.ValueAsDecimal == 6.00m, $"Fail: Value does not match when mapping between int type control to decimal type control. Expected value: '6.00' but Actual Value: '{isIntButMappedWithDecimal.Text}'.");
                FrameworkUnitTestAssertion.Assert(decimalButMappedWithInt.ValueAsInt == 6, $"Fail: Value does not match when mapping between decimal type control to int type control. Expected value: '6' but Actual Value: '{decimalButMappedWithInt.Text}'.");
                // The three plain values typed earlier (80, 9.99 and 87.33) must come through
                // submission and mapping unchanged in their own types.
                FrameworkUnitTestAssertion.Assert(intCurrencyBoxAfterSubmit.ValueAsInt == 80, $"CurrencyBoxCompositeControl as IntCurrencyBoxAfterSubmit value does not match on mapping form. Expected 80 received " + intCurrencyBoxAfterSubmit.Text);
                FrameworkUnitTestAssertion.Assert(isDecimalButMappedWithInt.ValueAsDecimal == 9.99m, $"CurrencyBoxCompositeControl as DecimalCurrencyBoxAfterSubmit value does not match on mapping form. Expected 9.99 received " + isDecimalButMappedWithInt.Text);
                FrameworkUnitTestAssertion.Assert(doubleBoxButMappedWithDecimal.ValueAsDouble == 87.33, $"CurrencyBoxCompositeControl as DoubleCurrencyBoxAfterSubmit value does not match on mapping form. Expected 87.33 received " + doubleBoxButMappedWithDecimal.Text);
            });
        }

        /// <summary>
        /// Checks keyboard tab order with 5-second focus waits. The first box has focus on load.
        /// The disabled box with tab index 2 is skipped. The button follows the third box, and
        /// tabbing from the button wraps back to the first box. No Culture is set because this test
        /// reads no values.
        /// </summary>
        [Test]
        public void TabbingTest()
        {
            string formId = "14429b6d-4228-11eb-9d00-902b34b3f4ae";
            WebTestRunner.RunTest(driver =>
            {
                // Opens this form without credentials, through the two-argument RunFlowPage
                // constructor.
                var runflow = new RunFlowPage(driver, formId);
                //Wait for spinner to stop spinning.
                runflow.WaitForPortalSpinner();

                var currencyBoxTabIndexOne = runflow.GetComponentByID<CurrencyBoxCompositeControl>("5875a353-f2ed-4221-9a4f-1b525d99946c");
                FrameworkUnitTestAssertion.Assert(currencyBoxTabIndexOne.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'NB - TabIndex - 1' is not loaded on the form");
                var currencyBoxTabIndexTwo = runflow.GetComponentByID<CurrencyBoxCompositeControl>("76d791be-72c7-487f-9101-e990dbac6660");
                FrameworkUnitTestAssertion.Assert(currencyBoxTabIndexTwo.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'Disabled NB - TabIndex - 2' is not loaded on the form");
                var currencyBoxTabIndexThree = runflow.GetComponentByID<CurrencyBoxCompositeControl>("82e76f7f-78b3-407f-803f-49b563d83117");
                FrameworkUnitTestAssertion.Assert(currencyBoxTabIndexThree.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'NB - TabIndex - 3' is not loaded on the form");
                var button = runflow.GetComponentByID<ButtonCompositeControl>("c0c87c2f-385c-4b29-853a-73f1d51a2231");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, $"Fail: ButtonCompositeControl as 'Button' is not loaded on the form");

                // Focus on load is the starting point of the chain. Each later assertion depends
                // on the previous Tabout leaving focus where the one before it expected.
                FrameworkUnitTestAssertion.Assert(currencyBoxTabIndexOne.IsActiveWithWait(TimeSpan.FromSeconds(5)), $"Fail: CurrencyBoxCompositeControl as 'CB - TabIndex - 1' does not have focus on the form load");
                // The first tab is sent through the page object, and the later tabs are sent
                // through the control expected to hold focus. In both cases the next assertion
                // checks where focus actually landed.
                runflow.Tabout();
                // Expected path for the first tab: index 1 goes to index 3, because the disabled
                // box at index 2 between them does not take focus.
                FrameworkUnitTestAssertion.Assert(currencyBoxTabIndexThree.IsActiveWithWait(TimeSpan.FromSeconds(5)), $"Fail: CurrencyBoxCompositeControl as 'CB - TabIndex - 3' does not get focus when tabbing out from 'CB - TabIndex - 1' when 'Disabled CB - TabIndex - 2' is present between both of them.");
                currencyBoxTabIndexThree.Tabout();
                FrameworkUnitTestAssertion.Assert(button.IsActiveWithWait(TimeSpan.FromSeconds(5)), $"Fail: ButtonCompositeControl as 'Button' with tab index as 4 does not get focus when tabbing out from 'CB - TabIndex - 3'.");
                // Tabbing from the last control, the button at index 4, must wrap back to index 1
                // and not leave the form.
                button.Tabout();
                FrameworkUnitTestAssertion.Assert(currencyBoxTabIndexOne.IsActiveWithWait(TimeSpan.FromSeconds(5)), $"Fail: CurrencyBoxCompositeControl as 'CB - TabIndex - 1' does not get focus when tabbing out from the button.");
            });
        }

        /// <summary>
        /// Each of four currency boxes has a key trigger: typing one letter into it starts an
        /// action. The result is observed on a shared text box through a validation message, a
        /// data-flow value, or focus. The steps share that text box, so their order matters.
        /// </summary>
        [Test]
        public void KeyTriggerTest()
        {
            string formId = "14429bdf-4228-11eb-9d00-902b34b3f4ae";
            WebTestRunner.RunTest(driver =>
            {
                var runflow = new RunFlowPage(driver, formId);
                //Wait for spinner to stop spinning.
                runflow.WaitForPortalSpinner();
                var currencyBoxWhichTriggersValidation = runflow.GetComponentByID<CurrencyBoxCompositeControl>("54993713-d5de-4fce-87e7-011f0089f14b");
                FrameworkUnitTestAssertion.Assert(currencyBoxWhichTriggersValidation.IsLoaded, $"Fail: CurrencyBoxCompositeControl which triggers validation rule via key is not loaded on the form");
                var currencyBoxWhichTriggersDataFlow = runflow.GetComponentByID<CurrencyBoxCompositeControl>("8dbf4539-5414-4529-a3f3-25b9773e039d");
                FrameworkUnitTestAssertion.Assert(currencyBoxWhichTriggersDataFlow.IsLoaded, $"Fail: CurrencyBoxCompositeControl which triggers data flow via key is not loaded on the form");
                var currencyBoxWhichTriggersAction = runflow.GetComponentByID<CurrencyBoxCompositeControl>("dff7a224-7bbb-45db-a211-5f3b04aadf77");
                FrameworkUnitTestAssertion.Assert(currencyBoxWhichTriggersAction.IsLoaded, $"Fail: CurrencyBoxCompositeControl which triggers action control via key is not loaded on the form");
                var currencyBoxWhichSetsFocus = runflow.GetComponentByID<CurrencyBoxCompositeControl>("a89bb7b9-b9e2-42ee-b7f3-1cb472780547");
                FrameworkUnitTestAssertion.Assert(currencyBoxWhichSetsFocus.IsLoaded, $"Fail: CurrencyBoxCompositeControl which sets focus on control via key is not loaded on the form");
                var textBox = runflow.GetComponentByID<TextBoxCompositeControl>("b5fa4dd7-ee98-4db4-912e-25079a8a7fcf");
                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, $"Fail: TextBox is not loaded on the form");
                var button = runflow.GetComponentByID<ButtonCompositeControl>("c0c87c2f-385c-4b29-853a-73f1d51a2231");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, $"Fail: SilverButton as 'Button' is not loaded on the form");

                // Culture is set on the four currency boxes only. The text box and the button get
                // none.
                currencyBoxWhichTriggersValidation.Culture = Culture;
                currencyBoxWhichTriggersDataFlow.Culture = Culture;
                currencyBoxWhichTriggersAction.Culture = Culture;
                currencyBoxWhichSetsFocus.Culture = Culture;

                // The letter 'V' should run the validation rule. The test waits up to 10 seconds
                // for the rule's message to appear on the text box.
                currencyBoxWhichTriggersValidation.AppendText("V");
                FrameworkUnitTestAssertion.Assert(textBox.HasValidationWithMessage("Value Should Be Admin", TimeSpan.FromSeconds(10)), $"Fail: Key Trigger as Run Validation does not get trigger when focusing on control and pressing 'V' key");

                // The letter 'D' should run a data flow that writes 'admin' into the text box.
                // AssertUntilTextMatch keeps checking until that text appears.
                currencyBoxWhichTriggersDataFlow.AppendText("D");
                textBox.AssertUntilTextMatch("admin", 10, $"Key Trigger as Run Data Flow does not get trigger data flow when focusing on control and pressing 'D' key");

                // The letter 'F' should move focus to the text box. IsActiveWithWait is called
                // here with its default timeout.
                currencyBoxWhichSetsFocus.AppendText("F");
                FrameworkUnitTestAssertion.Assert(textBox.IsActiveWithWait(), $"Fail: Key Trigger as GoToControl does not work. TextBox does not have focus.");

                // Replaces the 'admin' written by the data-flow step. The action step below
                // expects 'Value Should Be Admin' on this text box, a message it should not show
                // while it still held 'admin'.
                textBox.Text = "Hello";
                // Focus was moved to the text box by the 'F' step and by typing into it. It is put
                // back on the action box before 'A' is typed so that the key lands in that box.
                currencyBoxWhichTriggersAction.SetFocus();
                currencyBoxWhichTriggersAction.AppendText("A");
                FrameworkUnitTestAssertion.Assert(textBox.HasValidationWithMessage("Value Should Be Admin", TimeSpan.FromSeconds(10)), $"Fail: Key Trigger as Trigger Action does not get trigger when focusing on control and pressing 'A' key");
            });
        }

        /// <summary>
        /// Walks four events in one flow. A value change, stopped typing, focus and exit on a
        /// currency box each follow an outcome path to a form with a back button. Clicking back
        /// leads to the next box's form. Each lookup expects the form reached by the previous
        /// click, so the blocks cannot be reordered.
        /// </summary>
        [Test]
        public void OutcomeRuleTest()
        {
            string formId = "14429af9-4228-11eb-9d00-902b34b3f4ae";
            WebTestRunner.RunTest(driver =>
            {
                var runflow = new RunFlowPage(driver, formId);

                //Wait for spinner to stop spinning.
                runflow.WaitForPortalSpinner();

                var currencyBoxOnValueChange = runflow.GetComponentByID<CurrencyBoxCompositeControl>("f4f2e61a-5ff2-40f8-a99d-74eeeb659d67");
                FrameworkUnitTestAssertion.Assert(currencyBoxOnValueChange.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'currencyBoxWithValueChangeEvent' is not loaded on the form");
                currencyBoxOnValueChange.Culture = Culture;
                // Only the value is typed, with no Tabout, so the value-change event alone has to
                // move the flow before WaitForFormSubmit finishes.
                currencyBoxOnValueChange.ValueAsInt = 5;
                runflow.WaitForFormSubmit();
                // The back button has the same component ID on each landing form. It is looked up
                // again after each wait and not reused from the earlier page.
                var button = runflow.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, $"Fail: ButtonCompositeControl as 'backButton' is not loaded on the form. Outcome rule does not get trigger on Value Change event of currency box");
                button.Click();

                runflow.WaitForFormSubmit();
                var currencyBoxOnStoppedTyping = runflow.GetComponentByID<CurrencyBoxCompositeControl>("335698f2-83a9-476d-a564-55cbaa3f393e");
                FrameworkUnitTestAssertion.Assert(currencyBoxOnStoppedTyping.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'currencyBoxWithStoppedTypingEvent' is not loaded on the form");
                currencyBoxOnStoppedTyping.Culture = Culture;
                // This box also receives a typed value with no Tabout. Here the stopped-typing
                // event is what should lead to the back-button form.
                currencyBoxOnStoppedTyping.ValueAsInt = 5;
                runflow.WaitForFormSubmit();
                button = runflow.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, $"Fail: ButtonCompositeControl as 'backButton' is not loaded on the form. Outcome rule does not get trigger on stopped typing event of currency box");
                button.Click();

                runflow.WaitForFormSubmit();
                var currencyBoxOnFocus = runflow.GetComponentByID<CurrencyBoxCompositeControl>("50af13d2-a8b9-479b-812a-db8f408be0c2");
                FrameworkUnitTestAssertion.Assert(currencyBoxOnFocus.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'currencyBoxWithFocusEvent' is not loaded on the form");
                currencyBoxOnFocus.Culture = Culture;
                // Only SetFocus is called, with no typing, so the focus event alone must trigger
                // the outcome.
                currencyBoxOnFocus.SetFocus();
                runflow.WaitForFormSubmit();
                button = runflow.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, $"Fail: ButtonCompositeControl as 'backButton' is not loaded on the form. Outcome rule does not get trigger on focus event of currency box");
                button.Click();

                runflow.WaitForFormSubmit();
                var currencyBoxOnExit = runflow.GetComponentByID<CurrencyBoxCompositeControl>("7654d4db-25ca-4074-a004-d7aa0560aa33");
                FrameworkUnitTestAssertion.Assert(currencyBoxOnExit.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'currencyBoxWithExitEvent' is not loaded on the form");
                currencyBoxOnExit.Culture = Culture;
                // The value is typed and then tabbed out of, so the exit event fires. The final
                // step asserts the back button but does not click it, and the test ends on that
                // form.
                currencyBoxOnExit.ValueAsInt = 5;
                currencyBoxOnExit.Tabout();
                runflow.WaitForFormSubmit();
                button = runflow.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, $"Fail: SilverButton as 'backButton' is not loaded on the form. Outcome rule does not get trigger on Exit event of currency box");
            });
        }

        /// <summary>
        /// Checks which box events trigger data flows, and with what values. The flows fire on
        /// auto-run, startup, focus, exit, value change and stopped typing, and write into shared
        /// receiver boxes. It also checks that retyping an unchanged value does not refire a flow.
        /// Two boxes bound to the same data name must stay in sync. The receiver's value carries
        /// from step to step, so the order of the steps matters.
        /// </summary>
        [Test]
        public void DataFlowTest()
        {
            string formId = "14429b77-4228-11eb-9d00-902b34b3f4ae";
            WebTestRunner.RunTest(driver =>
            {
                var runflow = new RunFlowPage(driver, formId);

                //Wait for spinner to stop spinning.
                runflow.WaitForPortalSpinner();

                // The variable names follow the order of the labels in the failure messages: One
                // is auto-run, Two startup, Three focus, Four exit, Five value change and Six
                // stopped typing. currencyBox and recieveValueFromAllViaDF are the receivers that
                // the assertions read.
                var currencyBoxOne = runflow.GetComponentByID<CurrencyBoxCompositeControl>("9b5af304-77d0-4eb1-93fb-ebd34605491c");
                FrameworkUnitTestAssertion.Assert(currencyBoxOne.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'TriggerDFOnAutoRun' is not loaded on the form");
                var currencyBoxTwo = runflow.GetComponentByID<CurrencyBoxCompositeControl>("91338f4c-6890-4d81-9587-947ed17bc139");
                FrameworkUnitTestAssertion.Assert(currencyBoxTwo.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'TriggerDFOnStartup' is not loaded on the form");
                var currencyBoxThree = runflow.GetComponentByID<CurrencyBoxCompositeControl>("9feee60a-f47d-452d-8ed6-bfaaf1d1265f");
                FrameworkUnitTestAssertion.Assert(currencyBoxThree.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'TriggerDFOnFocus' is not loaded on the form");
                var currencyBoxFour = runflow.GetComponentByID<CurrencyBoxCompositeControl>("aeee260c-a1d5-42ab-92f0-60c52e156279");
                FrameworkUnitTestAssertion.Assert(currencyBoxFour.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'TriggerDFOnExit' is not loaded on the form");
                var currencyBoxFive = runflow.GetComponentByID<CurrencyBoxCompositeControl>("1a00b8b3-49cc-479b-a6d2-5da2f30012ac");
                FrameworkUnitTestAssertion.Assert(currencyBoxFive.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'TriggerDFOnValueChange' is not loaded on the form");
                var currencyBoxSix = runflow.GetComponentByID<CurrencyBoxCompositeControl>("0436d9f4-ce60-42bd-b153-a62b312bdeca");
                FrameworkUnitTestAssertion.Assert(currencyBoxSix.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'TriggerDFOnStoppedTyping' is not loaded on the form");
                var currencyBox = runflow.GetComponentByID<CurrencyBoxCompositeControl>("dee72709-850a-4269-97f7-7537681bd3bc");
                FrameworkUnitTestAssertion.Assert(currencyBox.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'RecieveValueFromCurrencyBoxWhichTriggersAutoRunDF' is not loaded on the form");
                var recieveValueFromAllViaDF = runflow.GetComponentByID<CurrencyBoxCompositeControl>("692094f2-a6e4-4ddc-994d-8dd07b0028b9");
                FrameworkUnitTestAssertion.Assert(recieveValueFromAllViaDF.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'RecieveValueFromAllViaDF' is not loaded on the form");
                var currencyBoxWithSameDataName = runflow.GetComponentByID<CurrencyBoxCompositeControl>("2e11bcbe-c492-46ea-9fe0-50e5af178610");
                FrameworkUnitTestAssertion.Assert(currencyBoxWithSameDataName.IsLoaded, $"Fail: CurrencyBox1 with same data name with CurrencyBox2 is not loaded on the form");
                var currencyBoxWithSameDataNameTwo = runflow.GetComponentByID<CurrencyBoxCompositeControl>("c0e0354b-6f97-47fd-a1af-472ff291b986");
                FrameworkUnitTestAssertion.Assert(currencyBoxWithSameDataNameTwo.IsLoaded, $"Fail: CurrencyBox2 with same data name with CurrencyBox1 is not loaded on the form");


                // All ten boxes get the Culture before the first value check.
                currencyBoxOne.Culture = Culture;
                currencyBoxTwo.Culture = Culture;
                currencyBoxThree.Culture = Culture;
                currencyBoxFour.Culture = Culture;
                currencyBoxFive.Culture = Culture;
                currencyBoxSix.Culture = Culture;
                currencyBox.Culture = Culture;
                recieveValueFromAllViaDF.Culture = Culture;
                currencyBoxWithSameDataName.Culture = Culture;
                currencyBoxWithSameDataNameTwo.Culture = Culture;

                // Before any input, the auto-run flow fed by currencyBoxOne must already have put
                // 1 into currencyBox. Typing 11 into currencyBoxOne must then update currencyBox
                // to 11.
                FrameworkUnitTestAssertion.Assert(currencyBox.IsIntValueMatched(1), $"Fail: Data flow does not get trigger by AutoRun data flow. Value does not match. Expected value: '1' but Actual Value: '{currencyBox.ValueAsInt}'.", 8);

                currencyBoxOne.ValueAsInt = 11;
                FrameworkUnitTestAssertion.Assert(currencyBox.IsIntValueMatched(11), $"Fail: Data flow does not get trigger by AutoRun data flow when changing value at runtime. Value does not match. Expected value: '11' but Actual Value: '{currencyBox.ValueAsInt}'.");

                // The startup flow sets the shared receiver to 2 when the form loads. Each later
                // step overwrites this receiver, so every expected value depends on the step
                // before it.
                FrameworkUnitTestAssertion.Assert(recieveValueFromAllViaDF.IsIntValueMatched(2), $"Fail: Data flow does not get trigger on startup. Value does not match. Expected value: '2' but Actual Value: '{recieveValueFromAllViaDF.ValueAsInt}'.");

                // Focusing the focus-trigger box runs its flow and writes 3. IsActiveWithWait
                // first confirms that focus really arrived before the receiver is checked.
                currencyBoxThree.SetFocus();
                FrameworkUnitTestAssertion.Assert(currencyBoxThree.IsActiveWithWait(), $"Fail: Currency Box as 'TriggerDFOnFocus' does not get focus.");
                FrameworkUnitTestAssertion.Assert(recieveValueFromAllViaDF.IsIntValueMatched(3), $"Fail: Data flow does not get trigger on focus event. Value does not match. Expected value: '3' but Actual Value: '{recieveValueFromAllViaDF.ValueAsInt}'.");

                // Sequence: 33 is typed into box three, focus moves to the receiver, then focus
                // returns to box three. Focus must leave and come back for the focus event to fire
                // again, and this time the flow carries 33.
                currencyBoxThree.ValueAsInt = 33;
                recieveValueFromAllViaDF.SetFocus();
                FrameworkUnitTestAssertion.Assert(recieveValueFromAllViaDF.IsActiveWithWait(), $"Fail: Currency Box as 'RecieveValueFromAllViaDF' does not get focus.");

                currencyBoxThree.SetFocus();
                FrameworkUnitTestAssertion.Assert(currencyBoxThree.IsActiveWithWait(), $"Fail: Currency Box as 'TriggerDFOnFocus' does not get focus.");
                FrameworkUnitTestAssertion.Assert(recieveValueFromAllViaDF.IsIntValueMatched(33), $"Fail: Data flow does not get trigger on focus event. Value does not match. Expected value: '33' but Actual Value: '{recieveValueFromAllViaDF.ValueAsInt}'.");

                // Entering and then leaving the exit-trigger box without typing writes 4. Typing
                // 44 and tabbing out then writes 44.
                currencyBoxFour.SetFocus();
                currencyBoxFour.Tabout();
                FrameworkUnitTestAssertion.Assert(recieveValueFromAllViaDF.IsIntValueMatched(4), $"Fail: Data flow does not get trigger on exit event. Value does not match. Expected value: '4' but Actual Value: '{recieveValueFromAllViaDF.ValueAsInt}'.");

                currencyBoxFour.SetFocus();
                currencyBoxFour.ValueAsInt = 44;
                currencyBoxFour.Tabout();
                FrameworkUnitTestAssertion.Assert(recieveValueFromAllViaDF.IsIntValueMatched(44), $"Fail: Data flow does not get trigger on exit event. Value does not match. Expected value: '44' but Actual Value: '{recieveValueFromAllViaDF.ValueAsInt}'.");

                // A typed value with no Tabout must reach the receiver through the value-change
                // flow alone: 55.
                currencyBoxFive.ValueAsInt = 55;
                FrameworkUnitTestAssertion.Assert(recieveValueFromAllViaDF.IsIntValueMatched(55), $"Fail: Data flow does not get trigger on value change event. Value does not match. Expected value: '55' but Actual Value: '{recieveValueFromAllViaDF.ValueAsInt}'.");

                // Focusing the stopped-typing box and tabbing out without typing must not run its
                // flow, so the receiver stays at the 55 from the previous step. The tab is
                // expected to land on box five.
                currencyBoxSix.SetFocus();
                FrameworkUnitTestAssertion.Assert(currencyBoxSix.IsActiveWithWait(), $"Fail: Currency Box as 'TriggerDFOnStoppedTyping' does not get focus.");
                currencyBoxSix.Tabout();
                FrameworkUnitTestAssertion.Assert(currencyBoxFive.IsActiveWithWait(), $"Fail: Currency Box as 'TriggerDFOnValueChange' does not get focus after tabbing out from the 'TriggerDFOnStoppedTyping' CurrencyBox");
                FrameworkUnitTestAssertion.Assert(recieveValueFromAllViaDF.IsIntValueMatched(55), $"Fail: Value does not match. Data flow gets triggered via exit event when setting trigger as stopped typing. Expected value: '55' but Actual Value: '{recieveValueFromAllViaDF.ValueAsInt}'.");

                // Typing 66 into the stopped-typing box runs its flow, so the receiver moves from
                // 55 to 66.
                currencyBoxSix.ValueAsInt = 66;
                FrameworkUnitTestAssertion.Assert(recieveValueFromAllViaDF.IsIntValueMatched(66), $"Fail: Data flow does not get trigger on value change event. Value does not match. Expected value: '66' but Actual Value: '{recieveValueFromAllViaDF.ValueAsInt}'.");

                // The receiver is set directly to 99. Clear runs first, then the value is written,
                // and the read-back confirms the control accepts manual input.
                recieveValueFromAllViaDF.SetFocus();
                recieveValueFromAllViaDF.Clear();
                recieveValueFromAllViaDF.ValueAsInt = 99;
                FrameworkUnitTestAssertion.Assert(recieveValueFromAllViaDF.IsIntValueMatched(99), $"Fail: Unable to set value. Value does not match. Expected value: '99' but Actual Value: '{recieveValueFromAllViaDF.ValueAsInt}'.");

                // Ctrl+A selects box five's existing 55, and typing '55' replaces it with the same
                // value. No value-change flow should fire, so the receiver keeps 99 and not 55.
                currencyBoxFive.SetFocus();
                currencyBoxFive.AppendText(Keys.Control + "A");
                currencyBoxFive.AppendText("55");
                FrameworkUnitTestAssertion.Assert(recieveValueFromAllViaDF.IsIntValueMatched(99), $"Fail: Data flow should not get trigger when providing same value but here it is getting triggered. Value does not match. Expected value: '99' but Actual Value: '{recieveValueFromAllViaDF.ValueAsInt}'.");

                // Both boxes share one data name with the constant 7. An edit on either box,
                // followed by a tab-out, must appear in the other: 77 from the first box, then 777
                // from the second.
                FrameworkUnitTestAssertion.Assert(currencyBoxWithSameDataName.ValueAsInt == 7 && currencyBoxWithSameDataName.ValueAsInt == currencyBoxWithSameDataNameTwo.ValueAsInt, $"Fail: Value on both CurrencyBox 1 and 2 does not match, when both control has same data name. Expected constant value: '7', value On First CurrencyBox:'{currencyBoxWithSameDataName.ValueAsInt}' and Value On Second CurrencyBox:{currencyBoxWithSameDataNameTwo.ValueAsInt}.");
                currencyBoxWithSameDataName.ValueAsInt = 77;
                currencyBoxWithSameDataName.Tabout();
                FrameworkUnitTestAssertion.Assert(currencyBoxWithSameDataName.IsIntValueMatched(77), $"Fail: CurrencyBox 1 value not changed when providing on it. Expected value: '77' but Actual value: '{currencyBoxWithSameDataName.ValueAsInt}'.");
                FrameworkUnitTestAssertion.Assert(currencyBoxWithSameDataNameTwo.IsIntValueMatched(77), $"Fail: CurrencyBox 2 does not get updated when changing value on the CurrencyBox 1 when both have same input data name. Expected value: '77' but Actual value: '{currencyBoxWithSameDataNameTwo.ValueAsInt}'.");

                currencyBoxWithSameDataNameTwo.ValueAsInt = 777;
                currencyBoxWithSameDataNameTwo.Tabout();
                FrameworkUnitTestAssertion.Assert(currencyBoxWithSameDataNameTwo.IsIntValueMatched(777), $"Fail: CurrencyBox 2 value not changed when providing on it. Expected value: '777' but Actual value: '{currencyBoxWithSameDataNameTwo.ValueAsInt}'.");
                FrameworkUnitTestAssertion.Assert(currencyBoxWithSameDataName.IsIntValueMatched(777), $"Fail: CurrencyBox 1 does not get updated when changing value on the CurrencyBox 2 when both have same input data name. Expected value: '777' but Actual value: '{currencyBoxWithSameDataName.ValueAsInt}'.");
            });
        }

        /// <summary>
        /// Checks range limits on decimal, int and double boxes, on a box with a negative minimum,
        /// and on a box whose limits come from the flow. Each typed value is read back after
        /// Tabout, and a value outside the range is expected to snap to the nearer limit.
        /// </summary>
        [Test]
        public void MinMaxValueTest()
        {
            string formId = "14429aca-4228-11eb-9d00-902b34b3f4ae";
            WebTestRunner.RunTest(driver =>
            {
                // Opens the form with credentials. The button is looked up but never asserted
                // loaded or clicked in this test.
                var runflow = new RunFlowPage(driver, formId, UserId, Password);

                //Wait for spinner to stop spinning.
                runflow.WaitForPortalSpinner();

                var button = runflow.GetComponentByID<ButtonCompositeControl>("c0c87c2f-385c-4b29-853a-73f1d51a2231");
                var minMaxDecimalCurrencyBox = runflow.GetComponentByID<CurrencyBoxCompositeControl>("3d7b29f9-5394-4df1-a2a6-face2922f189");
                var minMaxIntCurrencyBox = runflow.GetComponentByID<CurrencyBoxCompositeControl>("b6facf3f-2679-4cd8-9cf6-4e0c565b39f9");
                var minMaxDoubleCurrencyBox = runflow.GetComponentByID<CurrencyBoxCompositeControl>("aa3ec44b-cdd5-4517-8bdd-17e8c746f746");
                var negativeMinValueCurrencyBox = runflow.GetComponentByID<CurrencyBoxCompositeControl>("b8dbb889-cc81-48ae-976d-304f96dc8fb8");
                var minMaxFromFlowCurrencyBox = runflow.GetComponentByID<CurrencyBoxCompositeControl>("1b020319-578e-4a12-95c1-c0326085d0cf");
                var sendValueCurrencyBox = runflow.GetComponentByID<CurrencyBoxCompositeControl>("92b611ea-a1e9-429b-8da1-058269460e3b");

                FrameworkUnitTestAssertion.Assert(minMaxDecimalCurrencyBox.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'minMaxDecimalCurrencyBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(minMaxIntCurrencyBox.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'minMaxIntegerTypeCurrencyBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(minMaxDoubleCurrencyBox.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'minMaxDoubleTypeCurrencyBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(negativeMinValueCurrencyBox.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'negativeMinValueCurrencyBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(minMaxFromFlowCurrencyBox.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'minMaxFromFlowCurrencyBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(sendValueCurrencyBox.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'senderCurrencyBox' is not loaded on the form");

                minMaxDecimalCurrencyBox.Culture = Culture;
                minMaxIntCurrencyBox.Culture = Culture;
                minMaxDoubleCurrencyBox.Culture = Culture;
                negativeMinValueCurrencyBox.Culture = Culture;
                minMaxFromFlowCurrencyBox.Culture = Culture;
                sendValueCurrencyBox.Culture = Culture;

                // Starting values: 10.00, 100 and 500.00. These equal the minimums that the
                // clamping checks below expect, and the negative-minimum box starts at 0.00.
                FrameworkUnitTestAssertion.Assert(minMaxDecimalCurrencyBox.ValueAsDecimal == 10.00m, $"Initial Value Of Decimal Type CurrencyBox. Expected '10.00' received " + minMaxDecimalCurrencyBox.Text);
                FrameworkUnitTestAssertion.Assert(minMaxIntCurrencyBox.ValueAsInt == 100, $"Initial Value Of Integer Type CurrencyBox. Expected '100' received " + minMaxIntCurrencyBox.Text);
                FrameworkUnitTestAssertion.Assert(minMaxDoubleCurrencyBox.ValueAsDouble == 500.00, $"Initial Value Of Double Type CurrencyBox. Expected '500.00' received " + minMaxDoubleCurrencyBox.Text);
                FrameworkUnitTestAssertion.Assert(negativeMinValueCurrencyBox.ValueAsDecimal == 0.00m, $"Initial Value Of CurrencyBox. Expected '0.00' received " + negativeMinValueCurrencyBox.Text);

                // Decimal range traced: 9.00 rises to the minimum of 10.00. 2147483650.00 falls to
                // 2147483647.00. -99.00 rises back to 10.00.
                minMaxDecimalCurrencyBox.ValueAsDecimal = 9.00m;
                minMaxDecimalCurrencyBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxDecimalCurrencyBox.ValueAsDecimal == 10.00m, $"Value Of Decimal Type CurrencyBox. Expected '10.00' received " + minMaxDecimalCurrencyBox.Text);
                minMaxDecimalCurrencyBox.ValueAsDecimal = 2147483650.00m;
                minMaxDecimalCurrencyBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxDecimalCurrencyBox.ValueAsDecimal == 2147483647.00m, $"Value Of Decimal Type CurrencyBox. Expected '2,147,483,647.00' received " + minMaxDecimalCurrencyBox.Text);
                minMaxDecimalCurrencyBox.ValueAsDecimal = -99.00m;
                minMaxDecimalCurrencyBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxDecimalCurrencyBox.ValueAsDecimal == 10.00m, $"Value Of Decimal Type CurrencyBox. Expected '10.00m' received " + minMaxDecimalCurrencyBox.Text);

                // Int range traced: 99 rises to 100, 5001 falls to 5000, and -99 rises to 100.
                minMaxIntCurrencyBox.ValueAsInt = 99;
                minMaxIntCurrencyBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxIntCurrencyBox.ValueAsInt == 100, $"Value Of Integer Type CurrencyBox. Expected '100' received " + minMaxIntCurrencyBox.Text);
                minMaxIntCurrencyBox.ValueAsInt = 5001;
                minMaxIntCurrencyBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxIntCurrencyBox.ValueAsInt == 5000, $"Value Of Integer Type CurrencyBox. Expected '5,000' received " + minMaxIntCurrencyBox.Text);
                minMaxIntCurrencyBox.ValueAsInt = -99;
                minMaxIntCurrencyBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxIntCurrencyBox.ValueAsInt == 100, $"Value Of Integer Type CurrencyBox. Expected '100' received " + minMaxIntCurrencyBox.Text);

                // Double range traced: 499.99 rises to 500.00, 2000.123 falls to 2000.00, and
                // -111.123 rises to 500.00.
                minMaxDoubleCurrencyBox.ValueAsDouble = 499.99;
                minMaxDoubleCurrencyBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxDoubleCurrencyBox.ValueAsDouble == 500.00, $"Value Of Double Type CurrencyBox. Expected '500.00' received " + minMaxDoubleCurrencyBox.Text);
                minMaxDoubleCurrencyBox.ValueAsDouble = 2000.123;
                minMaxDoubleCurrencyBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxDoubleCurrencyBox.ValueAsDouble == 2000.00, $"Value Of Double Type CurrencyBox. Expected '2,000.00' received " + minMaxDoubleCurrencyBox.Text);
                minMaxDoubleCurrencyBox.ValueAsDouble = -111.123;
                minMaxDoubleCurrencyBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxDoubleCurrencyBox.ValueAsDouble == 500.00, $"Value Of Double Type CurrencyBox. Expected '500.00' received " + minMaxDoubleCurrencyBox.Text);


                // A minimum below zero is kept: -30.00 rises only to -20.00, not to zero. 400.00
                // falls to a maximum of 300.00.
                negativeMinValueCurrencyBox.ValueAsDecimal = -30.00m;
                negativeMinValueCurrencyBox.Tabout();
                FrameworkUnitTestAssertion.Assert(negativeMinValueCurrencyBox.ValueAsDecimal == -20.00m, $"Value Of Double Type CurrencyBox. Expected '500.00' received " + negativeMinValueCurrencyBox.Text);
                negativeMinValueCurrencyBox.ValueAsDecimal = 400.00m;
                negativeMinValueCurrencyBox.Tabout();
                FrameworkUnitTestAssertion.Assert(negativeMinValueCurrencyBox.ValueAsDecimal == 300.00m, $"Value Of Double Type CurrencyBox. Expected '500.00' received " + negativeMinValueCurrencyBox.Text);


                // Values typed into the sender, with no Tabout, reach the flow-limited box with
                // its flow limits of 10 to 50 applied. 35 passes through unchanged, 4 becomes 10,
                // and 75 becomes 50.
                sendValueCurrencyBox.ValueAsInt = 35;
                FrameworkUnitTestAssertion.Assert(minMaxFromFlowCurrencyBox.IsIntValueMatched(35), $"Fail: When minimum value limit '10' is set from flow.Expected: 35, Received: {minMaxFromFlowCurrencyBox.Text}");
                sendValueCurrencyBox.ValueAsInt = 4;
                FrameworkUnitTestAssertion.Assert(minMaxFromFlowCurrencyBox.IsIntValueMatched(10), $"Fail: When minimum value limit '10' is set from flow. Expected: 10, Received: {minMaxFromFlowCurrencyBox.Text}");

                sendValueCurrencyBox.ValueAsInt = 75;
                FrameworkUnitTestAssertion.Assert(minMaxFromFlowCurrencyBox.IsIntValueMatched(50), $"Fail:  When minimum value limit '10' is set from flow. Expected: 50, Received: {minMaxFromFlowCurrencyBox.Text}");

                // The same flow limits apply when typing directly into the limited box and tabbing
                // out: 5 becomes 10, and 60 becomes 50.
                minMaxFromFlowCurrencyBox.ValueAsInt = 5;
                minMaxFromFlowCurrencyBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxFromFlowCurrencyBox.ValueAsInt == 10, $"Fail: When minimum value limit '10' is set from flow. Expected: 10, Received: {minMaxFromFlowCurrencyBox.Text}");

                minMaxFromFlowCurrencyBox.ValueAsInt = 60;
                minMaxFromFlowCurrencyBox.Tabout();
                FrameworkUnitTestAssertion.Assert(minMaxFromFlowCurrencyBox.ValueAsInt == 50, $"Fail: When max value limit '50' is set from flow. Expected: 50, Received: {minMaxFromFlowCurrencyBox.Text}");
            });
        }

        /// <summary>
        /// Checks validation rules fired at startup, on value change, stopped typing, focus and
        /// exit, and on the outcome path. It also checks required fields that allow null. Each
        /// event-driven rule shows 'Value should be 5' when the value is not 5 and clears when it
        /// becomes 5. The later steps rely on the state left by the earlier ones.
        /// </summary>
        [Test]
        public void ValidationRuleTest()
        {
            string formId = "14429baa-4228-11eb-9d00-902b34b3f4ae";
            WebTestRunner.RunTest(driver =>
            {
                var runflow = new RunFlowPage(driver, formId);

                //Wait for spinner to stop spinning.
                runflow.WaitForPortalSpinner();

                var currencyBoxTriggersValidationAtStartup = runflow.GetComponentByID<CurrencyBoxCompositeControl>("e75d70f6-d855-46c1-9fbd-1d192adca37d");
                FrameworkUnitTestAssertion.Assert(currencyBoxTriggersValidationAtStartup.IsLoaded, $"Fail: CurrencyBoxCompositeControl which triggers rule at startup is not loaded on the form");
                var currencyBoxTriggersValidationOnValueChange = runflow.GetComponentByID<CurrencyBoxCompositeControl>("ae7cb2c9-9f95-421a-9c6f-38c0ee1460be");
                FrameworkUnitTestAssertion.Assert(currencyBoxTriggersValidationOnValueChange.IsLoaded, $"Fail: CurrencyBoxCompositeControl which triggers rule at value change event is not loaded on the form");
                var currencyBoxTriggersValidationOnStoppedTyping = runflow.GetComponentByID<CurrencyBoxCompositeControl>("9352724e-cf92-48c1-b1e0-2fcbfa18b5dd");
                FrameworkUnitTestAssertion.Assert(currencyBoxTriggersValidationOnStoppedTyping.IsLoaded, $"Fail: CurrencyBoxCompositeControl which triggers rule at stopped typing event is not loaded on the form");
                var currencyBoxRunValidationOnFocus = runflow.GetComponentByID<CurrencyBoxCompositeControl>("affddcbc-aad0-4051-b802-3da4513d44a8");
                FrameworkUnitTestAssertion.Assert(currencyBoxRunValidationOnFocus.IsLoaded, $"Fail: CurrencyBoxCompositeControl which triggers rule at focus event is not loaded on the form");
                var currencyBoxTriggersValidationOnExit = runflow.GetComponentByID<CurrencyBoxCompositeControl>("6266f041-1e79-44d6-81b5-6ef444cefe4b");
                FrameworkUnitTestAssertion.Assert(currencyBoxTriggersValidationOnExit.IsLoaded, $"Fail: CurrencyBoxCompositeControl which triggers rule at exit event is not loaded on the form");
                var currencyBoxTriggersValidationAllOutcomePath = runflow.GetComponentByID<CurrencyBoxCompositeControl>("f0d3571f-13d8-4769-bd5d-b5fde9c0c16c");
                FrameworkUnitTestAssertion.Assert(currencyBoxTriggersValidationAllOutcomePath.IsLoaded, $"Fail: CurrencyBoxCompositeControl which triggers rule on all outcome path is not loaded on the form");
                var submitButton = runflow.GetComponentByID<ButtonCompositeControl>("c0c87c2f-385c-4b29-853a-73f1d51a2231");
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, $"Fail: SilverButton is not loaded on the first form");

                var currencyBoxRequiredAllowNullValueAsTrue = runflow.GetComponentByID<CurrencyBoxCompositeControl>("8c2fdc8a-9c3c-4e0f-8f7a-f8a98731c205");
                FrameworkUnitTestAssertion.Assert(currencyBoxRequiredAllowNullValueAsTrue.IsLoaded, $"Fail: CurrencyBoxCompositeControl which is marked as required outcome scenario with allow null value as true is not loaded on the form");
                var currencyBoxRequiredOverrideMessageAllowNullValueAsTrue = runflow.GetComponentByID<CurrencyBoxCompositeControl>("bca51953-0930-4bc5-9336-f0db83ef7acf");
                FrameworkUnitTestAssertion.Assert(currencyBoxRequiredOverrideMessageAllowNullValueAsTrue.IsLoaded, $"Fail: CurrencyBoxCompositeControl which is marked as required outcome scenario with override message allow null value as true is not loaded on the form");

                currencyBoxTriggersValidationAtStartup.Culture = Culture;
                currencyBoxTriggersValidationOnValueChange.Culture = Culture;
                currencyBoxTriggersValidationOnStoppedTyping.Culture = Culture;
                currencyBoxRunValidationOnFocus.Culture = Culture;
                currencyBoxTriggersValidationOnExit.Culture = Culture;
                currencyBoxTriggersValidationAllOutcomePath.Culture = Culture;
                currencyBoxRequiredAllowNullValueAsTrue.Culture = Culture;
                currencyBoxRequiredOverrideMessageAllowNullValueAsTrue.Culture = Culture;

                // Before any input, every box except the startup one must show no validation. This
                // proves that the later messages come from the events the test fires.
                currencyBoxTriggersValidationOnValueChange.EnsureNoValidation();
                currencyBoxTriggersValidationOnStoppedTyping.EnsureNoValidation();
                currencyBoxRunValidationOnFocus.EnsureNoValidation();
                currencyBoxTriggersValidationOnExit.EnsureNoValidation();
                currencyBoxTriggersValidationAllOutcomePath.EnsureNoValidation();
                currencyBoxRequiredAllowNullValueAsTrue.EnsureNoValidation();
                currencyBoxRequiredOverrideMessageAllowNullValueAsTrue.EnsureNoValidation();

                // The startup rule is the only one expected before interaction, and it shows as a
                // warning, not a fatal validation.
                currencyBoxTriggersValidationAtStartup.AssertHasWarningValidationWithMessage("Value should be 5");

                // The first submit must show the rule's message on the outcome-path box. Setting
                // it to 5 and submitting again clears that failure. The value-change box, still
                // unedited, must stay free of validation after the second submit.
                submitButton.Click();
                FrameworkUnitTestAssertion.Assert(currencyBoxTriggersValidationAllOutcomePath.HasValidationWithMessage("Value should be 5", TimeSpan.FromSeconds(10)), $"Fail: Validation rule does not trigger via outcome path. Fatal validation is not shown on the control  when rule evaluates false.");
                currencyBoxTriggersValidationAllOutcomePath.ValueAsInt = 5;
                submitButton.Click();
                currencyBoxTriggersValidationOnValueChange.EnsureNoValidation();

                // The two required boxes show their messages after the submits above. One uses the
                // default 'Required' text, the other an overridden message.
                FrameworkUnitTestAssertion.Assert(currencyBoxRequiredAllowNullValueAsTrue.HasValidationWithMessage("'Required' must be specified", TimeSpan.FromSeconds(10)), $"Fail: Fatal validation is not shown on the control when no value is present and marked as required.");

                FrameworkUnitTestAssertion.Assert(currencyBoxRequiredOverrideMessageAllowNullValueAsTrue.HasValidationWithMessage("Should have some value", TimeSpan.FromSeconds(10)), $"Fail: Fatal validation is not shown on the control when no value is present and marked as required along with override validation message.");

                // Value change traced: 8 should show the message within 20 seconds, and 5 should
                // clear it. No Tabout is used, so only the value-change event can apply the rule.
                currencyBoxTriggersValidationOnValueChange.ValueAsInt = 8;
                FrameworkUnitTestAssertion.Assert(currencyBoxTriggersValidationOnValueChange.HasValidationWithMessage("Value should be 5", TimeSpan.FromSeconds(20)), $"Fail: Validation rule does not trigger via value change event. Validation is not shown on the control when rule evaluates false.");

                currencyBoxTriggersValidationOnValueChange.ValueAsInt = 5;
                FrameworkUnitTestAssertion.Assert(currencyBoxTriggersValidationOnValueChange.WaitUntilAllValidationsGone(), $"Fail: Validation rule does not trigger via value change event. Validation should get hide when rule evaluates true.");

                // The exit rule is checked three times: 8, then 5, then 8, each followed by
                // Tabout. The third step proves the rule fires again after it has passed once. The
                // value 8 is left in place for the final check of the test.
                currencyBoxTriggersValidationOnExit.ValueAsInt = 8;
                currencyBoxTriggersValidationOnExit.Tabout();
                FrameworkUnitTestAssertion.Assert(currencyBoxTriggersValidationOnExit.HasValidationWithMessage("Value should be 5", TimeSpan.FromSeconds(10)), $"Fail: Validation rule does not trigger via exit event. Validation is not shown on the control when rule evaluates false.");

                currencyBoxTriggersValidationOnExit.ValueAsInt = 5;
                currencyBoxTriggersValidationOnExit.Tabout();
                FrameworkUnitTestAssertion.Assert(currencyBoxTriggersValidationOnExit.WaitUntilAllValidationsGone(), $"Fail: Validation rule does not trigger via exit event. Validation should get hide when rule evaluates true.");

                currencyBoxTriggersValidationOnExit.ValueAsInt = 8;
                currencyBoxTriggersValidationOnExit.Tabout();
                FrameworkUnitTestAssertion.Assert(currencyBoxTriggersValidationOnExit.HasValidationWithMessage("Value should be 5", TimeSpan.FromSeconds(10)), $"Fail: Validation rule does not trigger via exit event for the second time. Validation is not shown on the control when rule evaluates false.");

                // Stopped typing is given the same 20-second wait as value change. Again 8 shows
                // the message and 5 clears it.
                currencyBoxTriggersValidationOnStoppedTyping.ValueAsInt = 8;
                FrameworkUnitTestAssertion.Assert(currencyBoxTriggersValidationOnStoppedTyping.HasValidationWithMessage("Value should be 5", TimeSpan.FromSeconds(20)), $"Fail: Validation rule does not trigger via stopped typing event. Validation is not shown on the control when rule evaluates false.");

                currencyBoxTriggersValidationOnStoppedTyping.ValueAsInt = 5;
                FrameworkUnitTestAssertion.Assert(currencyBoxTriggersValidationOnStoppedTyping.WaitUntilAllValidationsGone(), $"Fail: Validation rule does not trigger via stopped typing event. Validation should get hide when rule evaluates true.");

                // Focusing the box fires the rule against its unchanged value, which the message
                // shows is not 5. After 5 is typed, the test tabs out and refocuses so that the
                // focus event runs again and clears the message.
                currencyBoxRunValidationOnFocus.SetFocus();
                FrameworkUnitTestAssertion.Assert(currencyBoxRunValidationOnFocus.HasValidationWithMessage("Value should be 5", TimeSpan.FromSeconds(10)), $"Fail: Validation rule does not trigger via focus event. Validation is not shown on the control when rule evaluates false.");

                currencyBoxRunValidationOnFocus.ValueAsInt = 5;
                currencyBoxRunValidationOnFocus.Tabout();
                currencyBoxRunValidationOnFocus.SetFocus();
                FrameworkUnitTestAssertion.Assert(currencyBoxRunValidationOnFocus.WaitUntilAllValidationsGone(), $"Fail: Validation rule does not trigger via focus event. Validation should get hide when rule evaluates true.");
                // The exit box was left at 8 several steps earlier. Its message must still be
                // shown after the later events on other boxes.
                FrameworkUnitTestAssertion.Assert(currencyBoxTriggersValidationOnExit.HasValidationWithMessage("Value should be 5", TimeSpan.FromSeconds(10)), $"Fail: Validation trigger via exit event gets hide after sometime. Validation is not shown on the control when rule evaluates false.");

            });
        }

        /// <summary>
        /// Typing a string with no digits into each numeric box and tabbing out must leave the
        /// value at zero. The zeros must also be submitted to the second form. The form and
        /// component IDs match BasicTest, so the starting zeros come from the same definition.
        /// </summary>
        [Test]
        public void BadInputTest()
        {
            string formId = "14429b7a-4228-11eb-9d00-902b34b3f4ae";
            WebTestRunner.RunTest(driver =>
            {
                var runflow = new RunFlowPage(driver, formId, UserId, Password);

                //Wait for spinner to stop spinning.
                runflow.WaitForPortalSpinner();

                var intCurrencyBox = runflow.GetComponentByID<CurrencyBoxCompositeControl>("8f4d0d2a-ff1b-4946-a5c6-bbd6a058f847");
                var decimalCurrencyBox = runflow.GetComponentByID<CurrencyBoxCompositeControl>("55788c73-17ea-40cc-8f09-cf411f04da71");
                var doubleCurrencyBox = runflow.GetComponentByID<CurrencyBoxCompositeControl>("9c929ad4-82a4-4be8-a762-ce88a4f39ad7");
                var submitButton = runflow.GetComponentByID<ButtonCompositeControl>("c0c87c2f-385c-4b29-853a-73f1d51a2231");

                FrameworkUnitTestAssertion.Assert(intCurrencyBox.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'intCurrencyBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(decimalCurrencyBox.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'decimalCurrencyBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(doubleCurrencyBox.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'doubleCurrencyBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, $"Fail: ButtonCompositeControl is not loaded on the form");

                intCurrencyBox.Culture = Culture;
                decimalCurrencyBox.Culture = Culture;
                doubleCurrencyBox.Culture = Culture;

                // The input is a letter followed by punctuation only, so it holds no number. Each
                // box type is expected to fall back to its zero: 0, 0.00m and 0.00.
                intCurrencyBox.Text = "A~!@#$%^&*()_+|{}:<>?";
                intCurrencyBox.Tabout();
                FrameworkUnitTestAssertion.Assert(intCurrencyBox.IsIntValueMatched(0), $"Fail: Initial value of int type number box does not matched for the bad input. Expected '0' received {intCurrencyBox.ValueAsInt}");

                decimalCurrencyBox.Text = "A~!@#$%^&*()_+|{}:<>?";
                decimalCurrencyBox.Tabout();
                FrameworkUnitTestAssertion.Assert(decimalCurrencyBox.IsDecimalValueMatched(0.00m), $"Fail: Initial value of decimal type number box does not matched for the bad input. Expected '0.00' received {decimalCurrencyBox.ValueAsDecimal}");

                doubleCurrencyBox.Text = "A~!@#$%^&*()_+|{}:<>?";
                doubleCurrencyBox.Tabout();
                FrameworkUnitTestAssertion.Assert(doubleCurrencyBox.IsDoubleValueMatched(0.00), $"Fail: Initial value of double type number box does not matched for the bad input. Expected '0.00' received {doubleCurrencyBox.ValueAsDouble}");

                // Submit, then wait for the next form before the lookups. The decimal and double
                // IDs repeat the first form's IDs, as in BasicTest.
                submitButton.Click();
                runflow.WaitForFormSubmit();
                var intCurrencyBoxAfterSubmit = runflow.GetComponentByID<CurrencyBoxCompositeControl>("76945c3a-ad27-45cf-9340-13345505422c");
                FrameworkUnitTestAssertion.Assert(intCurrencyBoxAfterSubmit.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'intCurrencyBoxAfterSubmit' is not loaded on the 2nd form");
                var decimalCurrencyBoxAfterSubmit = runflow.GetComponentByID<CurrencyBoxCompositeControl>("55788c73-17ea-40cc-8f09-cf411f04da71");
                FrameworkUnitTestAssertion.Assert(decimalCurrencyBoxAfterSubmit.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'decimalCurrencyBoxAfterSubmit' is not loaded on the 2nd form");
                var doubleCurrencyBoxAfterSubmit = runflow.GetComponentByID<CurrencyBoxCompositeControl>("9c929ad4-82a4-4be8-a762-ce88a4f39ad7");
                FrameworkUnitTestAssertion.Assert(doubleCurrencyBoxAfterSubmit.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'doubleCurrencyBoxAfterSubmit' is not loaded on the 2nd form");

                intCurrencyBoxAfterSubmit.Culture = Culture;
                decimalCurrencyBoxAfterSubmit.Culture = Culture;
                doubleCurrencyBoxAfterSubmit.Culture = Culture;

                // The zeros must survive submission in each type. This confirms that the bad text
                // was not passed on as a value.
                FrameworkUnitTestAssertion.Assert(intCurrencyBoxAfterSubmit.ValueAsInt == 0, $"IntCurrencyBoxAfterSubmit Expected 0 received " + intCurrencyBoxAfterSubmit.Text);
                FrameworkUnitTestAssertion.Assert(decimalCurrencyBoxAfterSubmit.ValueAsDecimal == 0.00m, $"DecimalCurrencyBoxAfterSubmit Expected 0.00 received " + decimalCurrencyBoxAfterSubmit.Text);
                FrameworkUnitTestAssertion.Assert(doubleCurrencyBoxAfterSubmit.ValueAsDouble == 0.00, $"DoubleCurrencyBoxAfterSubmit Expected 0.00 received " + doubleCurrencyBoxAfterSubmit.Text);
            });
        }

        /// <summary>
        /// The first form checks enable and disable rules. Text boxes are enabled or disabled by
        /// currency-box events, and one currency box's value is hidden while it is disabled. After
        /// submit, the second form checks show and hide rules driven by the same four events. In
        /// both halves, 5 makes a rule true and 55 makes it false.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            string formId = "14429b6a-4228-11eb-9d00-902b34b3f4ae";

            WebTestRunner.RunTest(driver =>
            {
                var runflow = new RunFlowPage(driver, formId, UserId, Password);

                //Wait for spinner to stop spinning.
                runflow.WaitForPortalSpinner();

                var currencyBoxHideShowOnValueChange = runflow.GetComponentByID<CurrencyBoxCompositeControl>("de137584-826b-4139-906a-9c29396dd6be");
                FrameworkUnitTestAssertion.Assert(currencyBoxHideShowOnValueChange.IsLoaded, $"Fail: CurrencyBoxCompositeControl which triggers rule at value change event is not loaded on the form");
                var currencyBoxHideShowOnStoppedTyping = runflow.GetComponentByID<CurrencyBoxCompositeControl>("72314354-ed48-419b-8822-d45b17b9eca9");
                FrameworkUnitTestAssertion.Assert(currencyBoxHideShowOnStoppedTyping.IsLoaded, $"Fail: CurrencyBoxCompositeControl which triggers rule at stopped typing event is not loaded on the form");
                var currencyBoxHideShowOnFocus = runflow.GetComponentByID<CurrencyBoxCompositeControl>("9594d591-b55e-4372-acee-a0c06f9436c4");
                FrameworkUnitTestAssertion.Assert(currencyBoxHideShowOnFocus.IsLoaded, $"Fail: CurrencyBoxCompositeControl which triggers rule at focus event is not loaded on the form");
                var currencyBoxHideShowOnExit = runflow.GetComponentByID<CurrencyBoxCompositeControl>("e1298113-4da4-4b31-992b-2f42bea6a865");
                FrameworkUnitTestAssertion.Assert(currencyBoxHideShowOnExit.IsLoaded, $"Fail: CurrencyBoxCompositeControl which triggers rule at exit event is not loaded on the form");
                var submitButton = runflow.GetComponentByID<ButtonCompositeControl>("c0c87c2f-385c-4b29-853a-73f1d51a2231");
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, $"Fail: SilverButton is not loaded on the first form");

                // These two boxes form a pair. Typing into controlDisableAndHidden is expected to
                // disable controlWhoseValueGetsHiddenOnDisable and hide its value.
                var controlDisableAndHidden = runflow.GetComponentByID<CurrencyBoxCompositeControl>("810752bf-fdc6-4a0c-a305-465f1208eea7");
                FrameworkUnitTestAssertion.Assert(controlDisableAndHidden.IsLoaded, $"Fail: CurrencyBoxCompositeControl which make control as disable and value as hidden is not loaded on the form");
                var controlWhoseValueGetsHiddenOnDisable = runflow.GetComponentByID<CurrencyBoxCompositeControl>("070a30e5-2c9d-40d7-bbd4-90267731373f");
                FrameworkUnitTestAssertion.Assert(controlWhoseValueGetsHiddenOnDisable.IsLoaded, $"Fail: CurrencyBoxCompositeControl whose value gets hide on disable is not loaded on the form");

                var textBoxEnableDisableCurrencyWhichIsDisableViaBehaviorAndEnableDisableInValueChangeEvent = runflow.GetComponentByID<TextBoxCompositeControl>("ad05709f-e623-47d8-996a-778946ba65b4");
                FrameworkUnitTestAssertion.Assert(textBoxEnableDisableCurrencyWhichIsDisableViaBehaviorAndEnableDisableInValueChangeEvent.IsLoaded, $"Fail: TextBoxCompositeControl as 'DisabledViaRuleAtStartup-GetsEnable/DisableViaValueChangeEvent' is not loaded on the form");
                var textBoxEnableDisableCurrencyWhichIsDisableViaBehaviorAndEnableDisableInStoppedTypingEvent = runflow.GetComponentByID<TextBoxCompositeControl>("eb7dd5dd-d570-4955-97ea-16e0a2d0379f");
                FrameworkUnitTestAssertion.Assert(textBoxEnableDisableCurrencyWhichIsDisableViaBehaviorAndEnableDisableInStoppedTypingEvent.IsLoaded, $"Fail: TextBoxCompositeControl as 'DisabledViaBehavior-GetsEnable/DisableViaStoppedTyping' is not loaded on the form");
                var textBoxEnableDisableCurrencyWhichIsEnableViaBehaviorAndEnableInFocusEvent = runflow.GetComponentByID<TextBoxCompositeControl>("86b3aa8e-eda9-4b3f-9785-2d61ae9fa8ab");
                FrameworkUnitTestAssertion.Assert(textBoxEnableDisableCurrencyWhichIsEnableViaBehaviorAndEnableInFocusEvent.IsLoaded, $"Fail: TextBoxCompositeControl as 'InitiallyEnableViaBehavior-GetsEnable/DisableViaFocusEvent' is not loaded on the form");
                var textBoxEnableDisableCurrencyWhichIsEnableViaBehaviorAndEnableInExitEvent = runflow.GetComponentByID<TextBoxCompositeControl>("c63bc3ad-fb8b-4c2d-814e-d548c7d0a409");
                FrameworkUnitTestAssertion.Assert(textBoxEnableDisableCurrencyWhichIsEnableViaBehaviorAndEnableInExitEvent.IsLoaded, $"Fail: TextBoxCompositeControl as 'InitiallyEnableViaBehavior-GetsEnable/DisableViaExitEvent' is not loaded on the form");

                // Culture is set on the first form's currency boxes only. The boxes looked up
                // again on the second form are not given a Culture before values are typed into
                // them.
                currencyBoxHideShowOnValueChange.Culture = Culture;
                currencyBoxHideShowOnStoppedTyping.Culture = Culture;
                currencyBoxHideShowOnFocus.Culture = Culture;
                currencyBoxHideShowOnExit.Culture = Culture;
                controlDisableAndHidden.Culture = Culture;
                controlWhoseValueGetsHiddenOnDisable.Culture = Culture;

                // Starting states before any event: the stopped-typing and value-change text boxes
                // are disabled, and the focus and exit text boxes are enabled.
                textBoxEnableDisableCurrencyWhichIsDisableViaBehaviorAndEnableDisableInStoppedTypingEvent.EnsureControlIsDisabled($"Control 'disableViaBehaviorAndEnableDisableViaStoppedTypingEvent' is not disabled via behavior");
                textBoxEnableDisableCurrencyWhichIsEnableViaBehaviorAndEnableInFocusEvent.EnsureControlIsEnabled($"Control 'initiallyEnableViaBehavioAndGetsEnableDisableViaFocusEvent' is not disabled via behavior");
                textBoxEnableDisableCurrencyWhichIsEnableViaBehaviorAndEnableInExitEvent.EnsureControlIsEnabled($"Control 'initiallyEnableViaBehavioAndGetsEnableDisableViaExitEvent' is not disabled via behavior");
                textBoxEnableDisableCurrencyWhichIsDisableViaBehaviorAndEnableDisableInValueChangeEvent.EnsureControlIsDisabled($"Control 'disableViaRuleAtStartupAndEnableDisableViaValueChangeEvent' is not disabled via rule at startup when rule evaluates false");

                // Value change traced: 5 enables the text box that was disabled at startup, and 55
                // disables it again. No Tabout is used between the two values.
                currencyBoxHideShowOnValueChange.ValueAsInt = 5;
                textBoxEnableDisableCurrencyWhichIsDisableViaBehaviorAndEnableDisableInValueChangeEvent.EnsureControlIsEnabled($"Rule does not get trigger on value change event making control as enable when rule evaluates true where control was disable via rule at startup. ");
                currencyBoxHideShowOnValueChange.ValueAsInt = 55;
                textBoxEnableDisableCurrencyWhichIsDisableViaBehaviorAndEnableDisableInValueChangeEvent.EnsureControlIsDisabled($"Rule does not get trigger on value change event making control as disable when rule evaluates false.");

                // The stopped-typing rule is traced the same way: 5 enables, 55 disables, without
                // leaving the box.
                currencyBoxHideShowOnStoppedTyping.ValueAsInt = 5;
                textBoxEnableDisableCurrencyWhichIsDisableViaBehaviorAndEnableDisableInStoppedTypingEvent.EnsureControlIsEnabled($"Rule does not get trigger on stopped typing event making control as enable when rule evaluates true where control was disable via behavior. ");
                currencyBoxHideShowOnStoppedTyping.ValueAsInt = 55;
                textBoxEnableDisableCurrencyWhichIsDisableViaBehaviorAndEnableDisableInStoppedTypingEvent.EnsureControlIsDisabled($"Rule does not get trigger on stopped typing event making control as disable when rule evaluates false.");

                // Focusing with the starting value leaves the text box enabled. Typing 55, tabbing
                // out and refocusing fires the focus event again with the new value, which
                // disables the text box.
                currencyBoxHideShowOnFocus.SetFocus();
                textBoxEnableDisableCurrencyWhichIsEnableViaBehaviorAndEnableInFocusEvent.EnsureControlIsEnabled($"Rule does not get trigger on focus event making control as enable when rule evaluates true where control");
                currencyBoxHideShowOnFocus.ValueAsInt = 55;
                currencyBoxHideShowOnFocus.Tabout();
                currencyBoxHideShowOnFocus.SetFocus();
                textBoxEnableDisableCurrencyWhichIsEnableViaBehaviorAndEnableInFocusEvent.EnsureControlIsDisabled($"Rule does not get trigger on focus event making control as disable when rule evaluates false.");

                // The dependent box starts enabled with value 4. Typing 44 into the controlling
                // box is expected to disable it and hide the 4.
                FrameworkUnitTestAssertion.Assert(controlWhoseValueGetsHiddenOnDisable.IsIntValueMatched(4), $"Fail: Value does not match when control is enabled. Expected value: '4' but Actual Value: '{controlWhoseValueGetsHiddenOnDisable.ValueAsInt}'.");
                controlDisableAndHidden.ValueAsInt = 44;
                controlWhoseValueGetsHiddenOnDisable.EnsureControlIsDisabled($"Rule does not get trigger on value change event making control as disable when rule evaluates false.");
                controlWhoseValueGetsHiddenOnDisable.EnsureValueIsHiddenWhenControlIsDisabled();

                // Submitting moves to the second form. Every control variable below is reassigned
                // after WaitForFormSubmit.
                submitButton.Click();
                runflow.WaitForFormSubmit();

                // The second form has new currency-box IDs but reuses the submit button ID and the
                // four text-box IDs from the first form. The lookups run after the wait so that
                // they resolve on the new page.
                currencyBoxHideShowOnValueChange = runflow.GetComponentByID<CurrencyBoxCompositeControl>("61acee6e-fc56-4cee-bc72-13378b809bc1");
                FrameworkUnitTestAssertion.Assert(currencyBoxHideShowOnValueChange.IsLoaded, $"Fail: CurrencyBoxCompositeControl which triggers rule at value change event is not loaded on the form");
                currencyBoxHideShowOnStoppedTyping = runflow.GetComponentByID<CurrencyBoxCompositeControl>("6b8a080b-7e24-4d48-8622-53bb2597f9d4");
                FrameworkUnitTestAssertion.Assert(currencyBoxHideShowOnStoppedTyping.IsLoaded, $"Fail: CurrencyBoxCompositeControl which triggers rule at stopped typing event is not loaded on the form");
                currencyBoxHideShowOnFocus = runflow.GetComponentByID<CurrencyBoxCompositeControl>("eb9f5b19-4c3d-4c8c-a94b-0b6b0b3262ec");
                FrameworkUnitTestAssertion.Assert(currencyBoxHideShowOnFocus.IsLoaded, $"Fail: CurrencyBoxCompositeControl which triggers rule at focus event is not loaded on the form");
                currencyBoxHideShowOnExit = runflow.GetComponentByID<CurrencyBoxCompositeControl>("91d14596-f8a5-4522-86fc-095e882aff8b");
                FrameworkUnitTestAssertion.Assert(currencyBoxHideShowOnExit.IsLoaded, $"Fail: CurrencyBoxCompositeControl which triggers rule at exit event is not loaded on the form");
                submitButton = runflow.GetComponentByID<ButtonCompositeControl>("c0c87c2f-385c-4b29-853a-73f1d51a2231");
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, $"Fail: SilverButton is not loaded on the first form");

                // The assertions below bind these IDs to events. ad05709f is driven by the
                // value-change box, eb7dd5dd by the stopped-typing box, 86b3aa8e by the focus box,
                // and c63bc3ad by the exit box.
                var textBoxEnableDisableCurrencyWhichIsHideAndHideShowInStoppedTypingEvent = runflow.GetComponentByID<TextBoxCompositeControl>("ad05709f-e623-47d8-996a-778946ba65b4");
                var textBoxEnableDisableCurrencyWhichWasShowAndHideShowInValueChangeEvent = runflow.GetComponentByID<TextBoxCompositeControl>("eb7dd5dd-d570-4955-97ea-16e0a2d0379f");
                var textBoxEnableDisableCurrencyWhichIsShowAndHideShowInFocusEvent = runflow.GetComponentByID<TextBoxCompositeControl>("86b3aa8e-eda9-4b3f-9785-2d61ae9fa8ab");
                FrameworkUnitTestAssertion.Assert(textBoxEnableDisableCurrencyWhichIsShowAndHideShowInFocusEvent.IsLoaded, $"Fail: TextBoxCompositeControl as 'InitiallyVisibleViaBehavior-GetsHideShowViaFocusEvent' is not loaded on the form");
                var textBoxEnableDisableCurrencyWhichIsShowAndHideShowInExitEvent = runflow.GetComponentByID<TextBoxCompositeControl>("c63bc3ad-fb8b-4c2d-814e-d548c7d0a409");
                FrameworkUnitTestAssertion.Assert(textBoxEnableDisableCurrencyWhichIsShowAndHideShowInExitEvent.IsLoaded, $"Fail: TextBoxCompositeControl as 'InitiallyVisibleViaBehavior-GetsHideShowViaExitEvent' is not loaded on the form");


                // Starting states: eb7dd5dd and ad05709f are hidden, and the focus and exit text
                // boxes are visible.
                textBoxEnableDisableCurrencyWhichWasShowAndHideShowInValueChangeEvent.EnsureControlIsHidden($"Control 'hiddenViaBehaviorAndHideShowViaStoppedTypingEvent' is not hidden via behavior");
                textBoxEnableDisableCurrencyWhichIsShowAndHideShowInFocusEvent.EnsureControlIsVisible($"Control 'initiallyVisibleViaBehavioAndGetsHideShowViaFocusEvent' is not visible via behavior");
                textBoxEnableDisableCurrencyWhichIsShowAndHideShowInExitEvent.EnsureControlIsVisible($"Control 'initiallyVisibleViaBehavioAndGetsHideShowViaExitEvent' is not visible via behavior");
                textBoxEnableDisableCurrencyWhichIsHideAndHideShowInStoppedTypingEvent.EnsureControlIsHidden($"Control 'HiddenViaRuleAtStartup-GetsHideShowViaValueChangeEvent' is not hidden via rule at startup when rule evaluates false");

                // Value change: 5 shows ad05709f and 55 hides it. Stopped typing then does the
                // same for eb7dd5dd.
                currencyBoxHideShowOnValueChange.ValueAsInt = 5;
                textBoxEnableDisableCurrencyWhichIsHideAndHideShowInStoppedTypingEvent.EnsureControlIsVisible($"Rule does not get trigger on value change event making control as visible when rule evaluates true where control was hidden via rule at startup. ");
                currencyBoxHideShowOnValueChange.ValueAsInt = 55;
                textBoxEnableDisableCurrencyWhichIsHideAndHideShowInStoppedTypingEvent.EnsureControlIsHidden($"Rule does not get trigger on value change event making control as hidden when rule evaluates false.");

                currencyBoxHideShowOnStoppedTyping.ValueAsInt = 5;
                textBoxEnableDisableCurrencyWhichWasShowAndHideShowInValueChangeEvent.EnsureControlIsVisible($"Rule does not get trigger on stopped typing event making control as visible when rule evaluates true where control was hidden via behavior. ");
                currencyBoxHideShowOnStoppedTyping.ValueAsInt = 55;
                textBoxEnableDisableCurrencyWhichWasShowAndHideShowInValueChangeEvent.EnsureControlIsHidden($"Rule does not get trigger on stopped typing event making control as hidden when rule evaluates false.");

                // The focus rule repeats the first form's sequence, this time for visibility.
                // Focusing shows the text box. Typing 55, tabbing out and refocusing hides it.
                currencyBoxHideShowOnFocus.SetFocus();
                textBoxEnableDisableCurrencyWhichIsShowAndHideShowInFocusEvent.EnsureControlIsVisible($"Rule does not get trigger on focus event making control as visible when rule evaluates true where control");
                currencyBoxHideShowOnFocus.ValueAsInt = 55;
                currencyBoxHideShowOnFocus.Tabout();
                currencyBoxHideShowOnFocus.SetFocus();
                textBoxEnableDisableCurrencyWhichIsShowAndHideShowInFocusEvent.EnsureControlIsHidden($"Rule does not get trigger on focus event making control as hidden when rule evaluates false.");
            });
        }
        
        /// <summary>
        /// Checks display and behaviour properties on one form. It covers watermark, auto-populate,
        /// help message, read-only mode, auto-select on focus, whole-number formatting, alignment,
        /// allow-null clearing, label sources, currency symbols, arrow-key steps, and custom
        /// decimal and group-separator formats.
        /// </summary>
        [Test]
        public void OtherPropertyTest()
        {
            string sourceFormID = "36fc1ce2-444d-11eb-9d01-902b34b3f4ae";
            WebTestRunner.RunTest(driver =>
            {
                var runflow = new RunFlowPage(driver, sourceFormID, UserId, Password);

                //Wait for spinner to stop spinning.
                runflow.WaitForPortalSpinner();

                // Several component IDs match BasicTest's form, but this test opens a different
                // form ID, so the controls behind them are configured differently here.
                var curBoxNonEditableAndHelpMesageAndAutoPopulateOffAndWatermark = runflow.GetComponentByID<CurrencyBoxCompositeControl>("8f4d0d2a-ff1b-4946-a5c6-bbd6a058f847");
                FrameworkUnitTestAssertion.Assert(curBoxNonEditableAndHelpMesageAndAutoPopulateOffAndWatermark.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'Non Editable + Help Message + Auto Populate Off + Watermark' is not loaded on the form");
                var curBoxNumberAlignentAsRightAndAutoSelectOnFocusAsTrue = runflow.GetComponentByID<CurrencyBoxCompositeControl>("55788c73-17ea-40cc-8f09-cf411f04da71");
                FrameworkUnitTestAssertion.Assert(curBoxNumberAlignentAsRightAndAutoSelectOnFocusAsTrue.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'Number Alignment As Right + Auto Select On Focus as True' is not loaded on the form");
                var curBoxNumberAlignentAsCenterAndAutoSelectOnFocusAsFalse = runflow.GetComponentByID<CurrencyBoxCompositeControl>("7840c4ca-c0c0-4d36-b702-376b691773ad");
                FrameworkUnitTestAssertion.Assert(curBoxNumberAlignentAsCenterAndAutoSelectOnFocusAsFalse.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'Number Alignment As Center + Auto Select On Focus as False' is not loaded on the form");
                var curBoxNumberAlignentAsLeftAndAllowNullValueAsTrue = runflow.GetComponentByID<CurrencyBoxCompositeControl>("9c929ad4-82a4-4be8-a762-ce88a4f39ad7");
                FrameworkUnitTestAssertion.Assert(curBoxNumberAlignentAsLeftAndAllowNullValueAsTrue.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'Number Alignment As Left + Allow Null Value As True' is not loaded on the form");
                var curBoxGetLabelTextFromReferenceDataName = runflow.GetComponentByID<CurrencyBoxCompositeControl>("109aec4f-85bf-46fe-984d-0ea51d98af47");
                FrameworkUnitTestAssertion.Assert(curBoxGetLabelTextFromReferenceDataName.IsLoaded, $"Fail: CurrencyBoxCompositeControl which gets label text from the data name is not loaded on the form");
                var curBoxGetLabelTextFromReferenceDataFlow = runflow.GetComponentByID<CurrencyBoxCompositeControl>("3898fbac-87cc-4838-85d2-7487b4c54045");
                FrameworkUnitTestAssertion.Assert(curBoxGetLabelTextFromReferenceDataFlow.IsLoaded, $"Fail: CurrencyBoxCompositeControl which gets label text from the data flow is not loaded on the form");
                var curBoxForIntegerTypeFormatAsCustom = runflow.GetComponentByID<CurrencyBoxCompositeControl>("5df32e8b-9c20-4517-90c6-517979b52896");
                FrameworkUnitTestAssertion.Assert(curBoxForIntegerTypeFormatAsCustom.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'Format As Custom, With 3 Decimal Digits And Group Separator' is not loaded on the form");
                var curBoxCustomFormatWithGroupSeparatorAndNoDecimalDigit = runflow.GetComponentByID<CurrencyBoxCompositeControl>("e7674011-2ce7-4243-bf0b-4754bc969bab");
                FrameworkUnitTestAssertion.Assert(curBoxCustomFormatWithGroupSeparatorAndNoDecimalDigit.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'Format As Custom, With 3 Decimal Digits And Group Separator' is not loaded on the form");
                var curBoxFormatAsNone = runflow.GetComponentByID<CurrencyBoxCompositeControl>("a46e9e49-f946-4a88-ac4f-18459b62e8fe");
                FrameworkUnitTestAssertion.Assert(curBoxFormatAsNone.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'Format As None' is not loaded on the form");
                var curBoxFormatWholeNumber = runflow.GetComponentByID<CurrencyBoxCompositeControl>("9e4c5526-dc71-400d-828b-a49786b9a675");
                FrameworkUnitTestAssertion.Assert(curBoxFormatWholeNumber.IsLoaded, $"Fail: CurrencyBoxCompositeControl as 'FormatWholeNumber' is not loaded on the form");

                curBoxNonEditableAndHelpMesageAndAutoPopulateOffAndWatermark.Culture = Culture;
                curBoxNumberAlignentAsRightAndAutoSelectOnFocusAsTrue.Culture = Culture;
                curBoxNumberAlignentAsCenterAndAutoSelectOnFocusAsFalse.Culture = Culture;
                curBoxNumberAlignentAsLeftAndAllowNullValueAsTrue.Culture = Culture;
                curBoxGetLabelTextFromReferenceDataName.Culture = Culture;
                curBoxGetLabelTextFromReferenceDataFlow.Culture = Culture;
                curBoxForIntegerTypeFormatAsCustom.Culture = Culture;
                curBoxCustomFormatWithGroupSeparatorAndNoDecimalDigit.Culture = Culture;
                curBoxFormatAsNone.Culture = Culture;
                curBoxFormatWholeNumber.Culture = Culture;
                // Assigned on the page model before any check on this box. The HasGroupSeparator
                // check in the custom-format step is the group-separator check made against it.
                curBoxForIntegerTypeFormatAsCustom.GroupSeparator = "#";

                // With auto-populate off, the box shows only its watermark and its Text is empty.
                // The right-aligned box, with auto-populate on, starts at 123.
                curBoxNonEditableAndHelpMesageAndAutoPopulateOffAndWatermark.AssertWatermark("Watermark");
                FrameworkUnitTestAssertion.Assert(curBoxNonEditableAndHelpMesageAndAutoPopulateOffAndWatermark.Text == string.Empty, $"Fail: Auto Populate property as false not working. Expected no value on the control but Actual Value: '{curBoxNonEditableAndHelpMesageAndAutoPopulateOffAndWatermark.Text}'.");
                FrameworkUnitTestAssertion.Assert(curBoxNumberAlignentAsRightAndAutoSelectOnFocusAsTrue.ValueAsInt == 123, $"Fail: Auto Populate property as true not working. Expected value: '123' but Actual Value: '{curBoxNumberAlignentAsRightAndAutoSelectOnFocusAsTrue.Text}'.");
                FrameworkUnitTestAssertion.Assert(curBoxNonEditableAndHelpMesageAndAutoPopulateOffAndWatermark.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{curBoxNonEditableAndHelpMesageAndAutoPopulateOffAndWatermark.HelpMessage}'");
                // A read-only box is checked only for its help message and its non-editable state.
                // No value is typed into it.
                curBoxNonEditableAndHelpMesageAndAutoPopulateOffAndWatermark.AssertAsNonEditable($"The currency box labeled as 'Non Editable + Help Message + Auto Populate Off + Watermark' is not in a read only mode even after setting 'Is Editable' property set to false.");

                FrameworkUnitTestAssertion.Assert(curBoxNumberAlignentAsRightAndAutoSelectOnFocusAsTrue.ValueAsInt == 123, $"Fail: Value of rightNumberAlignentAutoSelectOnFocusAsTrue does not matched. Expected '123' received " + curBoxNumberAlignentAsRightAndAutoSelectOnFocusAsTrue.Text);
                // With auto-select on, focusing should select the whole 123. GetSelectedNumber
                // reads the selection after IsActiveWithWait confirms focus.
                curBoxNumberAlignentAsRightAndAutoSelectOnFocusAsTrue.SetFocus();
                FrameworkUnitTestAssertion.Assert(curBoxNumberAlignentAsRightAndAutoSelectOnFocusAsTrue.IsActiveWithWait(TimeSpan.FromSeconds(5)), $"Fail: Currency box does not get active after focusing on it");
                FrameworkUnitTestAssertion.Assert(curBoxNumberAlignentAsRightAndAutoSelectOnFocusAsTrue.GetSelectedNumber() == 123, $"Fail: Auto select property as true is not working correctly");

                // A whole number must display without decimal digits after typing, after the up
                // arrow (123 to 124) and after the down arrow (back to 123).
                curBoxFormatWholeNumber.Text = "123";
                curBoxFormatWholeNumber.Tabout();
                FrameworkUnitTestAssertion.Assert(curBoxFormatWholeNumber.IsWholeNumber(), $"'Do Not Format Whole Number' property is not working on NumberBox. Expected:'123' Getting:'{curBoxFormatWholeNumber.Text}'");
                curBoxFormatWholeNumber.KeyUp();
                FrameworkUnitTestAssertion.Assert(curBoxFormatWholeNumber.IsWholeNumber(), $"'Do Not Format Whole Number' property is not working with up arrow key on CurrencyBox. Expected:'124' Getting:'{curBoxFormatWholeNumber.Text}'");
                curBoxFormatWholeNumber.KeyDown();
                FrameworkUnitTestAssertion.Assert(curBoxFormatWholeNumber.IsWholeNumber(), $"'Do Not Format Whole Number' property is not working with down arrow key on CurrencyBox. Expected:'123' Getting:'{curBoxFormatWholeNumber.Text}'");

                FrameworkUnitTestAssertion.Assert(curBoxNumberAlignentAsRightAndAutoSelectOnFocusAsTrue.AssertNumberAlignment(TextAlignment.Right), $"Fail: Number on the control is not aligned on Right");
                FrameworkUnitTestAssertion.Assert(curBoxNumberAlignentAsCenterAndAutoSelectOnFocusAsFalse.AssertNumberAlignment(TextAlignment.Center), $"Fail: Number on the control is not aligned on Center");
                FrameworkUnitTestAssertion.Assert(curBoxNumberAlignentAsLeftAndAllowNullValueAsTrue.AssertNumberAlignment(TextAlignment.Left), $"Fail: Number on the control is not aligned on Left");
                // Allow null on the left-aligned box: 789.12 is cleared and tabbed out of, and it
                // stays empty. The center box does not allow null: its 456, cleared the same way,
                // shows '0'.
                FrameworkUnitTestAssertion.Assert(curBoxNumberAlignentAsLeftAndAllowNullValueAsTrue.ValueAsDecimal == 789.12m, $"Fail: Value of leftNumberAlignentAndAllowNullValueAsTrue does not matched. Expected '{789.12m}' and Actual '{curBoxNumberAlignentAsLeftAndAllowNullValueAsTrue.Text}'");
                curBoxNumberAlignentAsLeftAndAllowNullValueAsTrue.SetFocus();
                curBoxNumberAlignentAsLeftAndAllowNullValueAsTrue.Clear();
                curBoxNumberAlignentAsLeftAndAllowNullValueAsTrue.Tabout();
                FrameworkUnitTestAssertion.Assert(curBoxNumberAlignentAsLeftAndAllowNullValueAsTrue.Text == string.Empty, $"Fail: Allow null value as true property not working correctly. Expected empty control but received '{curBoxNumberAlignentAsLeftAndAllowNullValueAsTrue.Text}'");
                FrameworkUnitTestAssertion.Assert(curBoxNumberAlignentAsCenterAndAutoSelectOnFocusAsFalse.ValueAsInt == 456, $"Fail: Value of centerNumberAlignentAutoSelectOnFocusAsFalse does not matched. Expected '456' and Actual '{curBoxNumberAlignentAsCenterAndAutoSelectOnFocusAsFalse.Text}'");
                curBoxNumberAlignentAsCenterAndAutoSelectOnFocusAsFalse.SetFocus();
                curBoxNumberAlignentAsCenterAndAutoSelectOnFocusAsFalse.Clear();
                curBoxNumberAlignentAsCenterAndAutoSelectOnFocusAsFalse.Tabout();
                FrameworkUnitTestAssertion.Assert(curBoxNumberAlignentAsCenterAndAutoSelectOnFocusAsFalse.Text == "0", $"Fail: Allow null value as false property not working correctly. Expected value '0' but received '{curBoxNumberAlignentAsCenterAndAutoSelectOnFocusAsFalse.Text}'");

                // Label text can come from three sources: a data name from the flow ('hello'),
                // static text from the form designer, or a data flow ('Hello'). Each is checked
                // against its own expected string.
                curBoxGetLabelTextFromReferenceDataName.AssertLabelText("hello", $"when provided via data name from flow designer level");
                curBoxNumberAlignentAsRightAndAutoSelectOnFocusAsTrue.AssertLabelText("Number Alignment As Right + Auto Select On Focus as True", $"when provided as Static from form designer level");
                curBoxGetLabelTextFromReferenceDataFlow.AssertLabelText("Hello", $"when provided via data flow");

                // Each box shows its own currency symbol: 'Rs' on the left-aligned box and '$' on
                // the right-aligned one.
                FrameworkUnitTestAssertion.Assert(curBoxNumberAlignentAsLeftAndAllowNullValueAsTrue.IsCurrencySymbolMatch("Rs"), $"Fail:  Currency Symbol does not match on the control with label as 'Number Alignment As Left + Allow Null Value As True'.");
                FrameworkUnitTestAssertion.Assert(curBoxNumberAlignentAsRightAndAutoSelectOnFocusAsTrue.IsCurrencySymbolMatch("$"), $"Fail:  Currency Symbol does not match on the control with label as 'Number Alignment As Right + Auto Select On Focus as True'.");

                // The value 10 is set and committed with Tabout before the box is refocused, so
                // the arrow keys start from 10. Up gives 11 and down gives 10, a step of 1.
                curBoxNumberAlignentAsRightAndAutoSelectOnFocusAsTrue.ValueAsInt = 10;
                curBoxNumberAlignentAsRightAndAutoSelectOnFocusAsTrue.Tabout();
                curBoxNumberAlignentAsRightAndAutoSelectOnFocusAsTrue.SetFocus();
                FrameworkUnitTestAssertion.Assert(curBoxNumberAlignentAsRightAndAutoSelectOnFocusAsTrue.IsActiveWithWait(TimeSpan.FromSeconds(5)), $"Fail: Currency box does not get active after focusing on it");
                curBoxNumberAlignentAsRightAndAutoSelectOnFocusAsTrue.KeyUp();
                FrameworkUnitTestAssertion.Assert(curBoxNumberAlignentAsRightAndAutoSelectOnFocusAsTrue.IsIntValueMatched(11), $"Fail: Value does not match when increment is done by keyboard up arrow. Expected value: '11' but Actual Value: '{curBoxNumberAlignentAsRightAndAutoSelectOnFocusAsTrue.ValueAsInt}'.");
                curBoxNumberAlignentAsRightAndAutoSelectOnFocusAsTrue.KeyDown();
                FrameworkUnitTestAssertion.Assert(curBoxNumberAlignentAsRightAndAutoSelectOnFocusAsTrue.IsIntValueMatched(10), $"Fail: Value does not match when decrement is done by keyboard down arrow. Expected value: '10' but Actual Value: '{curBoxNumberAlignentAsRightAndAutoSelectOnFocusAsTrue.ValueAsInt}'.");

                // This box steps by 5 and must already hold 5, since one up arrow gives 10. Three
                // down arrows then give 5, 0 and -5, so the steps do not stop at zero.
                curBoxGetLabelTextFromReferenceDataFlow.SetFocus();
                FrameworkUnitTestAssertion.Assert(curBoxGetLabelTextFromReferenceDataFlow.IsActiveWithWait(TimeSpan.FromSeconds(5)), $"Fail: Currency box does not get active after focusing on it");
                curBoxGetLabelTextFromReferenceDataFlow.KeyUp();
                FrameworkUnitTestAssertion.Assert(curBoxGetLabelTextFromReferenceDataFlow.IsIntValueMatched(10), $"Fail: Value does not match when increment is done by keyboard up arrow when Increment value is set as 5. Expected value: '10' but Actual Value: '{curBoxGetLabelTextFromReferenceDataFlow.ValueAsInt}'.");
                curBoxGetLabelTextFromReferenceDataFlow.KeyDown();
                FrameworkUnitTestAssertion.Assert(curBoxGetLabelTextFromReferenceDataFlow.IsIntValueMatched(5), $"Fail: Value does not match when decrement is done by keyboard down arrow when Increment value is set as 5. Expected value: '5' but Actual Value: '{curBoxGetLabelTextFromReferenceDataFlow.ValueAsInt}'.");
                curBoxGetLabelTextFromReferenceDataFlow.KeyDown();
                FrameworkUnitTestAssertion.Assert(curBoxGetLabelTextFromReferenceDataFlow.IsIntValueMatched(0), $"Fail: Value does not match when decrement is done by keyboard down arrow when Increment value is set as 5. Expected value: '0' but Actual Value: '{curBoxGetLabelTextFromReferenceDataFlow.ValueAsInt}'.");
                curBoxGetLabelTextFromReferenceDataFlow.KeyDown();
                FrameworkUnitTestAssertion.Assert(curBoxGetLabelTextFromReferenceDataFlow.IsIntValueMatched(-5), $"Fail: Value does not match when decrement is done by keyboard down arrow when Increment value is set as 5. Expected value: '-5' but Actual Value: '{curBoxGetLabelTextFromReferenceDataFlow.ValueAsInt}'.");

                // Custom format with three decimal digits: 123456.6546 rounds to 123456.655. The
                // fourth digit, 6, rounds the third digit, 4, up to 5. The group separator must
                // also be present.
                curBoxForIntegerTypeFormatAsCustom.ValueAsDecimal = 123456.6546m;
                curBoxForIntegerTypeFormatAsCustom.Tabout();
                FrameworkUnitTestAssertion.Assert(curBoxForIntegerTypeFormatAsCustom.DigitsAfterDecimal == 3, $" Fail: Expecting digits after decimal for customFormatWithThreeDecimalAndGroupSeparator is 3 ,  but actual is '{curBoxForIntegerTypeFormatAsCustom.DigitsAfterDecimal}'");
                FrameworkUnitTestAssertion.Assert(curBoxForIntegerTypeFormatAsCustom.HasGroupSeparator(), $" Fail: customFormatWithThreeDecimalAndGroupSeparator group separator does not matched with expected separator");
                FrameworkUnitTestAssertion.Assert(curBoxForIntegerTypeFormatAsCustom.ValueAsDecimal == 123456.655m, $"Fail: Value of customFormatWithThreeDecimalAndGroupSeparator does not matched. Expected '{123456.655m}' received {curBoxForIntegerTypeFormatAsCustom.Text}");

                // One decimal digit and no group separator: 123456.689 rounds to 123456.7, because
                // the second digit, 8, rounds .6 up. The displayed value must have no separator
                // between its thousands.
                curBoxCustomFormatWithGroupSeparatorAndNoDecimalDigit.ValueAsDecimal = 123456.689m;
                curBoxCustomFormatWithGroupSeparatorAndNoDecimalDigit.Tabout();
                FrameworkUnitTestAssertion.Assert(!curBoxCustomFormatWithGroupSeparatorAndNoDecimalDigit.HasGroupSeparator(), $" Fail: customFormatWithOneDecimalAndNoGroupSeparator has group separator, even when 'Group separator' property set as false");
                FrameworkUnitTestAssertion.Assert(curBoxCustomFormatWithGroupSeparatorAndNoDecimalDigit.DigitsAfterDecimal == 1, $" Fail: Expecting digits after decimal for customFormatWithOneDecimalAndNoGroupSeparator = 1 ,  but actual is '{curBoxCustomFormatWithGroupSeparatorAndNoDecimalDigit.DigitsAfterDecimal}'");
                FrameworkUnitTestAssertion.Assert(curBoxCustomFormatWithGroupSeparatorAndNoDecimalDigit.IsDecimalValueMatched(123456.7m), "'customFormatWithOneDecimalAndNoGroupSeparator' number box value does not matched. It is visible with decimal digit and group separator. Expected '123456.7' received " + curBoxCustomFormatWithGroupSeparatorAndNoDecimalDigit.Text);
                

            });
        }
    }
}
