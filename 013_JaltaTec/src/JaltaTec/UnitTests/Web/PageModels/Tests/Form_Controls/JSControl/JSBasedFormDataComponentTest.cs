/*
 * Drives browser sessions against running flows to check a JavaScript-based form data component.
 * The checks cover its text, help message, validation, CSS styling, data flow to other controls,
 * mapping between forms, visibility and enable rules, key triggers, and string-array output. Each
 * test opens a RunFlowPage inside WebTestRunner.RunTest, looks up controls by fixed ID strings
 * with GetComponentByID, and asserts that they are loaded. It then acts on them in a set order,
 * because later steps read state left by earlier ones, such as the current form, focus or entered
 * text. After a click that leaves the form, WaitForFormSubmit runs before any control on the next
 * form is looked up.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using System;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.JSControl
{
    /// <summary>
    /// TestFixture lets NUnit find the tests in this class, and the category attribute groups them
    /// under the two labels passed to it.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form JSControls")]
    [TestFixture]
    public class JSBasedFormDataComponentTest : BaseUnitTest
    {
        #region tests
        /// <summary>
        /// Works on one form that holds five JS data components plus a text box, date picker,
        /// button and event button. The sections run in order, and each click of the event button
        /// follows a change to the component value that the next assertion depends on.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // One page object is created here and reused for every lookup and assertion in
                // this test.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "e2f03087-af3f-11e8-b114-e0d55e9239a6");
                // Each lookup is followed by an IsLoaded check, so a missing control fails with a
                // named message before any action uses it.
                JSBasedFormDataComponent jsDataComponentWithHelpMessage = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("ce28b784-a1ba-4db7-820f-156c82b9967e"); 
                FrameworkUnitTestAssertion.Assert(jsDataComponentWithHelpMessage.IsLoaded, "Fail: jsDataComponentWithHelpMessage is not loaded on form");
                JSBasedFormDataComponent jsDataComponentProducer = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("d24aa3f8-5158-4522-9eae-53696b820cab");
                FrameworkUnitTestAssertion.Assert(jsDataComponentProducer.IsLoaded, "Fail: jsDataComponentProducer is not loaded on form");
                JSBasedFormDataComponent jsDataComponentConsumer = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("e71cac1d-5a24-4e89-9e74-46f145e09dcb");
                FrameworkUnitTestAssertion.Assert(jsDataComponentConsumer.IsLoaded, "Fail: jsDataComponentConsumer is not loaded on form");
                JSBasedFormDataComponent jsDataComponentWithValidationRule = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("a72820ad-8264-44f9-8590-7d435121bc36");
                FrameworkUnitTestAssertion.Assert(jsDataComponentWithValidationRule.IsLoaded, "Fail: jsDataComponentWithValidationRule is not loaded on form");
                JSBasedFormDataComponent jsDataComponentWithCSSStyle = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("eba78116-9f1d-4f6c-af0b-801848d9cdc4");
                FrameworkUnitTestAssertion.Assert(jsDataComponentWithCSSStyle.IsLoaded, "Fail: jsDataComponentWithCSSStyle is not loaded on form");
                SilverTextBox textBox = runFlowPage.GetComponentByID<SilverTextBox>("a053bb89-c065-48bc-bac0-bbffaf913aca");
                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: TextBox is not loaded on form");
                SilverDatePicker datePicker = runFlowPage.GetComponentByID<SilverDatePicker>("7432a6ae-9039-476d-b6fb-1f6c4996c385");
                FrameworkUnitTestAssertion.Assert(datePicker.IsLoaded, "Fail: DatePicker is not loaded on form");
                SilverButton silverButton = runFlowPage.GetComponentByID<SilverButton>("12e20a68-a40c-490d-a1d6-f16b885fb1b8");
                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "Fail: SilverButton is not loaded on form");
                SilverEventButton eventButton= runFlowPage.GetComponentByID<SilverEventButton>("d8aa78e1-5318-4234-b4bf-9fc28e6bd629");
                FrameworkUnitTestAssertion.Assert(eventButton.IsLoaded, "Fail: EventButton is not loaded on form");
                //action
                jsDataComponentWithHelpMessage.Text = "Gold Silver";
                // The value is read back right after it is set. The failure message reads Text a
                // second time, and because arguments are evaluated before the call, both reads
                // happen whether or not the check passes.
                FrameworkUnitTestAssertion.Assert(jsDataComponentWithHelpMessage.Text == "Gold Silver", "Fail: Given Text to jsDataComponentWithHelpMessage is not matching, Given 'Gold Silver', but getting '"+ jsDataComponentWithHelpMessage.Text+"'. ");    
                jsDataComponentWithCSSStyle.Text = "Bronze Silver";
                FrameworkUnitTestAssertion.Assert(jsDataComponentWithCSSStyle.Text == "Bronze Silver", "Fail: Given Text to jsDataComponentWithCSSStyle is not matching, Given 'Bronze Silver', but getting '" + jsDataComponentWithCSSStyle.Text + "'. ");
                // The help message is compared with the shared WebTestConstants.HelpMessage value,
                // so changing that constant changes what this test expects.
                FrameworkUnitTestAssertion.Assert(jsDataComponentWithHelpMessage.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message on jsDataComponentWithHelpMessage does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + jsDataComponentWithHelpMessage.HelpMessage + "'");
                // Check validations with data.
                jsDataComponentWithValidationRule.Text = " JS Component";
                // The text ' JS Component', with its leading space, has no 'admin' in it. After
                // the button click, the same rule message is expected on both the component and
                // the button.
                silverButton.Click();
                FrameworkUnitTestAssertion.Assert(jsDataComponentWithValidationRule.HasValidationWithMessage("Validation Rule Broken : This JsDataControl Should contain 'admin' ."),"Fail: Correct Validation is not shown on jsDataComponentWithValidationRule when passing it a wrong value according to the validation rule. ");
                FrameworkUnitTestAssertion.Assert(silverButton.HasValidationWithMessage("Validation Rule Broken : This JsDataControl Should contain 'admin' ."), "Fail: Correct Validation is not shown on silverButton when passing it a wrong value according to the validation rule. ");
                // The value now contains 'admin', and the event button click comes before the
                // checks. WaitUntilAllValidationsGone returns a flag that Assert tests, for the
                // component and then for the button.
                jsDataComponentWithValidationRule.Text = "admin";
                eventButton.Click();
                FrameworkUnitTestAssertion.Assert(jsDataComponentWithValidationRule.WaitUntilAllValidationsGone(), "Fail: Validation is still shown on jsDataComponentWithValidationRule, even after adding a right value in its text.");
                FrameworkUnitTestAssertion.Assert(silverButton.WaitUntilAllValidationsGone(), "Fail: Validation is still shown on silverButton, even after adding a right value in jsDataComponentWithValidationRule's text.");
                // Apply CSS styling.
                FrameworkUnitTestAssertion.Assert(jsDataComponentWithCSSStyle.HasFontFamily("Arial"), "Fail: Expected font-family is not applied on jsDataComponentWithCSSStyle, when styled using Css");
                // Each AssertStyle call takes a CSS property, the expected value and its own
                // failure message. Colors are written in rgba form and font-weight as the number
                // 700, so each expected string follows the form in which the value is read back,
                // not a style-sheet keyword.
                jsDataComponentWithCSSStyle.AssertStyle("font-size", "15px", "Fail: Expected font-size is not applied on jsDataComponentWithCSSStyle, when styled using Css");
                jsDataComponentWithCSSStyle.AssertStyle("color", "rgba(255, 0, 0, 1)", "Fail: Expected color is not applied on jsDataComponentWithCSSStyle, when styled using Css");
                jsDataComponentWithCSSStyle.AssertStyle("background-color", "rgba(173, 216, 230, 1)", "Fail: Expected background-color is not applied on jsDataComponentWithCSSStyle, when styled using Css");
                jsDataComponentWithCSSStyle.AssertStyle("border-color", "rgba(0, 0, 255, 255)", "Fail: Expected border-color is not applied on jsDataComponentWithCSSStyle, when styled using Css");
                jsDataComponentWithCSSStyle.AssertStyle("border-style", "solid", "Fail: Expected border-style is not applied on jsDataComponentWithCSSStyle, when styled using Css");
                jsDataComponentWithCSSStyle.AssertStyle("border-width", "3px", "Fail: Expected border-width is not applied on jsDataComponentWithCSSStyle, when styled using Css");
                jsDataComponentWithCSSStyle.AssertStyle("font-style", "italic", "Fail: Expected font-style is not applied on jsDataComponentWithCSSStyle, when styled using Css");
                jsDataComponentWithCSSStyle.AssertStyle("font-weight", "700", "Fail: Expected font-weight is not applied on jsDataComponentWithCSSStyle, when styled using Css");
                jsDataComponentWithCSSStyle.AssertStyle("text-decoration", "underline", "Fail: Expected text-decoration-line is not applied on jsDataComponentWithCSSStyle, when styled using Css");
                //Dataflow and input mapping
                jsDataComponentProducer.Text = "Welcome From DataProducer";
                // The producer text is confirmed before the event button is clicked, so a failure
                // here points at setting text rather than at the data flow.
                FrameworkUnitTestAssertion.Assert(jsDataComponentProducer.Text== "Welcome From DataProducer", "Fail: Given Text to jsDataComponentProducer is not matching. ");
                eventButton.Click();
                // The consumer is compared only after the event button click. The message quotes
                // consumer Text read before AssertUntilTextMatch is entered, so it can show a
                // value from before the match was attempted.
                jsDataComponentConsumer.AssertUntilTextMatch("Welcome From DataProducer","Fail: Expected text as 'Welcome From DataProducer', after running data producer and consumer dataflow, but getting '" + jsDataComponentConsumer.Text + "'. ");
                //TextToDates
                jsDataComponentProducer.Text = "1/12/1990";
                // The producer now holds a date string, and this one click is expected to carry it
                // into both the text box and the date picker.
                eventButton.Click();
                textBox.AssertUntilTextMatch("1/12/1990", "Fail: DataFlow is not working between JsDataControl and textbox, Text inside textbox after dataflow run is not matching . ");
                // DateTime(1990, 1, 12) is January 12, so '1/12/1990' has to be read month first.
                // A day-first reading would give 1 December and fail the check below.
                DateTime expectdate = new DateTime(1990, 1, 12);
                FrameworkUnitTestAssertion.Assert(datePicker.DateControl.HasDateTimeValue(expectdate), string.Format("Fail: DataFlow is not working between JsDataControl and DatePicker,  expected:'{0}' Getting:'{1}'", expectdate, datePicker.DateControl.Value));
                // Set Focus 
                jsDataComponentWithHelpMessage.SetFocus();
                // Focus is set directly and confirmed before Tab is sent, so the next two checks
                // measure only the move caused by Tab.
                FrameworkUnitTestAssertion.Assert(jsDataComponentWithHelpMessage.IsActive(), "Fail: jsDataComponentWithHelpMessage does not have focus after setting focus on it.");
                jsDataComponentWithHelpMessage.SendKey(Keys.Tab);
                FrameworkUnitTestAssertion.Assert(!jsDataComponentWithHelpMessage.IsActive(), "Fail: After pressing tab, jsDataComponentWithHelpMessage still have focus on it.");
                // After Tab, focus has to land on the producer, so this check depends on the
                // producer coming right after the help-message component in the form's tab order.
                FrameworkUnitTestAssertion.Assert(jsDataComponentProducer.IsActive(), "Fail: jsDataComponentProducer does not have focus on it, after tabbing out from jsDataComponentWithHelpMessage");
            });
        }

        /// <summary>
        /// Enters different kinds of text into components on one form, submits, then checks that
        /// the components on the following form show the same strings. This covers the mapping of
        /// values across a form submit.
        /// </summary>
        [Test]
        public void DataMappingTest()
        {
            //MappingData
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "251050d4-acf5-11e8-b113-e0d55e9239a6");
                JSBasedFormDataComponent jsDataComponentWithAlphabet = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("c1d6ea70-0361-4852-add9-93e90589f8a7"); 
                FrameworkUnitTestAssertion.Assert(jsDataComponentWithAlphabet.IsLoaded, "Fail: jsDataComponentWithAlphabet is not loaded on form");
                JSBasedFormDataComponent jsDataComponentWithNumbers = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("d4fef73b-452f-4a01-babe-0cdc2996d05f");
                FrameworkUnitTestAssertion.Assert(jsDataComponentWithNumbers.IsLoaded, "Fail: jsDataComponentWithNumbers is not loaded on form");
                JSBasedFormDataComponent jsDataComponentWithSpecialCharacter = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("a3d5dc46-23ba-4426-9483-d8dc97dd6718");
                FrameworkUnitTestAssertion.Assert(jsDataComponentWithSpecialCharacter.IsLoaded, "Fail: jsDataComponentWithSpecialCharacter is not loaded on form");
                JSBasedFormDataComponent jsDataComponentWithAlphaNumeric = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("f5c24ae9-5257-4e70-be54-ac6108109e64");
                FrameworkUnitTestAssertion.Assert(jsDataComponentWithAlphaNumeric.IsLoaded, "Fail: jsDataComponentWithAlphaNumeric is not loaded on form");
                JSBasedFormDataComponent jsDataComponentWithBadInputs = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("ed11946c-6b11-407f-8495-3f1158b932b7");
                FrameworkUnitTestAssertion.Assert(jsDataComponentWithBadInputs.IsLoaded, "Fail: jsDataComponentWithBadInputs is not loaded on form");
                // This component is looked up like the others but is never given text; its value
                // comes with the form as it opens.
                JSBasedFormDataComponent jsDataComponentTextFromInput = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("ecca3edc-f16c-4532-8eb6-bee267af41c0");
                FrameworkUnitTestAssertion.Assert(jsDataComponentTextFromInput.IsLoaded, "Fail: jsDataComponentTextFromInput is not loaded on form");
                JSBasedFormDataComponent jsDataComponentWithCSSStyle = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("e2889041-49d6-4bdc-95ea-b3ae3ce6ff11");
                FrameworkUnitTestAssertion.Assert(jsDataComponentWithCSSStyle.IsLoaded, "Fail: jsDataComponentWithCSSStyle is not loaded on form");
                SilverButton silverButton = runFlowPage.GetComponentByID<SilverButton>("9c22ee21-63a6-4294-a426-54dc771a11db");
                //action
                jsDataComponentWithAlphabet.Text = "ABCDEF";
                // The values cover letters, a decimal number, symbols, a mix, and HTML-like
                // markup. Each is later compared as the identical string, so '12345.639' must come
                // back without reformatting and the markup must come back as literal text.
                jsDataComponentWithNumbers.Text = "12345.639";
                jsDataComponentWithSpecialCharacter.Text = "@#$%^&*";
                jsDataComponentWithAlphaNumeric.Text = "ASDSX1255.06203";
                jsDataComponentWithBadInputs.Text = "<title> Hello </title> <br> <p>";
                jsDataComponentWithCSSStyle.Text = "@decisions";
                // This component is only read, never written, and has to hold 'Text From Input'
                // before the submit.
                FrameworkUnitTestAssertion.Assert(jsDataComponentTextFromInput.Text == "Text From Input","Fail: Given Text to jsDataComponentTextFromInput is not matching, Given 'Text From Input', but getting '" + jsDataComponentTextFromInput.Text + "'. ");
                // WaitForFormSubmit follows the click so that the lookups below run against the
                // next form rather than the one just submitted.
                silverButton.Click();
                runFlowPage.WaitForFormSubmit();
                //mapping componenets present on next form
                JSBasedFormDataComponent mapping_jsDataComponentWithAlphabet = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("8979fc39-619c-44d1-b4e0-3eaab4718949");
                FrameworkUnitTestAssertion.Assert(mapping_jsDataComponentWithAlphabet.IsLoaded, "Fail: MappedjsDataComponentWithAlphabet is not loaded on form");
                JSBasedFormDataComponent mapping_jsDataComponentWithNumbers = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("d4fef73b-452f-4a01-babe-0cdc2996d05f");
                FrameworkUnitTestAssertion.Assert(mapping_jsDataComponentWithNumbers.IsLoaded, "Fail: MappedjsDataComponentWithNumbers is not loaded on form");
                JSBasedFormDataComponent mapping_jsDataComponentWithSpecialCharacter = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("a3d5dc46-23ba-4426-9483-d8dc97dd6718");
                FrameworkUnitTestAssertion.Assert(mapping_jsDataComponentWithSpecialCharacter.IsLoaded, "Fail: MappedjsDataComponentWithSpecialCharacter is not loaded on form");
                JSBasedFormDataComponent mapping_jsDataComponentWithAlphaNumeric = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("f5c24ae9-5257-4e70-be54-ac6108109e64");
                FrameworkUnitTestAssertion.Assert(mapping_jsDataComponentWithAlphaNumeric.IsLoaded, "Fail: MappedjsDataComponentWithAlphaNumeric is not loaded on form");
                JSBasedFormDataComponent mapping_jsDataComponentWithBadInputs = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("ed11946c-6b11-407f-8495-3f1158b932b7");
                FrameworkUnitTestAssertion.Assert(mapping_jsDataComponentWithBadInputs.IsLoaded, "Fail: MappedjsDataComponentWithBadInputs is not loaded on form");
                JSBasedFormDataComponent mapping_jsDataComponentTextFromInput = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("ecca3edc-f16c-4532-8eb6-bee267af41c0");
                FrameworkUnitTestAssertion.Assert(mapping_jsDataComponentTextFromInput.IsLoaded, "Fail: MappedjsDataComponentTextFromInput is not loaded on form");
                JSBasedFormDataComponent mapping_jsDataComponentWithCSSStyle = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("e2889041-49d6-4bdc-95ea-b3ae3ce6ff11");
                FrameworkUnitTestAssertion.Assert(mapping_jsDataComponentWithCSSStyle.IsLoaded, "Fail: MappedjsDataComponentWithCSSStyle is not loaded on form");
               // comparing the properties
                FrameworkUnitTestAssertion.Assert(mapping_jsDataComponentWithAlphabet.Text == "ABCDEF", "Fail: Text of MappedjsDataComponentWithAlphabet is not matching, Given 'ABCDEF', but after DataMapping getting '" + mapping_jsDataComponentWithAlphabet.Text + "'. ");
                FrameworkUnitTestAssertion.Assert(mapping_jsDataComponentWithNumbers.Text == "12345.639", "Fail: Text of MappedjsDataComponentWithNumbers is not matching, Given '12345.639', but after DataMapping getting '" + mapping_jsDataComponentWithNumbers.Text + "'. ");
                FrameworkUnitTestAssertion.Assert(mapping_jsDataComponentWithSpecialCharacter.Text == "@#$%^&*", "Fail: Text of MappedjsDataComponentWithSpecialCharacter is not matching, Given '@#$%^&*', but after DataMapping getting '" + mapping_jsDataComponentWithSpecialCharacter.Text + "'. ");
                FrameworkUnitTestAssertion.Assert(mapping_jsDataComponentWithAlphaNumeric.Text == "ASDSX1255.06203", "Fail: Text of MappedjsDataComponentWithAlphaNumeric is not matching, Given 'ASDSX1255.06203', but after DataMapping getting '" + mapping_jsDataComponentWithAlphaNumeric.Text + "'. ");
                FrameworkUnitTestAssertion.Assert(mapping_jsDataComponentWithBadInputs.Text == "<title> Hello </title> <br> <p>", "Fail: Text of MappedjsDataComponentWithBadInputs is not matching, Given '<title> Hello </title> <br> <p>', but after DataMapping getting '" + mapping_jsDataComponentWithBadInputs.Text + "'. ");
                FrameworkUnitTestAssertion.Assert(mapping_jsDataComponentTextFromInput.Text == "Text From Input", "Fail: Text of MappedjsDataComponentTextFromInput is not matching, Given 'Text From Input', but after DataMapping getting '" + mapping_jsDataComponentTextFromInput.Text + "'. ");
                FrameworkUnitTestAssertion.Assert(mapping_jsDataComponentWithCSSStyle.Text == "@decisions", "Fail: Text of MappedjsDataComponentWithCSSStyle is not matching, Given '@decisions', but after DataMapping getting '" + mapping_jsDataComponentWithCSSStyle.Text + "'. ");
            });
        }

        /// <summary>
        /// Checks the starting visible and enabled states and rule-driven changes on two forms. It
        /// then returns with the previous button, sets two check boxes and submits again. This
        /// shows that the second form's hidden and disabled components can be switched on from the
        /// first form.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "67359f55-ad0d-11e8-b113-e0d55e9239a6");
                SilverTextBox textBoxToMakeJsDataControlVisible = runFlowPage.GetComponentByID<SilverTextBox>("cc959a60-ca0b-410b-a7d4-d61f54e7b892");
                SilverTextBox textBoxToMakeJsDataControlEnable = runFlowPage.GetComponentByID<SilverTextBox>("1c45fd47-6c74-498e-ac84-c536f071a06c");
                FrameworkUnitTestAssertion.Assert(textBoxToMakeJsDataControlVisible.IsLoaded, "Fail: textBoxToMakeJsDataControlVisible is not loaded on form");
                FrameworkUnitTestAssertion.Assert(textBoxToMakeJsDataControlEnable.IsLoaded, "Fail: textBoxToMakeJsDataControlEnable is not loaded on form");
                JSBasedFormDataComponent hiddenJsDataComponent = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("abb4b5f1-d9bc-4604-a9a4-4f999d5b4c66");
                JSBasedFormDataComponent disableJsDataComponent = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("8bb5faee-fe51-4f31-969d-6c21e8c5ae68");
                SilverButton submitButtonOnFirstForm = runFlowPage.GetComponentByID<SilverButton>("a50ae401-d35a-4258-b818-d1360fa9660f");
                // comparing the properties
                FrameworkUnitTestAssertion.Assert(!hiddenJsDataComponent.IsVisible(), "Fail: hiddenJsDataComponent control is still visible when InitiallyVisible is set to false.");
                // Typing 'show' is what the test expects the form's rule to react to. The enable
                // text box follows the same pattern with 'enable' below.
                textBoxToMakeJsDataControlVisible.Text = "show";
                FrameworkUnitTestAssertion.Assert(hiddenJsDataComponent.IsVisibleWithWait(), "Fail: hiddenJsDataComponent control is not visible, even after enterting 'show' text into textBoxToMakeJsDataControlVisible. ");
                FrameworkUnitTestAssertion.Assert(disableJsDataComponent.IsDisabled(), "Fail: disableJsDataComponent control is still enable when InitiallyEnable is set to false.");
                textBoxToMakeJsDataControlEnable.Text = "enable";
                FrameworkUnitTestAssertion.Assert(disableJsDataComponent.IsEnabledWithWait(), "Fail: disableJsDataComponent control is not enable, even after enterting 'enable' text into textBoxToMakeJsDataControlEnable. ");
                // The submit click and WaitForFormSubmit move to the second form before its
                // components are looked up.
                submitButtonOnFirstForm.Click();
                runFlowPage.WaitForFormSubmit();
                JSBasedFormDataComponent hiddenJsDataComponentOnNextForm = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("11d9f347-7ac8-4f05-8c5f-778e29f5f4cf");
                JSBasedFormDataComponent disableJsDataComponentOnNextForm = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("6cefcae6-cf14-43a8-8bf8-121c4978cc11");
                JSBasedFormDataComponent visibleAndEnableJsDataComponentNextForm = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("33f4bed8-de09-42e9-bd20-d8a70141c1c4");
                SilverPreviousButton previousBtnOnNextForm = runFlowPage.GetComponentByID<SilverPreviousButton>("c5ee2534-26c1-491d-b860-d1d197919689");
                FrameworkUnitTestAssertion.Assert(visibleAndEnableJsDataComponentNextForm.IsVisibleWithWait(), "Fail: visibleAndEnableJsDataComponentNextForm control is not visible when InitiallyVisible is set to true.");
                FrameworkUnitTestAssertion.Assert(!visibleAndEnableJsDataComponentNextForm.IsDisabled(), "Fail: visibleAndEnableJsDataComponentNextForm control is not enable  when InitiallyEnable is set to false.");
                // The check boxes on the first form are not touched on this pass, so the hidden
                // and disabled components are expected to keep their starting state here.
                FrameworkUnitTestAssertion.Assert(!hiddenJsDataComponentOnNextForm.IsVisible(), "Fail: hiddenJsDataComponentOnNextForm control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(disableJsDataComponentOnNextForm.IsDisabled(), "Fail: disableJsDataComponentNextForm control is still enabled when InitiallyEnable is set to false.");
                // The previous button returns to the first form, and WaitForFormSubmit is used
                // again before the check boxes there are looked up.
                previousBtnOnNextForm.Click();
                runFlowPage.WaitForFormSubmit();
                SilverCheckBox checkBoxToMakeControlVisibleOnNextForm = runFlowPage.GetComponentByID<SilverCheckBox>("b03bf8ae-3b9a-45ad-82bf-5a971bdfa078");
                SilverCheckBox checkBoxToMakeControlEnableOnNextForm = runFlowPage.GetComponentByID<SilverCheckBox>("1250d439-a8a7-4f21-b192-723ec957347c");
                FrameworkUnitTestAssertion.Assert(checkBoxToMakeControlVisibleOnNextForm.IsLoaded, "Fail: checkBoxToMakeControlVisibleOnNextForm is not loaded on form");
                FrameworkUnitTestAssertion.Assert(checkBoxToMakeControlEnableOnNextForm.IsLoaded, "Fail: checkBoxToMakeControlEnableOnNextForm is not loaded on form");
                SilverButton submitButtonOnSecondForm = runFlowPage.GetComponentByID<SilverButton>("a50ae401-d35a-4258-b818-d1360fa9660f");
                // Both check boxes are set to true before the submit button is clicked again, so
                // the second visit to the next form receives these values.
                checkBoxToMakeControlVisibleOnNextForm.Value = true;
                checkBoxToMakeControlEnableOnNextForm.Value = true;
                submitButtonOnSecondForm.Click();
                runFlowPage.WaitForFormSubmit();
                // The two components are looked up again after this submit instead of reusing the
                // instances found on the earlier visit, so the checks read the form that is now
                // shown.
                hiddenJsDataComponentOnNextForm = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("11d9f347-7ac8-4f05-8c5f-778e29f5f4cf");
                disableJsDataComponentOnNextForm = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("6cefcae6-cf14-43a8-8bf8-121c4978cc11");
                FrameworkUnitTestAssertion.Assert(hiddenJsDataComponentOnNextForm.IsVisibleWithWait(), "Fail: hiddenJsDataComponentOnNextForm control is not visible, even when we pass value to checkBoxToMakeControlVisibleOnNextForm on first form as true.");
                FrameworkUnitTestAssertion.Assert(disableJsDataComponentOnNextForm.IsEnabledWithWait(), "Fail: disableJsDataComponentNextForm control is not enabled, even when we pass value to checkBoxToMakeControlEnableOnNextForm on first form as true.");
            });
        }

        /// <summary>
        /// Sends arrow keys to one focused component and checks the action tied to each key. Down
        /// runs validation, Up runs a data flow that sets 'admin', Left moves focus to the button,
        /// and Right leaves the form so that the flow completes.
        /// </summary>
        [Test]
        public void KeyTriggerTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "050ee498-ad22-11e8-b113-e0d55e9239a6");
                JSBasedFormDataComponent jsDataComponent = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("bd7159ce-6463-44b8-93cd-f002af57d223");
                FrameworkUnitTestAssertion.Assert(jsDataComponent.IsLoaded, "Fail: JsDataComponent is not loaded on form");
                SilverButton silverButton = runFlowPage.GetComponentByID<SilverButton>("8e1d80ad-6155-489d-aa37-5b249019daaa");
                // comparing the properties
                jsDataComponent.SetFocus();
                // Focus is confirmed with IsActiveWithWait before any key is sent, since every key
                // is sent through the component.
                FrameworkUnitTestAssertion.Assert(jsDataComponent.IsActiveWithWait(), "Fail: JsDataComponent does not have focus.");
                jsDataComponent.SendKey(Keys.Down);
                FrameworkUnitTestAssertion.Assert(jsDataComponent.HasValidationWithMessage("Validation Rule Broken : Js DataControl should contain 'admin'."), " Fail: KeyTrigger - Run Validation, JsDataComponent control does not have validation after pressing key 'Down - Arrow'.");
                jsDataComponent.SendKey(Keys.Up);
                // Up is sent after Down, and the text changing to 'admin' is the expected result
                // of the data flow that Up triggers.
                jsDataComponent.AssertUntilTextMatch("admin", " Fail: KeyTrigger - Run DataFlow , Text of JsDataComponent is not matching with text expected, after runing dataflow by pressing key 'Up-Arrow'.");
                jsDataComponent.SendKey(Keys.Left);
                FrameworkUnitTestAssertion.Assert(silverButton.IsActiveWithWait(), "Fail: KeyTrigger - Goto Control, silverButton control does not get focused, even after setting focus on it by preesing key 'Left-Arrow'.");
                // Left moved focus to the button, so the component has to get focus back before
                // Right is sent.
                jsDataComponent.SetFocus();
                FrameworkUnitTestAssertion.Assert(jsDataComponent.IsActiveWithWait(), "Fail: JsDataComponent control does not get focused, even after setting focus on it, after going to silverButton control");
                // Right is sent last because it ends the flow. After WaitForFormSubmit, a
                // FlowCompleteDialog is built on the same page, and its message has to equal 'Flow
                // Completed'.
                jsDataComponent.SendKey(Keys.Right);
                runFlowPage.WaitForFormSubmit();
                FlowCompleteDialog dialog = new FlowCompleteDialog(runFlowPage);
                FrameworkUnitTestAssertion.Assert(dialog.Message == "Flow Completed", " On Flow completed dialog which displayed, after triggering action by pressing key 'Right - Arrow', Flow complete message does not matched. Expected 'Flow Completed' and actual is '" + dialog.Message + "'") ;
            });
        }

        /// <summary>
        /// Enters one string into a component on the first form, submits, and checks a check box
        /// list on the next form. The list is first checked for the expected values, and then those
        /// values are selected.
        /// </summary>
        [Test]
        public void StringArrayDataControlWithoutDifferentOutputDataTest()
        {
            // Mapping as it is With TestData:'Wave' and OutputData as ["Wave","Second Value From Control","Testing"]
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "e7b570d4-101c-11e9-b14c-e0d55e9239a6");
                JSBasedFormDataComponent stringArrayJSDataControlWithoutDifferentOutputData = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("1c98bd15-e216-4470-bb89-2c1bba03b8f3");
                FrameworkUnitTestAssertion.Assert(stringArrayJSDataControlWithoutDifferentOutputData.IsLoaded, "Fail: JsDataControl is not loaded on form");
                SilverButton submitButtonOnRunFlowForm = runFlowPage.GetComponentByID<SilverButton>("abe93c28-491e-4bdc-afd4-1f5f279c4938");
                FrameworkUnitTestAssertion.Assert(submitButtonOnRunFlowForm.IsLoaded, "Fail: submit button is not loaded on form");
                // comparing the properties
                stringArrayJSDataControlWithoutDifferentOutputData.Text = "Wave";
                // The text is confirmed before the submit so that a mapping failure below is not
                // confused with an input failure.
                stringArrayJSDataControlWithoutDifferentOutputData.AssertUntilTextMatch("Wave", "Fail: Entered Text in JsDataControl is not matching, Entered 'Wave', but getting '" + stringArrayJSDataControlWithoutDifferentOutputData.Text + "'. ");
                submitButtonOnRunFlowForm.Click();
                runFlowPage.WaitForFormSubmit();
                // The check box list ID and the submit button ID are the same in both string-array
                // tests; only the flow ID, the component ID and the entered text differ.
                SilverCheckBoxList checkBoxList = runFlowPage.GetComponentByID<SilverCheckBoxList>("24ad6a7d-c7ae-4f45-a728-310a7b4176e6");
                FrameworkUnitTestAssertion.Assert(checkBoxList.IsLoaded, "Fail: checkBoxList is not loaded on form");
                // The expected values are the entered text followed by two fixed strings.
                // HasCheckBoxes checks that the list offers them, and HasSelectedCheckBoxes checks
                // them again after selection.
                string[] expectedValues = { "Wave", "Second Value From Control", "Testing" };
                FrameworkUnitTestAssertion.Assert(checkBoxList.HasCheckBoxes(expectedValues), "Fail : CheckBoxList does not have expected values when mapping data of StringArrayJSDataControl from first form. Expected : " + string.Join(", ", expectedValues));
                // Selected is assigned the same array used for the presence check, so the
                // selection check stays tied to the mapped values.
                checkBoxList.Selected = expectedValues;
                FrameworkUnitTestAssertion.Assert(checkBoxList.HasSelectedCheckBoxes(expectedValues), "Fail : CheckBoxList does not have expected values as selected, Expected : " + string.Join(", ", expectedValues) + ", to be selected.");
            });
        }

        /// <summary>
        /// Follows the same steps as the test above but on another flow with 'Automation' as input,
        /// so only the first expected value changes.
        /// </summary>
        [Test]
        public void StringArrayDataControlWithDifferentOutputDataTest()
        {
            // Mapping as it is With TestData:'Automation' and OutputData as ["Automation","Second Value From Control","Testing"]
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "2b8cb8ec-124e-11e9-b14e-e0d55e9239a6");
                JSBasedFormDataComponent stringArrayJSDataControlWithDifferentOutputData = runFlowPage.GetComponentByID<JSBasedFormDataComponent>("0bd981e5-183a-4c9a-aae3-3753c426798a");
                FrameworkUnitTestAssertion.Assert(stringArrayJSDataControlWithDifferentOutputData.IsLoaded, "Fail: JsDataControl is not loaded on form");
                SilverButton submitButtonOnRunFlowForm = runFlowPage.GetComponentByID<SilverButton>("abe93c28-491e-4bdc-afd4-1f5f279c4938");
                FrameworkUnitTestAssertion.Assert(submitButtonOnRunFlowForm.IsLoaded, "Fail: submit button is not loaded on form");
                // comparing the properties
                stringArrayJSDataControlWithDifferentOutputData.Text = "Automation";
                stringArrayJSDataControlWithDifferentOutputData.AssertUntilTextMatch("Automation", "Fail: Entered Text in JsDataControl is not matching, Entered 'Automation', but getting '" + stringArrayJSDataControlWithDifferentOutputData.Text + "'. ");
                submitButtonOnRunFlowForm.Click();
                runFlowPage.WaitForFormSubmit();
                SilverCheckBoxList checkBoxList = runFlowPage.GetComponentByID<SilverCheckBoxList>("24ad6a7d-c7ae-4f45-a728-310a7b4176e6");
                FrameworkUnitTestAssertion.Assert(checkBoxList.IsLoaded, "Fail: checkBoxList is not loaded on form");
                // Only the first entry follows the entered text, so changing that text requires
                // changing this array too.
                string[] expectedValues = { "Automation", "Second Value From Control", "Testing" };
                FrameworkUnitTestAssertion.Assert(checkBoxList.HasCheckBoxes(expectedValues), "Fail : CheckBoxList does not have expected values when mapping data of StringArrayJSDataControl from first form. Expected : " + string.Join(", ", expectedValues));
                checkBoxList.Selected = expectedValues;
                FrameworkUnitTestAssertion.Assert(checkBoxList.HasSelectedCheckBoxes(expectedValues), "Fail : CheckBoxList does not have expected values as selected, Expected : " + string.Join(", ", expectedValues) + ", to be selected.");
            });
        }
        #endregion 
    }
}
