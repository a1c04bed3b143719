/*
 * Runs browser tests against sub data flow image controls on flow forms. Each test starts a flow
 * by id inside WebTestRunner.RunTest, which hands the test body a RemoteWebDriver. A RunFlowPage
 * built on that driver resolves page models for controls by their ids, and the tests click, type,
 * send keys and move focus, then assert on visibility, enabled state, focus, images, validation
 * messages and mapped values. Actions that open, submit or close a form are followed by
 * WaitForFormSubmit before the next lookup or assertion. Controls on a newly shown form are looked
 * up after that wait, while main-form controls fetched earlier are reused once the test is back on
 * that form.
 */
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
    /// <summary>
    /// Files the fixture under the category and subcategory strings passed to
    /// FrameworkUnitTestCategory, so category-based runs can select these tests together.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Action Controls")]
    [TestFixture]
    public class SilverSubDataFlowImageTest : BaseUnitTest
    {
        #region Test Cases

        /// <summary>
        /// Checks the image's semantic alt text, its loaded image and help message. It then opens
        /// the sub form, submits a radio selection back to the main form and checks where focus
        /// lands after sub dialogs opened from either image are cancelled. It also checks that
        /// tabbing from the first image reaches the second.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // The body runs as a delegate so the runner controls the driver it receives. Every
            // lookup below goes through RunFlowPage instances built on that driver.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // The id string selects which flow's form is loaded. The component ids below must
                // exist on that flow, or on the sub form it opens, for the lookups to resolve.
                RunFlowPage runPageFormElements = new RunFlowPage(driver, "908f214a-ba51-11e7-9bfc-902b34cef3f9");
                #region Initialization

                // The text box stays on the main form and is reused after the sub form closes. It
                // is where the radio selection made on the sub form must show up.
                SilverTextBox textBox = runPageFormElements.GetComponentByID<SilverTextBox>("85b778b5-28bf-4fe6-964f-1130fdf1055a");
                // Both images are fetched up front. They are used again after every sub dialog
                // closes, because each return lands back on this same main form.
                SilverSubDataFlowImage subDataFlowImage = runPageFormElements.GetComponentByID<SilverSubDataFlowImage>("d234789b-8da0-4622-a7d4-2b4d0fd491d3");
                SilverSubDataFlowImage subDataFlowImageWithSecondFlow = runPageFormElements.GetComponentByID<SilverSubDataFlowImage>("47a63503-8e71-40d5-9a0b-08db6687714d");
                #endregion
                // Waits for the image to become visible before anything else. The checks that
                // follow read attributes and styles that need the control to be rendered.
                FrameworkUnitTestAssertion.Assert(subDataFlowImage.IsVisibleWithWait(), "'Sub Data Flow Image' is not visible on 'Basic Main Form'.");
                // Asserts that the control is exposed semantically with the given alternative
                // text, not only as a bare image.
                subDataFlowImage.AssertControlAsSemantic("Custom Alt Text");

                //check triggers set in form
                string imageId = "data:image/jpg;base64,/9j/4QAYRXhpZgAASUkqAAgAAAAAAAAAAAAAAP";//actual id is long, only check with small part
                // Only a leading slice of the data URI is passed, as the comment above says. With
                // the second argument false, the match works on that partial string. The same
                // false flag is used below for the file and absolute-URL sources, while relative
                // handler paths pass true.
                FrameworkUnitTestAssertion.Assert(subDataFlowImage.HasImage(imageId, false), "Decisions image not loaded on 'Sub Data Flow Image' on 'Basic Main Form'.");
                // Compares the rendered help text with the shared WebTestConstants value. The
                // failure message includes both strings so a mismatch can be read directly from
                // the test output.
                FrameworkUnitTestAssertion.Assert(subDataFlowImage.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + subDataFlowImage.HelpMessage + "'");

                //get the sub data form
                subDataFlowImage.Click();
                // The click swaps in the sub form. Looking up its controls before this wait
                // returns could hit the main form instead.
                runPageFormElements.WaitForFormSubmit();

                #region Get Sub Data Form Elements

                // These three ids belong to the sub form, so the lookups are valid only after the
                // wait above. RunAtStartupTest looks up the same radio list and submit button ids.
                SilverRadioButtonList radioList = runPageFormElements.GetComponentByID<SilverRadioButtonList>("a8764215-a92f-4ade-a10e-06e7bc3668a2");
                SilverButton submitButton = runPageFormElements.GetComponentByID<SilverButton>("e4742105-bbd3-43fd-b7bf-be5d3c9f2140");
                SilverButton cancelButton = runPageFormElements.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");

                // Confirms both sub-form buttons are present before relying on them. The cancel
                // button is used again several times after the form is reopened.
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: SilverButton as 'submit' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(cancelButton.IsLoaded, "Fail: SilverButton as 'cancel' is not loaded on the form");
                #endregion

                //check ui components of sub data form
                FrameworkUnitTestAssertion.Assert(radioList.IsVisibleWithWait(), "'Account Id Radio Button List' is not visible on 'Basic Sub Data Form'.");
                // The same literal is later compared with the main-form text box, so the selected
                // item's text is what the flow maps back.
                string selection = "ADMINISTRATOR ACCOUNT";
                // Assigning SelectedItem picks the radio option whose text matches the string. The
                // test expects exactly this text back on the main form.
                radioList.SelectedItem = selection;

                //Click on Submit button
                submitButton.Click();
                // Submitting the sub form returns to the main form. The text box check must come
                // after this wait.
                runPageFormElements.WaitForFormSubmit();
                // Polls for up to two seconds until the text box shows the selection, since the
                // mapped value can arrive after the form is back.
                textBox.AssertUntilTextMatch(selection, "Textbox on basic form: account id does not matched with selected account id", System.TimeSpan.FromSeconds(2));

                // Moves focus onto the text box, away from the images. A later focus check on the
                // image then shows focus going back to it, not leftover focus from before.
                textBox.SetFocus();
                // IsActiveWithWait waits for the text box to become the focused element instead of
                // reading focus once.
                FrameworkUnitTestAssertion.Assert(textBox.IsActiveWithWait(), "Fail: Textbox is not focused, after setting focus on textbox.");

                //set second sub dialog data flow and check with wait till field become focused sub dialog image after closing sub data flow.property gives us option to set focus on prevois control. open sub dialog by clicking on 1st subdataflowimage
                subDataFlowImage.Click();
                // Reopens the sub dialog from the first image. The cancel button is looked up
                // again on the newly shown sub form rather than reusing the object fetched before
                // it closed.
                runPageFormElements.WaitForFormSubmit();
                cancelButton = runPageFormElements.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");
                FrameworkUnitTestAssertion.Assert(cancelButton.IsLoaded, "Fail: SilverButton as 'cancel' is not loaded on the form");
                cancelButton.Click();
                // Cancelling closes the sub form without submitting a selection. The wait brings
                // the main form back before focus is checked.
                runPageFormElements.WaitForFormSubmit();

                // After cancelling, focus is expected on the first image, which opened the dialog.
                // The text box focused earlier must no longer hold it.
                FrameworkUnitTestAssertion.Assert(subDataFlowImage.IsActiveWithWait(), "Fail: first subDataFlowImage is not focused, after closing Sub Dialog Data Flow which is opened by clicking on subDataFlowImage, even when 'Set Focus on Previous Control' property is set as False for first sub dialog image. ");

                //open sub dilog image by clicking on 2nd subdataflowimage
                subDataFlowImageWithSecondFlow.Click();
                // Opens the sub dialog from the second image. The same cancel button id is used,
                // so both images lead to a sub form with that button.
                runPageFormElements.WaitForFormSubmit();
                cancelButton = runPageFormElements.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");
                FrameworkUnitTestAssertion.Assert(cancelButton.IsLoaded, "Fail: SilverButton as 'cancel' is not loaded on the form");
                cancelButton.Click();
                runPageFormElements.WaitForFormSubmit();

                // Even though the second image opened this dialog, the expected focused control
                // after cancelling is still the first image.
                FrameworkUnitTestAssertion.Assert(subDataFlowImage.IsActiveWithWait(), "Fail: first subDataFlowImage is not focused, after closing Sub Dialog Data Flow which is opened by clicking on SecondsubDataFlowImage, even when 'Set Focus on Previous Control' property is set as True  for second sub dialog image. ");

                //set focus on 2nd sub dilog image by pressing tab since 'Tab Out Of Sequence Order' for second sub dialog image is set ot true
                subDataFlowImage.Tabout();
                // The explicit five-second wait is longer than the default wait used by the other
                // focus checks.
                FrameworkUnitTestAssertion.Assert(subDataFlowImageWithSecondFlow.IsActiveWithWait(System.TimeSpan.FromSeconds(5)), "Fail: secondsubDataFlowImage is not focused, after setting focus on it using tab from first subDataFlowImage");

                //open sub dilog image by clicking on 2nd subdataflowimage which is now on focus
                subDataFlowImageWithSecondFlow.Click();
                // Clicking the focused second image opens the sub form again. The wait must finish
                // before the cancel button is looked up.
                runPageFormElements.WaitForFormSubmit();

                //set second sub dialog data flow and check with wait till field become focused sub dialog image after closing sub data flow. property gives us option to set focus on prevois control.. open sub dialog by clicking on 1st subdataflowimage 
                cancelButton = runPageFormElements.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");
                // The same reload-then-check pattern as above keeps the cancel action pointed at
                // the sub form that is actually showing.
                FrameworkUnitTestAssertion.Assert(cancelButton.IsLoaded, "Fail: SilverButton as 'cancel' is not loaded on the form");
                cancelButton.Click();
                runPageFormElements.WaitForFormSubmit();

                // The final expectation matches the earlier one: after closing a dialog opened
                // from the second image, focus ends on the first image.
                FrameworkUnitTestAssertion.Assert(subDataFlowImage.IsActiveWithWait(), "Fail:first subDataFlowImage is not focused, after closing Sub Dialog Data Flow which is opened by clicking on SecondsubDataFlowImage, even when 'Set Focus on Previous Control' property is set as True  for second sub dialog image. ");
            });
        }

        /// <summary>
        /// Drives the image's key triggers. Per the comments below, 'r' raises a fatal validation
        /// on the output box, 'd' clears it and maps input to output, 'f' moves focus to the input
        /// box, and 't' moves the flow to a second form where another image must load.
        /// </summary>
        [Test]
        public void KeyTriggersTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // ValidationRuleTest starts the same flow id and looks up the same component ids,
                // so both tests depend on one shared form layout.
                RunFlowPage runPageFormElements = new RunFlowPage(driver, "9686390b-ba51-11e7-9bfc-902b34cef3f9");
                #region Initialization
                SilverTextBox inputTextBox = runPageFormElements.GetComponentByID<SilverTextBox>("227a9eb8-71a0-4aab-9e46-ef88976330e2");
                SilverTextBox outputTextBox = runPageFormElements.GetComponentByID<SilverTextBox>("2797f69f-324e-41e9-a4a5-4c8f52203f5e");

                // Both text boxes must be loaded before any keys are sent, since every later
                // assertion reads their state.
                FrameworkUnitTestAssertion.Assert(inputTextBox.IsLoaded, "Fail: TextBox as 'inputTextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(outputTextBox.IsLoaded, "Fail: TextBoxas 'outputTextBox' is not loaded on the form");

                SilverSubDataFlowImage subDataFlowImage = runPageFormElements.GetComponentByID<SilverSubDataFlowImage>("22208fca-ed96-4c24-b047-151899734f46");
                FrameworkUnitTestAssertion.Assert(subDataFlowImage.IsLoaded, "Fail: SilverSubDataFlowImage button as 'subDialogImage' is not loaded on the form");

                SilverButton actionButton = runPageFormElements.GetComponentByID<SilverButton>("a8930e54-c7cd-4d99-a312-96a4d43c576f");

                #endregion

                // Visibility is awaited before SetFocus, because keys are delivered to the focused
                // image.
                FrameworkUnitTestAssertion.Assert(subDataFlowImage.IsVisibleWithWait(), "'Sub Dialog Image' is not visible on 'Key Triggers And Validation Form 1'.");
                subDataFlowImage.SetFocus();

                //check 'r' key value map as true by getting fatal validation on output textbox since 'r' key value map on output textbox is false
                subDataFlowImage.SendKey("r");
                // Requires exactly one fatal validation. Zero or two would both fail, so 'r' must
                // add a single validation and nothing else.
                FrameworkUnitTestAssertion.Assert(outputTextBox.GetAllFatalValidations().Length == 1, "Output textbox does not have validation after triggering 'r' key on 'Sub Dialog Image'.");

                //check 'd' key value map as true by removing all fatal validation from output textbox and checking output textbox value from output data mapping 
                inputTextBox.Text = "decisions";
                subDataFlowImage.SetFocus();
                subDataFlowImage.SendKey("d");
                // After 'd', the output box must have no fatal validations. This is the opposite
                // of the single one required after 'r'.
                FrameworkUnitTestAssertion.Assert(outputTextBox.GetAllFatalValidations().Length == 0, "Output textbox still have validation after triggering 'd' key on 'Sub Dialog Image'.");
                // The output box must now hold the same text as the input box, here the string
                // just typed. This shows the trigger's output mapping copied the value across.
                FrameworkUnitTestAssertion.Assert(inputTextBox.Text == outputTextBox.Text, "Textbox's value does not matched after triggering 'd' key on sub dialog image. Textbox1: " + inputTextBox.Text + " and Textbox2: " + outputTextBox.Text);

                //check 'f' key value by setting focus to input textbox
                subDataFlowImage.SendKey("f");
                // Uses IsActive without a wait, so focus must already have moved when this line
                // runs.
                FrameworkUnitTestAssertion.Assert(inputTextBox.IsActive(), "Input TextBox is not focused after triggering 'f' key on sub dialog image.");

                //check 't' key value by clicking action button from sub sialog form
                subDataFlowImage.SetFocus();
                subDataFlowImage.SendKey("t");

                // The 't' trigger leaves the current form, so the wait must finish before the
                // second form's image is looked up.
                runPageFormElements.WaitForFormSubmit();

                //data should be pass to the next page and open it on Imag button click
                SilverSubDataFlowImage subDataFlowImage2 = runPageFormElements.GetComponentByID<SilverSubDataFlowImage>("67c2b5f7-fc15-47d8-beab-e6574541cf15");
                // The same component id is looked up as a fatal-validation image in
                // ValidationRuleTest, so that form is shared between the tests.
                FrameworkUnitTestAssertion.Assert(subDataFlowImage2.IsVisibleWithWait(), "'Sub Dialog Image On Second Form' is not visible.");
                // The image must match the given relative handler path, with the second argument
                // true as for the other relative paths in this file.
                FrameworkUnitTestAssertion.Assert(subDataFlowImage2.HasImage("Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.reporting_%7CAccount.png&width=48&height=48", true), "Account image not loaded on 'Sub Dialog Image' on 'Key Triggers And Validation Form 2'.");
            });
        }

        /// <summary>
        /// Checks that two images start hidden and disabled, become visible and enabled once their
        /// bound text boxes hold the expected values, and revert for other values. A third image on
        /// the next form takes its initial state from data mapped from this one.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // The form's images begin hidden and disabled. Every later state change is driven
                // only by typing into the two text boxes.
                RunFlowPage runPageFormElements = new RunFlowPage(driver, "96863911-ba51-11e7-9bfc-902b34cef3f9");
                #region Initialization

                SilverSubDataFlowImage subDataFlowImage1 = runPageFormElements.GetComponentByID<SilverSubDataFlowImage>("ee814be0-6968-452a-96e5-d70560907648");
                SilverSubDataFlowImage subDataFlowImage2 = runPageFormElements.GetComponentByID<SilverSubDataFlowImage>("8d4bbc6d-1e7e-43f8-b40b-9919877c6c77");
                SilverButton submitButton = runPageFormElements.GetComponentByID<SilverButton>("9eb3aa4d-a2bc-4cd5-970c-7b8464989b8c");

                SilverTextBox textBox1 = runPageFormElements.GetComponentByID<SilverTextBox>("4e1114d5-bc99-45da-8e81-261fc901e329");
                // Both text boxes must be loaded, because the visibility and enabled rules of the
                // images are bound to their contents.
                FrameworkUnitTestAssertion.Assert(textBox1.IsLoaded, "Fail: TextBox1 is not loaded on form");

                SilverTextBox textBox2 = runPageFormElements.GetComponentByID<SilverTextBox>("07d00f92-d3b8-47e9-b9bf-6cbfa72c4a3b");
                FrameworkUnitTestAssertion.Assert(textBox2.IsLoaded, "Fail: TextBox2 is not loaded on form");
                #endregion

                //check for initially enabled/visibale properties
                FrameworkUnitTestAssertion.Assert(subDataFlowImage1.IsDisabledWithWait(), "Sub dialog Image1' is enabled when InitiallyEnabled is set to false.");
                FrameworkUnitTestAssertion.Assert(subDataFlowImage1.IsHiddenWithWait(), "'Sub dialog Image1' is visible when InitiallyVisible is set to false.");

                FrameworkUnitTestAssertion.Assert(subDataFlowImage2.IsHiddenWithWait(), "'Sub dialog Image2' is visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(subDataFlowImage2.IsDisabledWithWait(), "'Sub dialog Image2' is enabled when InitiallyEnabled is set to false.");

                // Set textboxes for binding
                textBox1.Text = "dalrovel";
                textBox2.Text = "decisions";

                // Check for visiblity and enability after entering valid value
                FrameworkUnitTestAssertion.Assert(subDataFlowImage1.IsVisibleWithWait(), "'Sub Dialog Image1' is not visible after entering valid value inside 'Textbox1'.");
                FrameworkUnitTestAssertion.Assert(subDataFlowImage1.IsEnabledWithWait(), "'Sub Dialog Image1' is not enabled after entering valid value inside 'Textbox1'.");

                FrameworkUnitTestAssertion.Assert(subDataFlowImage2.IsVisibleWithWait(), "'Sub Dialog Image2' is not visible after entering valid value inside 'Textbox2'.");
                FrameworkUnitTestAssertion.Assert(subDataFlowImage2.IsEnabledWithWait(), "'Sub Dialog Image2' is not enabled after entering valid value inside 'Textbox2'.");

                //check after entering invalid value
                textBox1.Text = "abc";
                textBox2.Text = "xyz";

                // Both images must go back to hidden and disabled, showing the rules are evaluated
                // again on each change rather than only once.
                FrameworkUnitTestAssertion.Assert(subDataFlowImage1.IsHiddenWithWait(), "'Sub Dialog Image1' is visible when invalid value entered inside textebox1.");
                FrameworkUnitTestAssertion.Assert(subDataFlowImage1.IsDisabledWithWait(), "Sub Dialog Image1' is enabled when invalid value entered inside textebox1.");

                FrameworkUnitTestAssertion.Assert(subDataFlowImage2.IsHiddenWithWait(), "'Sub Dialog Image2' is visible when invalid value entered inside textebox2.");
                FrameworkUnitTestAssertion.Assert(subDataFlowImage2.IsDisabledWithWait(), "'Sub Dialog Image2' is enabled when invalid value entered inside textebox2.");

                //check for initially enabled/visible of sub dialog button on 2nd form  from flow data in  previous form
                submitButton.Click();
                runPageFormElements.WaitForFormSubmit();

                SilverSubDataFlowImage subDataFlowImage3 = runPageFormElements.GetComponentByID<SilverSubDataFlowImage>("41a575f1-35d0-4e55-aa36-c68870835533");
                // The image must be visible and enabled right after loading, which shows the
                // mapped flow data was applied as its initial state.
                FrameworkUnitTestAssertion.Assert(subDataFlowImage3.IsVisibleWithWait(), "'Sub Dialog Image On Second Form' is not visible when Initially Visible from flow data value is mapped as true from previous form.");
                FrameworkUnitTestAssertion.Assert(subDataFlowImage3.IsEnabledWithWait(), "'Sub Dialog Image On Second Form' is not enabled when Initially Enabled from flow data value is mapped as true from previous form.");
            });
        }

        /// <summary>
        /// Checks the validation messages shown on the image as the two text boxes change, then on
        /// a second form checks one image that carries fatal validations and another that carries
        /// warnings.
        /// </summary>
        [Test]
        public void ValidationRuleTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // This flow id and the component ids below are the same as in KeyTriggersTest, so
                // both tests rely on the same form.
                RunFlowPage runPageFormElements = new RunFlowPage(driver, "9686390b-ba51-11e7-9bfc-902b34cef3f9");

                #region Initialization

                SilverSubDataFlowImage subDataFlowImage = runPageFormElements.GetComponentByID<SilverSubDataFlowImage>("22208fca-ed96-4c24-b047-151899734f46");

                SilverTextBox inputTextBox = runPageFormElements.GetComponentByID<SilverTextBox>("227a9eb8-71a0-4aab-9e46-ef88976330e2");
                SilverTextBox outputTextBox = runPageFormElements.GetComponentByID<SilverTextBox>("2797f69f-324e-41e9-a4a5-4c8f52203f5e");

                FrameworkUnitTestAssertion.Assert(inputTextBox.IsLoaded, "Fail: TextBox as 'inputTextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(outputTextBox.IsLoaded, "Fail: TextBoxas 'outputTextBox' is not loaded on the form");

                SilverButton actionButton = runPageFormElements.GetComponentByID<SilverButton>("a8930e54-c7cd-4d99-a312-96a4d43c576f");
                // The event button is clicked before the first issue check. Without that click the
                // test does not expect the messages to be present.
                SilverEventButton eventButton = runPageFormElements.GetComponentByID<SilverEventButton>("2902486f-2ae5-456d-8ef5-7366f42f6385");

                FrameworkUnitTestAssertion.Assert(eventButton.IsLoaded, "Fail: SilverEventButton as 'eventButton' is not loaded on the form");

                #endregion

                FrameworkUnitTestAssertion.Assert(subDataFlowImage.IsVisibleWithWait(), "'Sub Dialog Link' is not visible 'Key Triggers and Validation Form 1'.");
                // No WaitForFormSubmit follows this click, because the test stays on the same form
                // and only reads the issues afterwards.
                eventButton.Click();

                //check for fatal and warning validation tooltip visiblity 
                string[] issues = subDataFlowImage.GetAllIssues();
                // With both boxes empty, exactly two issues are required: the fatal one about the
                // output box and the warning about the input box.
                FrameworkUnitTestAssertion.Assert(issues.Length == 2, string.Format("Validation tooltip on sub dialog image before entering any value in textbox's: Expected - 2, Getting - {0}", issues.Length));
                FrameworkUnitTestAssertion.Assert(issues.Contains("Please enter valid text in output text box."), "Fatal validation tooltip is not present on sub dialog image.");
                FrameworkUnitTestAssertion.Assert(issues.Contains("Please enter valid text in input text box."), "Warning validation tooltip is not present on sub dialog image.");

                // A valid input value clears the warning, while the output value keeps the fatal
                // message. The next check therefore expects exactly one issue.
                inputTextBox.Text = "decisions";
                outputTextBox.Text = "abc";

                //check for fatal visibility and warning visiblity after removing warning validation and retaining fatal validation
                string[] issues2 = subDataFlowImage.GetAllIssues();
                FrameworkUnitTestAssertion.Assert(issues2.Length == 1, string.Format("Number of validation tooltip on sub dialog image after entering valid text in input textbox and invalid text in output textbox: Expected - 1, Getting - {0}", issues2.Length));
                FrameworkUnitTestAssertion.Assert(issues2.Contains("Please enter valid text in output text box."), "Fatal validation tooltip is not present on sub dialog image after entering invalid text inside output textbox.");
                // Also asserts the warning text is absent, so a count of one cannot pass with the
                // wrong message left over.
                FrameworkUnitTestAssertion.Assert(!issues2.Contains("Please enter valid text in input text box."), "Warning validation tooltip is still present on sub dialog image after entering valid text inside input textbox.");

                //check for warning visiblity and fatal visibility after removing fatal validation and retaining warning validation by setting invalid value on input textbox and valid value on output textbox
                outputTextBox.Text = "decisions";
                inputTextBox.Text = "abc";
                string[] issues3 = subDataFlowImage.GetAllIssues();
                // One issue again, now the warning about the input box. The fatal message must be
                // gone.
                FrameworkUnitTestAssertion.Assert(issues3.Length == 1, string.Format("Number of validation tooltips on sub dialog image after entering valid text in output textbox and invalid in input textbox: Expected - 1, Getting - {0}", issues3.Length));
                FrameworkUnitTestAssertion.Assert(issues3.Contains("Please enter valid text in input text box."), "Warning validation tooltip is not present on sub dialog image after entering invalid text inside input textbox.");
                FrameworkUnitTestAssertion.Assert(!issues3.Contains("Please enter valid text in output text box."), "Fatal validation tooltip is still present on sub dialog image after entering valid text inside output textbox.");

                //get the sub data form
                actionButton.Click();
                runPageFormElements.WaitForFormSubmit();

                #region Get Sub Data Form Elements

                // One image on this form is checked only for fatal validations and the other only
                // for warnings. Each is tied to one of the two text boxes below.
                SilverSubDataFlowImage subDialogWithFatalValidation = runPageFormElements.GetComponentByID<SilverSubDataFlowImage>("67c2b5f7-fc15-47d8-beab-e6574541cf15");
                SilverSubDataFlowImage subDialogWithWarningValidation = runPageFormElements.GetComponentByID<SilverSubDataFlowImage>("8dfa3b8e-695f-4d01-970a-45ebfe7b6e9c");

                FrameworkUnitTestAssertion.Assert(subDialogWithFatalValidation.IsLoaded, "Fail: SilverSubDataFlowImage as 'subDialogWithFatalValidation' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(subDialogWithWarningValidation.IsLoaded, "Fail: SilverSubDataFlowImage as 'subDialogWithWarningValidation' is not loaded on the form");


                SilverTextBox textBox1 = runPageFormElements.GetComponentByID<SilverTextBox>("f24a9a53-c424-40b2-bff1-9bdfc87331fc");
                SilverTextBox textBox2 = runPageFormElements.GetComponentByID<SilverTextBox>("0a46c0a3-5ba6-4f98-ad33-de458e54a71b");
                FrameworkUnitTestAssertion.Assert(textBox1.IsLoaded, "Fail: TextBox as 'textbox1' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(textBox2.IsLoaded, "Fail: TextBox as 'textbox2' is not loaded on the form");
                #endregion

                //test fatal validation by entering invalid in textbox1(null and regex are for textbox1)
                textBox1.Text = "abc";
                string[] subDialogWithFatalValidationIssues = subDialogWithFatalValidation.GetAllFatalValidations();
                FrameworkUnitTestAssertion.Assert(subDialogWithFatalValidationIssues.Length == 1, "No fatal validation present on 'SubDialogWithFatalValidation' after entring invalid value inside textbox 1.");

                //test warning validation by entering invalid in textbox2(regex is for textbox2)
                textBox2.Text = "abc";
                string[] subDialogWithWarningValidationIssues = subDialogWithWarningValidation.GetAllWarningValidations();
                FrameworkUnitTestAssertion.Assert(subDialogWithWarningValidationIssues.Length == 1, "No warning validation present on 'SubDialogWithWarningValidation' after entring invalid value inside textbox 2.");

                //no fatal validation on subDialog after entring valid value in the textbox
                textBox1.Text = "decisions";
                textBox2.Text = "dalrovel";

                // The issues are read again after the change instead of reusing the earlier
                // arrays, because those arrays hold the values taken before the edit.
                string[] subDialogWithFatalValidationIssues2 = subDialogWithFatalValidation.GetAllFatalValidations();
                FrameworkUnitTestAssertion.Assert(subDialogWithFatalValidationIssues2.Length == 0, "Fatal validation present on 'SubDialogWithFatalValidation' after entring valid value inside textbox 1.");

                //no warning validation on subDialog after entring valid value in the textbox
                string[] subDialogWithWarningValidationIssues2 = subDialogWithWarningValidation.GetAllWarningValidations();
                // An empty warning list confirms the second image's warning validation tracks its
                // text box in both directions.
                FrameworkUnitTestAssertion.Assert(subDialogWithWarningValidationIssues2.Length == 0, "Warning validation present on 'SubDialogWithWarningValidation' after entring valid value inside textbox 2.");
            });
        }

        /// <summary>
        /// Checks that five images show the expected source (file, URL, library, bad URL, none),
        /// then checks the focus border style and tab order between the first two.
        /// </summary>
        [Test]
        public void ImageSourceAndTabbingTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                RunFlowPage runPageFormElements = new RunFlowPage(driver, "9686392d-ba51-11e7-9bfc-902b34cef3f9");

                #region Initialization

                // Per the load assertions' messages, the five images cover a file source, a URL, a
                // library image, a bad URL and no input.
                SilverSubDataFlowImage imageButton1 = runPageFormElements.GetComponentByID<SilverSubDataFlowImage>("8f920927-58db-40da-964c-9bc26e6f835e");
                SilverSubDataFlowImage imageButton2 = runPageFormElements.GetComponentByID<SilverSubDataFlowImage>("01bd7d50-b6dd-493b-b4e6-ce8dea62d5c6");
                SilverSubDataFlowImage imageButton3 = runPageFormElements.GetComponentByID<SilverSubDataFlowImage>("95123cfc-17fb-4738-bc41-fafd84d224e0");

                SilverSubDataFlowImage imageButton4 = runPageFormElements.GetComponentByID<SilverSubDataFlowImage>("883b674e-b70f-4e9b-ab94-2202e98c6caa");
                SilverSubDataFlowImage imageButton5 = runPageFormElements.GetComponentByID<SilverSubDataFlowImage>("927767e1-fd61-41fb-bf89-4f32873de721");

                FrameworkUnitTestAssertion.Assert(imageButton1.IsLoaded, "Fail: SilverSubDataFlowImage as 'fromFileSubDialogImage' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(imageButton2.IsLoaded, "Fail: SilverSubDataFlowImage as 'fromURLSubDialogImage' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(imageButton3.IsLoaded, "Fail: SilverSubDataFlowImage as 'fromLibrarySubDialogImage' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(imageButton4.IsLoaded, "Fail: SilverSubDataFlowImage as 'badInputURLSubDialogImage' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(imageButton5.IsLoaded, "Fail: SilverSubDataFlowImage as 'noInputSubDialogImage' is not loaded on the form");

                SilverButton actionButton = runPageFormElements.GetComponentByID<SilverButton>("35cd2e32-79a3-448e-b731-dfb1a8e0e14e");
                #endregion

                #region check image source

                //check for images added
                string imageIdFromFile = "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAhgAAAFjCAIAAADw6";//actual id is long, only check with small part
                // The file image is matched by a leading slice of its data URI with the second
                // argument false, as in BasicTest.
                FrameworkUnitTestAssertion.Assert(imageButton1.HasImage(imageIdFromFile, false), "Image from file is not loaded on sub data flow image button.");
                FrameworkUnitTestAssertion.Assert(imageButton2.HasImage("https://www.google.co.in/images/branding/googlelogo/2x/googlelogo_color_272x92dp.png", false), "Image from url is not loaded on sub data flow image button.");
                FrameworkUnitTestAssertion.Assert(imageButton3.HasImage("Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.reporting_%7CAccount.png&width=48&height=48", true), "Image from library is not loaded on sub data flow image button.");
                // A bad URL and a missing source are expected to show the form's own error and
                // no-image placeholders, matched by relative path with true.
                FrameworkUnitTestAssertion.Assert(imageButton4.HasImage("Content/Images/image-error.png", true), "Bad input url image is not loaded on sub data flow image button.");
                FrameworkUnitTestAssertion.Assert(imageButton5.HasImage("Content/Images/image-no-image.png", true), "No input image is not loaded on sub data flow image button.");

                #endregion

                //check tabbing within sub data flow images
                #region check tabbing of sub dialog image form
                //check on focus css
                imageButton1.SetFocus();
                // Focus must be on the image before the border styles are read, since these styles
                // are the focused appearance being asserted.
                FrameworkUnitTestAssertion.Assert(imageButton1.IsActive(), "'sub dialog image from file button' is not focused after setting focus on it.");
                // All four border colours are asserted separately against the same rgba string, so
                // a focus style that changes only some sides fails here.
                imageButton1.AssertButtonStyle("border-top-color", "rgba(255, 172, 76, 1)", "'sub dialog image from file button' border-top-color after setting focus on it.");
                imageButton1.AssertButtonStyle("border-bottom-color", "rgba(255, 172, 76, 1)", "'sub dialog image from file button' border-bottom-color after setting focus on it.");
                imageButton1.AssertButtonStyle("border-left-color", "rgba(255, 172, 76, 1)", "'sub dialog image from file button' border-left-color after setting focus on it.");
                imageButton1.AssertButtonStyle("border-right-color", "rgba(255, 172, 76, 1)", "'sub dialog image from file button' border-right-color after setting focus on it.");
            
                // The border style and width are checked too. The failure messages call them
                // outline, but the properties read are border-style and border-width.
                imageButton1.AssertButtonStyle("border-style", "solid", "'sub dialog image from file button' outline-style after setting focus on it.");
                imageButton1.AssertButtonStyle("border-width", "1px", "'sub dialog image from file button' outline-width after setting focus on it.");
               
                // A tab from the first image must move focus off it. The next assertion checks
                // only that it lost focus, not where focus went.
                imageButton1.SendKey(Keys.Tab);
                FrameworkUnitTestAssertion.Assert(!imageButton1.IsActive(), "'sub dialog image from file button' is still focused after tabout from it.");

                // Tab is then sent from the action button, and the second image must take focus.
                // This means that in tab order, tabbing from the action button lands on the second
                // image.
                actionButton.SendKey(Keys.Tab);
                FrameworkUnitTestAssertion.Assert(imageButton2.IsActive(), "'sub dialog image from url button' is not focused after tabbing from 'Image from file button'.");
                //check on focus css on second image
                imageButton2.AssertButtonStyle("border-top-color", "rgba(255, 172, 76, 1)", "'sub dialog image from url button' border-top-color after setting focus on it.");
                imageButton2.AssertButtonStyle("border-bottom-color", "rgba(255, 172, 76, 1)", "'sub dialog image from url button' border-bottom-color after setting focus on it.");
                imageButton2.AssertButtonStyle("border-left-color", "rgba(255, 172, 76, 1)", "'sub dialog image from url button' border-left-color after setting focus on it.");
                imageButton2.AssertButtonStyle("border-right-color", "rgba(255, 172, 76, 1)", "'sub dialog image from url button' border-right-color after setting focus on it.");

                imageButton2.AssertButtonStyle("border-style", "solid", "'sub dialog image from url button' outline-style after setting focus on it.");
                imageButton2.AssertButtonStyle("border-width", "1px", "'sub dialog image from url button' outline-width after setting focus on it.");
                #endregion
            });
        }

        /// <summary>
        /// Passes a string, a checkbox selection and a grid's rows into a sub form, checks they
        /// arrive, then edits the string and selection there. After submitting, the edited values
        /// must appear in the main form's output controls, while the output grid must still match
        /// the input grid.
        /// </summary>
        [Test]
        public void InputsAndOutputsTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // These locals feed the inputs and are reassigned later, so each check compares
                // against whatever value was last set.
                string text = "administrator";
                // Four fruit names are selected in the input checkbox list. The sub form's list
                // must then contain exactly these four options.
                string[] fruits = { "Apple", "Banana", "Pineapple", "Papaya" };

                RunFlowPage runPageFormElements = new RunFlowPage(driver, "96863930-ba51-11e7-9bfc-902b34cef3f9");
                #region Initialization

                SilverSubDataFlowImage subDataFlowImage = runPageFormElements.GetComponentByID<SilverSubDataFlowImage>("4acf9b87-c79e-499b-937b-1821716f3add");

                SilverTextBox inputTextBox = runPageFormElements.GetComponentByID<SilverTextBox>("37bf576c-dabe-4cc4-b09d-9c93336d27fa");
                SilverTextBox outputTextBox = runPageFormElements.GetComponentByID<SilverTextBox>("49754ebf-2fa2-4446-acba-022d48cbe59c");

                FrameworkUnitTestAssertion.Assert(inputTextBox.IsLoaded, "Fail: TextBox as 'inputTextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(outputTextBox.IsLoaded, "Fail: TextBoxas 'outputTextBox' is not loaded on the form");

                SilverCheckBoxList input_checkboxList = runPageFormElements.GetComponentByID<SilverCheckBoxList>("c9d4ab7f-e8dc-4866-b8d4-793380bbf2bb");

                SilverCheckBoxList output_checkboxList = runPageFormElements.GetComponentByID<SilverCheckBoxList>("730a6ce6-dfb1-4d07-b0d8-96bcc349106b");

                // The input and output grids stay on the main form. The input grid's Name column
                // is the reference for both grid comparisons.
                SilverDynamicDataGrid input_DGrid = runPageFormElements.GetComponentByID<SilverDynamicDataGrid>("946dbe46-c672-477c-be3f-2009530e4006");
                SilverDynamicDataGrid output_DGrid = runPageFormElements.GetComponentByID<SilverDynamicDataGrid>("8c7fe07c-ab93-4a28-9539-45840cd1cb7a");

                //set inputs
                inputTextBox.Text = text;
                input_checkboxList.Selected = fruits;
                #endregion
                //open sub dialog image form
                subDataFlowImage.Click();
                runPageFormElements.WaitForFormSubmit();

                #region Get Sub Data Form Elements

                SilverTextBox textBox = runPageFormElements.GetComponentByID<SilverTextBox>("736e7b06-fd5e-4d5c-9bc8-399118aacb52");
                SilverCheckBoxList checkboxList = runPageFormElements.GetComponentByID<SilverCheckBoxList>("2afe4ab5-2407-4078-8a82-657a010a8f49");
                SilverDynamicDataGrid DGrid = runPageFormElements.GetComponentByID<SilverDynamicDataGrid>("c216d420-fca1-4697-bae2-f23a13fbcf86");

                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: TextBox as 'textBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(checkboxList.IsLoaded, "Fail: SilverCheckBoxList 'checkboxList' is not loaded on the form");

                SilverButton actionButton = runPageFormElements.GetComponentByID<SilverButton>("a7df3686-16ae-4e0d-adc4-b59244f2b9c7");
                SilverButton closeButton = runPageFormElements.GetComponentByID<SilverButton>("5f11451c-87d6-48d9-99de-9aa5b9bdb6a0");

                #endregion

                //check input's/output's data mapping equlity
                textBox.AssertUntilTextMatch(text, "Textbox on 'Inputs And Outputs Data Form' does not mapped correctly.", System.TimeSpan.FromSeconds(2));

                // HasCheckBoxes is evaluated before the count check so its result can be reported
                // in the later assertion.
                bool inputListMatching = checkboxList.HasCheckBoxes(fruits);
                // The option count must equal the array length, here four. A list holding all four
                // plus extras fails even if HasCheckBoxes passes.
                FrameworkUnitTestAssertion.Assert(checkboxList.AllCheckBoxes.Length == fruits.Length, string.Format("Checkbox List on 'Inputs And Outputs Data Form'. Expected number of checkboxes - {0} and getting - {1}", fruits.Length, checkboxList.AllCheckBoxes.Length));
                FrameworkUnitTestAssertion.Assert(inputListMatching, "Checkbox List on 'Inputs And Outputs Data Form' : Expected - '" + string.Join(",", fruits) + "' and Getting - " + string.Join(",", checkboxList.AllCheckBoxes));

                // Name cells of each grid are joined with commas and compared as strings. The
                // match is therefore order-sensitive: the same names in a different row order
                // fail.
                string inputRows = string.Join(",", input_DGrid.GetCellValuesFromAllrowsByColumnName("Name"));
                string outputRows = string.Join(",", DGrid.GetCellValuesFromAllrowsByColumnName("Name"));
                bool matchSourceDynamicGrid = inputRows.Equals(outputRows);

                // The sub form's grid must have exactly three rows, which the test expects the
                // input grid to provide.
                FrameworkUnitTestAssertion.Assert(DGrid.TotalRowCount() == 3, string.Format("Data Grid 'Inputs And Outputs Data Form' : Expected number of rows - 3 and getting - {0}", DGrid.TotalRowCount()));
                FrameworkUnitTestAssertion.Assert(matchSourceDynamicGrid, "Output Data Grid 'Inputs And Outputs Data Form' : Expected 'Name' column values - " + inputRows + " and getting - " + outputRows);

                //set input's anf check outputs
                text = "admin";
                textBox.Text = text;
                fruits = new string[] { "Banana", "Pineapple" };
                // Assigning Selected replaces the selection with the two names in the reassigned
                // array.
                checkboxList.Selected = fruits;

                //Click on Submit button
                actionButton.Click();
                // Submitting returns to the main form, where the output controls are read.
                runPageFormElements.WaitForFormSubmit();

                //check input's/output's data mapping equlity(reverse then input flow)
                outputTextBox.AssertUntilTextMatch(text, "Output Textbox value on main form does not mapped correctly.", System.TimeSpan.FromSeconds(2));

                //check for input and output checkboxlist values
                bool OutputlistMatching = output_checkboxList.HasCheckBoxes(fruits);
                // The output list must have exactly two options, the length of the reassigned
                // array, so the mapping carries only the reduced selection.
                FrameworkUnitTestAssertion.Assert(output_checkboxList.AllCheckBoxes.Length == fruits.Length, string.Format("Output Checkbox List on main form. Expected number of checkboxes - {0} and getting - {1}", fruits.Length, output_checkboxList.AllCheckBoxes.Length));
                FrameworkUnitTestAssertion.Assert(OutputlistMatching, "Checkbox List on on main form : Expected - '" + string.Join(",", fruits) + "' and Getting - " + string.Join(",", output_checkboxList.AllCheckBoxes));

                //check for input and output datagrid values
                inputRows = string.Join(",", input_DGrid.GetCellValuesFromAllrowsByColumnName("Name"));
                outputRows = string.Join(",", output_DGrid.GetCellValuesFromAllrowsByColumnName("Name"));
                matchSourceDynamicGrid = inputRows.Equals(outputRows);

                // The output grid must hold three rows, matching the count the sub form showed.
                FrameworkUnitTestAssertion.Assert(output_DGrid.TotalRowCount() == 3, string.Format("Output Data Grid on main form : Expected number of rows - 3 and getting - {0}", output_DGrid.TotalRowCount()));
                FrameworkUnitTestAssertion.Assert(matchSourceDynamicGrid, "Output Data Grid on main form : Expected 'Name' column values - " + inputRows + " and getting - " + outputRows);
            });
        }
        /// <summary>
        /// Checks that the sub form is showing when the flow starts, without any click. Its radio
        /// selection, once submitted, must reach the main form's text box.
        /// </summary>
        [Test]
        public void RunAtStartupTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // The radio list and submit button ids match the sub form used in BasicTest. This
                // test waits for them right after the flow starts instead of clicking the image
                // first.
                RunFlowPage runPageFormElements = new RunFlowPage(driver, "082e4551-e4cc-11e7-9bff-902b34cef3f9");
                #region Initialization

                SilverTextBox textBox = runPageFormElements.GetComponentByID<SilverTextBox>("ab0b763b-ed35-44a3-bb31-d3f59fd2c949");
                SilverSubDataFlowImage subDataFlowImage = runPageFormElements.GetComponentByID<SilverSubDataFlowImage>("16fe913c-21c4-4d6d-a5ab-7b12c42e48c2");
                SilverButton submitButton1 = runPageFormElements.GetComponentByID<SilverButton>("22f063d6-dd99-4ed1-9d63-66a0e3ebbab4");
                SilverButton submitButton = runPageFormElements.GetComponentByID<SilverButton>("e4742105-bbd3-43fd-b7bf-be5d3c9f2140");
                SilverButton cancelButton = runPageFormElements.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");
                SilverRadioButtonList radioList = runPageFormElements.GetComponentByID<SilverRadioButtonList>("a8764215-a92f-4ade-a10e-06e7bc3668a2");
                #endregion
                // Waits for the radio list to be visible, since the test does nothing to open the
                // sub form itself.
                radioList.WaitUntil(radioList.IsVisible);
                string selection = "ADMINISTRATOR ACCOUNT";
                // As in BasicTest, the selected option's text is expected back unchanged in the
                // text box.
                radioList.SelectedItem = selection;

                //Click on Submit button
                submitButton.Click();
                runPageFormElements.WaitForFormSubmit();
                // Polls for up to two seconds until the main-form text box shows the selection
                // mapped back on submit.
                textBox.AssertUntilTextMatch(selection, "Textbox on basic form: account id does not matched with selected account id.", System.TimeSpan.FromSeconds(2));
            });
        }
        #endregion
    }
}
