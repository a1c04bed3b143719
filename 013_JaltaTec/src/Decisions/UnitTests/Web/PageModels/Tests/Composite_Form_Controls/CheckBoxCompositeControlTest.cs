/*
 * Drives a browser through portal flow pages to test the checkbox composite control. Each test
 * opens a flow page by its key, waits for the spinner and looks up controls by fixed IDs. It then
 * sets values, sends keys or tabs, and asserts what the page shows. Every test body is a lambda
 * handed to the web test runner, which supplies the Selenium driver. Whenever a form is submitted,
 * the control objects are looked up again, so later checks run against the page as it stands after
 * submission.
 */
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    /// <summary>
    /// NUnit fixture whose tests each open their own flow page, so no state is shared between
    /// tests.
    /// </summary>
    [FrameworkUnitTestCategory("Simple Form Controls")]
    [TestFixture]
    public class CheckBoxCompositeControlTest : JaltaTec.UnitTests.Web.BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            string testPageKey = null;
            testPageKey = "74065973-3df4-11eb-aa81-408d5c973c5c";

            // The runner calls this lambda with the driver, and the page object wraps that driver
            // together with the flow key, so every lookup below goes through this one page.
            JaltaTec.UnitTests.WebTestRunner.RunTest(driver =>
            {
                var page = new JaltaTec.UnitTests.Web.PageModels.RunFlowPage(driver, testPageKey);
                page.WaitForPortalSpinner(null);

                var formController = page.GetComponentByID<ButtonPanel>("9d6f5a65-aeaf-4311-bf64-4fa191be9fd3");
                var checkBoxGetValueSet = page.GetComponentByID<CheckBoxCompositeControl>("32ae8e3c-d47a-463f-988d-927626b73f1f");
                var checkBoxGetValueSetFormDataSource = page.GetComponentByID<CheckBoxCompositeControl>("5bc69a46-eb42-493d-ab54-8bb9e9cec2c0");
                // The help message is compared with a shared constant, and the failure text shows
                // both strings so a mismatch can be read straight from the test output.
                FrameworkUnitTestAssertion.Assert(checkBoxGetValueSet.HelpMessage == JaltaTec.UnitTests.WebTestConstants.HelpMessage, $"Fail: Help message does not matched. Expected '{JaltaTec.UnitTests.WebTestConstants.HelpMessage}' and actual is '{checkBoxGetValueSet.HelpMessage}'");


                // The first checkbox gets true and its label from static settings, and the second
                // from the form's data source, so both sources are checked on first load.
                checkBoxGetValueSet.EnsureCheckBoxValue(true);
                checkBoxGetValueSet.AssertLabelText("IsCheckedIsTrueAndStaticLabelText");

                checkBoxGetValueSetFormDataSource.EnsureCheckBoxValue(true);
                checkBoxGetValueSetFormDataSource.AssertLabelText("GetValueAndLebelTextFromDataName");

                // Only the first checkbox is changed before OK, so after the submit one control
                // should show the user's edit and the other its untouched value.
                checkBoxGetValueSet.Value = false;
                formController.ClickOk();
                page.WaitForFormSubmit();

                // The same IDs are looked up again after the submit, so the checks below read the
                // controls as rendered after submission rather than the objects found before it.
                checkBoxGetValueSet = page.GetComponentByID<CheckBoxCompositeControl>("32ae8e3c-d47a-463f-988d-927626b73f1f");
                checkBoxGetValueSetFormDataSource = page.GetComponentByID<CheckBoxCompositeControl>("5bc69a46-eb42-493d-ab54-8bb9e9cec2c0");

                // Expects false to survive the submit for the edited checkbox while the
                // data-source checkbox stays true.
                checkBoxGetValueSet.EnsureCheckBoxValue(false);
                checkBoxGetValueSetFormDataSource.EnsureCheckBoxValue(true);


            });



        }

        [Test]
        public void BasicPropertyTest()
        {
            string testPageKey = null;
            testPageKey = "150d63b0-3df7-11eb-aa81-408d5c973c5c";

            JaltaTec.UnitTests.WebTestRunner.RunTest(driver =>
            {
                var page = new JaltaTec.UnitTests.Web.PageModels.RunFlowPage(driver, testPageKey);
                page.WaitForPortalSpinner(null);

                var formController = page.GetComponentByID<ButtonPanel>("fe48b09f-13a7-4d3f-9e2e-976535a2c49a");

                var showDisabledCheckbox = page.GetComponentByID<CheckBoxCompositeControl>("8f153e04-3539-46a4-9411-3cfd5dc7075a");
                var showVisibleCheckbox = page.GetComponentByID<CheckBoxCompositeControl>("fac41d01-9e0f-441a-a203-7a5e1a915517");
                var isShowDisableCheckbox = page.GetComponentByID<CheckBoxCompositeControl>("93544de1-2402-4bc0-b83a-3b99be73031b");
                var isShowVisibleCheckbox = page.GetComponentByID<CheckBoxCompositeControl>("ed1b256b-e62a-4ec1-9ce2-b4ec0a01c4bb");
                var showDifferentValueCheckbox = page.GetComponentByID<CheckBoxCompositeControl>("cbc019b3-c21b-4489-b0ad-6047d98e6cec");
                var isShowDifferentValueCheckbox = page.GetComponentByID<CheckBoxCompositeControl>("2399956c-2e9c-4366-b638-3e30d6dc82a2");

                // Each pair of controls, one for disabled, one for hidden and one for differing
                // values, must show the same state, and null here expects a checkbox holding
                // neither true nor false.
                showDisabledCheckbox.EnsureControlIsDisabled();
                showVisibleCheckbox.EnsureControlIsHidden();
                isShowDisableCheckbox.EnsureControlIsDisabled();
                isShowVisibleCheckbox.EnsureControlIsHidden();
                showDifferentValueCheckbox.EnsureCheckBoxValue(null);
                isShowDifferentValueCheckbox.EnsureCheckBoxValue(null);
            });
        }


        [Test]
        public void DataFlowTest()
        {
            string testPageKey = null;
            testPageKey = "7d7ece6d-3dfc-11eb-aa81-408d5c973c5c";

            JaltaTec.UnitTests.WebTestRunner.RunTest(driver =>
            {
                var page = new JaltaTec.UnitTests.Web.PageModels.RunFlowPage(driver, testPageKey);
                page.WaitForPortalSpinner(null);

                var formController = page.GetComponentByID<ButtonPanel>("fdb9c323-9334-4a9e-b410-09a54f778472");

                var dataFlowCheckbox1 = page.GetComponentByID<CheckBoxCompositeControl>("4d45bf9d-acb6-4de4-be3a-63349066425b");
                var dataFlowCheckbox2 = page.GetComponentByID<CheckBoxCompositeControl>("cc1e1860-f168-41b5-ba4e-2117250305ad");
                var dataFlowCheckbox3 = page.GetComponentByID<CheckBoxCompositeControl>("b5d750c6-6a2d-44a9-b58f-f9fd29f9df5e");

                dataFlowCheckbox1.EnsureCheckBoxValue(true);
                dataFlowCheckbox1.AssertLabelText("Check get value on startup");
                // Only this control, whose label says its value arrives after five seconds, passes
                // an extra argument to the value check.
                dataFlowCheckbox2.EnsureCheckBoxValue(true, 7);
                dataFlowCheckbox2.AssertLabelText("Checkbox get value after 5 sec");
                dataFlowCheckbox3.EnsureCheckBoxValue(true);
                dataFlowCheckbox3.AssertLabelText("Check box get value from on startup value change");


                // No submit follows, so the expected change in the third checkbox must come from
                // the page reacting to the first checkbox's value change alone.
                dataFlowCheckbox1.Value = false;

                dataFlowCheckbox3.EnsureCheckBoxValue(false);
                // The label is checked again to show that the value change leaves the label text
                // unchanged.
                dataFlowCheckbox3.AssertLabelText("Check box get value from on startup value change");

                // Clearing the first checkbox should carry the empty value through to the third as
                // well.
                dataFlowCheckbox1.Value = null;

                dataFlowCheckbox3.EnsureCheckBoxValue(null);
            });
        }

        [Test]
        public void KeyTriggerTest()
        {
            string testPageKey = null;
            testPageKey = "a239f780-3e0c-11eb-aa81-408d5c973c5c";

            JaltaTec.UnitTests.WebTestRunner.RunTest(driver =>
            {
                var page = new JaltaTec.UnitTests.Web.PageModels.RunFlowPage(driver, testPageKey);
                page.WaitForPortalSpinner(null);

                var textValueHolder = page.GetComponentByID<TextBoxCompositeControl>("d5717a46-b83e-4660-92e3-328aedead729");
                var checkboxA = page.GetComponentByID<CheckBoxCompositeControl>("92c46d98-975c-40e2-a736-318a1129228c");
                var checkboxB = page.GetComponentByID<CheckBoxCompositeControl>("9a5f84da-5252-4e3c-b1d0-b1b6b2f966aa");

                // Focus is set again before every key because a key can move it: after "A",
                // checkbox B is the active element, so without refocusing the next key would go
                // elsewhere.
                checkboxA.Focus();
                checkboxA.SendKey("A");
                checkboxB.EnsureElementIsActive();

                checkboxA.Focus();
                checkboxA.SendKey("B");
                // Key "B" should make the text box show required validation naming the flow value.
                textValueHolder.AssertHasRequiredValidation("Flow: value");

                checkboxA.Focus();
                checkboxA.SendKey("C");
                // Key "C" should put the "Value should be true" validation on checkbox B.
                checkboxB.AssertHasValidationWithMessage("Value should be true");

                checkboxA.Focus();
                checkboxA.SendKey("D");
                // Key "D" should fill the text box with "Hello", and the assertion waits until the
                // text matches.
                textValueHolder.AssertUntilTextMatch("Hello");
            });

        }

        [Test]
        public void TabbingTest()
        {
            string testPageKey = null;
            // Uses the same flow page as the key trigger test, here to check tab order instead of
            // key handling.
            testPageKey = "a239f780-3e0c-11eb-aa81-408d5c973c5c";

            JaltaTec.UnitTests.WebTestRunner.RunTest(driver =>
            {
                var page = new JaltaTec.UnitTests.Web.PageModels.RunFlowPage(driver, testPageKey);
                page.WaitForPortalSpinner(null);

                var textValueHolder = page.GetComponentByID<TextBoxCompositeControl>("d5717a46-b83e-4660-92e3-328aedead729");
                var checkboxA = page.GetComponentByID<CheckBoxCompositeControl>("92c46d98-975c-40e2-a736-318a1129228c");
                var checkboxB = page.GetComponentByID<CheckBoxCompositeControl>("9a5f84da-5252-4e3c-b1d0-b1b6b2f966aa");
                var submitButton = page.GetComponentByID<ButtonCompositeControl>("b2443885-f453-44a0-b274-42d1ed91ed4f");
                var formController = page.GetComponentByID<ButtonPanel>("6ee8e63a-e871-44b1-bab5-3a155e3a57fb");

                //tab test
                checkboxA.EnsureElementIsActive();
                // Expected tab order is checkbox A, checkbox B, text box, submit button, Cancel
                // and then OK, and tabbing past OK wraps focus back to checkbox A.
                checkboxA.Tabout();
                checkboxB.EnsureElementIsActive();
                checkboxB.Tabout();
                textValueHolder.EnsureElementIsActive();
                textValueHolder.Tabout();
                submitButton.EnsureElementIsActive();
                submitButton.Tabout();
                formController.EnsureCancelButtonIsActive();
                formController.Tabout();
                formController.EnsureOkButtonIsActive();
                formController.Tabout();
                checkboxA.EnsureElementIsActive();
            });
        }

        [Test]
        public void ValidationTest()
        {
            string testPageKey = null;
            testPageKey = "42b5c638-3e00-11eb-aa81-408d5c973c5c";

            JaltaTec.UnitTests.WebTestRunner.RunTest(driver =>
            {
                var page = new JaltaTec.UnitTests.Web.PageModels.RunFlowPage(driver, testPageKey);
                page.WaitForPortalSpinner(null);

                var validationRequiredCheckbox = page.GetComponentByID<CheckBoxCompositeControl>("8c22468d-f883-469c-8c8e-6ab8c57c38b0");
                var validationCheckbox = page.GetComponentByID<CheckBoxCompositeControl>("4c4f8a2e-ffef-42c2-8492-db8c46a2b0bc");
                var validationWarningCheckbox = page.GetComponentByID<CheckBoxCompositeControl>("3b910dba-f405-4227-a984-857a88b812dc");
                var formController = page.GetComponentByID<ButtonPanel>("ef3efc3b-073c-4a80-9c74-43d6a396ac5d");

                // The required checkbox must show its message on load, before any submit.
                validationRequiredCheckbox.AssertHasValidationWithMessage("Value should be true");
                // The second checkbox's message is asserted only after OK is clicked, which is
                // expected to raise it.
                formController.ClickOk();
                validationCheckbox.AssertHasValidationWithMessage("Value should be true");

                // Toggling true and then false checks that the message clears and returns on each
                // value change, without another submit.
                validationCheckbox.Value = true;
                validationCheckbox.EnsureNoValidation();
                validationCheckbox.Value = false;
                validationCheckbox.AssertHasValidationWithMessage("Value should be true");

                // False on this checkbox should raise a warning rather than an error, and the
                // warning is checked both for presence and for its message text.
                validationWarningCheckbox.Value = false;
                validationWarningCheckbox.AssertHasWarningValidation();
                validationWarningCheckbox.AssertHasWarningValidationWithMessage("Checkbox value is not true");
                validationWarningCheckbox.Value = true;
                validationWarningCheckbox.EnsureNoValidation();
            });

        }

        [Test]
        public void VisibilityTest()
        {
            string testPageKey = null;
            testPageKey = "d596e23d-3dfd-11eb-aa81-408d5c973c5c";

            JaltaTec.UnitTests.WebTestRunner.RunTest(driver =>
            {
                var page = new JaltaTec.UnitTests.Web.PageModels.RunFlowPage(driver, testPageKey);
                page.WaitForPortalSpinner(null);

                var readOnlyCheckbox = page.GetComponentByID<CheckBoxCompositeControl>("c3f62f66-d126-4c52-9dee-30c16937e7fa");
                var booleanWebControl = page.GetComponentByID<CheckBoxCompositeControl>("801e4db3-266c-43ea-b5c1-b7b922edcbb7");
                var helperFlow = page.GetComponentByID<CheckBoxCompositeControl>("d6dff5e3-2961-4686-a7c0-0dcc859360b2");
                var formController = page.GetComponentByID<ButtonPanel>("6521543e-b33c-47a7-bce3-05317b2c9a92");

                readOnlyCheckbox.EnsureControlIsDisabled();
                // The helper checkbox controls the visibility of the boolean control: null should
                // hide it and true should show it.
                helperFlow.Value = null;
                booleanWebControl.EnsureControlIsHidden();
                helperFlow.Value = true;
                booleanWebControl.EnsureControlIsVisible();

            });
        }

        [Test]
        public void OutcomeRuleTest()
        {
            string testPageKey = null;
            testPageKey = "7a5307ac-3e08-11eb-aa81-408d5c973c5c";
            JaltaTec.UnitTests.WebTestRunner.RunTest(driver =>
            {
                var page = new JaltaTec.UnitTests.Web.PageModels.RunFlowPage(driver, testPageKey);
                page.WaitForPortalSpinner(null);

                var triggerCheck = page.GetComponentByID<CheckBoxCompositeControl>("10282eb9-fafc-4f7f-b0a6-66d2be14ac6c");
                var formController = page.GetComponentByID<ButtonPanel>("82c37347-522e-4348-bb7b-516d6039f069");

                //Tests same value change trigger conditions
                triggerCheck.Value = true;
                // Setting true above fires the outcome rule, which submits this form, and the next
                // form's button panel is then cancelled to get back to the first form.
                page.WaitForFormSubmit();
                var formController2 = page.GetComponentByID<ButtonPanel>("9d6f5a65-aeaf-4311-bf64-4fa191be9fd3");
                formController2.ClickCancel();
                page.WaitForFormSubmit();
                // Both controls are looked up again because the first form was left and reloaded.
                triggerCheck = page.GetComponentByID<CheckBoxCompositeControl>("10282eb9-fafc-4f7f-b0a6-66d2be14ac6c");
                formController = page.GetComponentByID<ButtonPanel>("82c37347-522e-4348-bb7b-516d6039f069");
                // False should not meet the outcome rule's condition, so after the spinner clears
                // the original button panel must still be loaded rather than replaced by another
                // form.
                triggerCheck.Value = false;
                page.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(formController.IsLoaded, "Outcome rule gets triggered even after providing wrong value");
            });
        }

        [Test]
        public void TranslationTest()
        {
            JaltaTec.UnitTests.WebTestRunner.RunTest(driver =>
            {
                // Opens the same flow as the property test, but passes an extra pair of arguments
                // for another user, whose settings should give translated text.
                var page = new JaltaTec.UnitTests.Web.PageModels.RunFlowPage(driver, "150d63b0-3df7-11eb-aa81-408d5c973c5c", "translation@portal.example", "PASSWORD_PLACEHOLDER");
                page.WaitForPortalSpinner(null);
                var checkboxTranslate = page.GetComponentByID<CheckBoxCompositeControl>("e89b54f7-258f-46a1-b285-e89170e77d4c");

                // The label must appear in that user's translated text instead of the default
                // label.
                checkboxTranslate.AssertLabelText("Perevod");
            });
        }
    }
}
