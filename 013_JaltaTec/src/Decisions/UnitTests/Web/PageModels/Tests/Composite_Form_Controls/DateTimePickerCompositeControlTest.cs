/*
 * Runs browser tests of the date/time picker form control through WebTestRunner, which passes each
 * test a driver. Each test opens a RunFlowPage by flow id with the UserId and Password credentials
 * and waits for the portal spinner. It then looks up controls by component id and drives them by
 * selecting, typing, focusing and tabbing out. Afterwards it checks values, labels, visibility,
 * enabled state and validation messages. Subclasses override only the virtual Culture, credential,
 * TimeFormat and dateTimeText members, so a derived fixture reruns all these tests under another
 * locale, user or clock format.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using TorveNor.ServiceLayer.Services.Portal;
using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    [TestFixture]
    [FrameworkUnitTestCategory("Simple Form Controls")]

    public class DateTimePickerCompositeControlTest : BaseUnitTest
    {
        /// <summary>
        /// Culture copied onto each picker page model before its value is read or set; subclasses
        /// override it to rerun the tests in another locale.
        /// </summary>
        public virtual string Culture => "en-US";
        public virtual string UserId => "admin@company.example";
        public virtual string Password => "<admin-password>";
        /// <summary>
        /// The twenty-four-hour default is what the typed text below and the expected times are
        /// written against; the twelve-hour subclass replaces both together.
        /// </summary>
        public virtual TimeFormats TimeFormat => TimeFormats.Use24HourFormat;
        /// <summary>
        /// BasicTest types this into the third picker and expects 2012-11-11 10:20:45, so it must
        /// stay in step with that DateTime. The digits group as 11, 11, 2012, 10, 20, 45; because
        /// day and month are both 11, their order does not matter.
        /// </summary>
        public virtual string dateTimeText {
            get => "11112012102045";
            
        }

        /// <summary>
        /// Checks the initial values of three pickers fed in different ways, changes two of them,
        /// submits, and expects all three values on the following form.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The credentials come from the virtual members, so a subclass signs in as another
                // user without changing the test body.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "f23c2f73-3b96-11eb-aa81-408d5c973c5c", UserId, Password);
                runFlowPage.WaitForPortalSpinner();
                // Arrange                
                DateTimePickerCompositeControl dateTimePickerControl1 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("746deaa0-34ab-47c1-90ce-ebd0860c923e");
                DateTimePickerCompositeControl dateTimePickerControl2 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("7691729a-6191-48c2-b002-b18c2cf461b1");
                DateTimePickerCompositeControl dateTimePickerControl3 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("7df4c29c-8be0-460d-b121-d1848fa188aa");
                // Culture and TimeFormat are set on all three models before any value is read or
                // entered.
                dateTimePickerControl1.Culture = Culture;
                dateTimePickerControl2.Culture = Culture;
                dateTimePickerControl3.Culture = Culture;
                dateTimePickerControl1.TimeFormat = TimeFormat;
                dateTimePickerControl2.TimeFormat = TimeFormat;
                dateTimePickerControl3.TimeFormat = TimeFormat;
                ButtonCompositeControl submitButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("2a359a21-5a76-4dd5-909b-43ce115f1f41");

                // All three pickers must be loaded before they are used; only the first one's help
                // message is compared with the shared constant.
                FrameworkUnitTestAssertion.Assert(dateTimePickerControl1.IsLoaded, "Date Picker with static input is not loaded on 'Basic Test Form' inside 'DateTimePickerCompositeControl' folder");
                FrameworkUnitTestAssertion.Assert(dateTimePickerControl2.IsLoaded, "Date Picker with Constant DateTime is not loaded on 'Basic Test Form' inside 'DateTimePickerCompositeControl' folder");
                FrameworkUnitTestAssertion.Assert(dateTimePickerControl3.IsLoaded, "Date Picker with Input From Flow is not loaded on 'Basic Test Form' inside 'DateTimePickerCompositeControl' folder");
                FrameworkUnitTestAssertion.Assert(dateTimePickerControl1.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + dateTimePickerControl1.HelpMessage + "'");
                // Act               
                DateTime dateTime = new DateTime(2020,7,14,15,35,00);
                // The static-input picker starts at 2020-07-14 15:35, an afternoon hour, so it is
                // shown differently under the twelve-hour format.
                dateTimePickerControl1.AssertDateTimeValueMatched(dateTime);
                dateTimePickerControl1.AssertLabelText("StaticInput");
                DateTime dateTime2 = new DateTime(2020, 3, 12);
                // The flow-fed pickers are checked with the two-argument overload, passing 5, as
                // the post-submit checks also do.
                dateTimePickerControl2.AssertDateTimeValueMatched(dateTime2, 5);
                dateTimePickerControl2.AssertLabelText("Value From Flow");
                dateTimePickerControl3.AssertDateTimeValueMatched(new DateTime(2020, 7, 7), 5);


                // dateTime is reused here, so from this point it holds the selected 2016-08-05
                // 03:10 and not the initial value. The post-submit check on the first picker
                // relies on that.
                dateTime = new DateTime(2016,8,5,3,10,0);
                dateTimePickerControl1.SelectDateTime(dateTime);
                dateTimePickerControl1.AssertDateTimeValueMatched(dateTime);

                // The third picker is filled by typed text rather than the picker UI, and the
                // assertion confirms the text parsed into dateTime3.
                dateTimePickerControl3.Text = dateTimeText;
                DateTime dateTime3 = new DateTime(2012, 11, 11, 10, 20, 45);
                dateTimePickerControl3.AssertDateTimeValueMatched(dateTime3);
                
                // After the submit, the form that follows is looked up again with the same
                // component ids. The new models get Culture and TimeFormat again before anything
                // is read.
                submitButton.Click();
                runFlowPage.WaitForFormSubmit();
                dateTimePickerControl1 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("746deaa0-34ab-47c1-90ce-ebd0860c923e");
                dateTimePickerControl2 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("7691729a-6191-48c2-b002-b18c2cf461b1");
                dateTimePickerControl3 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("7df4c29c-8be0-460d-b121-d1848fa188aa");
                dateTimePickerControl1.Culture = Culture;
                dateTimePickerControl2.Culture = Culture;
                dateTimePickerControl3.Culture = Culture;
                dateTimePickerControl1.TimeFormat = TimeFormat;
                dateTimePickerControl2.TimeFormat = TimeFormat;
                dateTimePickerControl3.TimeFormat = TimeFormat;
                // Assert
                FrameworkUnitTestAssertion.Assert(dateTimePickerControl1.IsLoaded,"dateTimePicker on 'Data Picker mapping Form' is not loaded");
                // Each value set or shown on the first form must arrive on the mapped form:
                // 2016-08-05 03:10, 2020-03-12 and 2012-11-11 10:20:45.
                dateTimePickerControl1.AssertDateTimeValueMatched(dateTime, 5);
                dateTimePickerControl2.AssertDateTimeValueMatched(dateTime2, 5);
                dateTimePickerControl3.AssertDateTimeValueMatched(dateTime3, 5);

            });
        }
        /// <summary>
        /// Only checks states set by the form's properties, so no Culture or TimeFormat is applied:
        /// two pickers must be disabled and two hidden.
        /// </summary>
        [Test]
        public void PropertiesTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Arrange
                RunFlowPage runFlowPage = new RunFlowPage(driver, "33a563de-3b9f-11eb-aa81-408d5c973c5c", UserId, Password);
                runFlowPage.WaitForPortalSpinner();
                DateTimePickerCompositeControl dateTimePickerControl1 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("a98622d2-6722-42a3-80fc-8007b0ba07bc");
                DateTimePickerCompositeControl dateTimePickerControl2 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("514c3e83-4029-4616-80b6-e741a0419071");
                DateTimePickerCompositeControl dateTimePickerControl3 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("c2680b9c-cc95-4580-9098-b8e35e53ce32");
                DateTimePickerCompositeControl dateTimePickerControl4 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("99e105f0-2a48-4267-a11a-901d5a35df34");

                // Act and Assert
                dateTimePickerControl1.EnsureControlIsDisabled();
                dateTimePickerControl2.EnsureControlIsHidden();
                dateTimePickerControl3.EnsureControlIsDisabled();
                dateTimePickerControl4.EnsureControlIsHidden();
            });
        }
        /// <summary>
        /// Five pickers take their value from other sources, each named by its label, and each is
        /// checked after the matching event. Picker 1 is the source for pickers 3, 4 and 5.
        /// </summary>
        [Test]
        public void DataFlowTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Arrange
                RunFlowPage runFlowPage = new RunFlowPage(driver, "f973f5b9-3ba6-11eb-aa81-408d5c973c5c", UserId, Password);
                runFlowPage.WaitForPortalSpinner();
                DateTimePickerCompositeControl dateTimePickerControl1 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("b14b4c4f-bd31-4223-b06a-b19d05362851");
                DateTimePickerCompositeControl dateTimePickerControl2 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("2ca597db-301c-49b2-ada6-b374e11c3d11");
                DateTimePickerCompositeControl dateTimePickerControl3 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("2fa9ad16-f3e9-428b-8d01-f1ef87709594");
                DateTimePickerCompositeControl dateTimePickerControl4 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("ddd37754-337f-48c2-bb8f-3e6d4550979f");
                DateTimePickerCompositeControl dateTimePickerControl5 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("1650be43-8987-4049-8f04-63f803905924");
                DateTimePickerCompositeControl dateTimePickerControl6 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("8bdb51ac-0607-41d8-9a4b-f5c98aaac16c");
                var processStepExcetutionLabel = runFlowPage.GetComponentByID<ButtonCompositeControl>("58dd4b90-c19d-46e6-83c3-419882110d7a");
                dateTimePickerControl1.Culture = Culture;
                dateTimePickerControl2.Culture = Culture;
                dateTimePickerControl3.Culture = Culture;
                dateTimePickerControl4.Culture = Culture;
                dateTimePickerControl5.Culture = Culture;
                dateTimePickerControl6.Culture = Culture;
                dateTimePickerControl1.TimeFormat = TimeFormat;
                dateTimePickerControl2.TimeFormat = TimeFormat;
                dateTimePickerControl3.TimeFormat = TimeFormat;
                dateTimePickerControl4.TimeFormat = TimeFormat;
                dateTimePickerControl5.TimeFormat = TimeFormat;
                dateTimePickerControl6.TimeFormat = TimeFormat;


                // Act and Assert
                DateTime dataFlow = new DateTime(2007, 1, 10);
                // Picker 2 must already hold 2007-01-10 when the page loads.
                dateTimePickerControl2.AssertDateTimeValueMatched(dataFlow);
                dateTimePickerControl2.AssertLabelText("Get value on Startup");
                // The label says this value arrives after five seconds, and the check is called
                // with 7 as its second argument.
                dateTimePickerControl6.AssertDateTimeValueMatched(new DateTime(2008, 12, 10), 7);
                dateTimePickerControl6.AssertLabelText("Get value after 5 sec");

                DateTime dateTime = new DateTime(2017, 5, 5, 2, 25, 0);
                // Selecting in picker 1 fires its value-change event, so picker 3 must show the
                // same 2017-05-05 02:25.
                dateTimePickerControl1.SelectDateTime(dateTime);
                dateTimePickerControl3.AssertDateTimeValueMatched(dateTime);
                dateTimePickerControl3.AssertLabelText("Get value on Value Change");
                // Focusing picker 1 fires its enter event, which fills picker 5. Focus must be on
                // picker 1 before Tabout, so that the exit event filling picker 4 fires from it.
                dateTimePickerControl1.SetFocus();
                dateTimePickerControl5.AssertDateTimeValueMatched(dateTime);
                dateTimePickerControl5.AssertLabelText("Get value on Enter");
                dateTimePickerControl1.Tabout();
                dateTimePickerControl4.AssertDateTimeValueMatched(dateTime);
                dateTimePickerControl4.AssertLabelText("Get value on Exit");

            });
        }

        /// <summary>
        /// Rules on this form tie other pickers' visibility and enabled state to the date in picker
        /// 1 and to its focus and exit events.
        /// </summary>
        [Test]
        public void VisibilityTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Arrange
                RunFlowPage runFlowPage = new RunFlowPage(driver, "3fdab726-3ba7-11eb-aa81-408d5c973c5c", UserId, Password);
                runFlowPage.WaitForPortalSpinner();
                // Arrange
                DateTimePickerCompositeControl dateTimePickerControl1 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("42582183-7863-438c-9895-dfea16adf0fe");
                DateTimePickerCompositeControl dateTimePickerControl2 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("c2b5090f-691c-4698-bed1-2f983c904b46");
                DateTimePickerCompositeControl dateTimePickerControl3 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("6a21c579-30c6-44a4-b892-e7250f232334");
                DateTimePickerCompositeControl dateTimePickerControl4 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("64dbae96-c6d8-4d02-b0bf-ddf5db86c965");
                DateTimePickerCompositeControl dateTimePickerControl5 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("64dd962a-dc62-4c4b-bcfe-faa52150553c");
                var submitButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("64dd962a-dc62-4c4b-bcfe-faa52150553c");
                dateTimePickerControl1.Culture = Culture;
                dateTimePickerControl2.Culture = Culture;
                dateTimePickerControl3.Culture = Culture;
                dateTimePickerControl4.Culture = Culture;
                dateTimePickerControl5.Culture = Culture;
                dateTimePickerControl1.TimeFormat = TimeFormat;
                dateTimePickerControl2.TimeFormat = TimeFormat;
                dateTimePickerControl3.TimeFormat = TimeFormat;
                dateTimePickerControl4.TimeFormat = TimeFormat;
                dateTimePickerControl5.TimeFormat = TimeFormat;

                // Act and Assert
                dateTimePickerControl2.EnsureControlIsDisabled();
                dateTimePickerControl1.SetFocus();
                dateTimePickerControl5.EnsureControlIsHidden();

                // After 2009-11-05 is selected and picker 1 is focused, picker 5 must become
                // visible.
                dateTimePickerControl1.SelectDateTime(new DateTime(2009, 11, 5));
                dateTimePickerControl1.SetFocus();
                dateTimePickerControl5.EnsureControlIsVisible();

                // Selecting 2030-11-05 must hide picker 3 at once, with no focus change. The exit
                // from picker 1 must then disable picker 4.
                dateTimePickerControl1.SelectDateTime(new DateTime(2030, 11, 5));
                dateTimePickerControl3.EnsureControlIsHidden();
                dateTimePickerControl1.SetFocus();
                // Confirms focus is really on picker 1 before Tabout, so that the exit event comes
                // from it.
                dateTimePickerControl1.EnsureElementIsActive();
                dateTimePickerControl1.Tabout();
                dateTimePickerControl4.EnsureControlIsDisabled();

                // Selecting 2006-11-05 reverses the 2030 case: picker 3 reappears, and after the
                // exit picker 4 is enabled again.
                dateTimePickerControl1.SelectDateTime(new DateTime(2006, 11, 5));
                dateTimePickerControl3.EnsureControlIsVisible();
                dateTimePickerControl1.SetFocus();
                dateTimePickerControl1.EnsureElementIsActive();
                dateTimePickerControl1.Tabout();
                dateTimePickerControl4.EnsureControlIsEnabled();
            });
        }
        /// <summary>
        /// Each picker's validation is checked at a different moment: at load, on submit, on focus,
        /// on exit, on selection, and as a warning rather than an error.
        /// </summary>
        [Test]
        public void ValidationTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Arrange
                RunFlowPage runFlowPage = new RunFlowPage(driver, "22c84560-3ba7-11eb-aa81-408d5c973c5c", UserId, Password);
                runFlowPage.WaitForPortalSpinner();
                // Arrange
                DateTimePickerCompositeControl dateTimePickerControl1 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("1d9b52fb-dc8e-4d00-9725-72f7eed9675a");
                DateTimePickerCompositeControl dateTimePickerControl2 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("62837c44-8c19-468d-9982-b3138e14cd17");
                DateTimePickerCompositeControl dateTimePickerControl3 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("5cb54fdc-e810-4026-bc96-05decdae391d");
                DateTimePickerCompositeControl dateTimePickerControl4 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("9f55b7dc-adc9-4486-aa0b-4a5c5ae65237");
                DateTimePickerCompositeControl dateTimePickerControl5 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("d39ac963-453c-4229-b089-55feda604d92");
                DateTimePickerCompositeControl dateTimePickerControl6 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("b83d2163-d5ef-4aca-8205-08a7b959a3f5");
                ButtonCompositeControl submitButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("c75f4233-526d-4b0c-a931-5e545e270b11");
                dateTimePickerControl1.Culture = Culture;
                dateTimePickerControl2.Culture = Culture;
                dateTimePickerControl3.Culture = Culture;
                dateTimePickerControl4.Culture = Culture;
                // Control 5 gets the same Culture and TimeFormat as the other pickers.
                dateTimePickerControl5.Culture = Culture;
                dateTimePickerControl6.Culture = Culture;
                dateTimePickerControl1.TimeFormat = TimeFormat;
                dateTimePickerControl2.TimeFormat = TimeFormat;
                dateTimePickerControl3.TimeFormat = TimeFormat;
                dateTimePickerControl4.TimeFormat = TimeFormat;
                dateTimePickerControl5.TimeFormat = TimeFormat;
                dateTimePickerControl6.TimeFormat = TimeFormat;

                // Act and Assert
                dateTimePickerControl1.AssertHasValidationWithMessage("Value should be Less than 12/12/2011");
                // Only the submit triggers the required-value check on picker 6.
                submitButton.Click();
                dateTimePickerControl6.AssertHasRequiredValidation("CheckRequiredValidation");

                // Picker 4 shows the message on focus. Selecting 2005-02-02 15:35, which is
                // earlier than 2011-12-12, and focusing again must clear it.
                dateTimePickerControl4.SetFocus();
                dateTimePickerControl4.AssertHasValidationWithMessage("Value should be Less than 12/12/2011");
                dateTimePickerControl4.SelectDateTime(new DateTime(2005, 2, 2,15,35,0));
                dateTimePickerControl4.SetFocus();
                dateTimePickerControl4.EnsureNoValidation();

                // Picker 3's message appears only after focus and then exit.
                dateTimePickerControl3.SetFocus();
                dateTimePickerControl3.Tabout();
                dateTimePickerControl3.AssertHasValidationWithMessage("Value should be Less than 12/12/2011");
                // Picker 2 validates on selection alone: 2025-02-02 is later than 2011-12-12 and
                // fails, while 2005-02-02 passes and clears the message.
                dateTimePickerControl2.SelectDateTime(new DateTime(2025, 2, 2, 15, 35, 0));
                dateTimePickerControl2.AssertHasValidationWithMessage("Value should be Less than 12/12/2011");
                dateTimePickerControl2.SelectDateTime(new DateTime(2005, 2, 2, 15, 35, 0));
                dateTimePickerControl2.EnsureNoValidation();

                // Picker 5 uses the same date pair but reports a warning with different text, so
                // the warning-specific assertion is used.
                dateTimePickerControl5.SelectDateTime(new DateTime(2025, 2, 2, 15, 35, 0));
                dateTimePickerControl5.AssertHasWarningValidationWithMessage("Value is not less than 12/12/2011");
                dateTimePickerControl5.SelectDateTime(new DateTime(2005, 2, 2, 15, 35, 0));
                dateTimePickerControl5.EnsureNoValidation();
            });
        }
        /// <summary>
        /// Three pickers each trigger a form submit through a different event: picker 3 on focus
        /// after selection, picker 1 on selection alone, and picker 2 on exit. The test makes no
        /// Assert or Ensure calls of its own.
        /// </summary>
        [Test]
        public void OutcomeRuleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Arrange
                RunFlowPage runFlowPage = new RunFlowPage(driver, "d13c3d75-3ba6-11eb-aa81-408d5c973c5c", UserId, Password);
                runFlowPage.WaitForPortalSpinner();
                DateTimePickerCompositeControl dateTimePickerControl1 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("9ed2294c-911a-496d-a40f-5ccaf7599d7a");
                DateTimePickerCompositeControl dateTimePickerControl2 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("e8e742d5-f24c-4a60-9d2e-09af4a88daa5");

                DateTimePickerCompositeControl dateTimePickerControl3 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("41adefc5-20d0-4794-9c1c-64c39a165853");
                var submitButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("368f3a59-7119-47f1-9286-c7eeabd7d8a5");

                dateTimePickerControl3.SelectDateTime(new DateTime(2007,2,4));
                dateTimePickerControl3.SetFocus();
                runFlowPage.WaitForFormSubmit();
                // After each submit, the button and the next picker are looked up again by id
                // instead of reusing objects fetched before the page changed.
                var nameChangeRuleButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("f472697b-1cb4-476f-add9-1c9ef93d2081");
                nameChangeRuleButton.Click();
                runFlowPage.WaitForFormSubmit();
                dateTimePickerControl1 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("9ed2294c-911a-496d-a40f-5ccaf7599d7a");
                dateTimePickerControl1.SelectDateTime(new DateTime(2007, 2, 4));
                runFlowPage.WaitForFormSubmit();
                nameChangeRuleButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("f472697b-1cb4-476f-add9-1c9ef93d2081");
                nameChangeRuleButton.Click();
                runFlowPage.WaitForFormSubmit();
                dateTimePickerControl2 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("e8e742d5-f24c-4a60-9d2e-09af4a88daa5");
                dateTimePickerControl2.SelectDateTime(new DateTime(2007, 2, 4));
                dateTimePickerControl2.SetFocus();
                dateTimePickerControl2.Tabout();
                runFlowPage.WaitForFormSubmit();
                nameChangeRuleButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("f472697b-1cb4-476f-add9-1c9ef93d2081");
                nameChangeRuleButton.Click();
                runFlowPage.WaitForFormSubmit();
            });
        }

        /// <summary>
        /// Keys A to D sent to picker 1 each start a different action, checked on picker 2 or on
        /// the text box.
        /// </summary>
        [Test]
        public void KeyTriggerTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Arrange
                RunFlowPage runFlowPage = new RunFlowPage(driver, "ae536c69-3ba6-11eb-aa81-408d5c973c5c", UserId, Password);
                runFlowPage.WaitForPortalSpinner();
                DateTimePickerCompositeControl dateTimePickerControl1 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("48212e54-c48e-46bf-a745-7df1505c150f");
                DateTimePickerCompositeControl dateTimePickerControl2 = runFlowPage.GetComponentByID<DateTimePickerCompositeControl>("a9b9fc5f-2f06-401e-8aa4-e1b97c66acd5");
                TextBoxCompositeControl textbox = runFlowPage.GetComponentByID<TextBoxCompositeControl>("55dfa86b-30d3-4c14-adc8-a45a2973876d");
                var submitButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("b4c32a05-347c-4ce7-816c-26b9af3c782b");

                // Picker 1 is focused before every key because key A moves focus to picker 2, and
                // keys must reach picker 1.
                dateTimePickerControl1.SetFocus();
                dateTimePickerControl1.SendKey("A");
                dateTimePickerControl2.EnsureElementIsActive();
                dateTimePickerControl1.SetFocus();
                dateTimePickerControl1.SendKey("B");
                // Key B must show the required-value message on the text box.
                textbox.AssertHasRequiredValidation("Flow: value");

                dateTimePickerControl1.SetFocus();
                dateTimePickerControl1.SendKey("C");
                // Key C must make picker 2 show its date-limit message.
                dateTimePickerControl2.AssertHasValidationWithMessage("Value should be Less than 12/12/2011");

                dateTimePickerControl1.SetFocus();
                dateTimePickerControl1.SendKey("D");
                // Key D must fill the text box, and the check waits until its text is "Hello".
                textbox.AssertUntilTextMatch("Hello");

            });
        }
    
    }
}
