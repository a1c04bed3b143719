using System;
using System.Linq;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support;
using OpenQA.Selenium.Support.PageObjects;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
    /// <summary>
    /// This test suite contains unit tests for SilverLoopBackButton class
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Action Controls")]
    [TestFixture]
    public class SilverLoopBackButtonTest : BaseUnitTest
    {
        #region BASIC

        /// <summary>
        /// This test case checks common methods of SilverLoopBackButton class and common property like tooltipMessage and helpMessage
        /// </summary>
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage testPage = new RunFlowPage(driver, "b9bec308-b7c4-11e7-9bfc-902b34cef3f9");

                SilverTextBox textboxRequiredForPostback = testPage.GetComponentByID<SilverTextBox>("718d5c19-dc7f-4407-8298-86466f200859");
                //checking textbox is loaded or not
                FrameworkUnitTestAssertion.Assert(textboxRequiredForPostback.IsLoaded, "Fail: TextBox is not loaded on the form");
                SilverLoopBackButton loopBackWithDefaultOutcome = testPage.GetComponentByID<SilverLoopBackButton>("709350c7-f857-41bb-932f-a630679bc077");
                //checking loopback button is loaded
                FrameworkUnitTestAssertion.Assert(loopBackWithDefaultOutcome.IsLoaded, "Fail: SilverLoopBackButton is not loaded on the form");
                // RunRuleAssumingOutcomesAreTrue is toggled
                FrameworkUnitTestAssertion.Assert(textboxRequiredForPostback.HasRequiredValidation("TextBox"),
                    "Fail: Run Rule Assuming Outcome Property is not working, expected required validation is not shown on textboxRequiredForPostback on form load.");
                // entering valid text inside textboxRequiredForPostback, so now required validation should be gone
                textboxRequiredForPostback.Text = "Britannia";
                FrameworkUnitTestAssertion.Assert(textboxRequiredForPostback.WaitUntilAllValidationsGone(),
                    "Fail: Required validation is still shown on textboxRequiredForPostback,after entering valid value in textboxRequiredForPostback.");
                // pressing enter key on focused textboxRequiredForPostback textbox
                textboxRequiredForPostback.SendKey(Keys.Enter);
                // Enter in the textbox fires the default outcome without any button being clicked.
                // Waiting for the submit keeps the checks below from running against the form as
                // it was before the refresh.
                testPage.WaitForFormSubmit();
                //here outcome is a default trigger and refresh form property is true check whether form is refreshed and required validation is shown again.  
                FrameworkUnitTestAssertion.Assert(textboxRequiredForPostback.IsLoaded,
                    "Fail: textboxRequiredForPostback is not loaded on form after pressing enter key to trigger default outcome.");
                // The required validation appears again only if the form really refreshed and
                // cleared the textbox. It is the proof that the default outcome ran with refresh
                // on.
                FrameworkUnitTestAssertion.Assert(textboxRequiredForPostback.HasRequiredValidation("TextBox"),
                    string.Format("Fail :- Default Outcome Scenario not working, form does not get refreshed after pressing enter key."));

                // setting value inside textboxRequiredForPostback, again to fire postback
                textboxRequiredForPostback.Text = "Britannia";

                #region IsVisible and Is Enabled verification

                SilverLoopBackButton loopBackWithVisibility = testPage.GetComponentByID<SilverLoopBackButton>("3762ae3b-b4f3-4a20-b098-5863b575f397");
                SilverTextBox goodValue = testPage.GetComponentByID<SilverTextBox>("4e1114d5-bc99-45da-8e81-261fc901e329");
                //Check that loop back button is not visible after page load if initially visible property is set to false
                FrameworkUnitTestAssertion.Assert(!loopBackWithVisibility.IsVisible(), "Loop back button is initially visible while 'Initially Visible' property is set to false.");
                //Text inside textbox is set to valid text and loop back button is visible. trigger loop back button
                goodValue.Text = "dalrovel";
                FrameworkUnitTestAssertion.Assert(loopBackWithVisibility.IsVisibleWithWait(), string.Format("Loop back button is not visible after entering valid value inside textbox."));
                #endregion

                FrameworkUnitTestAssertion.Assert(loopBackWithVisibility.IsSemantic(), string.Format("Fail: {0} is not semantic control.", "Silver Loop Back Button"));
                FrameworkUnitTestAssertion.Assert(loopBackWithVisibility.HelpMessage == WebTestConstants.HelpMessage,
                    "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + loopBackWithVisibility.HelpMessage + "'");
                loopBackWithVisibility.Click();
                // Clicking posts the form back, so the form has to finish submitting before the
                // button is looked up again. A reference taken before the refresh points at an
                // element that was replaced.
                testPage.WaitForFormSubmit();
                //page is refreshed after clicking on button, so getting the component again
                loopBackWithVisibility = testPage.GetComponentByID<SilverLoopBackButton>("3762ae3b-b4f3-4a20-b098-5863b575f397");
                // After the postback the button is back in its Initially Visible = false state.
                // The typed value does not carry over, so the visibility rule has nothing to make
                // it visible again.
                FrameworkUnitTestAssertion.Assert(loopBackWithVisibility.IsHiddenWithWait(), "Loop back button is visible when 'Initially Visible' property of loop back button is set to false after clicking on loop back button.");
            });
        }
 #endregion

        #region KeyTriggers

        /// <summary>
        /// This test case checks key triggers on SilverLoopBackButton like r, d, f, t.
        /// </summary>
        [Test]
        public void KeyTriggersTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage testPage = new RunFlowPage(driver, "b9bec2f2-b7c4-11e7-9bfc-902b34cef3f9");
                SilverTextBox inputTextBox = testPage.GetComponentByID<SilverTextBox>("227a9eb8-71a0-4aab-9e46-ef88976330e2");
                SilverTextBox outputTextBox = testPage.GetComponentByID<SilverTextBox>("2797f69f-324e-41e9-a4a5-4c8f52203f5e");
                FrameworkUnitTestAssertion.Assert(inputTextBox.IsLoaded, "Fail: TextBox as 'inputTextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(outputTextBox.IsLoaded, "Fail: TextBox as 'outputTextBox' is not loaded on the form");


                SilverLoopBackButton loopBackButton = testPage.GetComponentByID<SilverLoopBackButton>("d47138a4-14be-4d6f-8d62-110d6d81b8a9");
                FrameworkUnitTestAssertion.Assert(loopBackButton.IsLoaded, "Fail: SilverLoopBackButton as 'loopBackButton' is not loaded on the form");

                #region r and d key tests
                SilverButton focusingButton = testPage.GetComponentByID<SilverButton>("a8930e54-c7cd-4d99-a312-96a4d43c576f");
                loopBackButton.WaitUntil(() => loopBackButton.IsDisplayed());
                loopBackButton.SetFocus();
                //Pressing key 'r' on loopBackButton which represent RevalidateAll, to cause redrawing of control
                loopBackButton.SendKey("r");
                // After 'r' (revalidate all) the input textbox is still empty, so exactly one
                // fatal validation is expected. Typing text before this step would give zero and
                // fail the check.
                FrameworkUnitTestAssertion.Assert(loopBackButton.GetAllFatalValidations().Length == 1, "Loop back button does not have validation after triggering 'r' key.");
                //Entering value inside input text box and pressing 'd' key on loop back button  which represent Delete, to remove validations
                inputTextBox.Text = "decisions";
                loopBackButton.SetFocus();
                loopBackButton.SendKey("d");
                FrameworkUnitTestAssertion.Assert(loopBackButton.GetAllFatalValidations().Length == 0, "Loop back button still have validation after triggering 'd' key.");
                //after expecting textboxes, we check that textboxes value has not changed even after pressing key 'd'
                FrameworkUnitTestAssertion.Assert(inputTextBox.Text == outputTextBox.Text, string.Format("Textbox's value does not matched after triggering 'd' key on loop back button. Textbox1: {0} and Textbox2: {1}", inputTextBox.Text, outputTextBox.Text));
                //after checking that we click on loopbacjButton
                loopBackButton.Click();
                testPage.WaitForFormSubmit();
                // The spinner can stay up after the submit has completed, so the components are
                // looked up again only after it is gone.
                testPage.WaitUntilSpinnerGone();
                //since form is refreshed we need to assign component again
                loopBackButton = testPage.GetComponentByID<SilverLoopBackButton>("d47138a4-14be-4d6f-8d62-110d6d81b8a9");
                FrameworkUnitTestAssertion.Assert(loopBackButton.IsLoaded, "loop back button is not loaded after posting back from.");
                inputTextBox = testPage.GetComponentByID<SilverTextBox>("227a9eb8-71a0-4aab-9e46-ef88976330e2");
                //textbox value is null because ClearOnRefresh is set to true
                FrameworkUnitTestAssertion.Assert(String.IsNullOrWhiteSpace(inputTextBox.Text), "Input textbox is not emptey after posting back from.");

                #endregion

                #region f and t key tests

                loopBackButton.SetFocus();
                //Pressing key 'f' fire SelectAndFocusFirstAvailableInput event on FormDrawnEvent
                loopBackButton.SendKey("f");
                // 'f' moves focus to the first available input, which is inputTextBox. The wait
                // allows for the focus change happening after the key is handled.
                FrameworkUnitTestAssertion.Assert(inputTextBox.IsActiveWithWait(), "Input TextBox is not focused after triggering 'f' key on loop back button.");
                loopBackButton.SetFocus();
                //Pressing key 't' fire TriggerValidations event on FormDrawnEvent
                loopBackButton.SendKey("t");
                // 't' triggers validations on the refreshed, empty form. The count must be exactly
                // 2, so any change to the number of validated fields on this form has to be
                // reflected here.
                FrameworkUnitTestAssertion.Assert(loopBackButton.GetAllIssues().Length == 2, "Loop back button does not have validation after triggering 't' key.");
                #endregion

            });
        }

        #endregion

        #region VisibilityAndEnabled

        /// <summary>
        /// This test case checks visibility rule and enabled rule on SilverLoopBackButton.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage testPage = new RunFlowPage(driver, "b9bec308-b7c4-11e7-9bfc-902b34cef3f9");

                SilverLoopBackButton loopBackButtonOne = testPage.GetComponentByID<SilverLoopBackButton>("3762ae3b-b4f3-4a20-b098-5863b575f397");
                SilverLoopBackButton loopBackButtonTwo = testPage.GetComponentByID<SilverLoopBackButton>("3d87fd5b-2be4-4a37-8d68-472fadff753e");
                SilverButton focusingButton = testPage.GetComponentByID<SilverButton>("9eb3aa4d-a2bc-4cd5-970c-7b8464989b8c");
                SilverTextBox goodValueTextBoxOne = testPage.GetComponentByID<SilverTextBox>("4e1114d5-bc99-45da-8e81-261fc901e329");
                SilverTextBox goodValueTextBoxTwo = testPage.GetComponentByID<SilverTextBox>("07d00f92-d3b8-47e9-b9bf-6cbfa72c4a3b");
                SilverTextBox textboxRequiredForPostback = testPage.GetComponentByID<SilverTextBox>("718d5c19-dc7f-4407-8298-86466f200859");
                FrameworkUnitTestAssertion.Assert(textboxRequiredForPostback.IsLoaded, "Fail: Silver TextBox as 'textboxRequiredForPostback' is not loaded on the form");
                // Filling the required textbox first means its own validation does not get in the
                // way of the visibility and enabled checks below.
                textboxRequiredForPostback.Text = "Britannia";

                #region Verify IsVisible and IsEnable Default Set to false
                //Check that loop back button is not visible after page load if initially visible property is set to false
                FrameworkUnitTestAssertion.Assert(loopBackButtonOne.IsHiddenWithWait(), "'Loop Back Button1' is visible when InitiallyVisible is set to false.");
                // Both buttons start hidden and disabled because Initially Visible and Initially
                // Enabled are false in the execution metadata. The With-Wait forms allow for the
                // rules being evaluated after load.
                FrameworkUnitTestAssertion.Assert(loopBackButtonOne.IsDisabledWithWait(), "Loop Back Button1' is enabled when InitiallyEnabled is set to false.");
                FrameworkUnitTestAssertion.Assert(loopBackButtonTwo.IsHiddenWithWait(), "'Loop Back Button2' is visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(loopBackButtonTwo.IsDisabledWithWait(), "'Loop Back Button2' is enabled when InitiallyEnabled is set to false.");
                #endregion

                #region Verify IsVisible and IsEnable Set to true when entering valid text

                /*Each loop back button has IsInitiallyVisible and IsInitiallyEnable property in Execution metadata, setting it to false. IsVisible and IsEnabled
                 * rule set on each loop back button is dependent on GoodValue textbox.
                 */
                goodValueTextBoxOne.Text = "dalrovel";
                // Each button's visibility and enabled rules depend only on its own good-value
                // textbox. Each textbox gets its expected value ("dalrovel" or "decisions") so
                // that both rules pass.
                goodValueTextBoxTwo.Text = "decisions";
                FrameworkUnitTestAssertion.Assert(loopBackButtonOne.IsVisibleWithWait(), "'Loop Back Button1' is not visible after entering valid value inside 'Textbox1'.");
                FrameworkUnitTestAssertion.Assert(loopBackButtonOne.IsEnabledWithWait(), "'Loop Back Button1' is not enabled after entering valid value inside 'Textbox1'.");
                FrameworkUnitTestAssertion.Assert(loopBackButtonTwo.IsVisibleWithWait(), "'Loop Back Button2' is not visible after entering valid value inside 'Textbox2'.");
                FrameworkUnitTestAssertion.Assert(loopBackButtonTwo.IsEnabledWithWait(), "'Loop Back Button2' is not enabled after entering valid value inside 'Textbox2'.");
                #endregion

                #region verify IsVisible and IsEnabled set to false when entering invalid value

                // Any value other than the expected one makes the rules fail again. This shows
                // that the rules keep being re-evaluated and were not applied just once.
                goodValueTextBoxOne.Text = "abc";
                goodValueTextBoxTwo.Text = "xyz";
                FrameworkUnitTestAssertion.Assert(loopBackButtonOne.IsHiddenWithWait(), "'Loop Back Button1' is visible when invalid value entered inside textebox1.");
                FrameworkUnitTestAssertion.Assert(loopBackButtonOne.IsDisabledWithWait(), "Loop Back Button1' is enabled when invalid value entered inside textebox1.");
                FrameworkUnitTestAssertion.Assert(loopBackButtonTwo.IsHiddenWithWait(), "'Loop Back Button2' is visible when invalid value entered inside textebox2.");
                FrameworkUnitTestAssertion.Assert(loopBackButtonTwo.IsDisabledWithWait(), "'Loop Back Button2' is enabled when invalid value entered inside textebox2.");

                #endregion

                #region verification of mapping from flow to execution metadata to loopbackbutton

                // This button moves the flow to a second form. The loop back button there gets
                // Initially Visible and Enabled from flow data mapped on the first form.
                focusingButton.Click();
                testPage.WaitForFormSubmit();
                SilverLoopBackButton loopBackButtonOnMPSTest = testPage.GetComponentByID<SilverLoopBackButton>("58ec472d-38b5-44f3-8b5e-c4640a30edfc");
                //Flow data has boolean field which gets mapped in execution metadata for InitiallyVisible and InitiallyEnabled
                FrameworkUnitTestAssertion.Assert(loopBackButtonOnMPSTest.IsVisibleWithWait(), "'Loop Back Button On Second Form' is not visible when Initially Visible from flow data value is mapped as true from previous form.");
                FrameworkUnitTestAssertion.Assert(loopBackButtonOnMPSTest.IsEnabledWithWait(), "'Loop Back Button On Second Form' is not enabled when Initially Enabled from flow data value is mapped as true from previous form.");
                #endregion
            });
        }

        #endregion

        #region valdation and validation tooltip

        /// <summary>
        /// This test case checks that if a control value fails validation, loop back button surface a validation tooltip.
        /// </summary>
        [Test]
        public void ValidationRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage testPage = new RunFlowPage(driver, "b9bec2f2-b7c4-11e7-9bfc-902b34cef3f9");
                SilverLoopBackButton loopBackButton = testPage.GetComponentByID<SilverLoopBackButton>("d47138a4-14be-4d6f-8d62-110d6d81b8a9");
                FrameworkUnitTestAssertion.Assert(loopBackButton.IsLoaded, "Fail: SilverLoopBackButton as 'loopBackButton' is not loaded on the form");
                SilverTextBox inputTextBox = testPage.GetComponentByID<SilverTextBox>("227a9eb8-71a0-4aab-9e46-ef88976330e2");
                SilverTextBox outputTextBox = testPage.GetComponentByID<SilverTextBox>("2797f69f-324e-41e9-a4a5-4c8f52203f5e");
                FrameworkUnitTestAssertion.Assert(inputTextBox.IsLoaded, "Fail: TextBox as 'inputTextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(outputTextBox.IsLoaded, "Fail: TextBox as 'outputTextBox' is not loaded on the form");
                SilverButton focusingButton = testPage.GetComponentByID<SilverButton>("a8930e54-c7cd-4d99-a312-96a4d43c576f");

                #region Loop Back button customization (BackgroundColor)
                loopBackButton.WaitUntil(() => loopBackButton.IsDisplayed());
                // The yellow override is checked before the validations, after them and once they
                // are gone. Showing or clearing a validation must not replace the custom
                // background.
                loopBackButton.AssertButtonStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Override BackGround Color Property on loopBackButton.");

                #endregion

                #region Validations and Validation tooltip check on Loop back button

                //Clicking on LoopBack button without setting valid and appropriate values on textboxes
                loopBackButton.Click();
                //Getting list of issues shown on LoopBack button
                string[] allIssues = loopBackButton.GetAllIssues();
                //Expecting 3 issues; 2 = Caption may not be empty and Please enter valid text in output text box. 1 = Please enter valid text in input text box.
                FrameworkUnitTestAssertion.Assert(allIssues.Length == 3,
                    string.Format("Validation tooltip on loop back button before entering any value in textbox's: Expected - 3, Getting - {0}", allIssues.Length));
                FrameworkUnitTestAssertion.Assert(allIssues.Contains("Please enter valid text in output text box."), "Fatal validation tooltip is not present on loop back button.");
                FrameworkUnitTestAssertion.Assert(allIssues.Contains("Please enter valid text in input text box."), "Warning validation tooltip is not present on loop back button.");
                loopBackButton.AssertButtonStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Override BackGround Color Property after validation shown on loopBackButton.");

                // above validation shown is equall to, sum of two textbox validations shown below
                //After giving valid text inside inputTextBox and invalid text inside outputTextBox
                inputTextBox.Text = "decisions";
                // The input textbox is valid and the output textbox invalid, so only the output's
                // fatal message should remain.
                outputTextBox.Text = "abc";
                allIssues = loopBackButton.GetAllIssues();

                //Expecting 1 issue; As it print fatal validation occurs before warning validation, once given valid value in warning textbox, it only shows fatal validation.
                FrameworkUnitTestAssertion.Assert(allIssues.Length == 1,
                    string.Format("Number of validation tooltip on loop back button after entering valid text in input textbox and invalid text in output textbox: Expected - 1, Getting - {0}", allIssues.Length));
                //Also checking that it shown fatal validation when invalid value entered inside appropriate textbox, and shown no warning validation.
                FrameworkUnitTestAssertion.Assert(allIssues.Contains("Please enter valid text in output text box."), "Fatal validation tooltip is not present on loop back button after entering invalid text inside output textbox.");
                // The input's warning must be gone now that the input is valid. This rules out
                // messages left over from the earlier click.
                FrameworkUnitTestAssertion.Assert(!allIssues.Contains("Please enter valid text in input text box."), "Warning validation tooltip is still present on loop back button after entering valid text inside input textbox.");

                //After giving invalid text inside inputTextBox and valid text inside OutputTextbox
                outputTextBox.Text = "decisions";
                // The order is reversed: output valid, input invalid. Now only the input's warning
                // should remain, with no fatal message.
                inputTextBox.Text = "abc";
                allIssues = loopBackButton.GetAllIssues();
                //Expecting 1 issue.
                FrameworkUnitTestAssertion.Assert(allIssues.Length == 1,
                    string.Format("Number of validation tooltips after entering valid text in output textbox: Expected - 1, Getting - {0}", allIssues.Length));
                //Also checking that it shown warning validation when invalid value entered inside appropriate textbox, and shown no fatal validation.
                FrameworkUnitTestAssertion.Assert(allIssues.Contains("Please enter valid text in input text box."), "Warning validation tooltip is not present on loop back button after entering invalid text inside input textbox.");
                FrameworkUnitTestAssertion.Assert(!allIssues.Contains("Please enter valid text in output text box."), "Fatal validation tooltip is still present on loop back button after entering valid text inside output textbox.");

                //after entering valid text inside both textbox
                inputTextBox.Text = "decisions";
                // Both textboxes are now valid. The wait allows for the tooltip being removed
                // after the last change.
                FrameworkUnitTestAssertion.Assert(loopBackButton.WaitUntilAllValidationsGone(),
                    "Validation is shown on loopBackButton, even when all textbox has correct value. ");
                loopBackButton.AssertButtonStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Override BackGround Color Property after validation gone from loopBackButton.");
                #endregion

                #region FatalValidation and WarningValidation check on Loop back button
                //We cannot call validation rule, error message and warning message like that on loop back button, because loop back button is not self drawning.
                //We can first set default validation to textbox then map it to another loop back button
                focusingButton.Click();
                testPage.WaitForFormSubmit();
                SilverLoopBackButton loopBackFatalValidationButton = testPage.GetComponentByID<SilverLoopBackButton>("22e0e7d5-7f9c-484d-a315-58888e6666fc");
                SilverLoopBackButton loopBackWarningVaidationButton = testPage.GetComponentByID<SilverLoopBackButton>("5a7d4b84-1566-43a8-91aa-f69fbdd5566a");
                FrameworkUnitTestAssertion.Assert(loopBackFatalValidationButton.IsLoaded, "Fail: SilverLoopBackButton as 'loopBackWithFatalValidation' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(loopBackWarningVaidationButton.IsLoaded, "Fail: SilverLoopBackButton as 'loopBackWithWarningValidation' is not loaded on the form");

                SilverTextBox textbox1 = testPage.GetComponentByID<SilverTextBox>("f24a9a53-c424-40b2-bff1-9bdfc87331fc");
                SilverTextBox textbox2 = testPage.GetComponentByID<SilverTextBox>("0a46c0a3-5ba6-4f98-ad33-de458e54a71b");
                FrameworkUnitTestAssertion.Assert(textbox1.IsLoaded, "Fail: TextBox as 'textbox1' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(textbox2.IsLoaded, "Fail: TextBox as 'textbox2' is not loaded on the form");

                textbox1.Text = "abc";
                // "abc" is invalid for textbox1, and the button mapped to it should report exactly
                // one fatal validation.
                string[] getAllFatalValidation = loopBackFatalValidationButton.GetAllFatalValidations();
                FrameworkUnitTestAssertion.Assert(getAllFatalValidation.Length == 1, "No fatal validation present on 'LoopBackWithFatalValidation' after entring invalid value inside textbox 1.");
                // after fatal validation, warning validation is not shown as, fatal validation comes first then warning validation
                // so first fatal validation is to be corected.
                //Now change focus to textbox2 which is empty, because this case we have to check warning validation
                textbox2.SetFocus();
                textbox2.Text = "abc";
                var getAllWarningValidation = loopBackWarningVaidationButton.GetAllWarningValidations();
                FrameworkUnitTestAssertion.Assert(getAllWarningValidation.Length == 1, "No warning validation present on 'LoopBackWithWarningValidation' after entring invalid value inside textbox 2.");

                //Now give appropriate Text to textbox 1 and textbox2
                textbox1.Text = "decisions";
                textbox2.Text = "dalrovel";
                //no fatal validation
                getAllFatalValidation = loopBackFatalValidationButton.GetAllFatalValidations();
                // With valid values in both textboxes, the fatal and the warning validation must
                // each drop to zero.
                FrameworkUnitTestAssertion.Assert(getAllFatalValidation.Length == 0, "Fatal validation present on 'LoopBackWithFatalValidation' after entring valid value inside textbox 1.");
                //no warning validation
                getAllWarningValidation = loopBackWarningVaidationButton.GetAllWarningValidations();
                FrameworkUnitTestAssertion.Assert(getAllWarningValidation.Length == 0, "Warning validation present on 'LoopBackWithWarningValidation' after entring valid value inside textbox 2.");
                #endregion
            });
        }
        #endregion

        #region DisplayAttribute

        /// <summary>
        /// This test case checks loop Back Button Customizations properties like font-family, font-size, font-color, font-weight, text-decoration,
        /// font-style, background-color, text with special characters, and css class styles like text-transform and border.
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage testPage = new RunFlowPage(driver, "b9bec322-b7c4-11e7-9bfc-902b34cef3f9");

                SilverLoopBackButton customStyleLoopBackButton = testPage.GetComponentByID<SilverLoopBackButton>("f416c872-f7d4-485d-b113-081d6ab458f9");
                FrameworkUnitTestAssertion.Assert(customStyleLoopBackButton.IsLoaded, "Fail: SilverLoopBackButton as 'customStyleLoopBackButton' is not loaded on the form");

                FrameworkUnitTestAssertion.Assert(customStyleLoopBackButton.HasFontFamily("Verdana"),
                    "Custom Style Loop Back Button : font-family is not properly applied.");
                // Computed CSS values are compared, so colors are given in rgba form and weights
                // as numbers. For example, bold is checked as "700".
                customStyleLoopBackButton.AssertButtonStyle("font-Size", "20px", "Custom Style Loop Back Button font-size");
                customStyleLoopBackButton.AssertButtonStyle("color", "rgba(65, 105, 225, 1)", "Custom Style Loop Back Button font-color");
                customStyleLoopBackButton.AssertButtonStyle("font-weight", "700", "Custom Style Loop Back Button font-weight");
                customStyleLoopBackButton.AssertButtonStyle("text-decoration", "underline", "Custom Style Loop Back Button text-decoration");
                customStyleLoopBackButton.AssertButtonStyle("font-style", "italic", "Custom Style Loop Back Button font-style");
                customStyleLoopBackButton.AssertButtonStyle("background-color", "rgba(255, 140, 0, 1)", "Custom Style Loop Back Button background-color");
                // verifying given text with special character is being displayed on loop back button
                customStyleLoopBackButton.AssertUntilTextMatch("Custom Style \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.", "Fail: Given text with special character is not displayed on loop back button.");
                //clicking on silver loop back button
                customStyleLoopBackButton.Click();
                // Clicking posts back to the next form. The buttons used below are looked up only
                // after the submit has finished.
                testPage.WaitForFormSubmit();
                //Assigning component again, as form is refrshed, we need to use loopBackUsingFormFont again.
                SilverLoopBackButton loopBackUsingFormFont = testPage.GetComponentByID<SilverLoopBackButton>("d61ded15-22c2-41e3-8729-0bbd3eebd7b1");
                FrameworkUnitTestAssertion.Assert(loopBackUsingFormFont.IsLoaded, "Fail: SilverLoopBackButton as 'usingFormFontLoopBackButton' is not loaded on the form");

                // This button takes its font from the form settings, not from its own style. Times
                // New Roman, 14px and the colors below come from the form.
                FrameworkUnitTestAssertion.Assert(loopBackUsingFormFont.HasFontFamily("times new roman"),
                   "Custom Style Using Form Font On Loop Back Button : Inavlid font-family is applied");
                loopBackUsingFormFont.AssertButtonStyle("font-Size", "14px", "Custom Style Using Form Font On Loop Back Button font-size");
                loopBackUsingFormFont.AssertButtonStyle("color", "rgba(48, 117, 255, 1)", "Custom Style Using Form Font On Loop Back Button font-color");
                loopBackUsingFormFont.AssertButtonStyle("background-color", "rgba(209, 237, 255, 1)", "Custom Style Using Form Font On Loop Back Button background-color");
                loopBackUsingFormFont.AssertButtonStyle("font-weight", "700", "Custom Style Using Form Font On Loop Back Button font-weight");
                loopBackUsingFormFont.AssertButtonStyle("text-decoration", "underline", "Custom Style Using Form Font On Loop Back Button text-decoration");
                loopBackUsingFormFont.AssertButtonStyle("font-style", "italic", "Custom Style Using Form Font On Loop Back Button font-style");

                SilverLoopBackButton loopBackUsingCssClass = testPage.GetComponentByID<SilverLoopBackButton>("ad54eef8-c8b2-4be8-9d36-a3a150caeac5");
                FrameworkUnitTestAssertion.Assert(loopBackUsingCssClass.IsLoaded, "Fail: SilverLoopBackButton as 'usingCssClassLoopBackButton' is not loaded on the form");
                loopBackUsingCssClass.AssertButtonStyle("font-Size", "18px", "Custom style using css class Loop Back button font-size");
                loopBackUsingCssClass.AssertButtonStyle("font-weight", "700", "Custom style using css class Loop Back button font-weight");
                loopBackUsingCssClass.AssertButtonStyle("text-transform", "uppercase", "Custom style using css class Loop Back button text-transform");
                loopBackUsingCssClass.AssertButtonStyle("color", "rgba(255, 255, 255, 1)", "Custom style using css class Loop Back button font-color");
                loopBackUsingCssClass.AssertButtonStyle("background-color", "rgba(42, 164, 235, 1)", "Custom style using css class Loop Back button background-color");
                // Only the top border is checked. Computed styles do not reliably give back the
                // shorthand, so the top side stands for the CSS class border.
                loopBackUsingCssClass.AssertButtonStyle("border-top-width", "1px", "Custom style using css class Loop Back button border-width");
                loopBackUsingCssClass.AssertButtonStyle("border-top-style", "solid", "Custom style using css class Loop Back button border-style");
                loopBackUsingCssClass.AssertButtonStyle("border-top-color", "rgba(42, 164, 235, 1)", "Custom style using css class Loop Back button border-color");
            });
        }
        #endregion

        #region Tabbing

        /// <summary>
        /// This test case checks tabbing between native control and silver loop back button control.
        /// </summary>
        [Test]
        public void TabbingTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage testPage = new RunFlowPage(driver, "b9bec322-b7c4-11e7-9bfc-902b34cef3f9");

                SilverLoopBackButton loopBackOne = testPage.GetComponentByID<SilverLoopBackButton>("f416c872-f7d4-485d-b113-081d6ab458f9");
                SilverLoopBackButton loopBackTwo = testPage.GetComponentByID<SilverLoopBackButton>("d61ded15-22c2-41e3-8729-0bbd3eebd7b1");
                SilverLoopBackButton loopBackCssClass = testPage.GetComponentByID<SilverLoopBackButton>("ad54eef8-c8b2-4be8-9d36-a3a150caeac5");
                SilverButton buttonTwo = testPage.GetComponentByID<SilverButton>("4158dd74-5c93-4741-92f3-ab9f14892706");
                //setting focus on custom style loop back button
                loopBackOne.WaitUntil(() => loopBackOne.IsDisplayed());
                loopBackOne.SetFocus();
                // Focus is checked right after it is set, because the focus border checks below
                // only hold while the button is active.
                FrameworkUnitTestAssertion.Assert(loopBackOne.IsActive(), "'Custom Style Loop Back Button' is not focused after setting focus on it.");
                //Focus state verification for loopBackOne
                loopBackOne.AssertButtonStyle("border-top-color", "rgba(255, 172, 76, 1)", "'Custom Style Loop Back Button' border-color after setting focus on it.");
                loopBackOne.AssertButtonStyle("border-top-style", "solid", "'Custom Style Loop Back Button' border-style after setting focus on it.");
                loopBackOne.AssertButtonStyle("border-top-width", "1px", "'Custom Style Loop Back Button' border-width after setting focus on it.");

                // Pressing tab key on focused loopBackOne
                loopBackOne.SendKey(Keys.Tab);
                // Tab order runs loopBackOne, then buttonTwo, then loopBackTwo. Putting a control
                // between them on the form breaks this chain.
                FrameworkUnitTestAssertion.Assert(buttonTwo.IsActiveWithWait(), "Button is not focus after taabing out from 'Custom Style Loop Back Button.'");
                buttonTwo.SendKey(Keys.Tab);
                FrameworkUnitTestAssertion.Assert(loopBackTwo.IsActive(), "'Custom Style Using Form Font Loop Back Button' is not focus after taabing out from button.");
                //Focus state verification for silverloopBack button
                loopBackTwo.AssertButtonStyle("border-top-color", "rgba(255, 172, 76, 1)", "'Custom Style Using Form Font Loop Back Button' border-color after setting focus on it.");
                loopBackTwo.AssertButtonStyle("border-top-style", "solid", "'Custom Style Using Form Font Loop Back Button' border-style after setting focus on it.");
                loopBackTwo.AssertButtonStyle("border-top-width", "1px", "'Custom Style Using Form Font Loop Back Button' border-width after setting focus on it.");
            });
        }
        #endregion

        #region Translation

        /// <summary>
        /// This test case checks translation on SilverLoopBackButton. 
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The page is opened as the translation account, so captions show in that
                // account's language. Without this login no text would be translated.
                RunFlowPage testPage = new RunFlowPage(driver, "b9bec322-b7c4-11e7-9bfc-902b34cef3f9", "TRANSLATION ACCOUNT", "decisions");

                SilverLoopBackButton loopBackTranslated = testPage.GetComponentByID<SilverLoopBackButton>("4ba95ed2-b960-4836-b342-aa1d87d99894");
                SilverLoopBackButton loopBackNonTranslated = testPage.GetComponentByID<SilverLoopBackButton>("8dfe6bae-e128-45af-a5d1-ea5d66bab155");
                FrameworkUnitTestAssertion.Assert(loopBackTranslated.IsLoaded, "Fail: SilverLoopBackButton as 'buttonTranslated' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(loopBackNonTranslated.IsLoaded, "Fail: SilverLoopBackButton as 'buttonNonTranslated' is not loaded on the form");

                // One button has a translation entry and must show the translated caption. The
                // other has none and must keep "Button".
                loopBackTranslated.AssertUntilTextMatch("knopka", "Fail: Control 'SilverButton' is expected to have translated text");
                loopBackNonTranslated.AssertUntilTextMatch("Button", "Fail: Control 'SilverButton' is not expected to have translated text");
            });
        }
        #endregion
    }
}
