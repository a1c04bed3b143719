/*
 * Drives a browser through WebTestRunner to check RunFlow components on one portal page. Each test
 * opens a HomePage from the folder in FolderID, waits for the portal spinner, then looks up
 * components by identifier string. BasicPropertyTest checks text, image and state, then clicks
 * each RunFlow in turn, works the form dialog it opens and waits for that dialog to close before
 * the next click, so its steps depend on this order. DisplayAttributeTest reads computed CSS on
 * the same five RunFlows, and TranslationTest opens the page under another account to check
 * translated text.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using JaltaTec.UnitTests.Web.PageModels.PageControls;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Navigation
{
    //###NAM-test-category###:Page Controls
    //###NAM-test-category###:Page Navigation Controls
    [FrameworkUnitTestCategory(new[] { "Page Controls", "Page Navigation Controls" })]
    [TestFixture]
    public class RunFlowTest : BaseUnitTest
    {
        // Folder identifier passed as the second argument to every HomePage in this fixture, so
        // all three tests open pages from the same folder; changing it moves every test at once.
        private const string FolderID = "ee87d3b9-6a4a-11e8-9c03-902b34b816c8";

        // Runs the longest scenario: page-level checks first, then one dialog per RunFlow type,
        // then page-level visibility, enablement and help message checks once every dialog has
        // been closed.
        [Test]
        public void BasicPropertyTest()
        {
            // Same page name as DisplayAttributeTest, so both tests look up the same component
            // identifiers; a page rename must be made in both places.
            string pageName = "BasicPropertyTestPage";
            // All browser work happens inside this lambda, using the driver that RunTest supplies;
            // nothing in the test touches the driver outside it.
            WebTestRunner.RunTest(driver =>
            {
                //###deploy-client### Validate the basic properties of RunFlow component
                HomePage page = new HomePage(driver, RunFlowTest.FolderID, pageName);
                // Component lookups follow the spinner wait, so they read a page that has finished
                // its portal loading rather than one still being built.
                page.WaitForPortalSpinner();
                // Each RunFlow lookup is paired with the ButtonType it is expected to render as,
                // and the type is set on the model before IsLoaded or Text is read from it.
                RunFlow runFlowAsButton = page.GetComponentByID<RunFlow>("99b8241a-741f-431d-bd55-27db049e4894");
                runFlowAsButton.ButtonType = ButtonType.Button;
                FrameworkUnitTestAssertion.Assert(runFlowAsButton.IsLoaded, "Fail: RunFlow as 'Button' is not loaded");

                // The link RunFlow is clicked later in the test, and its dialog checks that a
                // currency value survives a form submit.
                RunFlow runFlowAsLink = page.GetComponentByID<RunFlow>("44cc10d0-439b-4250-bfc3-d9f7af92c4ed");
                runFlowAsLink.ButtonType = ButtonType.Link;
                FrameworkUnitTestAssertion.Assert(runFlowAsLink.IsLoaded, "Fail: RunFlow as 'Link' is not loaded");

                // The image RunFlow gets no text assertion below; it is checked through HasImage
                // and image alignment instead.
                RunFlow runFlowAsImageButton = page.GetComponentByID<RunFlow>("87a23a7b-c7c4-428d-a2ac-368329030abc");
                runFlowAsImageButton.ButtonType = ButtonType.Image;
                FrameworkUnitTestAssertion.Assert(runFlowAsImageButton.IsLoaded, "Fail: RunFlow as 'Image' is not loaded");

                // The primary action RunFlow opens the dialog used below for the checkbox list
                // validation checks.
                RunFlow runFlowAsPrimaryActionButton = page.GetComponentByID<RunFlow>("1d8f0f84-7d89-45a6-a252-0377c3c94778");
                runFlowAsPrimaryActionButton.ButtonType = ButtonType.PrimaryActionButton;
                FrameworkUnitTestAssertion.Assert(runFlowAsPrimaryActionButton.IsLoaded, "Fail: RunFlow as 'Primary Action Button' is not loaded");

                // The secondary action RunFlow opens the dialog used below for the close button
                // focus and key trigger checks.
                RunFlow runFlowAsSecondaryActionButton = page.GetComponentByID<RunFlow>("8056b390-f996-4f57-8b2a-53c1f447a530");
                runFlowAsSecondaryActionButton.ButtonType = ButtonType.SecondaryActionButton;
                FrameworkUnitTestAssertion.Assert(runFlowAsSecondaryActionButton.IsLoaded, "Fail: RunFlow as 'Secondary Action Button' is not loaded");

                // A second link RunFlow with no IsLoaded check; its only use is the final
                // assertion that it is not enabled.
                RunFlow runFlowAsLink2 = page.GetComponentByID<RunFlow>("2d116957-e7e9-415e-a057-d618ca8e2b65");
                runFlowAsLink2.ButtonType = ButtonType.Link;

                // Gets no ButtonType and no load check; it is read once, at the end, to assert
                // that it is not visible.
                RunFlow initiallyHiddenRunFlow = page.GetComponentByID<RunFlow>("5eac07a2-fa91-49cf-a801-e9f0adc9dcef");

                
                //###deploy-client### Verify if button text with special character in runFlowAsButton component
                string expectedRunFlowButtonText = "Run Flow As Button with Help Message \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                // Equals is an exact, case-sensitive comparison. The C# escapes \" and \\ stand
                // for a literal quote and backslash in the expected screen text, so an escaping
                // slip in the literal fails the test.
                FrameworkUnitTestAssertion.Assert(runFlowAsButton.Text.Equals(expectedRunFlowButtonText), "Fail:Given button text with special character is not displayed on runFlowAsButton. expected: " + expectedRunFlowButtonText + ", but getting '" + runFlowAsButton.Text + "'");

                //###deploy-client### Verify if button text with special character in runFlowAsLink component
                expectedRunFlowButtonText = "Run Flow As Link styled using Css Document \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                // Same special-character suffix as the button text, after a different label, so
                // each RunFlow type is checked for rendering that text unchanged.
                FrameworkUnitTestAssertion.Assert(runFlowAsLink.Text.Equals(expectedRunFlowButtonText), "Fail:Given button text with special character is not displayed on runFlowAsLink. expected: " + expectedRunFlowButtonText + ", but getting '" + runFlowAsLink.Text + "'");

                //###deploy-client### Verify if button text with special character in runflowAsPrimaryActionButton component
                expectedRunFlowButtonText = "Run Flow As Primary Action Button \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                // Same check as above, applied to the primary action button with its own label.
                FrameworkUnitTestAssertion.Assert(runFlowAsPrimaryActionButton.Text.Equals(expectedRunFlowButtonText), "Fail:Given button text with special character is not displayed on runFlowAsPrimaryActionButton. expected: " + expectedRunFlowButtonText + ", but getting '" + runFlowAsPrimaryActionButton.Text + "'");

                //###deploy-client### Verify if button text with special character in runflowAsSecondaryActionButton component
                expectedRunFlowButtonText = "Run Flow As Secondary Action Button \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                // Same check for the secondary action button; the image RunFlow is the only one of
                // the five without a text comparison.
                FrameworkUnitTestAssertion.Assert(runFlowAsSecondaryActionButton.Text.Equals(expectedRunFlowButtonText), "Fail:Given button text with special character is not displayed on runFlowAsSecondaryActionButton. expected: " + expectedRunFlowButtonText + ", but getting '" + runFlowAsSecondaryActionButton.Text + "'");

                //###deploy-client### Verify if image in runFlowAsImageButton is loaded.
                string imagePartialUrl = "Action/LoadImageControlImage/?id=87a23a7bc7c4428da2ac368329030abcyoutube_100_100png";
                // HasImage is given only part of the image URL rather than a full address.
                FrameworkUnitTestAssertion.Assert(runFlowAsImageButton.HasImage(imagePartialUrl), "Fail:Given image is not displayed on runFlowAsImageButton.");

                //###deploy-client### Verify if image in runFlowAsImageButton is aligned to center.
                runFlowAsImageButton.AssertImageAlignedToCenter(2);

                //###deploy-client### VALIDATE RunFlowAsButton component
                runFlowAsButton.Click();
                // Clicking the button RunFlow starts a flow; the spinner wait comes before the
                // dialog is wrapped, so the dialog check does not run while the flow is still
                // starting.
                page.WaitForPortalSpinner();
                // Components inside the dialog are looked up through formDialog rather than page.
                // The same object is reused after the Next click below for the second form.
                FormDialog formDialog = new FormDialog(page);
                FrameworkUnitTestAssertion.Assert(formDialog.IsDialogDisplayed(), "Form dialog is not displayed");

                //###deploy-client### VALIDATE Visibility and Enability settings of SilverLoopBack button
                SilverLoopBackButton loopBackButton0 = formDialog.GetComponentByID<SilverLoopBackButton>("3762ae3b-b4f3-4a20-b098-5863b575f397");
                // All six controls of the first form are fetched up front; only the two loop-back
                // buttons are asserted on as textBox1 and textBox2 change.
                SilverLoopBackButton loopBackButton1 = formDialog.GetComponentByID<SilverLoopBackButton>("3d87fd5b-2be4-4a37-8d68-472fadff753e");
                SilverButton nextButton = formDialog.GetComponentByID<SilverButton>("9eb3aa4d-a2bc-4cd5-970c-7b8464989b8c");
                SilverTextBox textBox1 = formDialog.GetComponentByID<SilverTextBox>("4e1114d5-bc99-45da-8e81-261fc901e329");
                SilverTextBox textBox2 = formDialog.GetComponentByID<SilverTextBox>("07d00f92-d3b8-47e9-b9bf-6cbfa72c4a3b");
                SilverTextBox textboxRequiredForPostback = formDialog.GetComponentByID<SilverTextBox>("718d5c19-dc7f-4407-8298-86466f200859");

                // The load check on this text box also confirms that the dialog's form has
                // rendered before any field is typed into.
                FrameworkUnitTestAssertion.Assert(textboxRequiredForPostback.IsLoaded, "Fail: SilverTextBox as 'textboxRequiredForPostback' is not loaded.");

                // Filled before the loop-back checks and left unchanged for the rest of this form,
                // so it still holds a value when Next is clicked.
                textboxRequiredForPostback.Text = "Britannia";

                // Both loop-back buttons must start hidden and disabled. The WithWait variants are
                // used because their state follows field values rather than being fixed at load.
                FrameworkUnitTestAssertion.Assert(loopBackButton0.IsHiddenWithWait(), "'Loop Back Button1' is visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(loopBackButton0.IsDisabledWithWait(), "Loop Back Button1' is enabled when InitiallyEnabled is set to false.");
                FrameworkUnitTestAssertion.Assert(loopBackButton1.IsHiddenWithWait(), "'Loop Back Button2' is visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(loopBackButton1.IsDisabledWithWait(), "'Loop Back Button2' is enabled when InitiallyEnabled is set to false.");

                // These two values are the ones the assertions below expect to make both buttons
                // visible and enabled.
                textBox1.Text = "dalrovel";
                textBox2.Text = "decisions";

                // Each button is checked for both visibility and enablement, since the messages
                // tie each state to its own setting.
                FrameworkUnitTestAssertion.Assert(loopBackButton0.IsVisibleWithWait(), "'Loop Back Button1' is not visible after entering valid value inside 'Textbox1'.");
                FrameworkUnitTestAssertion.Assert(loopBackButton0.IsEnabledWithWait(), "'Loop Back Button1' is not enabled after entering valid value inside 'Textbox1'.");
                FrameworkUnitTestAssertion.Assert(loopBackButton1.IsVisibleWithWait(), "'Loop Back Button2' is not visible after entering valid value inside 'Textbox2'.");
                FrameworkUnitTestAssertion.Assert(loopBackButton1.IsEnabledWithWait(), "'Loop Back Button2' is not enabled after entering valid value inside 'Textbox2'.");

                // Different values must flip both buttons back to hidden and disabled, so the rule
                // is exercised in both directions and not only once.
                textBox1.Text = "abc";
                textBox2.Text = "xyz";
                FrameworkUnitTestAssertion.Assert(loopBackButton0.IsHiddenWithWait(), "'Loop Back Button1' is visible when invalid value entered inside textebox1.");
                FrameworkUnitTestAssertion.Assert(loopBackButton0.IsDisabledWithWait(), "Loop Back Button1' is enabled when invalid value entered inside textebox1.");
                FrameworkUnitTestAssertion.Assert(loopBackButton1.IsHiddenWithWait(), "'Loop Back Button2' is visible when invalid value entered inside textebox2.");
                FrameworkUnitTestAssertion.Assert(loopBackButton1.IsDisabledWithWait(), "'Loop Back Button2' is enabled when invalid value entered inside textebox2.");

                //###deploy-client### VALIDATE GOTO CONTROL: Set focus on next form with control name specified
                nextButton.SetFocus();
                // Focus is set before the click. The next form opens in the same dialog, which is
                // why its controls are looked up through formDialog again.
                nextButton.Click();

                // Looked up only after the Next click, because these controls belong to the second
                // form.
                SilverLoopBackButton loopBackButtonOnNextForm = formDialog.GetComponentByID<SilverLoopBackButton>("58ec472d-38b5-44f3-8b5e-c4640a30edfc");
                SilverButton submitButton = formDialog.GetComponentByID<SilverButton>("fd263113-33f0-4f3c-8857-eff5f61683a8");

                loopBackButtonOnNextForm.SetFocus();
                // Per the messages, this button's visible and enabled state comes from flow data
                // mapped from the previous form, so it depends on the values entered above.
                FrameworkUnitTestAssertion.Assert(loopBackButtonOnNextForm.IsVisibleWithWait(), "'Loop Back Button On Second Form' is not visible when Initially Visible from flow data value is mapped as true from previous form.");
                FrameworkUnitTestAssertion.Assert(loopBackButtonOnNextForm.IsEnabledWithWait(), "'Loop Back Button On Second Form' is not enabled when Initially Enabled from flow data value is mapped as true from previous form.");

                submitButton.Click();
                // The next RunFlow on the page is clicked only after this dialog has closed.
                formDialog.WaitForFormDialogClosed();

                //###deploy-client### VALIDATE RunFlowAsLink component
                runFlowAsLink.Click();
                // Same pattern as the first dialog: click, spinner wait, wrap the dialog, then
                // assert it is displayed.
                page.WaitForPortalSpinner();
                FormDialog formDialog2 = new FormDialog(page);
                FrameworkUnitTestAssertion.Assert(formDialog2.IsDialogDisplayed(), "Form dialog is not displayed when clicked on the run flow link button");

                //###deploy-client### VALIDATE DataFlow is successfully run from RunFlowAsLink component
                SilverCurrencyBox currencyBox = formDialog2.GetComponentByID<SilverCurrencyBox>("e7baf5a0-6429-4004-b93a-5a805bf76363");
                // Both controls are checked for load before the value is set, so a missing control
                // fails with its own message rather than a later error.
                SilverButton submitBtn2 = formDialog2.GetComponentByID<SilverButton>("4eb2de9f-9abd-4b13-b046-6a061c73ed0f");
                FrameworkUnitTestAssertion.Assert(currencyBox.IsLoaded, "Fail: SilverCurrencyBox is not loaded.");
                FrameworkUnitTestAssertion.Assert(submitBtn2.IsLoaded, "Fail: SilverButton is not loaded.");
                // Submitting this value should bring the same value back on the next form of the
                // flow.
                currencyBox.ValueAsDouble = 4567731.12;
                submitBtn2.Click();
                // Waits for the submit to finish before any control of the following form is read.
                formDialog2.WaitForFormSubmit();

                SilverLabel labelDoubleValue = formDialog2.GetComponentByID<SilverLabel>("47c4e1af-1491-4b48-8f8e-890c7c9b092d");
                // The currency box and submit button are fetched again after the submit instead of
                // reusing the earlier objects, because the form has moved on and the old
                // references point to the previous form.
                currencyBox = formDialog2.GetComponentByID<SilverCurrencyBox>("e7baf5a0-6429-4004-b93a-5a805bf76363");
                submitBtn2 = formDialog2.GetComponentByID<SilverButton>("4eb2de9f-9abd-4b13-b046-6a061c73ed0f");

                FrameworkUnitTestAssertion.Assert(currencyBox.IsLoaded, "Fail: SilverCurrencyBox is not loaded.");
                FrameworkUnitTestAssertion.Assert(submitBtn2.IsLoaded, "Fail: SilverButton is not loaded.");
                // Exact double equality: it passes only when the value read back converts to the
                // same double as the literal. On failure the message shows the box's Text, not
                // ValueAsDouble.
                FrameworkUnitTestAssertion.Assert(currencyBox.ValueAsDouble == 4567731.12, "Fail: Value is not matching on next form expected value is '4567731.12', but getting '" + currencyBox.Text + "'");

                // A second submit ends the flow, which is expected to close the dialog.
                submitBtn2.Click();
                formDialog.WaitForFormDialogClosed();

                //###deploy-client### VALIDATE RunFlowAsImageButton component
                runFlowAsImageButton.Click();
                // Opens the third dialog, which holds the sortable checkbox lists.
                page.WaitForPortalSpinner();
                FormDialog formDialog3 = new FormDialog(page);
                FrameworkUnitTestAssertion.Assert(formDialog3.IsDialogDisplayed(), "Form dialog is not displayed when clicked on the run flow image button");

                //###deploy-client### VALIDATE SilverSortable CheckboxList
                SilverSortableCheckBoxList silverSortableCheckBoxListText = formDialog3.GetComponentByID<SilverSortableCheckBoxList>("be12714c-bbfa-4da2-902e-8afc2cf92fe8");
                // The second list's items are expected to change with the selection in the first
                // list, as the data flow messages below describe.
                SilverSortableCheckBoxList phoneCheckList = formDialog3.GetComponentByID<SilverSortableCheckBoxList>("5ca11bd4-5a1a-4c3d-b158-3473169fcf69");

                FrameworkUnitTestAssertion.Assert(silverSortableCheckBoxListText.IsLoaded, "Fail: SilverSortableCheckBoxList as 'staticInputCheckBoxList' is not loaded.");
                FrameworkUnitTestAssertion.Assert(phoneCheckList.IsLoaded, "Fail: SilverSortableCheckBoxList as 'phonesCheckBoxList' is not loaded.");

                // Selecting every item in the first list is what feeds the data flow that fills
                // phoneCheckList.
                silverSortableCheckBoxListText.SelectAll();

                // Waits for checkboxes before reading, since the list is filled by a data flow
                // after the selection above.
                phoneCheckList.WaitForCheckBoxes();
                bool select = phoneCheckList.HasCheckBoxes("Iphone 8", "MI note 4");
                // On failure, the message lists every checkbox that is present, joined with
                // commas, for comparison with the two expected names.
                FrameworkUnitTestAssertion.Assert(select, "'phonesCheckBoxList' on 'CheckBoxList Data Flow Test Form' is not get populated correctly via DataFlow expected: 'Iphone 8, MI note 4' getting:" + string.Join(",", phoneCheckList.AllCheckBoxes));

                // Unchecking one item in the first list should leave only the other item in
                // phoneCheckList once the data flow runs again.
                silverSortableCheckBoxListText.Uncheck("Iphone 8");

                // Waits again, because the list is rebuilt after the uncheck and could otherwise
                // be read in its previous state.
                phoneCheckList.WaitForCheckBoxes();
                select = phoneCheckList.HasCheckBoxes("MI note 4");
                FrameworkUnitTestAssertion.Assert(select, "'phonesCheckBoxList' on 'CheckBoxList Data Flow Test Form' is not get populated correctly via DataFlow expected: 'MI note 4' getting:" + string.Join(",", phoneCheckList.AllCheckBoxes));
                // This dialog is closed without a submit; only the data flow behaviour was under
                // test.
                formDialog3.CloseFormDialog();
                formDialog.WaitForFormDialogClosed();

                //###deply_client### VALIDATE RunFlowAsPrimaryActionButton component
                runFlowAsPrimaryActionButton.Click();
                page.WaitForPortalSpinner();
                FormDialog formDialog4 = new FormDialog(page);
                // The fourth dialog holds a checkbox list with both a required rule and a custom
                // validation rule.
                FrameworkUnitTestAssertion.Assert(formDialog4.IsDialogDisplayed(), "Form dialog is not displayed when clicked on the run flow primary button");

                //###deply_client### VALIDATE SilverCheckBox List Control
                SilverCheckBoxList checkBoxList = formDialog4.GetComponentByID<SilverCheckBoxList>("db22250b-0e82-4e8f-b9f5-35374b999448");
                SilverButton submitButton2 = formDialog4.GetComponentByID<SilverButton>("95fc2f07-2620-44ee-a571-7c3b893dd564");

                FrameworkUnitTestAssertion.Assert(checkBoxList.IsLoaded, "Fail: SilverSortableCheckBoxList as 'checkBoxListWithValidationRule' is not loaded.");
                FrameworkUnitTestAssertion.Assert(submitButton2.IsLoaded, "Fail: SilverButton is not loaded.");
                // Submitting with nothing selected is what triggers the validations that are
                // asserted next.
                submitButton2.Click();
                // Validation messages are read only after the submit has finished.
                formDialog4.WaitForFormSubmit();
                // DataName is set before the validation helpers are called, since they run on this
                // model object.
                checkBoxList.DataName = "selected CheckBoxList With validation rule";
                // Expected text of the custom rule's message; HasValidationWithMessage below looks
                // for this string.
                string errMsg = "BMW CheckBox must be checked";

                // The required validation and the custom rule message are checked separately, so
                // either one failing gives its own message.
                bool isValidationAppeared = checkBoxList.HasRequiredValidation();
                FrameworkUnitTestAssertion.Assert(isValidationAppeared, "Required validation is not working for CheckBoxList form control  on 'CheckBoxList Custom Validation Style Test Form'");
                isValidationAppeared = checkBoxList.HasValidationWithMessage(errMsg);
                FrameworkUnitTestAssertion.Assert(isValidationAppeared, "Fatal Validation rule is not working for CheckBoxList form control  on 'CheckBoxList Custom Validation Style Test Form'");
                // Selecting this one item satisfies the rule whose message is held in errMsg.
                checkBoxList.Selected = new string[] { "BMW" };
                // Waits until every validation is gone rather than checking once, so a message
                // that is still clearing does not fail the test.
                FrameworkUnitTestAssertion.Assert(checkBoxList.WaitUntilAllValidationsGone(), "Validation is present on the 'CheckBoxList With validation rule' even after satisfying the rule on 'CheckBoxList Custom Validation Style Test Form'");
                formDialog4.CloseFormDialog();
                formDialog.WaitForFormDialogClosed();

                //###deploy-client### VALIDATE RunFlowAsSecondaryActionButton component
                runFlowAsSecondaryActionButton.Click();
                page.WaitForPortalSpinner();
                FormDialog formDialog5 = new FormDialog(page);
                // The fifth dialog checks focus handling and key triggers on a close button.
                FrameworkUnitTestAssertion.Assert(formDialog5.IsDialogDisplayed(), "Form dialog is not displayed when clicked on the run flow secondary button");

                //###deploy-client### VALIDATE SilverClose Button Control
                SilverTextBox firstTextBox = formDialog5.GetComponentByID<SilverTextBox>("abe84452-b13a-4bb3-bb6b-fc9e2603a74d");
                SilverTextBox secondTextBox = formDialog5.GetComponentByID<SilverTextBox>("e7022056-10b5-4fd6-8c2d-e14b039eb109");
                FrameworkUnitTestAssertion.Assert(firstTextBox.IsLoaded, "Fail: SilverTextBox 'firstTextBox' is not loaded");
                // The first box supplies text that a key-triggered data flow copies into the
                // second box.
                FrameworkUnitTestAssertion.Assert(secondTextBox.IsLoaded, "Fail: SilverTextBox 'secondTextBox' is not loaded");

                SilverButton nextButton2 = formDialog5.GetComponentByID<SilverButton>("2d970985-3cf8-404a-8478-fe0d70dd470d");
                // The Next button is never clicked; it is only the expected focus target of the
                // 'c' key trigger.
                SilverCloseButton closeButton = formDialog5.GetComponentByID<SilverCloseButton>("9dfb3c78-a5b1-4d64-90f8-289150175b4e");

                //Verifying initially focus property is working or not using SilverCloseButton component
                FrameworkUnitTestAssertion.Assert(closeButton.IsLoaded, "Fail: SilverCloseButton is not loaded");
                // Per the message, the close button has tabIndex -1 and must hold focus as soon as
                // the form loads.
                FrameworkUnitTestAssertion.Assert(closeButton.IsActiveWithWait(), "Fail: SilverCloseButton control with tabIndex-1 does not have focus on form load.");

                // This value is what the key-triggered data flow is expected to copy into
                // secondTextBox.
                firstTextBox.Text = "Testing";
                //Verifying empty set focus property is working or not using SilverCloseButton component
                closeButton.SetFocus();
                // Focus is set again after typing into firstTextBox, and then confirmed, so that
                // the keys sent next go to the close button.
                FrameworkUnitTestAssertion.Assert(closeButton.IsActiveWithWait(), "Fail: SilverCloseButton control does not get focused, even after setting focus on it.");

                //Testing KeyTrigger is working or not using SilverCloseButton component
                closeButton.SendKey("d");
                // Waits until secondTextBox shows the text typed into firstTextBox, which shows
                // that the 'd' key ran the data flow.
                secondTextBox.AssertUntilTextMatch("Testing", "Fail: KeyTrigger - Run DataFlow , Text of secondTextBox is not matching with text of firstTextBox after running data flow by pressing key 'd'.");
                // Focus must still be on the close button after the data flow runs, or the
                // following 'c' key would not reach it.
                FrameworkUnitTestAssertion.Assert(closeButton.IsActiveWithWait(), "Fail: The focus of SilverCloseButton control has gone, after running data flow.");

                closeButton.SendKey("c");
                // The 'c' key trigger moves focus to the Next button; IsActiveWithWait checks that
                // it is now the focused element.
                FrameworkUnitTestAssertion.Assert(nextButton2.IsActiveWithWait(), "Fail: KeyTrigger - Goto Control, nextButton control does not get focused, even after setting focus on it by pressing key 'c'.");

                // Clicking the close button ends this dialog; the page-level checks below run only
                // after it has closed.
                closeButton.Click();
                formDialog.WaitForFormDialogClosed();

                //Verify runFlowAsButton Visibility and Enability and also verify RunFlowAsButton HelpMessage
                FrameworkUnitTestAssertion.Assert(runFlowAsButton.IsVisible, "Fail: runFlowAsButton is not visible, even after making its 'Initially Visible' property as true.");
                // The only use of the RunFlow fetched without a ButtonType: it must not be
                // visible.
                FrameworkUnitTestAssertion.Assert(!initiallyHiddenRunFlow.IsVisible, "Fail: InitiallyHiddenRunFlow is visible, even after making its 'Initially Visible' property as false.");
                // Enablement is checked both ways: the image button must be enabled and the second
                // link must not be.
                FrameworkUnitTestAssertion.Assert(runFlowAsImageButton.IsEnable, "Fail: runFlowAsImageButton is not enable, even after making its 'Initially Enable' property as true.");
                FrameworkUnitTestAssertion.Assert(!runFlowAsLink2.IsEnable, "Fail: InitiallyDisabledRunFlow is enable, even after making its 'Initially Enable' property as false.");

                //###deploy-client###Verify runFlowAsButton HelpMessage
                FrameworkUnitTestAssertion.Assert(runFlowAsButton.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched on runFlowAsButton. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + runFlowAsButton.HelpMessage + "'");
            });
        }

        // Reuses the page and RunFlow lookups of BasicPropertyTest but clicks nothing; it only
        // reads computed CSS from the five components.
        [Test]
        public void DisplayAttributeTest()
        {
            // Same page as BasicPropertyTest, so both tests rely on the same component
            // identifiers.
            string pageName = "BasicPropertyTestPage";
            WebTestRunner.RunTest(driver =>
            {
                //###deploy-client###Validate the basic properties of RunFlow component
                HomePage page = new HomePage(driver, RunFlowTest.FolderID, pageName);
                page.WaitForPortalSpinner();
                // The lookup, ButtonType and load check sequence repeats BasicPropertyTest's for
                // the same five identifiers.
                RunFlow runFlowAsButton = page.GetComponentByID<RunFlow>("99b8241a-741f-431d-bd55-27db049e4894");
                runFlowAsButton.ButtonType = ButtonType.Button;
                FrameworkUnitTestAssertion.Assert(runFlowAsButton.IsLoaded, "Fail: RunFlow as 'Button' is not loaded");

                RunFlow runFlowAsLink = page.GetComponentByID<RunFlow>("44cc10d0-439b-4250-bfc3-d9f7af92c4ed");
                runFlowAsLink.ButtonType = ButtonType.Link;
                FrameworkUnitTestAssertion.Assert(runFlowAsLink.IsLoaded, "Fail: RunFlow as 'Link' is not loaded");

                RunFlow runFlowAsImageButton = page.GetComponentByID<RunFlow>("87a23a7b-c7c4-428d-a2ac-368329030abc");
                runFlowAsImageButton.ButtonType = ButtonType.Image;
                FrameworkUnitTestAssertion.Assert(runFlowAsImageButton.IsLoaded, "Fail: RunFlow as 'Image' is not loaded");

                RunFlow runFlowAsPrimaryActionButton = page.GetComponentByID<RunFlow>("1d8f0f84-7d89-45a6-a252-0377c3c94778");
                runFlowAsPrimaryActionButton.ButtonType = ButtonType.PrimaryActionButton;
                FrameworkUnitTestAssertion.Assert(runFlowAsPrimaryActionButton.IsLoaded, "Fail: RunFlow as 'Primary Action Button' is not loaded");

                RunFlow runFlowAsSecondaryActionButton = page.GetComponentByID<RunFlow>("8056b390-f996-4f57-8b2a-53c1f447a530");
                runFlowAsSecondaryActionButton.ButtonType = ButtonType.SecondaryActionButton;
                FrameworkUnitTestAssertion.Assert(runFlowAsSecondaryActionButton.IsLoaded, "Fail: RunFlow as 'Secondary Action Button' is not loaded");
                
                //Verify CSS(Attributes) of runFlowAsButton
                runFlowAsButton.AssertCssStyle("background-color", "rgba(192, 192, 192, 1)", "Fail: Expected background-color is not applied on runFlowAsButton");
                // Colors are written as rgba strings, the form Selenium reports for computed
                // colors, so a hex or named color in an expectation would not match.
                runFlowAsButton.AssertCssStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on runFlowAsButton");
                runFlowAsButton.AssertCssStyle("border-style", "solid", "Fail: Expected border-style is not applied on runFlowAsButton");
                // Every RunFlow is expected to have a solid border of 2px; only the colors differ
                // between them.
                runFlowAsButton.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on runFlowAsButton");

                //Verify CSS(Attributes) of runFlowAsLink
                runFlowAsLink.AssertCssStyle("color", "rgba(255, 0, 0, 1)", "Fail: Expected color is not applied on font of runFlowAsLink");
                // The link, primary and secondary checks also include the font color, which the
                // button and image checks leave out.
                runFlowAsLink.AssertCssStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Expected background-color is not applied on runFlowAsLink");
                runFlowAsLink.AssertCssStyle("border-color", "rgba(0, 0, 0, 255)", "Fail: Expected border-color is not applied on runFlowAsLink");
                runFlowAsLink.AssertCssStyle("border-style", "solid", "Fail: Expected border-style is not applied on runFlowAsLink");
                runFlowAsLink.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on runFlowAsLink");

                //Verify CSS(Attributes) of runFlowAsImageButton
                runFlowAsImageButton.AssertCssStyle("background-color", "rgba(0, 128, 0, 1)", "Fail: Expected background-color is not applied on runFlowAsImageButton");
                // The image button has no font color check, matching its lack of a text assertion
                // in BasicPropertyTest.
                runFlowAsImageButton.AssertCssStyle("border-color", "rgba(0, 0, 0, 255)", "Fail: Expected border-color is not applied on runFlowAsImageButton");
                runFlowAsImageButton.AssertCssStyle("border-style", "solid", "Fail: Expected border-style is not applied on runFlowAsImageButton");
                runFlowAsImageButton.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on runFlowAsImageButton");

                //Verify CSS(Attributes) of runFlowAsPrimaryActionButton
                runFlowAsPrimaryActionButton.AssertCssStyle("color", "rgba(255, 0, 0, 1)", "Fail: Expected color is not applied on font of runFlowAsPrimaryActionButton");
                // The primary action button's background differs from the link's and secondary
                // button's, so each type's styling is told apart.
                runFlowAsPrimaryActionButton.AssertCssStyle("background-color", "rgba(250, 235, 215, 1)", "Fail: Expected background-color is not applied on runFlowAsPrimaryActionButton");
                runFlowAsPrimaryActionButton.AssertCssStyle("border-color", "rgba(0, 0, 0, 255)", "Fail: Expected border-color is not applied on runFlowAsPrimaryActionButton");
                runFlowAsPrimaryActionButton.AssertCssStyle("border-style", "solid", "Fail: Expected border-style is not applied on runFlowAsPrimaryActionButton");
                runFlowAsPrimaryActionButton.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on runFlowAsPrimaryActionButton");

                //Verify CSS(Attributes) of runFlowAsSecondaryActionButton
                runFlowAsSecondaryActionButton.AssertCssStyle("color", "rgba(0, 0, 255, 1)", "Fail: Expected color is not applied on font of runFlowAsSecondaryActionButton");
                // The secondary action button shares its background with the link but has its own
                // font color.
                runFlowAsSecondaryActionButton.AssertCssStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Expected background-color is not applied on runFlowAsSecondaryActionButton");
                runFlowAsSecondaryActionButton.AssertCssStyle("border-color", "rgba(0, 0, 0, 255)", "Fail: Expected border-color is not applied on runFlowAsSecondaryActionButton");
                runFlowAsSecondaryActionButton.AssertCssStyle("border-style", "solid", "Fail: Expected border-style is not applied on runFlowAsSecondaryActionButton");
                runFlowAsSecondaryActionButton.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on runFlowAsSecondaryActionButton");
            });
        }

        // Checks that RunFlow text shows up translated when the page is opened under a different
        // account.
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Uses the five-argument HomePage constructor, which takes an account name and a
                // second string, unlike the three-argument one used by the other tests.
                HomePage page = new HomePage(driver, RunFlowTest.FolderID, "BasicPropertyTestPage", "TRANSLATION ACCOUNT", "decisions");
                page.WaitForPortalSpinner();

                // A different RunFlow identifier from the button checked in BasicPropertyTest,
                // though on a page with the same name.
                RunFlow runFlowAsButton = page.GetComponentByID<RunFlow>("eeb08dc0-1072-48fc-a557-134b9d579b39");
                runFlowAsButton.ButtonType = ButtonType.Button;
                FrameworkUnitTestAssertion.Assert(runFlowAsButton.IsLoaded, "Fail: RunFlow as 'runFlowAsButton' is not loaded.");

                //Validate Translation on runFlowAsButton component
                string expectedRunFlowButtonText = "Perevod";
                // Exact, case-sensitive comparison with the translated label; on failure the
                // message shows the text that was actually found.
                FrameworkUnitTestAssertion.Assert(runFlowAsButton.Text.Equals(expectedRunFlowButtonText), "Fail:Given button text is expected to be translated on runFlowAsButton. expected: " + expectedRunFlowButtonText + ", but getting '" + runFlowAsButton.Text + "'");
            });
        }
    }
}
