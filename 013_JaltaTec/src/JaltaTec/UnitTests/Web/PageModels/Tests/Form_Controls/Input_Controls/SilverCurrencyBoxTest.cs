/*
 * Drives a browser through several configured flows with Selenium and NUnit to check how the
 * currency box control formats, parses, clamps, validates and passes on values. Every test opens a
 * flow page by its ID with the fixture's credentials and looks up controls on the current form by
 * component ID. It assigns the fixture culture to the boxes, then alternates actions such as
 * typing, setting values, focusing, tabbing out and clicking with assertions that report a failure
 * message. Submitting or navigating shows another form, so controls are looked up again
 * afterwards. Steps inside a test depend on the state left by earlier steps, so their order
 * matters.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Data.DataTypes;
using NUnit.Framework;
using System.Text.RegularExpressions;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    /// <summary>
    /// NUnit fixture listed under the form input control category. Every test reads the three
    /// virtual properties below rather than literals, so a derived fixture can override them to
    /// rerun all the tests with another culture or account.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Input Controls")]
    [TestFixture]
    public class SilverCurrencyBoxTest : BaseUnitTest
    {
        /// <summary>
        /// Culture name given to the currency box page models before their numeric values are read
        /// or written. The literal inputs and expected texts in these tests use '.' as the decimal
        /// point and ',' for grouping, matching en-US, except where a box is set up with its own
        /// separator.
        /// </summary>
        public virtual string Culture { get { return "en-US"; } }
        /// <summary>
        /// Account used to sign in whenever a test opens its flow page through the RunFlowPage
        /// constructor.
        /// </summary>
        public virtual string UserId { get { return "admin@testportal.example"; } }
        /// <summary>
        /// Sent together with UserId to the RunFlowPage constructor in every test.
        /// </summary>
        public virtual string Password { get { return "<password>"; } }

        /// <summary>
        /// Checks three boxes bound to double, int and decimal outputs. They must start at zero and
        /// drop non-numeric input. After a submit, each must hand its value to the server in the
        /// matching type: the double unchanged, the int rounded to a whole number and the decimal
        /// shown with two digits.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // RunTest supplies the WebDriver to the lambda, and every step of the test runs inside
            // it.
            WebTestRunner.RunTest(driver =>
            {

                // Opens the flow by its ID and signs in. The three boxes below are read from the
                // first form the flow shows.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "6ea399ae-37e7-11e8-9be1-902b34b816c8", UserId, Password);

                // The three boxes differ only in their bound output type, which decides how the
                // server later reads their values.
                SilverCurrencyBox silverCurrencyBoxOfDoubleType = runFlowPage.GetComponentByID<SilverCurrencyBox>("e7baf5a0-6429-4004-b93a-5a805bf76363");
                SilverCurrencyBox silverCurrencyBoxOfIntType = runFlowPage.GetComponentByID<SilverCurrencyBox>("ad19d6b9-533f-4cbf-bb71-197bb25f4c94");
                SilverCurrencyBox silverCurrencyBoxOfDecimalType = runFlowPage.GetComponentByID<SilverCurrencyBox>("6b6ce663-b7de-4c7c-9cbd-137b75df804d");

                // Loaded checks come before any other use, so a missing control fails with its own
                // message instead of a later value mismatch.
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxOfIntType.IsLoaded, "Fail: SilverCurrencyBox as 'int' type is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxOfDecimalType.IsLoaded, "Fail: SilverCurrencyBox as 'decimal' type is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxOfDoubleType.IsLoaded, "Fail: SilverCurrencyBox as 'double' type is not loaded on the form");

                // Clicking this button submits the form, so the server-side mapped values can be
                // read back on the next form.
                var silverButton = runFlowPage.GetComponentByID<SilverButton>("4eb2de9f-9abd-4b13-b046-6a061c73ed0f");
                // Culture is set on the page models right after lookup, before any ValueAsDouble
                // or ValueAsDecimal access in this test.
                silverCurrencyBoxOfDoubleType.Culture = Culture;
                silverCurrencyBoxOfIntType.Culture = Culture;
                silverCurrencyBoxOfDecimalType.Culture = Culture;
                // Initial state: the double box reads 0 and the int box shows the literal text "0"
                // with no decimals. The decimal box equals 0.00, built as new decimal(0, 0, 0,
                // false, 2), which is a low part of 0 with scale 2.
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxOfDoubleType.ValueAsDouble == 0, "currencyBox with output type as double value does not matched. Expected 0.00 received " + silverCurrencyBoxOfDoubleType.Text);
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxOfIntType.Text =="0", "currencyBox with output type as int value does not matched. Expected 0 received " + silverCurrencyBoxOfDoubleType.Text);
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxOfDecimalType.ValueAsDecimal == new decimal(0, 0, 0, false, 2), "currencyBox with decimal type as double value does not matched. Expected 0.00 received " + silverCurrencyBoxOfDoubleType.Text);
        
                //// Entering wrong input in currency box
                silverCurrencyBoxOfDoubleType.Text = "saccASSsd#@@%^&*";
                // Tabbing out commits the typed letters and symbols. The box is expected to reject
                // them and read back 0 rather than keep the text.
                silverCurrencyBoxOfDoubleType.Tabout();
                // The check reads the value as a double, so any non-numeric text left behind would
                // fail here rather than pass silently.
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxOfDoubleType.ValueAsDouble == 0, "currencyBox value does not matched. Expected 0.00 received " + silverCurrencyBoxOfDoubleType.Text);

                //// Setting currency box value to test actual value of assigned data types
                silverCurrencyBoxOfDoubleType.ValueAsDouble = 4567731.12;
                // The int box gets raw text with five decimals. The server is expected to round
                // 4567.73112 to 4568, which is checked after the submit.
                silverCurrencyBoxOfIntType.Text = "4567.73112";
                // new decimal(456773112, 0, 0, false, 4) is 456773112 / 10^4 = 45677.3112, so the
                // decimal box receives four fractional digits.
                silverCurrencyBoxOfDecimalType.ValueAsDecimal = new decimal(456773112, 0, 0, false, 4);

                //// Checking severside value info of currency boxes
                silverButton.Click();
                // Waits for the submit to complete before any control on the next form is looked
                // up.
                runFlowPage.WaitForFormSubmit();

                // Text boxes on the second form show each box's value after it has gone through
                // the server, one text box per output type.
                var textboxOfDouble = runFlowPage.GetComponentByID<SilverTextBox>("65dc6841-71ca-48a0-a6ad-b5f52131e5e5");
                FrameworkUnitTestAssertion.Assert(textboxOfDouble.IsLoaded, "Fail: TextBox for 'currencyBoxOForAsDoubleValue' is not loaded on the form");
                var textboxOfInt = runFlowPage.GetComponentByID<SilverTextBox>("024edc32-df59-4e4e-b1ea-95e19d30c682");
                FrameworkUnitTestAssertion.Assert(textboxOfInt.IsLoaded, "Fail: TextBox for 'currencyBoxOForAsIntValue' is not loaded on the form");
                var textboxOfDecimal = runFlowPage.GetComponentByID<SilverTextBox>("931f8dde-d287-4b06-bd2d-ce98b41339c4");
                FrameworkUnitTestAssertion.Assert(textboxOfDecimal.IsLoaded, "Fail: TextBox for 'currencyBoxOForAsDeciamlValue' is not loaded on the form");

                // The double box is found again by the same ID on the form shown after the submit.
                // Its culture is set again because a new page model object is returned.
                var currencyBoxForDoubleData = runFlowPage.GetComponentByID<SilverCurrencyBox>("e7baf5a0-6429-4004-b93a-5a805bf76363");
                FrameworkUnitTestAssertion.Assert(currencyBoxForDoubleData.IsLoaded, "Fail: SilverCurrencyBox is not loaded on the form on second form");
                currencyBoxForDoubleData.Culture = Culture;
                // The value entered as 4567731.12 is expected back unchanged in the double box.
                FrameworkUnitTestAssertion.Assert(currencyBoxForDoubleData.ValueAsDouble == 4567731.12, "Mapped value of currencyBox with output type as double does not matched. Expected 4567731.12 received " + currencyBoxForDoubleData.Text);
                
                // AssertUntilTextMatch waits for the text instead of reading it once. For the int
                // output, 4567.73112 rounds to 4568. For the decimal output, 45677.3112 is shown
                // as 45677.31.
                textboxOfInt.AssertUntilTextMatch("4568", "Mapped value of currencyBox with output type as int does not matched");
                textboxOfDouble.AssertUntilTextMatch("4567731.12", "Mapped value of currencyBox with output type as double does not matched");
                textboxOfDecimal.AssertUntilTextMatch("45677.31", "Mapped value of currencyBox with output type as decimal does not matched");
            });
        }

        /// <summary>
        /// Test Basic properties of Silver Currency Box.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            // Works through the configured properties of eight boxes on one form, in sequence.
            // Later checks rely on values left by earlier ones: for example, the min/max box still
            // holds 10000 from the range check when select-on-focus is tested.
            WebTestRunner.RunTest(driver =>
            {
                //// Finding and wait for form load
                RunFlowPage runFlowPage = new RunFlowPage(driver, "19e421f8-3639-11e8-9be0-902b34b816c8", UserId, Password);

                // These component IDs are looked up on this flow's form. Some match IDs used in
                // BasicTest, but here they are differently configured boxes, and the variable
                // names describe their roles in this flow.
                SilverCurrencyBox silverCurrencyBoxWithDoNotPopulateValue = runFlowPage.GetComponentByID<SilverCurrencyBox>("e7baf5a0-6429-4004-b93a-5a805bf76363");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithDoNotPopulateValue.IsLoaded, "Fail: SilverCurrencyBox as 'silverCurrencyBoxWithDoNotPopulateValue' type is not loaded on the form");
                SilverCurrencyBox silverCurrencyBoxWithOneDecimalDigit = runFlowPage.GetComponentByID<SilverCurrencyBox>("ad19d6b9-533f-4cbf-bb71-197bb25f4c94");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithOneDecimalDigit.IsLoaded, "Fail: SilverCurrencyBox as 'silverCurrencyBoxWithOneDecimalDigit' type is not loaded on the form");
                SilverCurrencyBox silverCurrencyBoxWithMinAndMaxValue = runFlowPage.GetComponentByID<SilverCurrencyBox>("6b6ce663-b7de-4c7c-9cbd-137b75df804d");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithMinAndMaxValue.IsLoaded, "Fail: SilverCurrencyBox as 'silverCurrencyBoxWithMinAndMaxValue' type is not loaded on the form");
                SilverCurrencyBox silverCurrencyBoxWithCurrencySymbol = runFlowPage.GetComponentByID<SilverCurrencyBox>("7b46f648-445a-4f89-b4ed-7916862230d3");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithCurrencySymbol.IsLoaded, "Fail: SilverCurrencyBox as 'silverCurrencyBoxWithCurrencySymbol' type is not loaded on the form");
                SilverCurrencyBox silverCurrencyBoxWithEditableAsFalse = runFlowPage.GetComponentByID<SilverCurrencyBox>("ae238e98-5241-46ee-846a-64899417ffa1");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithEditableAsFalse.IsLoaded, "Fail: SilverCurrencyBox as 'silverCurrencyBoxWithEditableAsFalse' type is not loaded on the form");
                SilverCurrencyBox requiredCurrencyBoxWithOptionalOutcome = runFlowPage.GetComponentByID<SilverCurrencyBox>("f03975df-0027-43f2-9d11-5b1588a05666");
                FrameworkUnitTestAssertion.Assert(requiredCurrencyBoxWithOptionalOutcome.IsLoaded, "Fail: SilverCurrencyBox as 'requiredCurrencyBoxWithOptionalOutcome' type is not loaded on the form");
                // DataName is set by the test only on the two optional-outcome boxes. These are
                // the two boxes later checked with HasRequiredValidation() without a name
                // argument.
                requiredCurrencyBoxWithOptionalOutcome.DataName = "requiredCurrencyBoxWithOptionalOutcome";
                SilverCurrencyBox nonRequiredCurrencyBoxWithOptionalOutcome = runFlowPage.GetComponentByID<SilverCurrencyBox>("b867316e-bdbb-46b8-81c1-6f2ff6dc96c9");
                FrameworkUnitTestAssertion.Assert(nonRequiredCurrencyBoxWithOptionalOutcome.IsLoaded, "Fail: SilverCurrencyBox as 'nonRequiredCurrencyBoxWithOptionalOutcome' type is not loaded on the form");
                nonRequiredCurrencyBoxWithOptionalOutcome.DataName = "nonRequiredCurrencyBoxWithOptionalOutcome";
                SilverCurrencyBox currencyBoxWithNumberFormatAsNone = runFlowPage.GetComponentByID<SilverCurrencyBox>("7f05c3e3-16bf-48c4-bcb8-007836ff2f1e");
                FrameworkUnitTestAssertion.Assert(currencyBoxWithNumberFormatAsNone.IsLoaded, "Fail: SilverCurrencyBox as 'currencyBoxWithNumberFormatAsNone' type is not loaded on the form");
                // Clicking this button runs the form's required checks. Later clicks do not leave
                // the form, since its controls keep being used.
                var silverButton = runFlowPage.GetComponentByID<SilverButton>("4eb2de9f-9abd-4b13-b046-6a061c73ed0f");
                silverCurrencyBoxWithDoNotPopulateValue.Culture = Culture;                
                silverCurrencyBoxWithOneDecimalDigit.Culture = Culture;
                silverCurrencyBoxWithMinAndMaxValue.Culture = Culture;
                silverCurrencyBoxWithCurrencySymbol.Culture = Culture;
                silverCurrencyBoxWithEditableAsFalse.Culture = Culture;
                requiredCurrencyBoxWithOptionalOutcome.Culture = Culture;
                nonRequiredCurrencyBoxWithOptionalOutcome.Culture = Culture;
                currencyBoxWithNumberFormatAsNone.Culture = Culture;
                // This box groups digits with '#', as the failure texts expecting 10#000.0000
                // show. The page model is told the separator before any of its values are read.
                silverCurrencyBoxWithMinAndMaxValue.GroupSeparator = "#";
                // With auto-populate turned off, this box starts with empty text instead of 0.
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithDoNotPopulateValue.Text == "", "Fail: Auto Populate property for silverCurrencyBoxWithDoNotPopulateValue is set as false, then also silverCurrencyBoxWithDoNotPopulateValue populating some value. ");

                /// Checking Outcome Required Property with optional text on currency boxes
                /// 1. When Required Message is provided from Form Level  2. When Get Required Outcome is set as False from form level 
                silverButton.Click();
                // Clicking the button while the box is empty runs the required check. The
                // form-level override is expected to replace the default required message with the
                // given text.
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithDoNotPopulateValue.HasValidationWithMessage("Testing Override Required Message"), "Default required Message is not getting override with given required Message ");
               
                // Giving the box any value, here 123456, is expected to clear its required
                // message.
                silverCurrencyBoxWithDoNotPopulateValue.ValueAsDouble = 123456;
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithDoNotPopulateValue.WaitUntilAllValidationsGone(), "Fail: Fatal validation still visible on silverCurrencyBoxWithDoNotPopulateValue ");
                // The required-outcome box has no value yet, so it must show a required
                // validation. The non-required box must not show one even while empty.
                FrameworkUnitTestAssertion.Assert(requiredCurrencyBoxWithOptionalOutcome.HasRequiredValidation(), "No required validation on currency box for which has Get Required Outcome set to true from form level.");

                // Filling the required-outcome box with 51.65 lets the assertion after the next
                // one check that its required message goes away.
                requiredCurrencyBoxWithOptionalOutcome.ValueAsDouble = 51.65;
                FrameworkUnitTestAssertion.Assert(!nonRequiredCurrencyBoxWithOptionalOutcome.HasRequiredValidation(), "Required validation is appear on currency box for which has Get Required Outcome set to false from form level.");
                // The non-required box gets a value too, so every optional-outcome box holds data
                // before the remaining checks.
                nonRequiredCurrencyBoxWithOptionalOutcome.ValueAsDouble = 23.54;
                FrameworkUnitTestAssertion.Assert(!requiredCurrencyBoxWithOptionalOutcome.HasRequiredValidation(), "Required validation still appears on 'requiredCurrencyBoxWithOptionalOutcome' currency box even after sending the value to it." );


                //// Checking Number Allignment and Given Initial Value property on currency boxes
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithOneDecimalDigit.GetTextInputCSSValue("text-align") == "left", "Fail:'Number Allingment' property is not working on silverCurrencyBoxWithOneDecimalDigit, expecting : 'left' , but geeting '" + silverCurrencyBoxWithOneDecimalDigit.GetTextInputCSSValue("text-align") + "'");
                // Alignment is read from the computed text-align of the inner text input. Two
                // boxes are checked so that left and center are both covered.
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithMinAndMaxValue.GetTextInputCSSValue("text-align") == "center", "Fail:'Number Allingment' property is not working on silverCurrencyBoxWithMinAndMaxValue, expecting : 'center' , but geeting '" + silverCurrencyBoxWithMinAndMaxValue.GetTextInputCSSValue("text-align") + "'");

                // Clearing the one-decimal box and tabbing out tests its null-value setting: the
                // text must stay empty instead of turning into 0.
                silverCurrencyBoxWithOneDecimalDigit.Text = "";
                silverCurrencyBoxWithOneDecimalDigit.Tabout();
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithOneDecimalDigit.Text == "", "Fail: Null Value property expecting value of silverCurrencyBoxWithOneDecimalDigit as Null, but actual is '" + silverCurrencyBoxWithOneDecimalDigit.Text + "'");
                // The min/max box has not been written yet, so it still shows its configured
                // initial value of 500.
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithMinAndMaxValue.ValueAsDouble == 500 , " Given initial value is not displayed on currency box when passing value as 'Null' to its input, Expected 500.0000 but getting " + silverCurrencyBoxWithMinAndMaxValue.Text);
                // 211462142 is a whole number. After tabbing out, the one-decimal box must still
                // show exactly one digit after the decimal point.
                silverCurrencyBoxWithOneDecimalDigit.ValueAsDouble = 211462142;
                silverCurrencyBoxWithOneDecimalDigit.Tabout();
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithOneDecimalDigit.DigitsAfterDecimal == 1, string.Format(" Fail: Expecting digits after decimal for silverCurrencyBoxWithOneDecimalDigit = 1 ,  but actual is '{0}'",silverCurrencyBoxWithOneDecimalDigit.DigitsAfterDecimal));
                // The same value goes into the min/max box, which shows four decimal digits. The
                // value is above that box's maximum, but only the digit count is asserted here.
                silverCurrencyBoxWithMinAndMaxValue.ValueAsDouble = 211462142;
                silverCurrencyBoxWithMinAndMaxValue.Tabout();
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithMinAndMaxValue.DigitsAfterDecimal == 4, string.Format(" Fail: Expecting digits after decimal for silverCurrencyBoxWithMinAndMaxValue = 4 ,  but actual is '{0}'", silverCurrencyBoxWithMinAndMaxValue.DigitsAfterDecimal));


                //// Checking " Min Value-Max Value" & " Currency Symbol" & "Group Separator" property on currency boxes
                silverCurrencyBoxWithMinAndMaxValue.ValueAsDouble = 33.2525;
                // 33.2525 is below the configured minimum, so tabbing out raises it to 100.
                silverCurrencyBoxWithMinAndMaxValue.Tabout();
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithMinAndMaxValue.ValueAsDouble == 100 , "Min value of silverCurrencyBoxWithMinAndMaxValue does not matched. Expected 100.0000 received " + silverCurrencyBoxWithMinAndMaxValue.Text);
                silverCurrencyBoxWithMinAndMaxValue.ValueAsDouble = 100142210.24524;
                // 100142210.24524 is above the configured maximum, so it is lowered to 10000. With
                // the '#' separator, its text reads 10#000.0000.
                silverCurrencyBoxWithMinAndMaxValue.Tabout();
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithMinAndMaxValue.ValueAsDouble == 10000 , "Min value of silverCurrencyBoxWithMinAndMaxValue does not matched. Expected 10#000.0000 received " + silverCurrencyBoxWithMinAndMaxValue.Text);
                // The currency-symbol box is expected to display the symbol "Rs." alongside its
                // number.
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithCurrencySymbol.IsCurrencySymbolMatches("Rs."), "Fail:  Currency Symbol of silverCurrencyBoxWithCurrencySymbol not matches.");
                // The one-decimal box has grouping turned off, so its large value from above must
                // carry no comma. The min/max box must use '#'.
                FrameworkUnitTestAssertion.Assert(!silverCurrencyBoxWithOneDecimalDigit.HasGroupSeparator(","), " Fail: silverCurrencyBoxWithOneDecimalDigit has group separator, even when 'Group separator' property set as false");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithMinAndMaxValue.HasGroupSeparator("#") , " Fail: silverCurrencyBoxWithMinAndMaxValue group separator doesnot matched with expected separator");

                /// Checking Inrement by Property on currency box
                silverCurrencyBoxWithCurrencySymbol.ValueAsDouble = 53541;
                // KeyUp adds the configured step once: 53541 becomes 53551, a step of 10. KeyDown
                // then subtracts it back to 53541.
                silverCurrencyBoxWithCurrencySymbol.KeyUp();
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithCurrencySymbol.ValueAsDouble == 53551, "Fail: 'Increment By' property is not working on silverCurrencyBoxWithCurrencySymbol.After Key up Expected:'53,551', but getting:'" + silverCurrencyBoxWithCurrencySymbol.Text + "'");
                silverCurrencyBoxWithCurrencySymbol.KeyDown();
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithCurrencySymbol.ValueAsDouble == 53541, "Fail: 'Increment By' property is not working on silverCurrencyBoxWithCurrencySymbol. After Key Down Expected:'53,541', but getting:'" + silverCurrencyBoxWithCurrencySymbol.Text + "'");

                //// Checking " Is Editable" & "Tool Tip" & "Watermark" property on currency box
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithEditableAsFalse.IsReadOnly, "Fail: 'Is Editable' property is not working on silverCurrencyBoxWithEditableAsFalse");
                // The tooltip is compared with a shared constant rather than a literal, so it
                // follows whatever that constant holds.
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithEditableAsFalse.HelpMessage == WebTestConstants.HelpMessage , "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + silverCurrencyBoxWithEditableAsFalse.HelpMessage + "'");
                // The watermark text is an exact match, including the trailing full stop.
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithEditableAsFalse.Watermark == "This CurrencyBox is not Editable." , "Fail: Invalid watermark on silverCurrencyBoxWithEditableAsFalse. ");

                //// Checking "Do select on focus" property on currency box
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithMinAndMaxValue.ValueAsDouble == 10000 , "Fail: Value of silverCurrencyBoxWithMinAndMaxValue does not matched. Expected 10#000.0000 received " + silverCurrencyBoxWithMinAndMaxValue.Text);
                // The min/max box still holds 10000 from the range check. Focusing it with
                // select-on-focus enabled should select the whole number, so the selection reads
                // 10000.
                silverCurrencyBoxWithMinAndMaxValue.SetFocus();
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithMinAndMaxValue.IsActiveWithWait(TimeSpan.FromSeconds(2)), "Fail: Currency box does not get active after focusing on it");
                // GetSelectedNumber reads only the selected part of the input. That is why it can
                // show whether select-on-focus took effect.
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithMinAndMaxValue.GetSelectedNumber() == 10000, "Fail: Auto select property as true is not working correctly" );
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithCurrencySymbol.ValueAsDouble == 53541 , "Fail: Value of 'silverCurrencyBoxWithCurrencySymbol' does not matched. Expected: 53541 and recevied " + silverCurrencyBoxWithCurrencySymbol.Text);
                // The currency-symbol box has select-on-focus turned off. After focus, the
                // selection must not be the full 53541.
                silverCurrencyBoxWithCurrencySymbol.SetFocus();
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithCurrencySymbol.IsActiveWithWait(TimeSpan.FromSeconds(2)), "Fail: Currency box does not get active after focusing on it");
                FrameworkUnitTestAssertion.Assert(!silverCurrencyBoxWithCurrencySymbol.GetSelectedNumber().Equals(53541), "Fail: Auto select property as false is not working correctly");

                //// Checking "Do not format whole number" property on currency box
                silverCurrencyBoxWithCurrencySymbol.ValueAsDouble = 124;
                // With do-not-format-whole-number turned on, 124 must show as "124" with no
                // decimals after tabbing out.
                silverCurrencyBoxWithCurrencySymbol.Tabout();
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithCurrencySymbol.IsWholeNumber(), "Fail:'Do Not Format Whole Number' property when set to true is not working on silverCurrencyBoxWithCurrencySymbol. Expected: '124' and received: '" + silverCurrencyBoxWithCurrencySymbol.Text + "'");
                // In the min/max box this option is off, and 124.50 lies inside the 100..10000
                // range. It keeps its value 124.5 and is shown with four decimals.
                silverCurrencyBoxWithMinAndMaxValue.ValueAsDouble = 124.50;
                silverCurrencyBoxWithMinAndMaxValue.Tabout();
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithMinAndMaxValue.ValueAsDouble == 124.50, "Fail: 'Do Not Format Whole Number' property when set to false is not working on silverCurrencyBoxWithCurrencySymbol. Expected: '124.5000' and received: '" + silverCurrencyBoxWithMinAndMaxValue.Text + "'");

                //// checking "Ignore Input Format" property on all currency box
                silverCurrencyBoxWithOneDecimalDigit.ValueAsDecimal = new decimal(123456654, 0, 0, false, 3);
                // new decimal(123456654, 0, 0, false, 3) is 123456.654. In the one-decimal box it
                // is expected as 123456.7, built as new decimal(1234567, 0, 0, false, 1).
                silverCurrencyBoxWithOneDecimalDigit.Tabout();
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithOneDecimalDigit.DigitsAfterDecimal == 1, string.Format(" Fail: Expecting digits after decimal for silverCurrencyBoxWithOneDecimalDigit = 1 ,  but actual is '{0}'", silverCurrencyBoxWithOneDecimalDigit.DigitsAfterDecimal));
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithOneDecimalDigit.IsDecimalValueMatched(new decimal(1234567, 0, 0, false, 1)), "'silverCurrencyBoxWithDoNotPopulateValue' number box value does not matched. It is visible with decimal digit and group separator. Expected '123456.7' received " + silverCurrencyBoxWithOneDecimalDigit.Text);
                // new decimal(12345623, 0, 0, false, 2) is 123456.23. It goes into the box whose
                // expected text uses an apostrophe as the group separator.
                silverCurrencyBoxWithDoNotPopulateValue.ValueAsDecimal = new decimal(12345623, 0, 0, false, 2);
                silverCurrencyBoxWithDoNotPopulateValue.Tabout();
                // The character class matches '.', '|', the apostrophe and ','. A text such as
                // 123'456.230 gives exactly two matches: one group separator and one decimal
                // point.
                var matchedValues = new Regex("[.|\'|,]").Matches(silverCurrencyBoxWithDoNotPopulateValue.Text);
                FrameworkUnitTestAssertion.Assert(matchedValues.Count == 2, "'silverCurrencyBoxWithOneDecimalDigit' number box value does not contain the group separator(as '). Expected '123\'456.230' received " + silverCurrencyBoxWithDoNotPopulateValue.Text);

                /// checking number format on currency box
                currencyBoxWithNumberFormatAsNone.AssertUntilTextMatch("0", "Fail: Not getting expected initial value on numberBox with number format as None");
                // With number format set to None, the text is kept as entered. 55.678 is not
                // rounded, and the initial value shows as plain 0.
                currencyBoxWithNumberFormatAsNone.Text = "55.678";
                currencyBoxWithNumberFormatAsNone.AssertUntilTextMatch("55.678", "Fail: Not getting expected initial value on numberBox with number format as None");
                // A whole number stays "55", with no decimals added by formatting.
                currencyBoxWithNumberFormatAsNone.Text = "55";
                currencyBoxWithNumberFormatAsNone.AssertUntilTextMatch("55", "Fail: Not getting expected initial value on numberBox with number format as None");
                // Even a mixed-separator string such as 455.23,12 must be left exactly as typed,
                // with no reparsing.
                currencyBoxWithNumberFormatAsNone.Text = "455.23,12";
                currencyBoxWithNumberFormatAsNone.AssertUntilTextMatch("455.23,12", "Fail: Not getting expected initial value on numberBox with number format as None");
            });
        }

        /// <summary>
        /// Test Key Trigger when any specific key pressed on the control.Properties such as "Key Trigger-Run Validation", "Key Trigger-Goto Control" , "Key Trigger-Trigger Action Id" tested.
        /// </summary>
        [Test]
        public void KeyTriggerTest()
        {
            // Each character typed into the first box fires a different key trigger. 'v' runs
            // validation, 'd' runs an action that sets the second box, 'c' moves focus to the next
            // button, and 't' runs a navigate action.
            WebTestRunner.RunTest(driver =>
            {
                //// Finding and wait for form load
                RunFlowPage runFlowPage = new RunFlowPage(driver, "167012ae-3677-11e8-9be0-902b34b816c8", UserId, Password);
                // Waits for the portal spinner before looking up controls, because focus on load
                // is asserted right afterwards.
                runFlowPage.WaitForPortalSpinner();

                SilverCurrencyBox firstCurrencyBox = runFlowPage.GetComponentByID<SilverCurrencyBox>("6797e7b5-59d4-4457-b1ee-03b6bcf612b3");
                SilverCurrencyBox secondCurrencyBox = runFlowPage.GetComponentByID<SilverCurrencyBox>("efe219da-86dd-4a01-8747-8c22dd235edb");
                SilverButton nextButton = runFlowPage.GetComponentByID<SilverButton>("c75cd2a8-59a6-4393-8d0d-2c3cbb350fdb");
                firstCurrencyBox.Culture = Culture;
                secondCurrencyBox.Culture = Culture;

                //// Key Trigger for Run Validation
                FrameworkUnitTestAssertion.Assert(firstCurrencyBox.IsLoaded, "Fail: firstCurrencyBox is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(firstCurrencyBox.IsLoaded, "Fail: Currency box not loaded");
                // The first box has tab index 1, so it should hold focus as soon as the form
                // loads.
                FrameworkUnitTestAssertion.Assert(firstCurrencyBox.IsActiveWithWait() , "Fail: firstCurrencyBox control with tabIndex-1 does not have focus on form load.");
                // Typing 'v' fires the run-validation key trigger. The resulting validation
                // message is read from the second box, not from the box that was typed into.
                firstCurrencyBox.Text = "v";
                FrameworkUnitTestAssertion.Assert(secondCurrencyBox.HasValidationWithMessage("Validation Rule Broken: Currency Should Be Greater Then 40.2"), " Fail: KeyTrigger - Run Validation, firstCurrencyBox control does not have validation after pressing key 'v'.");

                //// Key Trigger for "GoTo Control"
                firstCurrencyBox.Text = "d";// setting up value in secondform currency box as test of trigger action
                secondCurrencyBox.IsDoubleValueMatched(4563.12);//For wait until 4563.12
                // Typing 'c' fires the go-to-control trigger, which should move focus onto the
                // next button.
                firstCurrencyBox.Text = "c";
                FrameworkUnitTestAssertion.Assert(nextButton.IsActiveWithWait() , "Fail: KeyTrigger - Goto Control, nextButton control does not get focused, even after setting focus on it by pressing key 'c'.");
                // Focus is put back on the first box and confirmed before 't' is typed, so the
                // last trigger starts from the same box.
                firstCurrencyBox.SetFocus();
                FrameworkUnitTestAssertion.Assert(firstCurrencyBox.IsActiveWithWait(), "Fail: firstCurrencyBox control does not get focused, even after setting focus on it, after going to nextButton control");

                //// Key Trigger for "Trigger Action Id"
                firstCurrencyBox.Text = "t";//this triggers("Trigger Action Id") action id coded in 'SilverBaseCurrencyBox' control's rule ("Navigate" in this case) when pressing key 't'.
                // The navigate action loads another form, so the spinner is awaited before looking
                // for the marker button.
                runFlowPage.WaitForPortalSpinner();
                var secondFormButton = runFlowPage.GetComponentByID<SilverButton>("4eb2de9f-9abd-4b13-b046-6a061c73ed0f");//Using as marker for checking the change in UI confirming that Trigger action(Navigation) has happend.
                // IsDisplayedWithWait(10) allows a bounded wait for the new form's button to
                // appear.
                FrameworkUnitTestAssertion.Assert(secondFormButton.IsDisplayedWithWait(10), "KeyTrigger - TrigerAction, SecondFormButton control does not displayed on second form, after pressing key 't' to trigger action (i.e. click on nextButton).");
            });
        }

        /// <summary>
        /// Test Visibility Rule, also checks other properties of silver currency box such as "Enable Rule", "Triggers on Enter" , "Triggers on Stopped Typing" and "Enable on Stop Time" 
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            // Checks visibility and enable rules that fire on Enter, on value change, on exit, at
            // startup and on stopped typing. It also checks data passing through a disabled box,
            // and initial visibility on a second form driven by check boxes on the first.
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "6e8082c2-3707-11e8-9be1-902b34b816c8", UserId, Password);


                //// Visibility and Enable/Disable rule on focus in and focus out
                SilverCurrencyBox currencyBoxVisibleByRuleOnValueChanged = runFlowPage.GetComponentByID<SilverCurrencyBox>("57f406df-2d98-492d-ba7a-4d92c1885a08");
                SilverCurrencyBox currencyBoxEnableByRuleOnStoppedTyping = runFlowPage.GetComponentByID<SilverCurrencyBox>("ddb0e360-c9cb-44f6-b61b-4810d8f58ca0");
                SilverCurrencyBox currencyBoxWithRuleRunAtStartupAndTriggerOnExit = runFlowPage.GetComponentByID<SilverCurrencyBox>("a673a28c-f3e4-4e66-91ed-ee0eabc4ffcf");
                SilverCurrencyBox currencyBoxEnableDisableRuleOnEnter = runFlowPage.GetComponentByID<SilverCurrencyBox>("553d2937-5568-4d60-8bc2-4a5f2e56e84c");
                SilverCurrencyBox currencyBoxShowHideRuleOnEnter = runFlowPage.GetComponentByID<SilverCurrencyBox>("5e668844-10d1-4e47-8250-2eb1eb722db9");
                SilverCurrencyBox currencyBoxToTriggerRule = runFlowPage.GetComponentByID<SilverCurrencyBox>("90c29c66-49e7-4cfb-8768-2fd10ce07fd1");
                SilverCurrencyBox currencyBoxWithStaticValue = runFlowPage.GetComponentByID<SilverCurrencyBox>("08676536-5291-43b6-8f69-ebed7a7980ca");
                SilverCurrencyBox DataProducerCurrencyBox = runFlowPage.GetComponentByID<SilverCurrencyBox>("8e88dcf2-03d6-4495-bd8e-65e0a3c8ba43");
                SilverCurrencyBox DataConsumerCurrencyBox = runFlowPage.GetComponentByID<SilverCurrencyBox>("0295af8d-e457-4a0c-bfb2-705d8a0742da");
                SilverButton nextButton = runFlowPage.GetComponentByID<SilverButton>("c75cd2a8-59a6-4393-8d0d-2c3cbb350fdb");
                currencyBoxVisibleByRuleOnValueChanged.Culture = Culture;
                currencyBoxEnableByRuleOnStoppedTyping.Culture = Culture;
                currencyBoxWithRuleRunAtStartupAndTriggerOnExit.Culture = Culture;
                currencyBoxWithStaticValue.Culture = Culture;
                currencyBoxToTriggerRule.Culture = Culture;
                DataProducerCurrencyBox.Culture = Culture;
                DataConsumerCurrencyBox.Culture = Culture;
                // Before any event, the two Enter-rule targets start enabled and visible.
                FrameworkUnitTestAssertion.Assert(currencyBoxEnableDisableRuleOnEnter.IsEnabledWithWait(),"Fail : 'currencyBoxEnableDisableRuleOnEnter' is disabled, It is expected to be enabled");
                FrameworkUnitTestAssertion.Assert(currencyBoxShowHideRuleOnEnter.IsVisibleWithWait(), "Fail : 'currencyBoxShowHideRuleOnEnter' is hidden, It is expected to be visible");
                // Focusing the static-value box fires its Enter event. This is expected to disable
                // one target and hide the other.
                currencyBoxWithStaticValue.SetFocus();
                FrameworkUnitTestAssertion.Assert(currencyBoxEnableDisableRuleOnEnter.IsDisabledWithWait(), "Fail: 'currencyBoxEnableDisableRuleOnEnter' is still enable, It is expected to be disable after triggering 'Enter' event on 'currencyBoxWithStaticValue'");
                FrameworkUnitTestAssertion.Assert(currencyBoxShowHideRuleOnEnter.IsHiddenWithWait(), "Fail: 'currencyBoxEnableDisableRuleOnEnter' is still visible, It is expected to be hidden after triggering 'Enter' event on 'currencyBoxWithStaticValue'");
                // This box starts invisible. It becomes visible once the static-value box holds
                // 11.00, written as new decimal(1100, 0, 0, false, 2).
                FrameworkUnitTestAssertion.Assert(currencyBoxVisibleByRuleOnValueChanged.IsHiddenWithWait(), "Fail: currencyBoxVisibleByRuleOnValueChanged control is still visible when InitiallyVisible is set to false.");
                currencyBoxWithStaticValue.ValueAsDecimal = new decimal(1100, 0, 0, false, 2);
                FrameworkUnitTestAssertion.Assert(currencyBoxVisibleByRuleOnValueChanged.IsVisibleWithWait(), "Fail: currencyBoxVisibleByRuleOnValueChanged control is not visible, even after entering correct value into currencyBoxWithStaticValue. ");
                // The startup-run rule has already disabled this box. It is re-enabled only after
                // a valid value and a tab out, because its rule triggers on exit.
                FrameworkUnitTestAssertion.Assert(currencyBoxWithRuleRunAtStartupAndTriggerOnExit.IsDisabledWithWait(), "Fail: currencyBoxWithRuleRunAtStartupAndTriggerOnExit control is still enable when currencyBoxWithStaticValue has wrong value and rule is running at startup");
                currencyBoxWithStaticValue.ValueAsDecimal = new decimal(1100, 0, 0, false, 2);
                currencyBoxWithStaticValue.Tabout();
                FrameworkUnitTestAssertion.Assert(currencyBoxWithRuleRunAtStartupAndTriggerOnExit.IsEnabledWithWait(), "Fail: currencyBoxWithRuleRunAtStartupAndTriggerOnExit control is not enable, even after entering correct value and focusing out from currencyBoxWithStaticValue. ");

                // A second focus-in, now with 11.00 in the box, is expected to re-enable and show
                // the two targets again.
                currencyBoxWithStaticValue.SetFocus();
                FrameworkUnitTestAssertion.Assert(currencyBoxEnableDisableRuleOnEnter.IsEnabledWithWait(), "Fail: 'currencyBoxEnableDisableRuleOnEnter' is still disable, It is expected to be enable after triggering 'Enter' event on 'currencyBoxWithStaticValue'");
                FrameworkUnitTestAssertion.Assert(currencyBoxShowHideRuleOnEnter.IsVisibleWithWait(), "Fail: 'currencyBoxShowHideRuleOnEnter' is still hidden, It is expected to be visible after triggering 'Enter' event on 'currencyBoxWithStaticValue'");


                //// Enable rule running on time
                FrameworkUnitTestAssertion.Assert(currencyBoxEnableByRuleOnStoppedTyping.IsDisabledWithWait(), "Fail: currencyBoxEnableByRuleOnStoppedTyping control is still enable when InitiallyEnable is set to false.");
                // 11.00 in the trigger box enables the stopped-typing box, and the 5-second wait
                // covers the typing pause before the rule runs. 500.00, written as new
                // decimal(50000, 0, 0, false, 2), disables it again.
                currencyBoxToTriggerRule.ValueAsDecimal = new decimal(1100, 0, 0, false, 2);
                FrameworkUnitTestAssertion.Assert(currencyBoxEnableByRuleOnStoppedTyping.IsEnabledWithWait(TimeSpan.FromSeconds(5)), "Fail: currencyBoxEnableByRuleOnStoppedTyping control is not enabled, even after enterting correct value into currencyBoxToTriggerRule. ");
                currencyBoxToTriggerRule.ValueAsDecimal = new decimal(50000, 0, 0, false, 2);
                FrameworkUnitTestAssertion.Assert(currencyBoxEnableByRuleOnStoppedTyping.IsDisabledWithWait(TimeSpan.FromSeconds(5)), "Fail: currencyBoxEnableByRuleOnStoppedTyping control is not disabled, even after enterting wrong value into currencyBoxToTriggerRule. ");
                // Once disabled, the box's input text is expected to be fully transparent.
                currencyBoxEnableByRuleOnStoppedTyping.AssertTextInputStyle("color", "rgba(255, 255, 255, 0)", "Fail: Expected color of currencyBoxEnableByRuleOnStoppedTyping as transparent(rgba(255, 255, 255, 0))");


                //// DataFlow
                DataProducerCurrencyBox.ValueAsDecimal = new decimal(1100, 0, 0, false, 2);
                // The producer's 11.00 flows into the disabled box and on to the consumer box. A
                // disabled control is therefore expected to pass data along.
                FrameworkUnitTestAssertion.Assert(currencyBoxEnableByRuleOnStoppedTyping.IsDecimalValueMatched(new decimal(1100, 0, 0, false, 2)), string.Format("currencyBoxEnableByRuleOnStoppedTyping does not have expected value when it is disabled, after passing from DataProducerCurrencyBox .Expected value as: '11.00M' Getting:'{0}'", currencyBoxEnableByRuleOnStoppedTyping.ValueAsDecimal));
                FrameworkUnitTestAssertion.Assert(DataConsumerCurrencyBox.IsDecimalValueMatched(new decimal(1100, 0, 0, false, 2)), "DataConsumerCurrencyBox does not have expected value, after passing from currencyBoxEnableByRuleOnStoppedTyping which is disabled. Expected value as: 'Decisions' Getting:'" + DataConsumerCurrencyBox.Text + "'");

                //// Enter button pressed - goto next form
              
                nextButton.Click();
                // Waits for the second form before its boxes and previous button are looked up.
                runFlowPage.WaitForFormSubmit();


                SilverCurrencyBox firstCurrencyBoxOnSecondForm = runFlowPage.GetComponentByID<SilverCurrencyBox>("6797e7b5-59d4-4457-b1ee-03b6bcf612b3");
                SilverCurrencyBox secondCurrencyBoxOnSecondForm = runFlowPage.GetComponentByID<SilverCurrencyBox>("efe219da-86dd-4a01-8747-8c22dd235edb");
                SilverPreviousButton previousButton = runFlowPage.GetComponentByID<SilverPreviousButton>("0e145836-5dc8-4cdc-9203-cae038f55f97");
                firstCurrencyBoxOnSecondForm.Culture = Culture;
                secondCurrencyBoxOnSecondForm.Culture = Culture;

                // On this form, the first box starts hidden and the second starts disabled, with
                // black input text, before the first form's check boxes are used.
                FrameworkUnitTestAssertion.Assert(firstCurrencyBoxOnSecondForm.IsHiddenWithWait(), "Fail: firstCurrencyBox control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(secondCurrencyBoxOnSecondForm.IsDisabledWithWait(), "Fail: secondCurrencyBox control is still enabled when InitiallyEnable is set to false.");
                secondCurrencyBoxOnSecondForm.AssertTextInputStyle("color", "rgba(0, 0, 0, 1)", "Fail: Expected css property - color of secondCurrencyBox as rgba(0, 0, 0, 1))");
                // Goes back to the first form to set the check boxes that drive these two boxes'
                // rules.
                previousButton.Click();

                /// Checking "Silver Check Box"(SilverBaseBooleanInput) Visibility and Enability rule on value entered in "visibleSilverCheckBox" & "EnableSilverCheckBox"
                runFlowPage.WaitForFormSubmit();
                ///goto first form
                var visibleSilverCheckBox = runFlowPage.GetComponentByID<SilverCheckBox>("65b86410-54a7-4b27-a9d3-1037be8e87bf");
                var enableSilverCheckBox = runFlowPage.GetComponentByID<SilverCheckBox>("a96c7a20-28ba-490e-9e88-5eb694f5e8ed");
                FrameworkUnitTestAssertion.Assert(visibleSilverCheckBox.IsLoaded, "Fail: SilverCheckBox as 'visibleSilverCheckBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(enableSilverCheckBox.IsLoaded, "Fail: SilverCheckBox as 'EnableSilverCheckBox' is not loaded on the form");
                
                var continueButton = runFlowPage.GetComponentByID<SilverButton>("c75cd2a8-59a6-4393-8d0d-2c3cbb350fdb");
                FrameworkUnitTestAssertion.Assert(continueButton.IsLoaded, "Fail: SilverButton is not loaded on the form");
                // Both check boxes are set to true. After continuing, the same two boxes on the
                // second form are expected to be visible and enabled.
                visibleSilverCheckBox.Value = true;
                enableSilverCheckBox.Value = true;
                continueButton.Click();
                runFlowPage.WaitForFormSubmit();

                // The two boxes are looked up again because the second form was shown anew after
                // continue.
                var firstCurrencyBoxOnSecondFormSecondTime = runFlowPage.GetComponentByID<SilverCurrencyBox>("6797e7b5-59d4-4457-b1ee-03b6bcf612b3");
                var secondCurrencyBoxOnSecondFormSecondTime = runFlowPage.GetComponentByID<SilverCurrencyBox>("efe219da-86dd-4a01-8747-8c22dd235edb");
                firstCurrencyBoxOnSecondFormSecondTime.Culture = Culture;
                secondCurrencyBoxOnSecondFormSecondTime.Culture = Culture;

                FrameworkUnitTestAssertion.Assert(firstCurrencyBoxOnSecondFormSecondTime.IsVisibleWithWait(), "Fail: firstCurrencyBoxOnSecondForm control is not visible, even when we pass value to visibleSilverCheckBox on first form as true.");
                FrameworkUnitTestAssertion.Assert(secondCurrencyBoxOnSecondFormSecondTime.IsEnabledWithWait(), "Fail: secondCurrencyBoxOnSecondForm control is not enabled, even when we pass value to EnableSilverCheckBox on first form as true.");
            });
        }

        /// <summary>
        /// Test Page Theming and Validation Outline-Display related properties on currency box.
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            // Checks computed CSS on three boxes: one with a custom style, one using the form
            // font, and one with a CSS class whose left border differs from the other three sides.
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "592213b4-370e-11e8-9be1-902b34b816c8", UserId, Password);

                var silverCurrencyBoxWithCustomStyle = runFlowPage.GetComponentByID<SilverCurrencyBox>("6797e7b5-59d4-4457-b1ee-03b6bcf612b3");
                var silverCurrencyBoxWithFormFont = runFlowPage.GetComponentByID<SilverCurrencyBox>("efe219da-86dd-4a01-8747-8c22dd235edb");
                var silverCurrencyBoxWithCssClass = runFlowPage.GetComponentByID<SilverCurrencyBox>("559976c3-66a7-47ea-91dd-d6b34dea0af4");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithCustomStyle.IsLoaded, "Fail: SilverCurrencyBox as 'silverCurrencyBoxWithCustomStyle' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithFormFont.IsLoaded, "Fail: SilverCurrencyBox as 'silverCurrencyBoxWithFormFont' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithCssClass.IsLoaded, "Fail: SilverCurrencyBox as 'silverCurrencyBoxWithCssClass' is not loaded on the form");
                var nextButton = runFlowPage.GetComponentByID<SilverButton>("c75cd2a8-59a6-4393-8d0d-2c3cbb350fdb");
                silverCurrencyBoxWithCustomStyle.Culture = Culture;
                silverCurrencyBoxWithFormFont.Culture = Culture;
                silverCurrencyBoxWithCssClass.Culture = Culture;

                // Colours are expected in rgba notation with an alpha part. A transparent
                // background is written rgba(255, 255, 255, 0), and font weight is numeric, so
                // bold is 700.
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithCustomStyle.HasFontFamily("Georgia"), "Fail: Invalid Font-Family is applied on silverCurrencyBoxWithCustomStyle.");
                silverCurrencyBoxWithCustomStyle.AssertTextInputStyle("font-size", "20px", "Fail: Invalid Font-Size is applied on silverCurrencyBoxWithCustomStyle.");
                silverCurrencyBoxWithCustomStyle.AssertTextInputStyle("color", "rgba(48, 117, 255, 1)", "Fail: Invalid Font-Color is applied on silverCurrencyBoxWithCustomStyle.");
                silverCurrencyBoxWithCustomStyle.AssertTextInputStyle("background-color", "rgba(255, 255, 255, 0)", "Fail: Invalid Background-Color is applied on silverCurrencyBoxWithCustomStyle.");
                silverCurrencyBoxWithCustomStyle.AssertTextInputStyle("font-weight", "700", "Fail: Invalid Font-Weight is applied on silverCurrencyBoxWithCustomStyle.");
                silverCurrencyBoxWithCustomStyle.AssertTextInputStyle("text-decoration", "underline", "Fail: Invalid Text-Decoration is applied on silverCurrencyBoxWithCustomStyle.");
                silverCurrencyBoxWithCustomStyle.AssertTextInputStyle("font-style", "italic", "Fail: Invalid Font-Style is applied on silverCurrencyBoxWithCustomStyle.");

                // The form-font box takes its family from the form but is still expected bold,
                // with no decoration and normal style.
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithFormFont.HasFontFamily("Times New Roman"), "Fail: Invalid Font-Family is applied on silverCurrencyBoxWithFormFont.");
                silverCurrencyBoxWithFormFont.AssertTextInputStyle("font-size", "15px", "Fail: Invalid Font-Size is applied on silverCurrencyBoxWithFormFont.");
                silverCurrencyBoxWithFormFont.AssertTextInputStyle("color", "rgba(0, 0, 0, 1)", "Fail: Invalid Font-Color is applied on silverCurrencyBoxWithFormFont.");
                silverCurrencyBoxWithFormFont.AssertTextInputStyle("background-color", "rgba(255, 255, 255, 0)", "Fail: Invalid Background-Color is applied on silverCurrencyBoxWithFormFont.");
                silverCurrencyBoxWithFormFont.AssertTextInputStyle("font-weight", "700", "Fail: Invalid Font-Weight is applied on silverCurrencyBoxWithFormFont.");
                silverCurrencyBoxWithFormFont.AssertTextInputStyle("text-decoration", "none", "Fail: Invalid Text-Decoration is applied on silverCurrencyBoxWithFormFont.");
                silverCurrencyBoxWithFormFont.AssertTextInputStyle("font-style", "normal", "Fail: Invalid Font-Style is applied on silverCurrencyBoxWithFormFont.");

                // Top, right and bottom borders are expected 5px solid light grey, while the left
                // border is 2px solid green. That is why each side is asserted separately.
                silverCurrencyBoxWithCssClass.AssertBorderStyle("border-top-width", "5px", "Fail: Invalid Border top width is applied on silverCurrencyBoxWithCssClass.");
                silverCurrencyBoxWithCssClass.AssertBorderStyle("border-top-style", "solid", "Fail: Invalid Border top style is applied on silverCurrencyBoxWithCssClass.");
                silverCurrencyBoxWithCssClass.AssertBorderStyle("border-top-color", "rgba(204, 204, 204, 1)", "Fail: Invalid Border top color is applied on silverCurrencyBoxWithCssClass.");
                silverCurrencyBoxWithCssClass.AssertBorderStyle("border-right-width", "5px", "Fail: Invalid Border right width is applied on silverCurrencyBoxWithCssClass.");
                silverCurrencyBoxWithCssClass.AssertBorderStyle("border-right-style", "solid", "Fail: Invalid Border right style is applied on silverCurrencyBoxWithCssClass.");
                silverCurrencyBoxWithCssClass.AssertBorderStyle("border-right-color", "rgba(204, 204, 204, 1)", "Fail: Invalid Border right color is applied on silverCurrencyBoxWithCssClass.");
                silverCurrencyBoxWithCssClass.AssertBorderStyle("border-bottom-width", "5px", "Fail: Invalid Border bottom width is applied on silverCurrencyBoxWithCssClass.");
                silverCurrencyBoxWithCssClass.AssertBorderStyle("border-bottom-style", "solid", "Fail: Invalid Border bottom style is applied on silverCurrencyBoxWithCssClass.");
                silverCurrencyBoxWithCssClass.AssertBorderStyle("border-bottom-color", "rgba(204, 204, 204, 1)", "Fail: Invalid Border bottom color is applied on silverCurrencyBoxWithCssClass.");
                silverCurrencyBoxWithCssClass.AssertBorderStyle("border-left-width", "2px", "Fail: Invalid Border left width is applied on silverCurrencyBoxWithCssClass.");
                silverCurrencyBoxWithCssClass.AssertBorderStyle("border-left-style", "solid", "Fail: Invalid Border left style is applied on silverCurrencyBoxWithCssClass.");
                silverCurrencyBoxWithCssClass.AssertBorderStyle("border-left-color", "rgba(0, 128, 0, 1)", "Fail: Invalid Border left color is applied on silverCurrencyBoxWithCssClass.");
            });
        }

        /// <summary>
        /// Test Outcome Rule : Apply rule "SilverCurrencyBoxControl" to TexBox Control based on different Outcome Rule Run Conditions and compare result with expectation
        /// </summary>
        [Test]
        public void OutcomeRuleTest()
        {
            // Each of four cases uses a different box on the first form, whose outcome rule
            // submits the form on a different event. The value reaches a text box on the next
            // form, and the previous button returns to the first form for the next case.
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "56b2a333-3716-11e8-9be1-902b34b816c8", UserId, Password);
                
                // Waits for the portal spinner so the first lookup runs against a loaded form.
                runFlowPage.WaitForPortalSpinner();
                var silverCurrencyBox = runFlowPage.GetComponentByID<SilverCurrencyBox>("6797e7b5-59d4-4457-b1ee-03b6bcf612b3");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBox.IsLoaded, "Fail: Currency box not loaded");
                silverCurrencyBox.Culture = Culture;
                FrameworkUnitTestAssertion.Assert(silverCurrencyBox.IsLoaded, "Fail: SilverCurrencyBox is not loaded on form load");

                //// Testing "Run On Value Change" Event
                silverCurrencyBox.ValueAsDouble = 465.12;
                // Setting the value is enough to submit, because the value-changed outcome fires
                // without a button click. The test waits for the submit straight away.
                runFlowPage.WaitForFormSubmit();
                var textBox = runFlowPage.GetComponentByID<SilverTextBox>("5a30f1af-f2ba-476f-ab1e-81dbfd3a5740");
                var prevButton = runFlowPage.GetComponentByID<SilverPreviousButton>("47dd1040-77be-48d8-97aa-855393dbb29c");
                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: Text box not loaded");
                FrameworkUnitTestAssertion.Assert(prevButton.IsLoaded, "Fail: Previous button not loaded");
                // The text box on the result form must show the exact value 465.12 that was
                // entered.
                textBox.AssertUntilTextMatch("465.12", "Fail:'OutCome Rule Run on Value Changed', Text should be updated to the TextBox present on next form.");
                // The previous button has the same ID on every result form, but it is looked up
                // again after each submit.
                prevButton.Click();

                ///Testing "Run On Value Change From Input" Event
                runFlowPage.WaitForFormSubmit();
                // After returning, a different box on the first form is used for the
                // value-changed-from-input case.
                silverCurrencyBox = runFlowPage.GetComponentByID<SilverCurrencyBox>("46d1d296-8415-4365-a813-9c56df64238e");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBox.IsLoaded, "Fail: Currency box not loaded");
                silverCurrencyBox.Culture = Culture;
                silverCurrencyBox.ValueAsDouble = 45.12;
                runFlowPage.WaitForFormSubmit();
                textBox = runFlowPage.GetComponentByID<SilverTextBox>("8f2fe287-596d-4399-ae0d-89b6aae9ebe8");
                prevButton = runFlowPage.GetComponentByID<SilverPreviousButton>("47dd1040-77be-48d8-97aa-855393dbb29c");
                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: Text box not loaded on form");
                FrameworkUnitTestAssertion.Assert(prevButton.IsLoaded, "Fail: Previous button not loaded on form");
                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: On Form 3: SilverTextBox is not loaded on form load");
                textBox.AssertUntilTextMatch("45.12", "Fail:'OutCome Rule trigger on value changed', Text should be updated to the TextBox present on next form");
                prevButton.Click();

                /// Testing "Run On Stopped Typing" Event
                runFlowPage.WaitForFormSubmit();
                silverCurrencyBox = runFlowPage.GetComponentByID<SilverCurrencyBox>("e5169db6-6b56-4bb5-b43f-b5d0274a1cbe");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBox.IsLoaded, "Fail: Currency box not loaded");
                silverCurrencyBox.Culture = Culture;
                // A single digit is entered, and the form submits once typing stops, with no other
                // action needed.
                silverCurrencyBox.ValueAsDouble = 1;
                runFlowPage.WaitForFormSubmit();
                textBox = runFlowPage.GetComponentByID<SilverTextBox>("1b55edf2-b163-4190-a8fe-f354008fac5b");
                prevButton = runFlowPage.GetComponentByID<SilverPreviousButton>("47dd1040-77be-48d8-97aa-855393dbb29c");
                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: Text box not loaded");
                FrameworkUnitTestAssertion.Assert(prevButton.IsLoaded, "Fail: Previous button not loaded");
                textBox.AssertUntilTextMatch("1", "Fail: 'OutCome Rule Trigger on Stopped Typing', Text should be updated to the TextBox present on next form");
                prevButton.Click();

                // Testing "Run On Exit" Event
                runFlowPage.WaitForFormSubmit();
                silverCurrencyBox = runFlowPage.GetComponentByID<SilverCurrencyBox>("b524aea1-eb27-40d7-91ff-2d68b689a4fb");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBox.IsLoaded, "Fail: Currency box not loaded");
                silverCurrencyBox.Culture = Culture;
                FrameworkUnitTestAssertion.Assert(silverCurrencyBox.IsLoaded, "Fail: SilverCurrencyBox named as CurrencyBoxTriggerOnExit is not loaded on form");
                // Focusing and then tabbing out with no value entered fires the exit outcome. The
                // next form shows 0, the box's value when nothing was typed.
                silverCurrencyBox.SetFocus();
                FrameworkUnitTestAssertion.Assert( silverCurrencyBox.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Fail: CurrencyBoxTriggerOnExit control does not get focused after selecting focus on it.");
                silverCurrencyBox.Tabout();
                runFlowPage.WaitForFormSubmit();

                textBox = runFlowPage.GetComponentByID<SilverTextBox>("46ae0057-10cc-4475-b15c-c248cc4f1169");
                prevButton = runFlowPage.GetComponentByID<SilverPreviousButton>("47dd1040-77be-48d8-97aa-855393dbb29c");
                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: Text box not loaded");
                FrameworkUnitTestAssertion.Assert(prevButton.IsLoaded, "Fail: Previous button not loaded");
                textBox.AssertUntilTextMatch("0", "Fail: 'OutCome Rule Trigger on Exit', Text should be updated to the TextBox present on next form");
                prevButton.Click();
            });
        }

        /// <summary>
        /// Test Validation Rule : Apply rule "SilverCurrencyBoxValidation" to Currency Boxes Control based on different Validation Rule Run Conditions and compare result with expectation .
        /// </summary>
        [Test]
        public void ValidationRuleTest()
        {
            // Checks validation rules by trigger type (startup, enter, value change, value change
            // from input, exit and stopped typing), warning level, required validation assuming
            // outcome, and the outline, display and colour settings for failed and valid states.
            WebTestRunner.RunTest(driver =>
            {
                /// Navigating to the flow page and finding required controls
                RunFlowPage runFlowPage = new RunFlowPage(driver, "0749ecc9-3732-11e8-9be1-902b34b816c8", UserId, Password);
                var silverCurrencyBoxWithFatalRuleValidation = runFlowPage.GetComponentByID<SilverCurrencyBox>("ad19d6b9-533f-4cbf-bb71-197bb25f4c94");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithFatalRuleValidation.IsLoaded, "Fail: SilverCurrencyBox as 'silverCurrencyBoxWithFatalRuleValidation' is not loaded on the form");
                var silverCurrencyBoxWithWarningRuleValidation = runFlowPage.GetComponentByID<SilverCurrencyBox>("6b6ce663-b7de-4c7c-9cbd-137b75df804d");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithWarningRuleValidation.IsLoaded, "Fail: SilverCurrencyBox as 'silverCurrencyBoxWithWarningRuleValidation' is not loaded on the form");
                var silverCurrencyBoxRuleValidationOnValueChange = runFlowPage.GetComponentByID<SilverCurrencyBox>("685ed249-7bf4-4d6a-844e-364f08ceb4e4");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxRuleValidationOnValueChange.IsLoaded, "Fail: SilverCurrencyBox as 'silverCurrencyBoxWithlRuleValidationOnValueChange' is not loaded on the form");
                var silverCurrencyBoxRuleValidationOnStoppedTyping = runFlowPage.GetComponentByID<SilverCurrencyBox>("0844e0dd-8a36-4ee5-8c44-7c96a065fd87");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxRuleValidationOnStoppedTyping.IsLoaded, "Fail: SilverCurrencyBox as 'silverCurrencyBoxWithRuleValidationOnStoppedTyping' is not loaded on the form");
                var silverCurrencyBoxRuleValidationOnExit = runFlowPage.GetComponentByID<SilverCurrencyBox>("1fe4ad58-5ba3-4b97-be84-83a3e34ba281");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxRuleValidationOnExit.IsLoaded, "Fail: SilverCurrencyBox as 'silverCurrencyBoxWithRuleValidationOnExit' is not loaded on the form");
                var silverCurrencyBoxRuleValidationOnEnter = runFlowPage.GetComponentByID<SilverCurrencyBox>("eb76950f-ca6c-4da6-b6e7-d9c53f8eb786");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxRuleValidationOnEnter.IsLoaded, "Fail: SilverCurrencyBox as 'silverCurrencyBoxWithRuleValidationOnEnter' is not loaded on the form");
                var silverCurrencyBoxRuleValidationOnValueChangedFromInput = runFlowPage.GetComponentByID<SilverCurrencyBox>("cef0f03e-a7d2-4602-a6cd-e19a118641e7");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxRuleValidationOnValueChangedFromInput.IsLoaded, "Fail: SilverCurrencyBox as 'silverCurrencyBoxWithlRuleValidationOnValueChangeFromInput' is not loaded on the form");
                var buttonOnSecondPage = runFlowPage.GetComponentByID<SilverButton>("4eb2de9f-9abd-4b13-b046-6a061c73ed0f");
                silverCurrencyBoxWithFatalRuleValidation.Culture = Culture;
                silverCurrencyBoxWithWarningRuleValidation.Culture = Culture;
                silverCurrencyBoxRuleValidationOnValueChange.Culture = Culture;
                silverCurrencyBoxRuleValidationOnStoppedTyping.Culture = Culture;
                silverCurrencyBoxRuleValidationOnExit.Culture = Culture;
                silverCurrencyBoxRuleValidationOnValueChangedFromInput.Culture = Culture;
                silverCurrencyBoxRuleValidationOnEnter.Culture = Culture;

                /// Checking "Run on Value Changed" , "Run On Entering into box" and "Run on Startup" property of validation rule applied on currency boxFor value "40.20" " upto 2 decimals ."
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithFatalRuleValidation.HasValidationWithMessage("Fatal:Value should be greater than 40.2"), "Fail : Fatal Validation is not showing on silverCurrencyBoxWithFatalRuleValidation ");
                // The fatal startup rule requires a value above 40.2, so its message shows on
                // load. 123.252 satisfies the rule and clears the message.
                silverCurrencyBoxWithFatalRuleValidation.ValueAsDouble = 123.252;
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithFatalRuleValidation.WaitUntilAllValidationsGone(), "Fail: Fatal validation still visible on silverCurrencyBoxWithFatalRuleValidation ");
                // The Enter-triggered rule has not run yet, so no message is expected before the
                // box gets focus.
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxRuleValidationOnEnter.WaitUntilAllValidationsGone(), "Fail : Validation applied before triggering 'Enter' event, Validations expected to get applied only after triggering 'Enter (focusIn)' event");
                silverCurrencyBoxRuleValidationOnEnter.SetFocus();
                // On focus-in, the rule runs against the box's current value and shows its
                // message.
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxRuleValidationOnEnter.HasValidationWithMessage("Currency can't be 500"), "Fail : No Validation applied after triggering 'Enter' event, Validations expected to get applied after triggering 'Enter (focusIn)' event");
                // After 5000 is entered, the box is left and then entered again, because this rule
                // re-evaluates only on focus-in.
                silverCurrencyBoxRuleValidationOnEnter.ValueAsDouble = 5000;
                silverCurrencyBoxRuleValidationOnEnter.Tabout();
                silverCurrencyBoxRuleValidationOnEnter.SetFocus();
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxRuleValidationOnEnter.WaitUntilAllValidationsGone(), "Fail : Validation still visible even after providing Correct value and triggering 'Enter' event, Validations expected to get applied/removed only after triggering 'Enter (focusIn)' event");

                /// Checking "Warning" type validation , you can set validation type on validation rule form level
                silverCurrencyBoxRuleValidationOnExit.ValueAsDouble = 500;
                // Clicking runs the form's validation and shows the warning message on this box.
                // The form is not left, since its controls are used below.
                buttonOnSecondPage.Click();
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithWarningRuleValidation.HasValidationWithMessage("Warning Rule: CurrrencyBox value should be 500"), "Fail : Warning Validation is not showing on silverCurrencyBoxWithWarningRuleValidation ");
                silverCurrencyBoxWithWarningRuleValidation.ValueAsDouble = 500;
                silverCurrencyBoxWithWarningRuleValidation.Tabout();
                // With 500 entered and tabbed out, a second click is expected to clear the
                // warning.
                buttonOnSecondPage.Click();
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWithWarningRuleValidation.WaitUntilAllValidationsGone(), "Fail: Warning validation still visible on silverCurrencyBoxWithWarningRuleValidation ");

                ////Checking "Triggers on Value Changed ", "Triggers on Exit (left focus)" , "Triggers on Stopped Typing" for rule validation
                silverCurrencyBoxRuleValidationOnValueChangedFromInput.ValueAsDouble = 500;
                // Each of these rules rejects exactly 500, and 5000 is expected to clear the
                // message.
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxRuleValidationOnValueChangedFromInput.HasValidationWithMessage("RunOnValueChangedFromInput: Currency Can not be 500.00"), "Fail : Validation is not showing on silverCurrencyBoxWithlRuleValidationOnValueChangeFromInput ");
                silverCurrencyBoxRuleValidationOnValueChangedFromInput.ValueAsDouble = 5000;
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxRuleValidationOnValueChangedFromInput.WaitUntilAllValidationsGone(), "Fail: validation still visible on silverCurrencyBoxWithlRuleValidationOnValueChangeFromInput ");
                silverCurrencyBoxRuleValidationOnExit.ValueAsDouble = 500;
                // The exit-triggered rule needs a tab out both to show its message and to clear
                // it.
                silverCurrencyBoxRuleValidationOnExit.Tabout();
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxRuleValidationOnExit.HasValidationWithMessage("RunOnExit: Currency Can not be 500.00"), "Fail : Validation is not showing on silverCurrencyBoxWithRuleValidationOnExit ");
                silverCurrencyBoxRuleValidationOnExit.ValueAsDouble = 5000;
                silverCurrencyBoxRuleValidationOnExit.Tabout();
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxRuleValidationOnExit.WaitUntilAllValidationsGone(), "Fail: validation still visible on silverCurrencyBoxWithRuleValidationOnExit ");
                silverCurrencyBoxRuleValidationOnValueChange.ValueAsDouble = 500;
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxRuleValidationOnValueChange.HasValidationWithMessage("RunOnValueChange: Currency Can not be 500.00"), "Fail : Validation is not showing on silverCurrencyBoxWithlRuleValidationOnValueChange ");
                silverCurrencyBoxRuleValidationOnValueChange.ValueAsDouble = 5000;
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxRuleValidationOnValueChange.WaitUntilAllValidationsGone(), "Fail: validation still visible on silverCurrencyBoxWithlRuleValidationOnValueChange ");
                // Typing "500" lets the stopped-typing rule fire after the pause. A Backspace
                // keystroke then changes the value, and the message is expected to go.
                silverCurrencyBoxRuleValidationOnStoppedTyping.Text = "500";
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxRuleValidationOnStoppedTyping.HasValidationWithMessage("RunOnStoppedTyping: Currency Can not be 500.00"), "Fail : Validation is not showing on silverCurrencyBoxWithRuleValidationOnStoppedTyping ");
                silverCurrencyBoxRuleValidationOnStoppedTyping.Text = Keys.Backspace;
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxRuleValidationOnStoppedTyping.WaitUntilAllValidationsGone(), "Fail: validation still visible on silverCurrencyBoxWithRuleValidationOnStoppedTyping ");
                buttonOnSecondPage.Click();
                // With the validations above cleared, the click submits and the next form loads.
                runFlowPage.WaitForFormSubmit();

                SilverCurrencyBox currencyBoxWithRequiredValidationRule = runFlowPage.GetComponentByID<SilverCurrencyBox>("ebe58cad-09e1-48de-a459-05c3f5478b3c");
                FrameworkUnitTestAssertion.Assert(currencyBoxWithRequiredValidationRule.IsLoaded, "Fail: SilverCurrencyBox is not loaded on the form");
                currencyBoxWithRequiredValidationRule.Culture = Culture;
                var linkButton = runFlowPage.GetComponentByID<SilverHyperlinkButton>("39978a41-be66-4c2f-b15e-e75ed263b3d5");
                FrameworkUnitTestAssertion.Assert(linkButton.IsLoaded, "Fail: SilverHyperlinkButton is not loaded on the form");

                // Running the rule assuming the outcome shows a required message on load. It
                // appears on the box and on the link button, and both are identified by the box's
                // label text.
                FrameworkUnitTestAssertion.Assert(currencyBoxWithRequiredValidationRule.HasRequiredValidation("Currency Box With Run Rule Assuming Outcome"), "Fail :Required validation is not shown on currencyBox on form load by run rule assuming outcome property .");
                FrameworkUnitTestAssertion.Assert(linkButton.HasRequiredValidation("Currency Box With Run Rule Assuming Outcome"), "Fail :Required validation is not shown on linkButton for datePicker on form load by run rule assuming outcome property.");
                // Any value, here 5000, is expected to clear the required message on both the box
                // and the link button.
                currencyBoxWithRequiredValidationRule.ValueAsDouble = 5000;
                FrameworkUnitTestAssertion.Assert(currencyBoxWithRequiredValidationRule.WaitUntilAllValidationsGone(), "Fail : Required validation still shown on currencyBox even after giving value to it.");
                FrameworkUnitTestAssertion.Assert(linkButton.WaitUntilAllValidationsGone(), "Fail : Required validation still shown on linkButton even after giving value to currencyBox.");

                /// Checking "Validation Outline", "Validation Display" property of validation rule with different combinations of outline and display set as On/Underline/Surround , and Icon/Text/IconAndText
                /// Also checking the combination of outcomeRule (breaklevel/warninglevel) on control level and (breaklevel/warninglevel) on form level
                SilverCurrencyBox silverCurrencyBoxBreakLevelValidationOnControlLevel = runFlowPage.GetComponentByID<SilverCurrencyBox>("cdfab602-f60e-49d4-adc9-1d8722b4d243");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxBreakLevelValidationOnControlLevel.IsLoaded, "Fail: SilverCurrencyBox as 'breakLevelCurrencyBoxAtControlLevel' is not loaded on the form");

                SilverCurrencyBox silverCurrencyBoxWarningValidationOnControlLevel = runFlowPage.GetComponentByID<SilverCurrencyBox>("54ba813e-e447-43f7-952b-fefb37d4a960");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWarningValidationOnControlLevel.IsLoaded, "Fail: SilverCurrencyBox as 'warningLevelCurrencyBoxAtControlLevel' is not loaded on the form");

                SilverCurrencyBox silverCurrencyBoxBreakValidationOnFormLevel = runFlowPage.GetComponentByID<SilverCurrencyBox>("80606221-da33-4a7e-a2a6-c119dbaba227");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxBreakValidationOnFormLevel.IsLoaded, "Fail: SilverCurrencyBox as 'validationSurroundingOfCurrencyBoxAtControlLevel' is not loaded on the form");

                SilverCurrencyBox silverCurrencyBoxBreakValidationOnControlLevel = runFlowPage.GetComponentByID<SilverCurrencyBox>("183704aa-86fa-4660-bb62-58538707360f");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxBreakValidationOnControlLevel.IsLoaded, "Fail: SilverCurrencyBox as 'breakLevelCurrencyBoxAtFormLevel' is not loaded on the form");

                SilverCurrencyBox silverCurrencyBoxWarningValidationOnFormLevel = runFlowPage.GetComponentByID<SilverCurrencyBox>("1f107ae6-ebbe-4e5b-927e-89bcc94c63c4");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWarningValidationOnFormLevel.IsLoaded, "Fail: SilverCurrencyBox as 'warningLevelCurrencyBoxAtFormLevel' is not loaded on the form");

                var buttonWithWarning = runFlowPage.GetComponentByID<SilverButton>("9165a6ea-0906-4130-9349-3f53a5254d64");
                silverCurrencyBoxBreakLevelValidationOnControlLevel.Culture = Culture;
                silverCurrencyBoxWarningValidationOnControlLevel.Culture = Culture;
                silverCurrencyBoxBreakValidationOnFormLevel.Culture = Culture;
                silverCurrencyBoxBreakValidationOnControlLevel.Culture = Culture;
                silverCurrencyBoxWarningValidationOnFormLevel.Culture = Culture;

                // checking "Get Valid " for 4 controls.
                buttonWithWarning.Click(); 
                // Clicking runs the "greater than 500.00" rule. The message is checked on four
                // boxes and on the button; the control-level warning box is only checked through
                // its display below.
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxBreakLevelValidationOnControlLevel.HasValidationWithMessage("Currency should be greater than 500.00"), "Fail : Validation on currency box labeled as 'Break Level Validation On Currency Box (Outline - Surround & Display - IconText)' does not appear even validation rule failed.");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxBreakValidationOnFormLevel.HasValidationWithMessage("Currency should be greater than 500.00"), "Fail : Validation on currency box labeled as 'Break Level Validation On Currency Box (Outline - Off & Display - Text)' does not appear even validation rule failed.");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxBreakValidationOnControlLevel.HasValidationWithMessage("Currency should be greater than 500.00"), "Fail : Validation on currency box labeled as 'Break Level Validation On Currency Box' does not appear even validation rule failed.");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxWarningValidationOnFormLevel.HasValidationWithMessage("Currency should be greater than 500.00"), "Fail : Validation on currency box labeled as 'Warning Level Validation On Currency Box' does not appear even validation rule failed.");
                FrameworkUnitTestAssertion.Assert(buttonWithWarning.HasValidationWithMessage("Currency should be greater than 500.00"), "Fail : Validation on button control does not appear even validation rule failed.");

                // Each call checks outline, display and two colours for a box in its failed state.
                // Control-level and form-level settings give different combinations, and the
                // form-level break box uses outline Off with text only.
                silverCurrencyBoxBreakLevelValidationOnControlLevel.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(255, 0, 0, 1)", "rgba(255, 255, 0, 1)");
                silverCurrencyBoxWarningValidationOnControlLevel.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Icon, "rgba(0, 112, 192, 1)", "rgba(188, 255, 219, 1)");
                silverCurrencyBoxBreakValidationOnFormLevel.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.Text, "rgba(128, 128, 128, 1)", "rgba(93, 212, 255, 1)");
                silverCurrencyBoxBreakValidationOnControlLevel.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(255, 0, 0, 1)", "rgba(255, 255, 0, 1)");
                silverCurrencyBoxWarningValidationOnFormLevel.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(0, 112, 192, 1)", "rgba(188, 255, 219, 1)");

                // checking "Valid " for all 4 control set
                silverCurrencyBoxBreakLevelValidationOnControlLevel.ValueAsDouble = 5000;
                // Only the two break-level boxes get a passing value. Their valid message and
                // valid-state colours are then checked.
                silverCurrencyBoxBreakValidationOnControlLevel.ValueAsDouble = 5000;
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxBreakLevelValidationOnControlLevel.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from currency box if rule run with correct input value.");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxBreakLevelValidationOnControlLevel.HasValidMessage("Currency box value is valid"), "Fail: Valid validation message on currency box labeled as 'Break Level Currency Box At Control Level' does not found after sending valid value to it.");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxBreakValidationOnControlLevel.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from currency box if rule run with correct input value.");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxBreakValidationOnControlLevel.HasValidMessage("Currency box value is valid"), "Fail:Valid validation message on currency box labeled as 'Break Level Currency Box At Form Level' does not found after sending valid value to it.");
                // Valid-state colours differ between the two boxes, so each has its own expected
                // pair.
                silverCurrencyBoxBreakLevelValidationOnControlLevel.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(0, 132, 180, 1)", "rgba(190, 227, 150, 1)");
                silverCurrencyBoxBreakValidationOnControlLevel.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(128, 0, 0, 1)", "rgba(255, 242, 204, 1)");
            });
        }

        /// <summary>
        /// Test Data Flow : Initial value,value manipulation ,chain of value from multiple controls, binding of value between form controls
        /// </summary>
        [Test]
        public void DataFlowTest()
        {
            // Follows values through data flows across three forms: producer and consumer
            // bindings, flows fired on enter, value change, stopped typing and exit, startup and
            // timed auto-run flows, shared data names, and nullable versus non-nullable boxes.
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "0f92d000-37fd-11e8-9be1-902b34b816c8", UserId, Password);

                var currencyBoxUpdateValueToNumberBox = runFlowPage.GetComponentByID<SilverCurrencyBox>("6797e7b5-59d4-4457-b1ee-03b6bcf612b3");
                FrameworkUnitTestAssertion.Assert(currencyBoxUpdateValueToNumberBox.IsLoaded, "Fail: SilverCurrencyBox as 'currencyBoxUpdateValueToNumberBox' is not loaded on the form");
                var silverCurrencyBox = runFlowPage.GetComponentByID<SilverCurrencyBox>("1cecc61f-9c7d-4a71-9da8-82758412feec");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBox.IsLoaded, "Fail: SilverCurrencyBox as 'silverCurrencyBox' is not loaded on the form");
                var currencyBoxWithDataFlowRunAtValueChange = runFlowPage.GetComponentByID<SilverCurrencyBox>("b63e814e-e842-450e-b6ab-d3c74fd1b4d0");
                FrameworkUnitTestAssertion.Assert(currencyBoxWithDataFlowRunAtValueChange.IsLoaded, "Fail: SilverCurrencyBox as 'currencyBoxWithDataFlowRunAtValueChange' is not loaded on the form");
                var currencyBoxWithDataFlowRunAtStoppedTyping = runFlowPage.GetComponentByID<SilverCurrencyBox>("825f8b56-eeca-44fa-adb9-12dfe88c1bc4");
                FrameworkUnitTestAssertion.Assert(currencyBoxWithDataFlowRunAtStoppedTyping.IsLoaded, "Fail: SilverCurrencyBox as 'currencyBoxWithDataFlowRunAtStoppedTyping' is not loaded on the form");
                var currencyBoxWithDataFlowRunAtExit = runFlowPage.GetComponentByID<SilverCurrencyBox>("38f65a95-b0d4-4d82-bf40-c80c86a79bb5");
                FrameworkUnitTestAssertion.Assert(currencyBoxWithDataFlowRunAtExit.IsLoaded, "Fail: SilverCurrencyBox as 'currencyBoxWithDataFlowRunAtExit' is not loaded on the form");
                var currencyBoxWithDataFlowRunAtEnter = runFlowPage.GetComponentByID<SilverCurrencyBox>("730f47a7-82c5-4e43-b60e-4b104a9022a8");
                FrameworkUnitTestAssertion.Assert(currencyBoxWithDataFlowRunAtEnter.IsLoaded, "Fail: SilverCurrencyBox as 'currencyBoxWithDataFlowRunAtEnter' is not loaded on the form");
                var currencyBoxToTriggerDataFlow = runFlowPage.GetComponentByID<SilverCurrencyBox>("33e3c2aa-c86b-493f-b2af-08fdeb184f56");
                FrameworkUnitTestAssertion.Assert(currencyBoxToTriggerDataFlow.IsLoaded, "Fail: SilverCurrencyBox as 'currencyBoxToTriggerDataFlow' is not loaded on the form");
                var nullableCurrencyboxOnOriginPage = runFlowPage.GetComponentByID<SilverCurrencyBox>("4bf3054c-dcc8-4c77-8154-49330847bd56");
                FrameworkUnitTestAssertion.Assert(nullableCurrencyboxOnOriginPage.IsLoaded, "Fail: SilverCurrencyBox as 'nullableCurrencybox' is not loaded on the form");
                var numberBox = runFlowPage.GetComponentByID<SilverNumberBox>("fee51325-6245-433a-a7cd-55a88bcf5e64");
                FrameworkUnitTestAssertion.Assert(numberBox.IsLoaded, "Fail: SilverNumberBox as 'nullableCurrencybox' is not loaded on the form");
                var textBox = runFlowPage.GetComponentByID<SilverTextBox>("381a78fc-bceb-4965-9405-3de79127d25b");
                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: SilverTextBox as 'textBoxToUpdateCurrencyBox' is not loaded on the form");
                var nullableCurrencyboxOnNextPage = runFlowPage.GetComponentByID<SilverCurrencyBox>("21e7f2fd-64d1-427d-84ee-b75839bfcc0e");
                FrameworkUnitTestAssertion.Assert(nullableCurrencyboxOnNextPage.IsLoaded, "Fail: SilverCurrencyBox as 'nullableCurrencybox' is not loaded on the form");
                var label = runFlowPage.GetComponentByID<SilverLabel>("7a7c6cd0-d284-48af-8165-9b9754c0010d");
                FrameworkUnitTestAssertion.Assert(label.IsLoaded, "Fail: SilverLabel as 'updatedLabelOnCurrencyboxValueChangeButOnlyOnExit' is not loaded on the form");


                var nextButton = runFlowPage.GetComponentByID<SilverButton>("c75cd2a8-59a6-4393-8d0d-2c3cbb350fdb");
                currencyBoxWithDataFlowRunAtEnter.Culture = Culture;
                currencyBoxUpdateValueToNumberBox.Culture = Culture;
                silverCurrencyBox.Culture = Culture;
                currencyBoxWithDataFlowRunAtValueChange.Culture = Culture;
                currencyBoxWithDataFlowRunAtStoppedTyping.Culture = Culture;
                currencyBoxWithDataFlowRunAtExit.Culture = Culture;
                currencyBoxToTriggerDataFlow.Culture = Culture;
                numberBox.Culture = Culture;
                nullableCurrencyboxOnNextPage.Culture = Culture;

                /// Checking if value get updated in Number box from Silver WebCurrencyBox using data flow (binding with datafield name "currencyBoxProducerData","currencyBoxConsumerData" and "currencyBoxNullableData")
                currencyBoxUpdateValueToNumberBox.ValueAsDouble = 10;
                // Setting 10 on the producer only fires the flow. The number box is expected to
                // receive 123456.23 from the flow, not the 10 that was entered.
                FrameworkUnitTestAssertion.Assert(numberBox.IsDoubleValueMatched(123456.23), "Fail:'Data Producer'. Value of numberBox is not getting updated, Expected:'123,456.23', but getting:'" + numberBox.Text + "'");
                // Typing into the text box drives the consumer currency box to 789456.23.
                textBox.Text = "Data Flow";
                FrameworkUnitTestAssertion.Assert(silverCurrencyBox.IsDoubleValueMatched(789456.23), "Fail:'Data Consumer'. Value of currencyBox is not getting updated, Expected:'789,456.23', but getting:'" + silverCurrencyBox.Text + "'");

                /// Checking if values has been updated on value changed, on stopped typing or on exit focus when use Web Binding to update value across form controls on change of value in currencyBox ("currencyBoxProducerData"/"currencyBoxNullableData")
                ///followed by chain of value update through "currencyBoxConsumerData","silverCurrencyBoxEnterData" and "silverCurrencyBoxNullableData"
                var expectedValue = 1231656615.32;
                // Before the trigger box is entered, the enter-run box reads 0. The 2-second
                // limits bound each of these checks.
                FrameworkUnitTestAssertion.Assert(currencyBoxWithDataFlowRunAtEnter.IsDoubleValueMatched(0, TimeSpan.FromSeconds(2)), string.Format("Fail:Expected value for currencyBoxWithDataFlowRunAtEnter as '0.00', but Getting:'{0}'", currencyBoxWithDataFlowRunAtEnter.ValueAsDouble));
                currencyBoxToTriggerDataFlow.SetFocus();//chain updation
                FrameworkUnitTestAssertion.Assert(currencyBoxWithDataFlowRunAtEnter.IsDoubleValueMatched(expectedValue, TimeSpan.FromSeconds(2)), string.Format("Fail:Expected value for currencyBoxWithDataFlowRunAtEnter as '${0}', but Getting:'{1}'", expectedValue, currencyBoxWithDataFlowRunAtEnter.ValueAsDouble));
                // Focus alone must not change the trigger box, which keeps its initial 10.
                FrameworkUnitTestAssertion.Assert(currencyBoxToTriggerDataFlow.IsDoubleValueMatched(10, TimeSpan.FromSeconds(2)), string.Format("Fail: currencyBoxToTriggerDataFlow not have initial value, expected:'10.00' Getting:'{0}'", currencyBoxToTriggerDataFlow.ValueAsDecimal));
                FrameworkUnitTestAssertion.Assert(currencyBoxWithDataFlowRunAtValueChange.IsDoubleValueMatched(0, TimeSpan.FromSeconds(2)), string.Format("Fail:Expected value for currencyBoxWithDataFlowRunAtValueChange as '0.00', but Getting:'{0}'", currencyBoxWithDataFlowRunAtValueChange.ValueAsDecimal));
                // Each later write to the trigger box fires a different flow. 56.533 fires the
                // value-changed flow, and 23.1 below fires the stopped-typing one; both produce
                // 1231656615.32.
                currencyBoxToTriggerDataFlow.ValueAsDouble = 56.533;
                FrameworkUnitTestAssertion.Assert(currencyBoxWithDataFlowRunAtValueChange.IsDoubleValueMatched(expectedValue), "Fail:'Run At ValueChanged'. Value of currencyBoxWithDataFlowRunAtValueChange is not getting updated, Expected:'1,231,656,615.32', but getting:'" + currencyBoxWithDataFlowRunAtValueChange.Text + "'");
                currencyBoxToTriggerDataFlow.ValueAsDouble = 23.1;
                FrameworkUnitTestAssertion.Assert(currencyBoxWithDataFlowRunAtStoppedTyping.IsDoubleValueMatched(expectedValue), "Fail:'Run At Enter'. Value of currencyBoxWithDataFlowRunAtEnter is not getting updated, Expected:'1,231,656,615.32', but getting:'" + currencyBoxWithDataFlowRunAtStoppedTyping.Text + "'");
                currencyBoxToTriggerDataFlow.SendKey(Keys.Control + Keys.Backspace);//decmal operation test
                // After the key chord, the nullable box fed from the trigger box on value change
                // is expected to show empty text.
                nullableCurrencyboxOnOriginPage.AssertUntilTextMatch("", "Currency box with data name 'nullableCurrencybox' value does not matched that coming from data flow on value change.");
                // Only the tab out fires the exit flow, so the exit box is checked after it.
                currencyBoxToTriggerDataFlow.Tabout();
                FrameworkUnitTestAssertion.Assert(currencyBoxWithDataFlowRunAtExit.IsDoubleValueMatched(expectedValue), "Fail:'Run At Exit'. Value of currencyBoxWithDataFlowRunAtExit is not getting updated, Expected:'1,231,656,615.32', but getting:'" + currencyBoxWithDataFlowRunAtExit.Text + "'");

                //To make number box behave as control getting update via chain of update through multiple control value updated by data flow
                nullableCurrencyboxOnNextPage.ValueAsDouble = 123.43;
                // Tabbing out of this box fires the flow that writes 1231656615.32 into the label,
                // shown without group separators.
                nullableCurrencyboxOnNextPage.Tabout();
                label.AssertUntilTextMatch("1231656615.32", "Value does not update on label via data flow.");
                //goto next form
                nextButton.Click();
                // Waits for the second form. Its controls and the next button are looked up
                // afterwards.
                runFlowPage.WaitForFormSubmit();
                /// Checking Silver CurrencyBox value after Data Flow Run on Form Start : Run At Startup (After Form Start), Chain of data flow at Silver Page Start ("silverCurrencyBoxAuto Run Data", "silverCurrencyBoxAux DataField")
                ///Data Flow test with Auto run property as "After 5 sec"
                var currencyBoxWithDataFlowRunAtStartup = runFlowPage.GetComponentByID<SilverCurrencyBox>("e029b032-aacd-455a-9790-a3a9ee08c47a");
                // The startup-run box is compared directly without a wait, because its flow runs
                // when the form starts.
                FrameworkUnitTestAssertion.Assert(currencyBoxWithDataFlowRunAtStartup.IsLoaded, "Fail: SilverCurrencyBox as 'currencyBoxWithDataFlowRunAtStartup' is not loaded on the form");
                var currencyBoxWithDataFlowwithAutoRun = runFlowPage.GetComponentByID<SilverCurrencyBox>("918ae008-2d68-4d07-852c-52110babcb84");
                FrameworkUnitTestAssertion.Assert(currencyBoxWithDataFlowwithAutoRun.IsLoaded, "Fail: SilverCurrencyBox as 'currencyBoxWithDataFlowwithAutoRun' is not loaded on the form");
                var nullableCurrencyboxOnNextFormToSendValue = runFlowPage.GetComponentByID<SilverCurrencyBox>("973edebb-8058-43d2-92a3-dbd9bc727f12");
                FrameworkUnitTestAssertion.Assert(nullableCurrencyboxOnNextFormToSendValue.IsLoaded, "Fail: SilverCurrencyBox as 'nullableCurrencyboxOnNextPage' is not loaded on the form");
                currencyBoxWithDataFlowRunAtStartup.Culture = Culture;
                currencyBoxWithDataFlowwithAutoRun.Culture = Culture;
                nullableCurrencyboxOnOriginPage.Culture = Culture;

                nextButton = runFlowPage.GetComponentByID<SilverButton>("c75cd2a8-59a6-4393-8d0d-2c3cbb350fdb");

                ///Checking initial value on "currencyBoxWithDataFlowRunAtStartup "
                FrameworkUnitTestAssertion.Assert(currencyBoxWithDataFlowRunAtStartup.ValueAsDouble == expectedValue, "Fail: 'DataFlow Run At Startup'.Value of currencyBoxWithDataFlowRunAtStartup is not getting updated, Expected: '1,231,656,615.32', but getting:'" + currencyBoxWithDataFlowRunAtStartup.Text + "'");
                /// Checking initial value on "currencyBoxWithDataFlowwithAutoRun"
                var error2 = "Fail:'DataFlow AutoRun (after 5 sec)'. Value of currencyBoxWithDataFlowRunAtStartup is not getting updated, Expected:'1,231,656,615.32', but getting:'" + currencyBoxWithDataFlowwithAutoRun.Text + "'";
                // The auto-run flow is set to fire after 5 seconds, so this check waits up to 7.
                FrameworkUnitTestAssertion.Assert(currencyBoxWithDataFlowwithAutoRun.IsDoubleValueMatched(expectedValue, TimeSpan.FromSeconds(7)), "Fail: Currencybox value does not matched after running the 'AutoRun DataFlow'.Expected: '1,231,656,615.32', but getting:'" + currencyBoxWithDataFlowwithAutoRun.Text + "'");
                ///Checking if value set inside this control is not getting updated on other form after defaultValueAsFixedValue using datafield name
                /// numberBoxDecimalOnNextFormToSendValue, labelWithTextValuesOnNextFormToSendValue
                currencyBoxWithDataFlowwithAutoRun.ValueAsDouble = 0;
                // Overwriting the box with 0 is expected to be undone by the auto-run flow within
                // the same 7-second window.
                FrameworkUnitTestAssertion.Assert(currencyBoxWithDataFlowwithAutoRun.IsDoubleValueMatched(expectedValue, TimeSpan.FromSeconds(7)), "Fail: Currencybox value does not matched after running the 'AutoRun DataFlow'.Expected: '1,231,656,615.32', but getting:'" + currencyBoxWithDataFlowwithAutoRun.Text + "'");
                
                // The nullable box on this form starts with empty text. It is then given 44 before
                // moving on.
                nullableCurrencyboxOnNextFormToSendValue.AssertUntilTextMatch("", "Currency box with data name 'currencyBoxWithDataFlowRunAtValueChange' value does not matched that coming from first form.");
                nullableCurrencyboxOnNextFormToSendValue.ValueAsDouble = 44;

                nextButton.Click();//goto third form
                runFlowPage.WaitForFormSubmit();
                /// Checking Silver WebCurrencyBox value. On Form 3: check " Intitial Value", "Binding Among Silver CurrencyBox With "Same Data Name", "CurrencyBox NonNullable"
                var firstCurrencyBox = runFlowPage.GetComponentByID<SilverCurrencyBox>("f2397b00-76c0-4e1f-bf55-5e529b98e35d");
                var secondCurrencyBox = runFlowPage.GetComponentByID<SilverCurrencyBox>("64d94031-ab19-46cf-a1f5-e77a611e3362");
                var thirdCurrencyBox = runFlowPage.GetComponentByID<SilverCurrencyBox>("8ae15bdf-6d22-4ddd-bd97-3b3500b731d1");
                var silverCurrencyBoxNullable = runFlowPage.GetComponentByID<SilverCurrencyBox>("fc5c5043-3db0-4c95-b103-aac986acf328");
                var silverCurrencyBoxNonNullable = runFlowPage.GetComponentByID<SilverCurrencyBox>("52b0f239-c5ea-414c-b164-c60465f4b3ba");
                var btnForDataFlow = runFlowPage.GetComponentByID<SilverEventButton>("9332fee4-9892-4cf4-9b64-d22484dcabb8");

                firstCurrencyBox.Culture = Culture;
                secondCurrencyBox.Culture = Culture;
                thirdCurrencyBox.Culture = Culture;
                silverCurrencyBoxNullable.Culture = Culture;
                silverCurrencyBoxNonNullable.Culture = Culture;

                FrameworkUnitTestAssertion.Assert(firstCurrencyBox.IsLoaded, "Fail: On Form 3: First CurrencyBox is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(secondCurrencyBox.IsLoaded, "Fail: On Form 3: Second CurrencyBox is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(thirdCurrencyBox.IsLoaded, "Fail: On Form 3: Third CurrencyBox is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxNullable.IsLoaded, "Fail: On Form 3: CurrencyBox as 'currencyBoxNullable' is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxNonNullable.IsLoaded, "Fail: On Form 3: CurrencyBox as 'currencyBoxNonNullable' is not loaded on form load");
                // Boxes 1 and 2 share a data name and both start at 10, while box 3 starts at 0.
                FrameworkUnitTestAssertion.Assert((firstCurrencyBox.ValueAsDouble == 10) && (firstCurrencyBox.ValueAsDouble == secondCurrencyBox.ValueAsDouble), string.Format("Fail: On Form 3: Value on both CurrencyBox 1 and 2 does not match, when both control has same data name. Expected constant value: 'Hello', value On First CurrencyBox:'{0}' and Value On Second CurrencyBox:{1}.", firstCurrencyBox.ValueAsDouble, secondCurrencyBox.ValueAsDouble));
                FrameworkUnitTestAssertion.Assert(thirdCurrencyBox.ValueAsDouble == 0, string.Format("Fail: On Form 3: CurrencyBox 3 is expected to be empty on form load, but it has value '{0}'.", thirdCurrencyBox.ValueAsDouble));


                /// Checking Outcome Data flow on "Same Data Name" - Update value in On currency box update other two on same page with same datafield name.
                firstCurrencyBox.ValueAsDouble = 44;
                // Writing 44 into box 1 updates box 2 through the shared data name, and box 3
                // through the flow fired by their value change.
                FrameworkUnitTestAssertion.Assert( secondCurrencyBox.IsDoubleValueMatched(44), string.Format("Fail: On Form 3: CurrencyBox 2 does not get updated when changing value on the CurrencyBox 1 when both have same input data name. Expected value: '44' but received: '{0}'.", secondCurrencyBox.ValueAsDouble));
                FrameworkUnitTestAssertion.Assert(thirdCurrencyBox.IsDoubleValueMatched(44), string.Format("Fail: On Form 3: CurrencyBox 3 does not get updated value via data flow, which gets trigger via CurrencyBox 1 and 2 value change event where CurrencyBox 1 and 2 have same input data name. Expected value: '44' but received: '{0}'.", thirdCurrencyBox.ValueAsDouble));
                ///Checking Binding of Initial value of currency boxes "currencyBoxNullable" and "currencyBoxNonNullable" with datafield name "textBoxNullableData" and "textBoxNonNullableData"
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxNullable.ValueAsDouble == 11, "Fail: Expected default value is not matched on currencyBoxNullable");
                // Both boxes take 11 on load from their bound text data.
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxNonNullable.ValueAsDouble == 11, "Fail: Expected default value is not matched on currencyBoxNonNullable");
                ///Clearing value of textboxes to get empty output in currencyBoxNullable, currencyBoxNonNullable to check if currencyboxNullable take null value or clear its value after invalid input.
                btnForDataFlow.Click();
                // The event button feeds empty data to both boxes. The nullable box is expected to
                // go empty, while the non-nullable one falls back to 0.
                silverCurrencyBoxNullable.AssertUntilTextMatch(string.Empty, "Fail: Expected Empty value is not matched on currencyBoxNullable after setting null value from data flow");
                FrameworkUnitTestAssertion.Assert(silverCurrencyBoxNonNullable.IsDoubleValueMatched(0), "Fail: Expected default value is not matched on currencyBoxNullable after setting null value from data flow");
            });
        }
    }
}
