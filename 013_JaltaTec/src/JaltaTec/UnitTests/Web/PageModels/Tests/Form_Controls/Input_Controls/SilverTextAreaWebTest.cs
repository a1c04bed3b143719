using System;
using System.Linq;
using TorveNor.ComponentData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Report;
using NorbeTix.UI.Forms;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    [FrameworkUnitTestCategory("Form Controls", "Form Input Controls")]
    [TestFixture]
    public class SilverTextAreaWebTest : BaseUnitTest
    {
        [Test]
        // Tests basic actions and validations on 'SilverTextArea' component
        public void BasicTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // GIVEN user on 'TextAreaBasicTest' Page
                RunFlowPage textAreaBasicTest = new RunFlowPage(driver, "b3eddd45-a43e-11e7-9c06-902b34b3f4ae");
                textAreaBasicTest.WaitForPortalSpinner();
                // Getting all text areas by ID
                SilverTextArea textAreaWhichHasAlphabets = textAreaBasicTest.GetComponentByID<SilverTextArea>("cbc35450-8d59-4d60-b06c-259d3821af11");
                FrameworkUnitTestAssertion.Assert(textAreaWhichHasAlphabets.IsLoaded,
                    "Fail: TextArea as 'alphabetTextArea' is not loaded on form");
                SilverTextArea textAreaWhichHasNumber = textAreaBasicTest.GetComponentByID<SilverTextArea>("40a84fb9-563e-40fc-9ffd-ed167af932ce");
                FrameworkUnitTestAssertion.Assert(textAreaWhichHasNumber.IsLoaded,
                    "Fail: TextArea as 'numericValueTextArea' is not loaded on form");
                SilverTextArea textAreaWhichHasSpecialCharacter =
                    textAreaBasicTest.GetComponentByID<SilverTextArea>("357c75ca-63f7-49f8-9628-646e1c29099b");
                FrameworkUnitTestAssertion.Assert(textAreaWhichHasSpecialCharacter.IsLoaded,
                    "Fail: TextArea as 'specialCharacterTextArea' is not loaded on form");
                SilverTextArea textAreaWhichHasAlphnumeric =
                   textAreaBasicTest.GetComponentByID<SilverTextArea>("cfdf496b-83b9-4d50-9621-2df321480e3b");
                FrameworkUnitTestAssertion.Assert(textAreaWhichHasAlphnumeric.IsLoaded,
                    "Fail: TextArea as 'alphanumericTextArea' is not loaded on form");
                SilverTextArea textAreaWhichHasStaticInput =
                    textAreaBasicTest.GetComponentByID<SilverTextArea>("fe6c60ab-6356-4302-9291-4ced4096acd6");
                FrameworkUnitTestAssertion.Assert(textAreaWhichHasStaticInput.IsLoaded,
                    "Fail: TextArea as 'staicInputTextArea' is not loaded on form");
                SilverTextArea badInputTextArea = textAreaBasicTest.GetComponentByID<SilverTextArea>("556338d7-2b83-4d6d-8b2d-dfadda056d2d");
                FrameworkUnitTestAssertion.Assert(badInputTextArea.IsLoaded, "Fail: TextArea as 'badInputTextArea' is not loaded on form");
                SilverTextArea textAreaWithRequiredOutcomeScenarios =
                    textAreaBasicTest.GetComponentByID<SilverTextArea>("3f018391-7921-49ae-beaa-2d31901cfc9f");
                FrameworkUnitTestAssertion.Assert(textAreaWithRequiredOutcomeScenarios.IsLoaded,
                    "Fail: TextArea as 'requiredInputTextArea' is not loaded on form");
                // DataName is set on the page object only, so its validation lookups can match
                // this control; it changes nothing on the form itself.
                textAreaWithRequiredOutcomeScenarios.DataName = "Text Area With Required Outcome Scenarios As True";

                // Getting SilverButton From Form Content
                SilverButton silverButton = textAreaBasicTest.GetComponentByID<SilverButton>("7d963dd6-4a8e-4533-93e6-338d2b8d9302");
                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "Fail: SilverButton' is not loaded on form");

                // WHEN User load 'TextAreaBasicTest'
                ExceptionHolder exceptionHolder = new ExceptionHolder();
                // THEN Validation is checked from load to click
                FrameworkUnitTestAssertion.Assert(textAreaWhichHasAlphabets.HelpMessage == WebTestConstants.HelpMessage,
                    "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" +
                    textAreaWhichHasAlphabets.HelpMessage + "'");
                // The first click is made before any value is entered, so submission is expected
                // to be held back and the required-outcome text area to show its required
                // validation.
                silverButton.Click();
                textAreaBasicTest.WaitForFormSubmit();
                // Only the text area whose required outcome scenarios are set is checked here; the
                // other empty text areas are not asserted to be required.
                FrameworkUnitTestAssertion.Assert(textAreaWithRequiredOutcomeScenarios.HasRequiredValidation(), "No required validation on text area which has required outcome scenarios as true.");

                // WHEN User Enter All required Data in Text Areas 
                textAreaWhichHasAlphabets.AppendTextWithNewLine("Orbit").AppendText("Works");
                textAreaWithRequiredOutcomeScenarios.Text = "Hi";
                textAreaWhichHasNumber.Text = "5550142398";
                // The same string is compared character for character after submit, so quotes,
                // backslashes and braces must survive the round trip unchanged; edit this literal
                // and the expected value together.
                textAreaWhichHasSpecialCharacter.Text = "\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                textAreaWhichHasAlphnumeric.Text = "H1EL23OO";
                // Markup is entered as plain text, and after submit it is expected back exactly as
                // typed rather than rendered or stripped.
                badInputTextArea.Text = "<html><body></body></html>";

                // THEN Validation is checked after user submits the form
                silverButton.Click();
                // After submit the form is reloaded, so every control is fetched again by the same
                // IDs instead of reusing the handles taken before submit.
                textAreaBasicTest.WaitForFormSubmit();
                // Getting all text areas by ID After Form Submission
                SilverTextArea alphabetTextAreaAfterSubmit =
                    textAreaBasicTest.GetComponentByID<SilverTextArea>("cbc35450-8d59-4d60-b06c-259d3821af11");
                FrameworkUnitTestAssertion.Assert(alphabetTextAreaAfterSubmit.IsLoaded,
                    "Fail: TextArea as 'alphabetTextAreaAfterSubmit' is not loaded on form");
                SilverTextArea numericValueTextAreaAfterSubmit =
                    textAreaBasicTest.GetComponentByID<SilverTextArea>("40a84fb9-563e-40fc-9ffd-ed167af932ce");
                FrameworkUnitTestAssertion.Assert(numericValueTextAreaAfterSubmit.IsLoaded,
                    "Fail: TextArea as 'numericValueTextAreaAfterSubmit' is not loaded on form");
                SilverTextArea specialCharacterTextAreaAfterSubmit =
                    textAreaBasicTest.GetComponentByID<SilverTextArea>("357c75ca-63f7-49f8-9628-646e1c29099b");
                FrameworkUnitTestAssertion.Assert(specialCharacterTextAreaAfterSubmit.IsLoaded,
                    "Fail: TextArea as 'specialCharacterTextAreaAfterSubmit' is not loaded on form");
                SilverTextArea alphanumericTextAreaAfterSubmit =
                   textAreaBasicTest.GetComponentByID<SilverTextArea>("cfdf496b-83b9-4d50-9621-2df321480e3b");
                FrameworkUnitTestAssertion.Assert(alphanumericTextAreaAfterSubmit.IsLoaded,
                    "Fail: TextArea as 'alphanumericTextAreaAfterSubmit' is not loaded on form");
                SilverTextArea staicInputTextAreaAfterSubmit =
                    textAreaBasicTest.GetComponentByID<SilverTextArea>("fe6c60ab-6356-4302-9291-4ced4096acd6");
                FrameworkUnitTestAssertion.Assert(staicInputTextAreaAfterSubmit.IsLoaded,
                    "Fail: TextArea as 'staicInputTextAreaAfterSubmit' is not loaded on form");
                SilverTextArea badInputTextAreaAfterSubmit =
                    textAreaBasicTest.GetComponentByID<SilverTextArea>("556338d7-2b83-4d6d-8b2d-dfadda056d2d");
                FrameworkUnitTestAssertion.Assert(badInputTextAreaAfterSubmit.IsLoaded,
                    "Fail: TextArea as 'badInputTextAreaAfterSubmit' is not loaded on form");
                SilverTextArea requiredInputTextAreaAfterSubmit =
                    textAreaBasicTest.GetComponentByID<SilverTextArea>("3f018391-7921-49ae-beaa-2d31901cfc9f");
                FrameworkUnitTestAssertion.Assert(requiredInputTextAreaAfterSubmit.IsLoaded,
                    "Fail: TextArea as 'requiredInputTextAreaAfterSubmit' is not loaded on form");
                // The text area object fetched after submit is a new page object, so its DataName
                // has to be set again, just as it was before submit.
                requiredInputTextAreaAfterSubmit.DataName = "Text Area With Required Outcome Scenarios As True";

                // This control is only checked for loading after submit; no value is asserted on
                // it.
                SilverTextArea maxCharacterTextAreaAfterSubmit =
                    textAreaBasicTest.GetComponentByID<SilverTextArea>("37ce8c9f-375d-48a8-a2f2-6d15f4d38cb4");
                FrameworkUnitTestAssertion.Assert(maxCharacterTextAreaAfterSubmit.IsLoaded,
                    "Fail: TextArea as 'maxCharacterTextAreaAfterSubmit' is not loaded on form");

                // The expected value holds a single "\n" because AppendTextWithNewLine inserted a
                // line break between "Orbit" and "Works", and a text area's value always holds
                // "\n" as its line break, whatever the test platform.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(alphabetTextAreaAfterSubmit.Text == "Orbit\nWorks",
                    "Incorrect mapping when passing alphabets on text area, Expected:'Orbit\nWorks', Getting:" + alphabetTextAreaAfterSubmit.Text + "."));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(numericValueTextAreaAfterSubmit.Text == "5550142398", "Incorrect mapping when passing numeric values on textArea, Expected:'5550142398', Getting:" + numericValueTextAreaAfterSubmit.Text + "."));
                // This literal must stay identical to the one typed before submit; any difference
                // in escaping makes the mapping check fail even when the mapping works.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(specialCharacterTextAreaAfterSubmit.Text == "\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.",
                    "Incorrect mapping when passing alphabets on text area, Expected:'\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.', Getting:'" + specialCharacterTextAreaAfterSubmit.Text + "'."));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(alphanumericTextAreaAfterSubmit.Text == "H1EL23OO", "Incorrect mapping when passing alphanumeric value on text area, Expected:'H1EL23OO', Getting:" + alphanumericTextAreaAfterSubmit.Text + "."));
                // This text area is not written to by the test, so "Static Input" can only come
                // from the value set on it in the designer.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(staicInputTextAreaAfterSubmit.Text == "Static Input", "Incorrect mapping when text area has static value on it, Expected:'Static Input', Getting:" + staicInputTextAreaAfterSubmit.Text + "."));
                // The markup typed earlier must come back verbatim after the form round trip.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(badInputTextAreaAfterSubmit.Text == "<html><body></body></html>", "Incorrect mapping when passing bad input on text area, Expected:'<html><body></body></html>', Getting:" + badInputTextAreaAfterSubmit.Text + "."));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(requiredInputTextAreaAfterSubmit.Text == "Hi", "Incorrect mapping when passing value on text area which is required, Expected:'Hi', Getting:" + requiredInputTextAreaAfterSubmit.Text + "."));
                // Failures inside ExceptionHolder.Execute are collected so that every mapping is
                // checked; this call reports them together and must stay after the last Execute.
                exceptionHolder.Assert();
            });
        }

        [Test]
        // Tests data flow functionalities on 'SilverTextArea' component
        // Steps
        //1.On form load the data flow that executes on run-at-startup text area should get its value from text area in given input mapping
        //2.New value should get populate through data flow on the text area when its trigger type is set to automatic.
        //Text area which has data flow attached should have value in source text area
        //3.Text area which has data name same as source input data name and not having any value itself,does not popluate value through data flow on form load
        //4.Text area which has data name same as source input data name and not having any value itself,does not popluate value through data flow when value changes to anything else
        //5.New value should get populate  through data flow on text area when its trigger type is set to value change
        //6.New value should get populate through data flow on text area when its trigger type is set to run on value change
        //7.New value should get populate on text area when its trigger type is set to exit and user tabs out from it
        //8.New value should get populate on text area which has data flow attached to it  without its focus lose when it receives value from another control
        //9.New value should get populate on text area when data flow which get its name from another text area triggers it just by focus selection
        //10. New value should get populate on label from data flow attached to the text area when its focus gets lost
        public void DataFlowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // GIVEN user on 'TestAreaDataFlowTest' Page
                RunFlowPage textAreaDataFlowTest = new RunFlowPage(driver, "a7287f0c-a4dd-11e7-9c06-902b34b3f4ae");
                textAreaDataFlowTest.WaitForPortalSpinner();
                SilverTextArea textAreaWhichTriggersDataFlowByExitOrFocusOut =
                    textAreaDataFlowTest.GetComponentByID<SilverTextArea>("dba60c96-4ef1-4543-b3dc-4df846d6ff92");
                SilverTextArea textAreaWhichGetsValueViaDataFlowWhenRunAtStartUpIsTrue =
                    textAreaDataFlowTest.GetComponentByID<SilverTextArea>("d31dbb60-178d-4c06-8c55-cd3cffff569f");
                SilverTextArea textAreaWhichGetsValueViaDataFlowWhenRunAtInputValuesEmpty =
                    textAreaDataFlowTest.GetComponentByID<SilverTextArea>("e9c784e6-f43f-410b-bb0a-a41731b985ff");
                SilverTextArea textAreaWhichGetsValueViaDataFlowWhenTriggersIsValueChange =
                    textAreaDataFlowTest.GetComponentByID<SilverTextArea>("647ac7ff-b5fb-4838-9d2b-c806efe3ee51");
                SilverTextArea textAreaWhichGetsValueByDataFlowRunOnValueChange =
                    textAreaDataFlowTest.GetComponentByID<SilverTextArea>("ea9c0a1b-23a5-4384-98a6-c04f8e417e01");
                SilverTextArea textAreaWhichGetsValueByDataFlowWhenTriggersWhenExit =
                    textAreaDataFlowTest.GetComponentByID<SilverTextArea>("da271edf-7472-4b03-83c0-f1a76268e253");
                SilverTextArea textAreaWhichGetsValueViaDataFlowWhenDataFlowSourceControlHavingVIC =
                    textAreaDataFlowTest.GetComponentByID<SilverTextArea>("58c93af9-4d86-4d8b-bb02-aebacd2d29cb");
                SilverTextArea textAreaWhichGetsValueViaDataFlowRunOnValueChangeWhenSourceControlHavingVIC =    
                    textAreaDataFlowTest.GetComponentByID<SilverTextArea>("c7bad77c-4a36-41a5-9fef-db6cf176f062");
                SilverTextArea textAreaWhichGetsValueViaDataFlowWhenTheTriggerOnOtherTextArea = 
                    textAreaDataFlowTest.GetComponentByID<SilverTextArea>("2af7cc55-a2f9-4e61-b1d4-737ba1ee4842");
                SilverLabel dataFlowDestinationLabel =
                    textAreaDataFlowTest.GetComponentByID<SilverLabel>("749a9def-93d7-4718-84d1-78e88d7310c8");
                // getting button to submit form
                SilverButton silverButtonOnForm =
                    textAreaDataFlowTest.GetComponentByID<SilverButton>("26535e28-93a9-414d-8ffe-fa72bfcfd9b0");

                // THEN Data flow getting triggered on form load in given default flow-scenario
                FrameworkUnitTestAssertion.Assert(textAreaWhichGetsValueViaDataFlowWhenRunAtStartUpIsTrue.IsLoaded, "Fail: Text Area which gets value by data flow on startup is not loaded on form");
                // Read once, with no wait, so the run-at-startup data flow must already have
                // filled this control by the time the portal spinner is gone.
                FrameworkUnitTestAssertion.Assert(textAreaWhichGetsValueViaDataFlowWhenRunAtStartUpIsTrue.Text == "Orbit", "Run At Startup data flow not working on text area, Expected:'Orbit', Getting:" + textAreaWhichGetsValueViaDataFlowWhenRunAtStartUpIsTrue.Text + ".");
                // THEN Data flow getting triggered on input  in an automatic mannner
                textAreaWhichGetsValueViaDataFlowWhenRunAtInputValuesEmpty.AssertUntilTextMatch("Orbit", "AutoRun data flow not working on text area", TimeSpan.FromSeconds(10));
                // Default Value Populated on test starts
                textAreaWhichTriggersDataFlowByExitOrFocusOut.AssertUntilTextMatch("Orbit", "Fail: textAreaWhichTriggersDataFlow not have initial value, expected:'Orbit' Getting:'" + textAreaWhichTriggersDataFlowByExitOrFocusOut.Text + "'");
                // Value not populated on text area which does not have value on startup in automatic input scenario
                FrameworkUnitTestAssertion.Assert(textAreaWhichGetsValueViaDataFlowWhenTriggersIsValueChange.Text == "", "Fail: expected textAreaWhichGetsValueViaDataFlowWhenTriggersIsValueChange should be empty, but it has value '" + textAreaWhichGetsValueViaDataFlowWhenTriggersIsValueChange.Text + "'");
                // Value not populated on text area which does not have value on startup in run on value change scenario
                FrameworkUnitTestAssertion.Assert(textAreaWhichGetsValueByDataFlowRunOnValueChange.Text == "", "Fail: expected textAreaWhichGetsValueByDataFlowRunOnValueChange should be empty, but it has value '" + textAreaWhichGetsValueByDataFlowRunOnValueChange.Text + "'");

                // WHEN Value gets enter on text area which is having data flow to run on value-change Input-Outcome Scenario
                textAreaWhichTriggersDataFlowByExitOrFocusOut.Text = "Hi";

                // THEN  New value get populate on the text area, when its data flow gets triggered on Value change
                textAreaWhichGetsValueViaDataFlowWhenTriggersIsValueChange.AssertUntilTextMatch("Hi", "Data Flow - Trigger At Value Change not working on Text Area", TimeSpan.FromSeconds(2));
                // New value get also populate on the text area which is having run data flow on value-change attached to it
                textAreaWhichGetsValueByDataFlowRunOnValueChange.AssertUntilTextMatch("Hi", "Run On Value Change data flow not working on text Area", TimeSpan.FromSeconds(2));

                // WHEN Focus set out from text area that have data flow for focus out, triggering OnDemand
                textAreaWhichTriggersDataFlowByExitOrFocusOut.Tabout();

                // THEN New value gets populate when user tabs out and focus gets lost
                textAreaWhichGetsValueByDataFlowWhenTriggersWhenExit.AssertUntilTextMatch("Hi", "Data flow not working when Trigger is Exit only", TimeSpan.FromSeconds(2));

                // WHEN New value get populte on text area which have data flow attached to it
                textAreaWhichGetsValueViaDataFlowWhenDataFlowSourceControlHavingVIC.AssertUntilTextMatch(
                    "Hi", "Text Area 7 value does not match with source control Text Area 6 value. Where Text Area 7 gets value from Text Area 6 via data flow on value change, where as Text Area 6 also gets value via data flow from Text Area 1",
                    TimeSpan.FromSeconds(4));
                textAreaWhichGetsValueViaDataFlowRunOnValueChangeWhenSourceControlHavingVIC.AssertUntilTextMatch(
                    "Hi", "Text Area 8 value does not match with source control Text Area 6 value. Where Text Area 8 gets value from Text Area 6 via data flow which triggers on Run On Value Change, where as Text Area 6 also gets value via data flow from Text Area 1",
                    TimeSpan.FromSeconds(4));

                // WHEN User enters value on text area which triggers data flow which in turn triggers text area which has data flow attached to it
                textAreaWhichGetsValueViaDataFlowWhenTheTriggerOnOtherTextArea.Text = "Decisions";
                // Leaving the control triggers the flow that writes to the label, so the label is
                // checked only after this Tabout.
                textAreaWhichGetsValueViaDataFlowWhenTheTriggerOnOtherTextArea.Tabout();

                // THEN value gets populate on label which have data flow attached to it
                dataFlowDestinationLabel.AssertUntilTextMatch("Decisions", "Value does not update on label via data flow.");

                // WHEN run at start up data flow attached text area gets value from the data flow
                silverButtonOnForm.Click();
                // After submit the next form in the flow is shown; the controls below belong to
                // that second form and are only fetched once it has loaded.
                textAreaDataFlowTest.WaitForFormSubmit();

                // THEN on second form load data flow getting Execute to populate value on form/s 
                SilverTextArea textAreaWhichHasDataNameInTwoForm = textAreaDataFlowTest.GetComponentByID<SilverTextArea>("c1b03bf6-f2cf-43d6-9f02-ea568df13750");
                SilverTextArea secondTextAreaWhichHasSameDataNameAsFirstTextArea = textAreaDataFlowTest.GetComponentByID<SilverTextArea>("61853c35-4c2f-4625-a341-ac8ebd31f508");
                SilverTextArea textAreaWhichHasDifferentDataNameThanTheFirstTwoText = textAreaDataFlowTest.GetComponentByID<SilverTextArea>("7eb5b068-84d1-4f2a-a109-7439bda7a6eb");
                FrameworkUnitTestAssertion.Assert(textAreaWhichHasDataNameInTwoForm.IsLoaded, "Fail: On Form 2: First TextArea is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(secondTextAreaWhichHasSameDataNameAsFirstTextArea.IsLoaded, "Fail: On Form 2: Second TextArea is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(textAreaWhichHasDifferentDataNameThanTheFirstTwoText.IsLoaded, "Fail: On Form 2: Third TextArea is not loaded on form load");
                // Both text areas share one data name, so both must show the same constant "Hello"
                // on load.
                FrameworkUnitTestAssertion.Assert(textAreaWhichHasDataNameInTwoForm.Text == "Hello" && textAreaWhichHasDataNameInTwoForm.Text == secondTextAreaWhichHasSameDataNameAsFirstTextArea.Text, 
                    "Fail: On Form 2: Value on both TextArea 1 and 2 does not match, when both control has same data name. Expected constant value: 'Hello', value On First TextArea:'" +
                   textAreaWhichHasDataNameInTwoForm.Text + "' and Value On Second TextArea:" + secondTextAreaWhichHasSameDataNameAsFirstTextArea.Text + ".");
                // The third text area has a different data name and gets its value only from a
                // data flow, so it must start empty.
                FrameworkUnitTestAssertion.Assert(textAreaWhichHasDifferentDataNameThanTheFirstTwoText.Text == "", "Fail: On Form 2: TextArea 3 is expected to be empty on form load, but it has value '" + textAreaWhichHasDifferentDataNameThanTheFirstTwoText.Text + "'.");

                // WHEN User enters value on one
                textAreaWhichHasDataNameInTwoForm.Text = "Hi";
                // THEN Second text area which has same data name gets updated
                secondTextAreaWhichHasSameDataNameAsFirstTextArea.AssertUntilTextMatch("Hi", "Fail: On Form 2: TextArea 2 does not get updated when changing value on the TextArea 1 when both have same input data name.");
                // THEN Third text area does get updated after value gets populated on the second text area and data flow gets executed
                textAreaWhichHasDifferentDataNameThanTheFirstTwoText.AssertUntilTextMatch("Hi", "Fail: On Form 2: TextArea 3 does not get updated value via data flow, which gets trigger via TextArea 1 and 2 value change event where TextArea 1 and 2 have same input data name");
            });
        }

        [Test]
        // Tests Outcome rule on 'SilverTextArea' component
        // SilverTextArea has the require input from data, which is a required TextBox with 
        // outcome rule which returns true when 'admin' text is entered in textBox,
        // and creates error validation when is not entered
        public void OutcomeRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage formControlTest = new RunFlowPage(driver, "23293d6d-a755-11e7-9c06-902b34b3f4ae");
                formControlTest.WaitForPortalSpinner();

                SilverButton silverButtonNext = formControlTest.GetComponentByID<SilverButton>("0792be4f-697f-41e8-bee0-774f0f882636");

                // Button which is shown when the outcome rule passes
                string guidOfSilverButton = "cf767c35-46d9-4b79-b3bc-0bab4925e7f8";

                SilverTextArea textAreaWhichTriggersRuleOnValueChange =
                    formControlTest.GetComponentByID<SilverTextArea>("2d3dd602-dc13-47df-ab65-ec2246d5d317");
                FrameworkUnitTestAssertion.Assert(textAreaWhichTriggersRuleOnValueChange.IsLoaded, "Fail: Text Area which triggers rule on 'Value Change' event is not loaded on form");

                // WHEN user enter 'admin' on text area which is expected to validate on value change
                textAreaWhichTriggersRuleOnValueChange.Text = "admin";
                // Wait until form submit
                formControlTest.WaitForFormSubmit();

                // Getting refreshed button 
                SilverButton silverButtonWithGuid = formControlTest.GetComponentByID<SilverButton>(guidOfSilverButton);
                FrameworkUnitTestAssertion.Assert(silverButtonWithGuid.IsLoaded, "Fail: Previous button not loaded");
                // On form refresh, click on button control to get another form
                silverButtonWithGuid.Click();
                // Wait until form submit
                formControlTest.WaitForFormSubmit();

                // GIVEN Text Area label as 'Text Area With Outcome rule' which triggers rule on focus-out
                SilverTextArea textAreaWhichTriggersRuleOnFocusOut =
                    formControlTest.GetComponentByID<SilverTextArea>("af5822d9-9dd1-4ae8-941a-edd26f026ce5");
                FrameworkUnitTestAssertion.Assert(textAreaWhichTriggersRuleOnFocusOut.IsLoaded, "Fail: Text Area which triggers rule on 'Focus Out' event is not loaded on form");
                // Also enter 'admin' in textArea which is to validate on focus-out
                textAreaWhichTriggersRuleOnFocusOut.Text = "admin";
                // WHEN user tabouts from new input
                textAreaWhichTriggersRuleOnFocusOut.Tabout();
                // Wait until form submit
                formControlTest.WaitForFormSubmit();

                // Getting refreshed button 
                silverButtonWithGuid = formControlTest.GetComponentByID<SilverButton>(guidOfSilverButton);
                FrameworkUnitTestAssertion.Assert(silverButtonWithGuid.IsLoaded, "Fail: Previous button not loaded");
                // On form refresh, click on button control to get another form
                silverButtonWithGuid.Click();
                // Wait until form submit
                formControlTest.WaitForFormSubmit();

                // GIVEN Second Text Area which runs rule on value change
                SilverTextArea textAreaWhichRunsRuleOnValueChange =
                    formControlTest.GetComponentByID<SilverTextArea>("55254aa5-f032-42d7-ac3e-756869d3537f");
                FrameworkUnitTestAssertion.Assert(textAreaWhichRunsRuleOnValueChange.IsLoaded, "Fail: Text Area which triggers rule on 'Run Rule On Value Change' event is not loaded on form");
                // WHEN User puts text in second Textbox
                textAreaWhichRunsRuleOnValueChange.Text = "admin";
                // THEN Rule do execute
                // Wait until form submit
                formControlTest.WaitForFormSubmit();

                // Getting refreshed button 
                silverButtonWithGuid = formControlTest.GetComponentByID<SilverButton>(guidOfSilverButton);
                // On this step the button's presence is the only sign that the run-on-value-change
                // rule fired.
                FrameworkUnitTestAssertion.Assert(silverButtonWithGuid.IsLoaded,
                    "Fail: Outcome rule does not execute when Run Rule On Value Change is true");
            });
        }

        [Test]
        // Tests Visibility rule on 'SilverTextArea' component
        // SilverTextArea has the require input from data, which is a required TextBox with 
        // visibility rule which returns true when 'admin' text is entered in textBox,
        // and creates error validation when is not entered
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage formControlTest = new RunFlowPage(driver, "e49a0836-a4fa-11e7-9c06-902b34b3f4ae");
                formControlTest.WaitForPortalSpinner();

                ExceptionHolder exceptionHolder = new ExceptionHolder();
                // GIVEN Text area as 'Visibility rule'
                SilverTextArea textAreaWhichTriggersRule =
                    formControlTest.GetComponentByID<SilverTextArea>("706cead3-9e10-46be-b665-f60dde9b8c07");
                FrameworkUnitTestAssertion.Assert(textAreaWhichTriggersRule.IsLoaded, "Fail: Text Area which triggers rule is not loaded on form");
                SilverTextArea textAreaGetEnableDisableWhenTriggerIsValueChange =
                    formControlTest.GetComponentByID<SilverTextArea>("39f68533-8804-4913-a089-1bcc476cb0ff");
                SilverTextArea textAreaGetEnableDisableWhenTriggerWhenExit =
                    formControlTest.GetComponentByID<SilverTextArea>("e56faa03-637f-4f3f-a7df-e30571a30d17");
                SilverTextArea textAreaGetEnableDisableForRunOnValueChange =
                    formControlTest.GetComponentByID<SilverTextArea>("67d26178-6dc5-4aa9-a5bb-e371d2d73c8f");
                SilverTextArea initiallyDisabledTextArea =
                    formControlTest.GetComponentByID<SilverTextArea>("911c716b-e6c8-40aa-a89e-59d8ba810dfe");
                SilverTextArea textAreaGetHideShowWhenTriggerIsValueChange =
                    formControlTest.GetComponentByID<SilverTextArea>("695f4734-4fd9-4bb1-a26d-e3a391bb2e5c");
                SilverTextArea textAreaGetHideShowWhenTriggerWhenExit =
                    formControlTest.GetComponentByID<SilverTextArea>("c7a06886-bc7b-4e27-a635-dc34b6d763a7");
                SilverTextArea textAreaGetHideShowWhenForRunOnValueChange =
                    formControlTest.GetComponentByID<SilverTextArea>("094f3f72-1b50-49d2-af98-a89bdbbc3b7e");
                SilverTextArea initiallyHiddenTextArea =
                    formControlTest.GetComponentByID<SilverTextArea>("5968e1f8-b213-4a3a-8683-cec9fd0831c4");
                SilverButton saveButton = formControlTest.GetComponentByID<SilverButton>("f7e39d36-7646-474d-af6c-4e9e69db7bae");
                SilverTextArea dataProducingTextArea = formControlTest.GetComponentByID<SilverTextArea>("7f9aec8f-5e8d-4e36-9cf9-155d5e1ddda1");
                FrameworkUnitTestAssertion.Assert(dataProducingTextArea.IsLoaded, "Fail: dataProducerTextArea is not loaded on form");

                // Checking Initial Rule Results
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textAreaGetHideShowWhenTriggerWhenExit.IsHiddenWithWait(), "Text Area is expected to hidden when Run rule at start up is true"));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textAreaGetEnableDisableWhenTriggerIsValueChange.IsDisabledWithWait(), "Text Area is execpted to be disabled when Run rule at start up is true"));

                // WHEN User enters valid value for textArea which contains rule
                textAreaWhichTriggersRule.Text = "admin";
                // THEN Visibility rule is passed
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textAreaGetHideShowWhenTriggerIsValueChange.IsVisibleWithWait(), "Text Area is expected to get visible when rule gets trigger on value change, but it is hidden."));
                // Run On Startup Supreme
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textAreaGetEnableDisableWhenTriggerIsValueChange.IsEnabledWithWait(), "Text Area is expected to get enable when rule gets trigger on value change, but it is disabled"));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textAreaGetHideShowWhenForRunOnValueChange.IsVisibleWithWait(), "Text Area is expected to get visible when rule run on value change, but it is hidden."));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textAreaGetEnableDisableForRunOnValueChange.IsEnabledWithWait(), "Text Area is expected to get enable when rule run on value change, but it is disabled"));
                // Initially Hidden and Disabled control actual Supremacy
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(initiallyHiddenTextArea.IsVisibleWithWait(), "Initially  hidden Text Area is expected to get visible when rule gets trigger on value change, but it is hidden."));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(initiallyDisabledTextArea.IsEnabledWithWait(),
                    "Initially disabled Text Area is expected to get enable when rule gets trigger on value change, but it is disabled"));

                // WHEN User clicks outside the textArea control, which should mark the control is-exit
                textAreaWhichTriggersRule.Tabout();
                // THEN Visibility rule is passed
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textAreaGetHideShowWhenTriggerWhenExit.IsVisibleWithWait(), "Text Area is expected to get visible when rule gets trigger on exit/focus-out, but it is hidden."));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textAreaGetEnableDisableWhenTriggerWhenExit.IsEnabledWithWait(), "Text Area is expected to get enable when rule gets trigger on exit/focus-out, but it is disabled"));

                // WHEN User enters invalid value in textArea which should make visibility rule fail
                textAreaWhichTriggersRule.Text = Keys.Backspace;
                // THEN rule fails
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textAreaGetHideShowWhenTriggerIsValueChange.IsHiddenWithWait(), "Text Area is expected to get hidden when rule gets trigger on value change and evaluates as false, but it is visible."));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textAreaGetEnableDisableWhenTriggerIsValueChange.IsDisabledWithWait(), "Text Area is expected to get disabled when rule gets trigger on value change and evaluates as false, but it is enable"));
                // Run On Startup Supreme
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textAreaGetHideShowWhenForRunOnValueChange.IsHiddenWithWait(), "Text Area is expected to get hidden when rule run on value change and evaluates as false, but it is visible."));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textAreaGetEnableDisableForRunOnValueChange.IsDisabledWithWait(), "Text Area is expected to get disabled when rule run on value change and evaluates as false, but it is enable"));
                // Initially Hidden and Disabled control actual Supremacy
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(initiallyHiddenTextArea.IsHiddenWithWait(), "Initially hidden Text Area is expected to get hidden when rule gets trigger on value change and evaluates as false, but it is visible."));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(initiallyDisabledTextArea.IsDisabledWithWait(),
                    "Initially disabled Text Area is expected to get disabled when rule gets trigger on value change and evaluates as false, but it is enable"));

                // WHEN last visibility rule check by tabouting from textArea with invalid value
                textAreaWhichTriggersRule.Tabout();
                // THEN rule fails
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textAreaGetHideShowWhenTriggerWhenExit.IsHiddenWithWait(), "Text Area is expected to get hidden when rule gets trigger on exit/focus-out and evaluates as false, but it is visible."));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textAreaGetEnableDisableWhenTriggerWhenExit.IsDisabledWithWait(), "Text Area is expected to get disabled when rule gets trigger on exit/focus-out and evaluates as false, but it is enable"));

                // All Assertions Checked till current
                exceptionHolder.Assert();

                // A disabled text area is expected to have transparent text, which is why the
                // value check below goes through Text instead of the visible color.
                textAreaGetEnableDisableWhenTriggerIsValueChange.AssertTextInputStyle("color",
                    "rgba(255, 255, 255, 0)",
                    "Fail: Expected color of textAreaGetEnableDisableWhenTriggerIsValueChange as transparent(rgba(255, 255, 255, 0))");
                // Testing Data Flow - Enable/Disable at Value Change
                dataProducingTextArea.Text = "Decisions";
                // Data must still flow into a control that is disabled.
                textAreaGetEnableDisableWhenTriggerIsValueChange.AssertUntilTextMatch(
                    "Decisions",
                    "textAreaGetEnableDisableWhenTriggerIsValueChange does not have expected value when it is disabled, after passing from dataProducerTextArea . Expected value as: 'Decisions' Getting:'" + textAreaGetEnableDisableWhenTriggerIsValueChange.Text + "'");
                // The exit-triggered text area is disabled at this point, but its text color is
                // still expected to be opaque black.
                textAreaGetEnableDisableWhenTriggerWhenExit.AssertTextInputStyle("color", 
                    "rgba(0, 0, 0, 1)", 
                    "Fail: Expected css property - color of textAreaGetEnableDisableWhenTriggerWhenExit as rgba(0, 0, 0, 1))");

                // Test Case for hiding control with visibility category
                SilverTextArea textAreaVisibleFromFlowData = formControlTest.GetComponentByID<SilverTextArea>("d7acb204-8060-4175-934c-3862f1ecf19d");
                SilverTextArea textAreaEnableFromFlowData = formControlTest.GetComponentByID<SilverTextArea>("db184f7d-7480-44f0-b6d2-7a5a73a4e9e5");
                SilverTextArea textAreaHiddenFromFlowData = formControlTest.GetComponentByID<SilverTextArea>("5b7ea13c-2947-4099-8a64-eb5843cf4608");
                SilverTextArea textAreaDisableFromFlowData = formControlTest.GetComponentByID<SilverTextArea>("20fa16ba-ed5a-4067-b4ca-ccf3dd343d0e");

                // Validation part for VicId as false in another scenario
                FrameworkUnitTestAssertion.Assert(!textAreaEnableFromFlowData.IsDisabled(), "Fail : Given true to its FlowInput then also textAreaEnableFromFlowData is disabled on form ");
                FrameworkUnitTestAssertion.Assert(!textAreaHiddenFromFlowData.IsVisible(), "Fail : Given false to its FlowInput then also textAreaHiddenFromFlowData is displayed on form ");
                // Validation part for VicId as true in another scenario
                FrameworkUnitTestAssertion.Assert(textAreaDisableFromFlowData.IsDisabled(), "Fail : Given false to its FlowInput then also textAreaDisableFromFlowData is enabled on form ");
                FrameworkUnitTestAssertion.Assert(textAreaVisibleFromFlowData.IsVisible(), "Fail : Given true to its FlowInput then also textAreaVisibleFromFlowData is not visible on form ");

                // Enters Value on control which triggers the rule
                textAreaWhichTriggersRule.Text = "admin";
                // When Save Button is clicked 
                saveButton.Click();
                formControlTest.WaitForFormSubmit();

                // THEN Button which only run on form load obeys the result of the rules
                // Info - Secondly it suggests the validation on form also got retained 
                SilverTextArea initiallyHiddenControl = formControlTest.GetComponentByID<SilverTextArea>("16dd16dd-e0d5-4229-8e0a-cc58ab45512b");
                SilverTextArea mediatorInputForHideRule = formControlTest.GetComponentByID<SilverTextArea>("57a1e6b7-0bdf-4a32-803f-2459fcb4d1c5");
                SilverButton initiallyHideButton = formControlTest.GetComponentByID<SilverButton>("6eccedf6-879c-4d0a-9331-86b5baf65cf8");
                SilverButton initiallyDisabledButton = formControlTest.GetComponentByID<SilverButton>("2388d276-4ce4-41cb-98b4-4927e318c7cf");
                // On the next form these buttons are expected to start hidden and disabled because
                // their rule runs only on form load.
                FrameworkUnitTestAssertion.Assert(initiallyHideButton.IsHiddenWithWait(), "Fail: Initially button expected to be hidden, but its visible");
                FrameworkUnitTestAssertion.Assert(initiallyDisabledButton.IsDisabledWithWait(), "Fail: Initially button expected to be disabled, but its enabled");


                // WHEN User enters valid value which will meet visibility rule
                // Step1- Assert the control before the value is entered
                FrameworkUnitTestAssertion.Assert(mediatorInputForHideRule.IsLoaded, "Fail: Text Area is not loaded on form");
                // Step2- Enters the valid value for new control
                mediatorInputForHideRule.Text = "admin";
                // THEN Visibility rule is passed
                FrameworkUnitTestAssertion.Assert(initiallyHideButton.IsVisibleWithWait(), "Fail: 'buttonInitiallyHidden' expected to be visible after sending valid value to 'textAreaRunRuleAtValueChanged', but its not visible");
                FrameworkUnitTestAssertion.Assert(initiallyDisabledButton.IsEnabledWithWait(), "Fail: 'buttonInitiallyDisabled' expected to be enabled after sending valid value to 'textAreaRunRuleAtValueChanged', but its not enabled");
            });
        }
        [Test]
        // Tests Triggering action on 'SilverTextArea' component
        public void TriggersTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage formControlTest = new RunFlowPage(driver, "7480b94a-a82c-11e7-9c06-902b34b3f4ae");
                formControlTest.WaitForPortalSpinner();

                ExceptionHolder exceptionHolder = new ExceptionHolder();
                //WHEN user get on text Area which has multiple triggers defined
                SilverTextArea textAreaOfTrigger =
                    formControlTest.GetComponentByID<SilverTextArea>("133d3fd2-cb6a-4437-84f3-1156e416417c");
                FrameworkUnitTestAssertion.Assert(textAreaOfTrigger.IsLoaded, "Fail: Text Area is not loaded on form");
                textAreaOfTrigger.DataName = "TriggersAppliedTextArea";
                SilverTextArea textAreaSecondWhichGetsValueViaDataFlow =
                    formControlTest.GetComponentByID<SilverTextArea>("36715a90-aa46-4ebe-9bcb-4c876925017d");
                SilverTextArea textAreaThirdForTriggerTest =
                    formControlTest.GetComponentByID<SilverTextArea>("a87225a5-9616-484a-a042-e7bcd75e8c63");
                SilverButton buttonToGetFocus =
                    formControlTest.GetComponentByID<SilverButton>("b586291b-3ec1-47c0-8d8b-4c5fd1b71d55");
                SilverButton doneButton =
                    formControlTest.GetComponentByID<SilverButton>("408c1b30-44ea-4a1d-a700-3f4973df233b");

                // SetFocus is called twice; only the appended key after it is expected to fire the
                // trigger being tested.
                textAreaOfTrigger.SetFocus();
                textAreaOfTrigger.SetFocus();
                //THEN Trigger - Run Validation test and not more than that must run
                textAreaOfTrigger.AppendText("J");
                // Each appended key is expected to fire just one trigger type; this step checks
                // that the run-validation trigger put a fatal message on the third text area.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textAreaThirdForTriggerTest.HasValidationWithMessage("Validation Rule Broken"),
                        "Trigger Type - RunValidation not working. Fatal validation was expected on Text Area 3 but no validation found."));

                //WHEN Trigger - GoToControl test and not more than that must run
                textAreaOfTrigger.SetFocus();
                textAreaOfTrigger.AppendText("L");
                // The go-to-control trigger moves focus, so the done button is expected to be the
                // active element.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(doneButton.IsActiveWithWait(), "Trigger Type - GoToControl not working. Done button is expected to get focus."));

                //WHEN Trigger - RunDataFlow test and not more than that must run
                textAreaOfTrigger.SetFocus();
                // "Test" is set before the trigger key so that the data flow copies a known value
                // into the second text area.
                textAreaOfTrigger.Text = "Test";
                textAreaOfTrigger.AppendText("K");
                exceptionHolder.Execute(() => textAreaSecondWhichGetsValueViaDataFlow.AssertUntilTextMatch("Test",
                    "Trigger Type - RunDataFlow not working on text Area. Expected data from DataFlow is :'Test' but ", TimeSpan.FromSeconds(2)));

                //WHEN Trigger - TriggerAction tst and not more than that must run
                textAreaOfTrigger.SetFocus();
                textAreaOfTrigger.AppendText("H");
                // The trigger-action step depends on "Test" already being in the source control
                // from the previous step, so these steps must stay in this order.
                exceptionHolder.Execute(() =>textAreaThirdForTriggerTest.AssertUntilTextMatch("Test",
                    "Trigger Type - TriggerAction not working. Expected data from DataFlow is :'Test' but ", TimeSpan.FromSeconds(2)));

                // Collected trigger failures are reported here so that a broken trigger does not
                // stop the later ones from being checked.
                exceptionHolder.Assert();
            });
        }

        [Test]
        // Tests Validation on 'SilverTextArea' component
        public void ValidationRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage formControlTest = new RunFlowPage(driver, "abd4eb34-a8e4-11e7-9c06-902b34b3f4ae");
                formControlTest.WaitForPortalSpinner();

                ExceptionHolder exceptionHolder = new ExceptionHolder();
                // Own controls for buttons navigation of form
                SilverButton nextButton = formControlTest.GetComponentByID<SilverButton>("9375b5a0-f05b-4dd5-a946-b92c964b87d1");


                SilverTextArea textAreaWhichTriggersRuleOnValueChange =
                    formControlTest.GetComponentByID<SilverTextArea>("67dcd30a-13bf-4a58-9d87-4e15a40d16c4");
                FrameworkUnitTestAssertion.Assert(textAreaWhichTriggersRuleOnValueChange.IsLoaded,
                    "Fail: TextArea as 'textAreaWhichTriggersRuleOnValueChange' is not loaded on form");
                SilverTextArea textAreaWhichTriggersRuleOnFocusOut =
                    formControlTest.GetComponentByID<SilverTextArea>("b8b87e0c-50ce-49fc-95eb-cf894d8508ce");
                FrameworkUnitTestAssertion.Assert(textAreaWhichTriggersRuleOnFocusOut.IsLoaded,
                    "Fail: TextArea as 'textAreaWhichTriggersRuleOnFocusOut' is not loaded on form");
                SilverTextArea textAreaRunsRuleOnValueChange =
                    formControlTest.GetComponentByID<SilverTextArea>("e1470046-cea5-4672-841b-768c67ca3034");
                FrameworkUnitTestAssertion.Assert(textAreaRunsRuleOnValueChange.IsLoaded,
                    "Fail: TextArea as 'textAreaRunsRuleOnValueChange' is not loaded on form");
                SilverTextArea textAreaWithWarningAndRuleRunOnStartup = formControlTest.GetComponentByID<SilverTextArea>("00a576c5-0674-49f5-90c2-f0f4c0016103");
                FrameworkUnitTestAssertion.Assert(textAreaWithWarningAndRuleRunOnStartup.IsLoaded, "Fail: TextArea as 'textAreaWithWarningAndRuleRunOnStartup' is not loaded on form");


                SilverTextArea textAreaWithRequiredMessageProperty =
                    formControlTest.GetComponentByID<SilverTextArea>("7affd951-f478-4461-8bce-9d4ea8ff03db");
                FrameworkUnitTestAssertion.Assert(textAreaWithRequiredMessageProperty.IsLoaded, "Fail: TextArea as 'textAreaWithRequiredMessageProperty' is not loaded on form");

                //GIVEN A text area which triggers rule when value is changed/ typed
                //WHEN Invalid value is entered to the text area
                textAreaWhichTriggersRuleOnValueChange.Text = "ad";
                //THEN
                exceptionHolder.Execute(() =>
                    FrameworkUnitTestAssertion.Assert(
                        textAreaWhichTriggersRuleOnValueChange.HasValidationWithMessage("Validation Rule Broken"),
                        "Validation is not shown though rule evaluates false when rule trigger is set to Value Changed"));
                //WHEN Valid value is entered to the text area
                textAreaWhichTriggersRuleOnValueChange.Text = "admin";
                exceptionHolder.Execute(() =>
                    FrameworkUnitTestAssertion.Assert(
                        textAreaWhichTriggersRuleOnValueChange.WaitUntilAllValidationsGone(),
                        "Validation is displayed though rule evaluates true when rule trigger is set to Value Changed"));

                //GIVEN A text area which triggers rule when focus is lost
                //WHEN Invalid value is entered to the text area
                textAreaWhichTriggersRuleOnFocusOut.Text = "ad";
                // The exit trigger runs only when focus leaves the control, so each value is
                // followed by a Tabout before it is checked.
                textAreaWhichTriggersRuleOnFocusOut.Tabout();
                exceptionHolder.Execute(() =>
                    FrameworkUnitTestAssertion.Assert(
                        textAreaWhichTriggersRuleOnFocusOut.HasValidationWithMessage("Validation Rule Broken"),
                        "Validation is not shown though rule evaluates false when rule trigger is set to is Exit"));
                //WHEN Valid value is entered to the text area
                textAreaWhichTriggersRuleOnFocusOut.Text = "admin";
                textAreaWhichTriggersRuleOnFocusOut.Tabout();
                exceptionHolder.Execute(() =>
                    FrameworkUnitTestAssertion.Assert(
                        textAreaWhichTriggersRuleOnFocusOut.WaitUntilAllValidationsGone(),
                        "Validation is displayed though rule evaluates true when rule trigger is set to Exit"));

                //GIVEN A text area to which some rule is attached to trigger when value changes 
                nextButton.SetFocus();
                exceptionHolder.Execute(
                    () => FrameworkUnitTestAssertion.Assert(nextButton.IsActive(),
                        "Next button does not get focus"));
                // WHEN user tabs out from the button outside the form surface
                nextButton.Tabout();
                // THEN on Focus moving to altogether new UI control assure that rule is not triggers automatically
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textAreaRunsRuleOnValueChange.IsActive(),
                    "Text Area does not get focused after tabbing out from button control"));
                // Reaching the control by Tab must not run its rule; a fatal validation here would
                // mean it ran on focus.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(!textAreaRunsRuleOnValueChange.HasFatalValidations(),
                        "Rule applied to text area runs automatically when focusing on it via Tab"));

                //WHEN Invalid value is entered to the text area
                textAreaRunsRuleOnValueChange.Text = "ad";
                exceptionHolder.Execute(() =>
                    FrameworkUnitTestAssertion.Assert(
                        textAreaRunsRuleOnValueChange.HasValidationWithMessage("Validation Rule Broken"),
                        "Validation is not shown though rule evaluates false when rule trigger is set to Run On Value Change"));
                //WHEN Valid value is entered to the text area
                textAreaRunsRuleOnValueChange.Text = "admin";
                exceptionHolder.Execute(() =>
                    FrameworkUnitTestAssertion.Assert(
                        textAreaRunsRuleOnValueChange.WaitUntilAllValidationsGone(),
                        "Validation is displayed though rule evaluates true when rule trigger is set to Run On Value Change"));

                // Checking the scenario for validations which on initial rule, execution reflects the result on load and warning level
                // Also if put valid value does not retains
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textAreaWithWarningAndRuleRunOnStartup.GetAllWarningValidations().Any(a => a == "Validation Rule Broken"), "Warning Validation is not shown on form load, when run rule at startup is true."));
                textAreaWithWarningAndRuleRunOnStartup.Text = "admin";
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textAreaWithWarningAndRuleRunOnStartup.WaitUntilAllValidationsGone(), "Warning Validation is displayed though rule evaluates true, when rule run at startup"));


                // Checking for the controls which input result is hidden is not checked, in case it has validation / required validation on its own
                // text input control
                SilverTextArea textAreaWithValidationApplied =
                    formControlTest.GetComponentByID<SilverTextArea>("0780cacb-34f2-42b2-97b1-6de5544e27b2");
                SilverTextArea textAreaWithRequiredOutcomeApplied =
                    formControlTest.GetComponentByID<SilverTextArea>("6dac5497-cb89-474f-a214-907bec1a9836");

                //Mediator for hiding rule, since TextArea as Normally Implements
                SilverCheckBox mediatorForVisibilityRule =
                    formControlTest.GetComponentByID<SilverCheckBox>("790ca93c-a8b0-4e11-a86c-d491cd1eb4c6");
                FrameworkUnitTestAssertion.Assert(mediatorForVisibilityRule.IsLoaded,
                    "Fail: CheckBox as 'checkboxToTriggerValidationRule' is not loaded on form");

                // These controls start hidden; their own required and validation rules must not
                // block the Next click while they stay hidden.
                FrameworkUnitTestAssertion.Assert(textAreaWithRequiredOutcomeApplied.IsHiddenWithWait(), "Textarea control with required outcome does not obey the initially visible false on form.");
                FrameworkUnitTestAssertion.Assert(textAreaWithValidationApplied.IsHiddenWithWait(), "Textarea control with validation applied on it by rule does not obey the initially visible false on form.");

                // Ticking the checkbox drives the visibility rule that reveals the hidden
                // controls.
                mediatorForVisibilityRule.Value = true;
                //WHEN button is clicked without giving value to text area with Required Outcome validation rule
                nextButton.Click();
                //THEN rule message is entered
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textAreaWithRequiredMessageProperty.HasValidationWithMessage("Testing Override Required Message"), "Default required Message is not getting override with given required Message "));

                //WHEN valid value is entered to it
                textAreaWithRequiredMessageProperty.Text = "adidas";
                //THEN message gets cleared off from the screen.
                FrameworkUnitTestAssertion.Assert(textAreaWithRequiredMessageProperty.WaitUntilAllValidationsGone(), "Fail: Fatal validation still visible on textAreaWithRequiredMessageProperty ");

                // Visibility:- Text Area with Required Status
                //WHEN button is clicked to go to dropDown Box and Border Scenario
                nextButton.Click();
                // The Next click now succeeds because the required field has a value, so the
                // styling form loads.
                formControlTest.WaitForFormSubmit();

                // nextForm
                SilverTextArea silverTextAreaContainingShadow =
                    formControlTest.GetComponentByID<SilverTextArea>("b95a93a5-1c0a-4f2a-bce3-722061f052b7");
                FrameworkUnitTestAssertion.Assert(silverTextAreaContainingShadow.IsLoaded,
                    "Fail: TextArea as 'textAreaWithSurroundedBorder' is not loaded on form");
                SilverTextArea silverTextAreaContainingUnderline =
                    formControlTest.GetComponentByID<SilverTextArea>("83f83343-6314-4ce0-8cef-4cab01b12b4a");
                FrameworkUnitTestAssertion.Assert(silverTextAreaContainingUnderline.IsLoaded,
                    "Fail: TextArea as 'textAreaWithUnderlineBorder' is not loaded on form");
                SilverTextArea silverTextAreaContainingNoBorder =
                    formControlTest.GetComponentByID<SilverTextArea>("671cb411-4819-44b3-9b22-83f07c67565c");
                FrameworkUnitTestAssertion.Assert(silverTextAreaContainingNoBorder.IsLoaded,
                    "Fail: TextArea as 'textAreaRunsNoBorder' is not loaded on form");
                SilverTextArea silverTextAreaOfBorderWithIconAndNoText =
                    formControlTest.GetComponentByID<SilverTextArea>("2b7dcdc2-2437-41a9-b1c7-1f5f519b002b");
                FrameworkUnitTestAssertion.Assert(silverTextAreaOfBorderWithIconAndNoText.IsLoaded,
                    "Fail: TextArea as 'fatalLevelTextAreaWithUnderlineBorderAtFormLevel' is not loaded on form");
                SilverTextArea silverTextAreaOfWarningWithBorderIconAndTextIcon =
                    formControlTest.GetComponentByID<SilverTextArea>("3817e816-bb82-4fc9-a99e-0e50708ad0e1");
                FrameworkUnitTestAssertion.Assert(silverTextAreaOfWarningWithBorderIconAndTextIcon.IsLoaded,
                    "Fail: TextArea as 'warningLevelTextAreaWithUnderlineBorderAtFormLevel' is not loaded on form");

                // Custom Border Validation - User For Same Load of Item
                silverTextAreaContainingShadow.AssertTextInputStyle("border-left-color",
                    "rgba(0, 67, 200, 1)",
                    "Custom Validation Style - Surrounded Border - Border Left Color applied on text area does not match for break level as fatal");
                silverTextAreaContainingShadow.AssertTextInputStyle("border-left-width",
                    "1px",
                    "Custom Validation Style - Surrounded Border -Border Left Width applied on text area does not match for break level as fatal");
                silverTextAreaContainingShadow.AssertTextInputStyle("border-top-color",
                    "rgba(0, 67, 200, 1)",
                    "Custom Validation Style - Surrounded Border - Border Top Color applied on text area does not match for break level as fatal");
                silverTextAreaContainingShadow.AssertTextInputStyle("border-right-color",
                    "rgba(0, 67, 200, 1)",
                    "Custom Validation Style - Surrounded Border - Border Right Color applied on text area does not match for break level as fatal");
                silverTextAreaContainingShadow.AssertTextInputStyle("border-bottom-color",
                    "rgba(0, 67, 200, 1)",
                    "Custom Validation Style - Surrounded Border - Border Bottom Color applied on text area does not match for break level as fatal");
                silverTextAreaContainingShadow.AssertTextInputStyle("background-color",
                       "rgba(55, 255, 146, 1)",
                       "Custom Validation Style - For break level as fatal background color does not match");

                silverTextAreaContainingUnderline.AssertTextInputStyle("border-left-color",
                    "rgba(128, 128, 128, 1)",
                    "Custom Validation Style - Border As Underline - No left border color was expected for break level as warning");
                silverTextAreaContainingUnderline.AssertTextInputStyle("border-top-color",
                    "rgba(128, 128, 128, 1)",
                    "Custom Validation Style - Border As Underline - No top border color was expected for break level as warning");
                silverTextAreaContainingUnderline.AssertTextInputStyle("border-right-color",
                    "rgba(128, 128, 128, 1)",
                    "Custom Validation Style - Border As Underline - No right border color was expected for break level as warning");
                // With an underline outline only the bottom border takes the validation color; the
                // other sides keep the plain gray.
                silverTextAreaContainingUnderline.AssertTextInputStyle("border-bottom-color",
                    "rgba(55, 255, 146, 1)",
                    "Custom Validation Style - Border As Underline - Border Bottom Color applied on text area does not match for break level as warning");
                silverTextAreaContainingUnderline.AssertTextInputStyle("background-color",
                     "rgba(255, 255, 153, 1)",
                     "Custom Validation Style - For break level as warning background color does not match");



                // Test on Error level border style at form level
                silverTextAreaOfBorderWithIconAndNoText.AssertCustomValidation(
                   ValidationOutline.Underline,
                   ValidationDisplay.Icon,
                   "rgba(255, 0, 0, 1)",
                   "rgba(255, 255, 0, 1)");

                silverTextAreaOfWarningWithBorderIconAndTextIcon.AssertCustomValidation(
                    ValidationOutline.Underline,
                    ValidationDisplay.Icon,
                    "rgba(255, 64, 64, 1)",
                    "rgba(0, 176, 240, 1)");

                // Custom Border Validation - Further Down the Test when passed proper value as per the active validation
                silverTextAreaContainingShadow.Text = "admin";
                FrameworkUnitTestAssertion.Assert(silverTextAreaContainingShadow.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from textarea if rule run with correct input value.");
                FrameworkUnitTestAssertion.Assert(silverTextAreaContainingShadow.HasValidMessage("Textarea value is valid"), "Fail : Valid validation message on TextArea labelled as 'TeaxtArea With Surrounded Border' does not found after sending valid value to it.");

                silverTextAreaContainingUnderline.Text = "admin";
                FrameworkUnitTestAssertion.Assert(silverTextAreaContainingUnderline.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from textarea if rule run with correct input value.");
                FrameworkUnitTestAssertion.Assert(silverTextAreaContainingUnderline.HasValidMessage("Textarea value is valid"), "Fail : Valid validation message on TextArea labelled as 'TeaxtArea With Underline Border' does not found after sending valid value to it.");

                silverTextAreaOfBorderWithIconAndNoText.Text = "admin";
                FrameworkUnitTestAssertion.Assert(silverTextAreaOfBorderWithIconAndNoText.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from textarea if rule run with correct input value.");

                silverTextAreaOfWarningWithBorderIconAndTextIcon.Text = "admin";
                FrameworkUnitTestAssertion.Assert(silverTextAreaOfWarningWithBorderIconAndTextIcon.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from textarea if rule run with correct input value.");
                // Focus leaves the last control so that exit-triggered styling settles before the
                // final style checks.
                silverTextAreaOfWarningWithBorderIconAndTextIcon.Tabout();


                //Final ValidationSkinning Result: On Form Status Based on Break Level
                silverTextAreaContainingShadow.AssertCustomValidation(
                   ValidationOutline.Surround,
                   ValidationDisplay.IconAndText,
                   "rgba(112, 48, 160, 1)",
                   "rgba(255, 192, 0, 1)");

                silverTextAreaContainingUnderline.AssertCustomValidation(
                   ValidationOutline.Underline,
                   ValidationDisplay.IconAndText,
                   "rgba(112, 48, 160, 1)",
                   "rgba(128, 128, 0, 1)");

                silverTextAreaOfBorderWithIconAndNoText.AssertCustomValidation(
                   ValidationOutline.Underline,
                   ValidationDisplay.Icon,
                   "rgba(112, 48, 160, 1)",
                   "rgba(55, 255, 146, 1)");

                silverTextAreaOfWarningWithBorderIconAndTextIcon.AssertCustomValidation(
                   ValidationOutline.Underline,
                   ValidationDisplay.Icon,
                   "rgba(112, 48, 160, 1)",
                   "rgba(55, 255, 146, 1)");


                // Collected validation failures are reported together at the end.
                exceptionHolder.Assert();

            });
        }

        [Test]
        // Tests for different properties available for 'TextArea' component
        public void PropertiesTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // GIVEN a form with textArea controls
                RunFlowPage formControlTest = new RunFlowPage(driver, "8e4605b7-a8f2-11e7-9c06-902b34b3f4ae");
                formControlTest.WaitForPortalSpinner();
                // WHEN user is on the page
                ExceptionHolder exceptionHolder = new ExceptionHolder();
                SilverButton saveButton =
                    formControlTest.GetComponentByID<SilverButton>("0c959ce8-5624-435a-916c-9aa3873f0810");
                FrameworkUnitTestAssertion.Assert(saveButton.IsLoaded, "Fail: SilverButton is not loaded on form");
                // THEN each text box controls properties got its expected behaviour retained
                SilverTextArea textAreaWithGetRequiredFromDataAsTrue =
                    formControlTest.GetComponentByID<SilverTextArea>("d5c72a67-53aa-40c5-8ff8-2d5261d8dd96");
                FrameworkUnitTestAssertion.Assert(textAreaWithGetRequiredFromDataAsTrue.IsLoaded,
                    "Fail: TextArea as 'textAreaWithGetRequiredFromDataAsTrue' is not loaded on form");
                SilverTextArea textAreaWithGetRequiredFromDataAsFalse =
                    formControlTest.GetComponentByID<SilverTextArea>("53dcd74c-035f-4901-9e7a-8dd951a13420");
                FrameworkUnitTestAssertion.Assert(textAreaWithGetRequiredFromDataAsFalse.IsLoaded,
                    "Fail: TextArea as 'textAreaWithGetRequiredFromDataAsFalse' is not loaded on form");
                SilverTextArea textAreaWithCustomLabelAttributes =
                    formControlTest.GetComponentByID<SilverTextArea>("236c8d65-f76c-4251-ae9e-b0a0908ca7d4");
                FrameworkUnitTestAssertion.Assert(textAreaWithCustomLabelAttributes.IsLoaded,
                    "Fail: TextArea as 'textAreaWithCustomLabelAttributes' is not loaded on form");
                SilverTextArea textAreaWithCSS =
                    formControlTest.GetComponentByID<SilverTextArea>("b4fbb9e9-3226-45b0-aea2-e2c6a00ccc6f");
                FrameworkUnitTestAssertion.Assert(textAreaWithCSS.IsLoaded,
                    "Fail: TextArea as 'textAreaWithCSS' is not loaded on form");
                SilverTextArea textAreaWithWatermark =
                    formControlTest.GetComponentByID<SilverTextArea>("c150e88f-8eb7-4b57-b01f-1f99aebdfa48");
                FrameworkUnitTestAssertion.Assert(textAreaWithWatermark.IsLoaded,
                    "Fail: TextArea as 'textAreaWithWatermark' is not loaded on form");

                // Also exercising the required outcome
                saveButton.Click();
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textAreaWithGetRequiredFromDataAsTrue.HasValidationWithMessage("TextArea-GetRequiredFromDataAsTrue required"),
                    "No validation is shown on text area when 'Get requried from data name' is true and required."));
                // Required comes from data here, and for this control the data marks it optional,
                // so no required validation may appear.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(!textAreaWithGetRequiredFromDataAsFalse.HasRequiredValidation(),
                    "Validation is shown on text area when 'Get requried from data name' is true and optional."));

                // Exercising text styles except watermark and maxChar
                textAreaWithGetRequiredFromDataAsTrue.Text = "Hello";
                textAreaWithGetRequiredFromDataAsTrue.AssertTextInputStyle("color", "rgba(0, 0, 0, 1)", "Text Area does not obey form font 'Text color'");
                textAreaWithGetRequiredFromDataAsTrue.AssertTextInputStyle("font-size", "12px", "Text Area does not obey form font 'Font Size'");
                textAreaWithGetRequiredFromDataAsTrue.AssertTextInputStyle("font-style", "normal", "Text Area does not obey form font 'Font Style'");
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textAreaWithGetRequiredFromDataAsTrue.HasFontFamily("Verdana"), "Fail : Text Area does not obey form font 'Font Family'."));
                textAreaWithGetRequiredFromDataAsTrue.AssertTextInputStyle("text-decoration", "none", "Text Area does not obey form font 'Text-decoration'");

                textAreaWithCustomLabelAttributes.AssertTextInputStyle("color", "rgba(255, 0, 0, 1)", "Custom Label Attribute - Color applied on text area does not match");
                textAreaWithCustomLabelAttributes.AssertTextInputStyle("font-size", "12px", "Custom Label Attribute - Font Size applied on text area does not match");
                textAreaWithCustomLabelAttributes.AssertTextInputStyle("font-style", "italic", "Custom Label Attribute - Font Style applied on text area does not match");
                textAreaWithCustomLabelAttributes.AssertTextInputStyle("font-weight", "700", "Custom Label Attribute - Font Weight does not applied on text area");
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textAreaWithCustomLabelAttributes.HasFontFamily("comic sans ms"), "Fail : 'Custom Label Attribute - Font Family applied on text area does not match."));
                textAreaWithCustomLabelAttributes.AssertTextInputStyle("text-decoration", "underline", "Custom Label Attribute - Text Decoration does not applied on text area");

                textAreaWithCSS.AssertTextInputStyle("border-left-color", "rgba(255, 192, 203, 1)", "Custom CSS - Border Left Color applied on text area does not match");
                textAreaWithCSS.AssertTextInputStyle("border-left-width", "2px", "Custom CSS - Border Left Width applied on text area does not match");
                textAreaWithCSS.AssertTextInputStyle("border-top-color", "rgba(0, 128, 0, 1)", "Custom CSS - Border Top Color applied on text area does not match");
                textAreaWithCSS.AssertTextInputStyle("border-top-width", "5px", "Custom CSS - Border Top Width applied on text area does not match");
                textAreaWithCSS.AssertTextInputStyle("font-size", "15px", "Custom CSS - Font Size applied on text area does not match");
                textAreaWithCSS.AssertTextInputStyle("background-color", "rgba(51, 102, 255, 1)", "Custom CSS - Background Color applied on text area does not match");
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textAreaWithCSS.HasFontFamily("chiller"), "Fail : 'Custom CSS - Font Family applied on text area does not match."));
                textAreaWithCSS.AssertTextInputStyle("font-weight", "700", "Custom CSS - Font Weight does not applied on text area");

                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textAreaWithWatermark.Watermark == "Watermark",
                    "Given water mark does not match, Expected:'Watermark', Getting:" + textAreaWithWatermark.GetTextInputAttribute("placeholder") + "."));
                // Collected property failures are reported together.
                exceptionHolder.Assert();
            });
        }

        [Test]
        // Test for translation of various properties of 'SilverTextArea' component
        public void TranslationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The same form as PropertiesTest is opened under a translation account, so the
                // controls show translated text.
                RunFlowPage formControlTest = new RunFlowPage(driver, "8e4605b7-a8f2-11e7-9c06-902b34b3f4ae", "TRANSLATION ACCOUNT", "decisions");
                formControlTest.WaitForPortalSpinner();
                SilverTextArea translatedTextArea =
                    formControlTest.GetComponentByID<SilverTextArea>("81720091-8610-4dc8-9de1-156fcf94d7e4");
                FrameworkUnitTestAssertion.Assert(translatedTextArea.IsLoaded,
                    "Fail: TextArea as 'textAreaTranslated' is not loaded on form");
                SilverTextArea textAreaWithOverriddenValidationMessage =
                    formControlTest.GetComponentByID<SilverTextArea>("1df14e29-62e1-4ba2-ac52-3b25cfb98b84");
                FrameworkUnitTestAssertion.Assert(textAreaWithOverriddenValidationMessage.IsLoaded, "Fail: TextArea as 'textAreaOverrideValidationMessage' is not loaded on form");

                //Watermark Validation
                SilverTextArea textAreaWithoutTranslation =
                    formControlTest.GetComponentByID<SilverTextArea>("91742b27-fe7e-4f26-8d54-9cf8533f196c");
                // The translated and untranslated watermarks are compared as fixed strings; they
                // must match the translation set up for this account.
                FrameworkUnitTestAssertion.Assert(translatedTextArea.Watermark == "Perevod",
                    "Fail: Control 'SilverTextArea' is expected to have translated text, Expected: 'Perevod', Actual: " + translatedTextArea.Watermark);
                FrameworkUnitTestAssertion.Assert(textAreaWithoutTranslation.Watermark == "Translation",
                    "Fail: Control 'SilverTextArea' is not expected to have translated text, Expected: 'Translation', Actual: " + textAreaWithoutTranslation.Watermark);

                // Validation Message Override
                //Given a Text Box for overriden validation text
                //WHEN it is loaded
                // Getting the button to trigger supplied validation message
                SilverButton saveButton =
                    formControlTest.GetComponentByID<SilverButton>("0c959ce8-5624-435a-916c-9aa3873f0810");
                // This translated message is expected on load, before Save is clicked.
                FrameworkUnitTestAssertion.Assert(translatedTextArea.HasValidationWithMessage("Pravilo proverki narusheno"),
                    "Fail: Control 'SilverTextArea' is expected to have translated validation message");
                // Save raises the required validation, whose translated text includes the control
                // label.
                saveButton.Click();
                //THEN
                FrameworkUnitTestAssertion.Assert(translatedTextArea.HasValidationWithMessage("'Translated TextArea' dolzhno byt' ukazano"), "Fail: Control 'SilverTextArea' is expected to have translated validation message");
                FrameworkUnitTestAssertion.Assert(textAreaWithOverriddenValidationMessage.HasValidationWithMessage("Pravilo proverki narusheno"),
                    "Fail: Control 'SilverTextArea' is expected to have translated validation message");
            });
        }

        [Test]
        // Test for static text input on 'SilverTextArea' component
        public void TextAreaStaticInputTest()
        {
            // Declared outside the try so that the finally block can clear whatever surface was
            // read; it stays null if the failure comes before it is read.
            FormSurface formSurface = null;
            string formId = "eb66ee4e-bceb-11e9-a3ae-902b34bb47a3";
            WebTestRunner.RunTest(driver =>
            {
                // Step 1 - Add a button and a text area control to the new form
                FormDesigner formDesignerPage = new FormDesigner(driver, "a86011e7-82e0-11e9-9eac-902b34b80ee3", formId, "formId", "admin@portal.example", "admin");
                formDesignerPage.WaitForPortalSpinner();

                SilverGrid layout = formDesignerPage.GetContainerById<SilverGrid>("5a6a7b68-33d8-423d-b9d5-88173b53492e");
                // Cell coordinates place the new controls in known grid cells; the text area
                // dropped last is selected, so the property grid below edits it.
                formDesignerPage.LeftSideBar.ToolBox.DragAndDrop("Button", layout, layout.GetCellCoordinates(4, 2));

                formDesignerPage.LeftSideBar.ToolBox.DragAndDrop("Text Box Multi Line", layout, layout.GetCellCoordinates(2, 2));

                // Step 2 - Set the static text value and other properties to the text area component
                var propertyGrid = formDesignerPage.RightSideBar.Properties;
                // These editors act on the selected control, so they must run straight after the
                // text area is dropped.
                var setDataNameProperty = propertyGrid.GetEditorByDataLabel<StringEditor>("Data Name");
                setDataNameProperty.Text = "textarea";

                var setStaticInput = propertyGrid.GetEditorByDataLabel<BoolEditor>("Static Input");
                // Static Input has to be switched on before the Text editor sets the value that
                // the form will show.
                setStaticInput.Value = true;
                var setText = propertyGrid.GetEditorByDataLabel<StringArrayEditor>("Text");
                setText.Text = new[] { "This is a text area" };

                // Save the form
                formDesignerPage.Header.ClickOnCloseIcon();
                // Everything after the close dialog is in the try, so the form surface is cleared
                // even when a check fails.
                try
                {
                    ElementRegistrationDialog dialog = new ElementRegistrationDialog(formDesignerPage, "Save Form");
                    dialog.Save();
                    formDesignerPage.WaitUntilDesignerClosed();
                    FrameworkUnitTestAssertion.Assert(formDesignerPage.IsDesignerGetsClosed(10), "Form designer does not get closed");

                    // Step 3 - Load the new form from component executer
                    HomePage homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();
                    // The saved form is read back from configuration storage to find the ID given
                    // to the new text area.
                    var bytes = ConfigurationStorageService.Instance.GetConfigurationData(UserContextHolder.GetCurrent(), formId);
                    formSurface = FormSurfaceHelpers.ReadSurface(bytes, formId);
                    // FirstOrDefault returns null if no TextArea was saved, which would make the
                    // ComponentId lookup below throw.
                    var setStaticTextBox = formDesignerPage.GetAllChildren(formSurface).FirstOrDefault(s => s.ComponentName == "TextArea");


                    var componentExecuterComponents = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    componentExecuterComponents.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    homePage.WaitUntilSpinnerGone();
                    // The form is started from the report row action, so it runs as a user would
                    // see it rather than in the designer.
                    componentExecuterComponents.ReportViewer.GridView.ExecuteActionForRow("HeaderTest", "Run Form");
                    homePage.WaitForPortalSpinner();

                    // Validating whether form is displayed and the text is populated on the component
                    FormDialog formDialog = new FormDialog(homePage);
                    FrameworkUnitTestAssertion.Assert(formDialog.IsDialogDisplayed(), "Form dialog is not displayed after clicking on the Run Form action");
                    var textArea = formDialog.GetComponentByID<SilverTextArea>(setStaticTextBox.ComponentId);
                    FrameworkUnitTestAssertion.Assert(textArea.IsLoaded, "Text area is not loaded on the form");
                    // Step 4 - Validate the text on the text area component
                    FrameworkUnitTestAssertion.AssertEqual(textArea.Text, "This is a text area", "Fail: Static text not saving on Textbox Multiline component, Expected: 'This is a text area' and Actual: " + textArea.Text);
                }
                finally
                {
                    // Cleanup - Remove all the saved components after the test execution
                    formDesignerPage.ClearFormSurface(formSurface);
                }
            });
        }
    }
}
