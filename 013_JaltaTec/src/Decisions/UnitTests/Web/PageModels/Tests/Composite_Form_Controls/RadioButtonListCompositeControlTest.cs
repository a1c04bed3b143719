/*
 * Seven NUnit tests drive radio button list controls on flow pages opened in a browser. Each test
 * hands a lambda to WebTestRunner.RunTest and uses the driver it receives to build a RunFlowPage
 * from a fixed flow id string. It waits with WaitForPortalSpinner, then looks up controls by ID
 * through GetComponentByID<T>. Finally it interacts with those controls and checks them with the
 * control objects' own Ensure and Assert methods. The tests share no fields, so each one builds
 * its own page and control references and can run on its own.
 */
using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using Decisions.UnitTests.Web.PageModels.Controls;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    /// <summary>
    /// The fixture holds no state, and every test follows the same order: create the page, wait for
    /// the spinner, look up components, then act and check.
    /// </summary>
    [FrameworkUnitTestCategoryAttribute("Simple Form Controls")]
    [TestFixture]
    public class RadioButtonListCompositeControlTest {
        [Test]
        public void BasicTest() {
            
            // The driver given to the lambda is the only link to the browser, and every page and
            // control object in the test is built from it.
            WebTestRunner.RunTest((driver) => {
                // The id string picks which flow RunFlowPage opens, and each test in this class
                // passes a different one.
                var pageFlowId = "8a6875fd-40f4-11eb-aa81-408d5c973c5c";
                var runPage = new RunFlowPage(driver, pageFlowId);
                // In every test here this wait comes before the first GetComponentByID call.
                runPage.WaitForPortalSpinner();
                var submitAndBackButtonPanel = runPage.GetComponentByID<ButtonPanel>("63a78653-ab33-4ade-9846-cc14e33b8d40");
                var staticSelectedList = runPage.GetComponentByID<RadioButtonListCompositeControl>("86f31eba-8069-4b34-b096-5232c50db73a");
                var dataSelectedList = runPage.GetComponentByID<RadioButtonListCompositeControl>("8eb8bf99-44fe-4b24-86a1-c9aeba4e8d77");
                // The help message is compared with WebTestConstants.HelpMessage, and the failure
                // text formats both values through String.Format so that expected and actual
                // appear side by side.
                FrameworkUnitTestAssertion.Assert(staticSelectedList.HelpMessage == WebTestConstants.HelpMessage,String.Format("Fail: Help message does not matched. Expected '{0}' and actual is '{1}'", WebTestConstants.HelpMessage, staticSelectedList.HelpMessage));

                staticSelectedList.AssertLabelText("Static List and Static Selected Item");
                dataSelectedList.AssertLabelText("List and Selected Items from data name");

                // These checks run before submitting: "z" selected in the data list, "A" in the
                // static list, and the data list's items "x", "y", "z" given in that order.
                dataSelectedList.EnsureSelectedItem("z");
                staticSelectedList.EnsureSelectedItem("A");
                dataSelectedList.EnsureListItems( new []{"x","y","z"});
                // ClickOk is followed by WaitForFormSubmit, so the lookups below happen only after
                // that wait returns.
                submitAndBackButtonPanel.ClickOk();
                runPage.WaitForFormSubmit();

                // The same two IDs are looked up again into new variables after the submit, and
                // the same selections "z" and "A" are checked, so the test expects both values to
                // hold across the submit.
                var sameStaticSelectedList = runPage.GetComponentByID<RadioButtonListCompositeControl>("86f31eba-8069-4b34-b096-5232c50db73a");
                var selectedList = runPage.GetComponentByID<RadioButtonListCompositeControl>("8eb8bf99-44fe-4b24-86a1-c9aeba4e8d77");
                selectedList.EnsureSelectedItem("z");
                sameStaticSelectedList.EnsureSelectedItem("A");
            });
        }


        /// <summary>
        /// This test checks disabled, hidden, required and horizontal layout settings, each on its
        /// own control ID within one flow.
        /// </summary>
        [Test]
        public void BasicPropertyTest() {
            
            WebTestRunner.RunTest((driver) => {
                var pageFlowId = "578887d6-40f5-11eb-aa81-408d5c973c5c";
                var runPage = new RunFlowPage(driver, pageFlowId);
                 runPage.WaitForPortalSpinner();
                var submitAndBackButtonPanel = runPage.GetComponentByID<ButtonPanel>("f0da51c5-60b3-447a-838f-4c70370d3c70");
                var disabledControl = runPage.GetComponentByID<RadioButtonListCompositeControl>("98d0f5ff-9311-4ed4-949c-c9f82ec82d2e");
                var hiddenControl = runPage.GetComponentByID<RadioButtonListCompositeControl>("12be4a6b-fd29-44a3-b77b-3666266259db");
                var requiredControl = runPage.GetComponentByID<RadioButtonListCompositeControl>("33ceb259-cb59-4c41-b8aa-4f7adf5df448");
                var horizontal = runPage.GetComponentByID<RadioButtonListCompositeControl>("be7711a9-015e-4eed-9352-bdf1f3dc6a80");

                disabledControl.EnsureControlIsDisabled();
                hiddenControl.EnsureControlIsHidden();

                // OK is clicked while the required control has nothing selected, so the validation
                // message check depends on this click coming first.
                submitAndBackButtonPanel.ClickOk();
                requiredControl.AssertHasValidationWithMessage("Any item should be selected");
                // Selecting "test" must be enough to clear the required validation, which
                // EnsureNoValidation then confirms.
                requiredControl.SelectItem("test");
                requiredControl.EnsureNoValidation();
                horizontal.EnsureListDisplayedAsHorizontal();
            });
        }
        
        /// <summary>
        /// This test covers three controls that are filled from data at different moments: on
        /// startup, after a delay, and after another control's selection changes.
        /// </summary>
        [Test]
        public void DataFlowTest() {
            
            WebTestRunner.RunTest((driver) => {
                var pageFlowId = "5274bf53-40fb-11eb-aa82-408d5c973c5c";
                var runPage = new RunFlowPage(driver, pageFlowId);
                 runPage.WaitForPortalSpinner();
                var submitAndBackButtonPanel = runPage.GetComponentByID<ButtonPanel>("f2b24b83-e2ae-450e-a1ed-28e7d6183731");
                var getValueOnStartup = runPage.GetComponentByID<RadioButtonListCompositeControl>("138c44d4-c3b1-4aa4-874c-2e6720f01445");
                var getValueAfterDelay = runPage.GetComponentByID<RadioButtonListCompositeControl>("21ffa7ae-6334-4af1-aa62-c971da824762");
                var getValueAfterSelectedItemChange = runPage.GetComponentByID<RadioButtonListCompositeControl>("0bb1b7fb-2e3e-4a5a-92ed-60ca3aa04b91");
                
                // The startup control is expected to list "11" to "14" with "12" selected, and the
                // list check comes before the selection check.
                getValueOnStartup.EnsureListItems(new []{ "11", "12", "13", "14"});
                getValueOnStartup.EnsureSelectedItem("12");
                getValueOnStartup.AssertLabelText("Get Value On Startup");

                getValueAfterDelay.EnsureListItems(new []{"Ind", "Pak", "Eng", "Aus"});
                getValueAfterDelay.EnsureSelectedItem("Ind");
                getValueAfterDelay.AssertLabelText("Get Value After 5 Sec");

                // Selecting "11" here is the change that the third control depends on, so its
                // expected items "A" to "D" and selection "D" are checked only after this step.
                getValueOnStartup.SelectItem("11");
                getValueAfterSelectedItemChange.EnsureListItems(new []{"A", "B", "C", "D"});
                getValueAfterSelectedItemChange.EnsureSelectedItem("D");
                getValueAfterSelectedItemChange.AssertLabelText("Gat Value After Startup Value Change");
                
            });
        }
        
        /// <summary>
        /// Before any click, the first control is expected to show a warning-level validation with
        /// its message.
        /// </summary>
        [Test]
        public void ValidationTest() {
            
            WebTestRunner.RunTest((driver) => {
                var pageFlowId = "ca76801a-40fc-11eb-aa82-408d5c973c5c";
                var runPage = new RunFlowPage(driver, pageFlowId);
                 runPage.WaitForPortalSpinner();
                var radioWarning = runPage.GetComponentByID<RadioButtonListCompositeControl>("5461530c-1085-4753-830f-38b54b28eb9b");
                var radioValidate = runPage.GetComponentByID<RadioButtonListCompositeControl>("d921f50a-4c4a-48df-b1cd-1f67de93c229");
                var submitAndBackButtonPanel = runPage.GetComponentByID<ButtonPanel>("0795da91-0ad7-4272-9ade-11f365603a1b");

                radioWarning.AssertHasWarningValidation();
                radioWarning.AssertHasValidationWithMessage("A is not selected");

                // After ClickOk, both controls are expected to report fatal validation, which is
                // the warning control's state going from warning to fatal on submit.
                submitAndBackButtonPanel.ClickOk();
                radioWarning.AssertHasFatalValidation();
                radioValidate.AssertHasFatalValidation();
                radioValidate.AssertHasValidationWithMessage("Ind should be selected");

                // Selecting "Ind" clears the validation, and switching to "Eng" must bring back
                // the same message, so the rule is re-checked on each change.
                radioValidate.SelectItem("Ind");
                radioValidate.EnsureNoValidation();
                radioValidate.SelectItem("Eng");
                radioValidate.AssertHasValidationWithMessage("Ind should be selected");
            });
        }

        /// <summary>
        /// One control is expected to be disabled at load, and another's visibility follows the
        /// selection made in a third control.
        /// </summary>
        [Test]
        public void VisibilityTest() {
            
            WebTestRunner.RunTest((driver) => {
                var pageFlowId = "51de041d-4100-11eb-aa82-408d5c973c5c";
                var runPage = new RunFlowPage(driver, pageFlowId);
                runPage.WaitForPortalSpinner();
                var disabledWhenBlankRadio  = runPage.GetComponentByID<RadioButtonListCompositeControl>("79473449-d571-4881-81ad-9eec2a18210d");
                var visibleWhenRadioRadio  = runPage.GetComponentByID<RadioButtonListCompositeControl>("6f43c923-e304-4387-bb61-6cadc2185abd");
                var controlRadio = runPage.GetComponentByID<RadioButtonListCompositeControl>("5631d731-89bd-4a94-9d3a-27f3890769d5");
                var loadData = runPage.GetComponentByID<ButtonPanel>("0b35925e-34f5-4ec9-9933-fc2ae167b9e6");
                
                disabledWhenBlankRadio.EnsureControlIsDisabled();

                // Selecting "11" must leave the dependent control hidden, while "12" must make it
                // visible, and the two steps run in that order.
                controlRadio.SelectItem("11");
                visibleWhenRadioRadio.EnsureControlIsHidden();

                controlRadio.SelectItem("12");
                visibleWhenRadioRadio.EnsureControlIsVisible();
            });
        }

        /// <summary>
        /// Here a selection alone, without a button click, is followed by WaitForFormSubmit, so the
        /// test expects selecting "12" to move the flow on.
        /// </summary>
        [Test]
        public void OutcomeRuleTest() {
            
            WebTestRunner.RunTest((driver) => {
                var pageFlowId = "c1dd0cd0-4101-11eb-aa82-408d5c973c5c";
                var runPage = new RunFlowPage(driver, pageFlowId);
                 runPage.WaitForPortalSpinner();
                var optionRadio = runPage.GetComponentByID<RadioButtonListCompositeControl>("43f89ba7-ee9d-452d-aab7-8cd2c47645bc");
                var optionButtonPanel = runPage.GetComponentByID<ButtonPanel>("da87ee4a-43c6-4aef-a4b9-52045f1a5ef7");

                optionRadio.SelectItem("12");
                runPage.WaitForFormSubmit();
                // This button panel ID is the same string used for the submit panel in BasicTest,
                // and its cancel button is used to come back to the radio page.
                var selectionButtonPanel = runPage.GetComponentByID<ButtonPanel>("63a78653-ab33-4ade-9846-cc14e33b8d40");

                selectionButtonPanel.ClickCancel();
                runPage.WaitForFormSubmit();
                // After the cancel and wait, the existing variables are reassigned by looking up
                // the same IDs again rather than reusing the earlier references.
                optionRadio = runPage.GetComponentByID<RadioButtonListCompositeControl>("43f89ba7-ee9d-452d-aab7-8cd2c47645bc");
                optionButtonPanel = runPage.GetComponentByID<ButtonPanel>("da87ee4a-43c6-4aef-a4b9-52045f1a5ef7");
               
                optionRadio.SelectItem("11");

                runPage.WaitUntilSpinnerGone();
                // The test passes only when optionButtonPanel.IsLoaded is true after the spinner
                // is gone; otherwise the given message is reported.
                FrameworkUnitTestAssertion.Assert( optionButtonPanel.IsLoaded, "Outcome rule gets triggered even after providing wrong value");
            });
        }



        
         [Test]
        public void KeyTriggerTest() {
            
            WebTestRunner.RunTest((driver) => {
                var pageFlowId = "3baf91c0-4103-11eb-aa82-408d5c973c5c";
                var runPage = new RunFlowPage(driver, pageFlowId);
                 runPage.WaitForPortalSpinner();
                var trigger = runPage.GetComponentByID<TextBoxCompositeControl>("05d38367-5522-4079-915f-591b4f1393ed");
                var validate = runPage.GetComponentByID<TextBoxCompositeControl>("a4751fc9-0c97-46bc-9daf-ebc3859186d5");
                var keyDownKeyRadio = runPage.GetComponentByID<RadioButtonListCompositeControl>("6fff449d-0b13-4e2e-9a85-6f5b6683b16c");
                var keyDownKeyValueRadio = runPage.GetComponentByID<RadioButtonListCompositeControl>("22ce9ba7-b922-4a39-89be-833fdb50fb10");
                var keyWatermarkKeyValueAndChangedDataMarkRadios = runPage.GetComponentByID<ButtonCompositeControl>("d19b50d2-f9ba-41e8-957e-83a1db1eefba");
                // Focus is called before every SendKey below, so each key goes to the same radio
                // control.
                keyDownKeyRadio.Focus();
                
                // Each key from "A" to "E" is paired with a different expected result: an active
                // element, required validation, a validation message, or text reaching "Hello" in
                // one of two text boxes.
                keyDownKeyRadio.SendKey("A");
                keyDownKeyValueRadio.EnsureElementIsActive();

                keyDownKeyRadio.Focus();
                keyDownKeyRadio.SendKey("B");
                // The required validation is checked on the trigger text box, with "Flow: value"
                // passed as the expected validation text.
                trigger.AssertHasRequiredValidation("Flow: value");

                keyDownKeyRadio.Focus();
                keyDownKeyRadio.SendKey("C");
                keyDownKeyValueRadio.AssertHasValidationWithMessage("12 should be selected");

                keyDownKeyRadio.Focus();
                keyDownKeyRadio.SendKey("D");
                // AssertUntilTextMatch is used for the two text box checks, while the earlier
                // checks use one-shot Assert and Ensure calls.
                trigger.AssertUntilTextMatch("Hello");

                keyDownKeyRadio.Focus();
                keyDownKeyRadio.SendKey("E");
                validate.AssertUntilTextMatch("Hello");
            });
        }
        
    }
}
