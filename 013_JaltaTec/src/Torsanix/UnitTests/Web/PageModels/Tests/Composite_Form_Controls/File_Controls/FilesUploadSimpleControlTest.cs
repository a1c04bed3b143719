/*
 * Browser tests for the simple files upload control, which renders as a button, a link or a clip.
 * Each test gets a driver from WebTestRunner.RunTest, opens a flow form by id, waits for the
 * portal spinner, and fetches controls by component id. Every files upload control has
 * SetButtonType called on it right after it is fetched, before any other call. BasicPropertyTest
 * covers labels, alignment, validation, and removing a file the form already holds.
 * VisibilityRuleTest follows a three-form path for rule-driven and flow-data-driven visibility and
 * enablement. KeyTriggerTest sends keys to the focused control to fire its configured actions.
 * TranslationTest compares button and link text under a translation account.
 */
using System;
using System.IO;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using Welnotec.Components;
using JaltaTec.UnitTests;
using TorveNor.Design.Properties;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls.File_Controls;

namespace Torsanix.UnitTests.Web.PageModels.Tests.Composite_Form_Controls.File_Controls
{
    /// <summary>
    /// Each test opens its own flow from the start, so no test depends on another having run.
    /// </summary>
    [FrameworkUnitTestCategory("Simple Form Controls")]
    [TestFixture]
    public class FilesUploadSimpleControlTest : BaseUnitTest
    {
        /// <summary>
        /// Uses three controls from one form, one for each ButtonType. The button control carries
        /// the static label and help message. The link control carries an overridden required
        /// message and center/top alignment. The clip control already holds one file when the form
        /// loads.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var portalForm = new RunFlowPage(driver, "e5fbb9d2-8c71-11eb-9bdf-0c9d9266b5e4");
                portalForm.WaitForPortalSpinner();
                FilesUploadSimpleControl filesUploadSimpleButtonControl = portalForm.GetComponentByID<FilesUploadSimpleControl>("5065fc59-9729-426b-9312-0ef86466c25b");
                // The type passed here matches the rendering this control is checked in below; the
                // link and clip controls below are set the same way.
                filesUploadSimpleButtonControl.SetButtonType(ButtonType.Button);

                FilesUploadSimpleControl filesUploadSimpleLinkControl = portalForm.GetComponentByID<FilesUploadSimpleControl>("cef9f756-a27a-4443-853d-6549975d1ce0");
                filesUploadSimpleLinkControl.SetButtonType(ButtonType.Link);

                FilesUploadSimpleControl filesUploadSimpleClipControl = portalForm.GetComponentByID<FilesUploadSimpleControl>("53c45a1e-e512-44d5-ae1a-b6546e20a720");
                filesUploadSimpleClipControl.SetButtonType(ButtonType.Clip);

                ButtonCompositeControl submitButton = portalForm.GetComponentByID<ButtonCompositeControl>("2d64facb-ecf0-48f7-9425-2be6edf772e2");

                //Assert with static label and Help Message and static label version of control is loaded or not.
                FrameworkUnitTestAssertion.Assert(filesUploadSimpleButtonControl.IsLoaded, "Fail: files upload simple control is not loaded on the form.");
                // The label text itself names the button control's left/bottom placement, which
                // the alignment checks below confirm.
                filesUploadSimpleButtonControl.AssertLabelText("Files Upload Button Left Bottom With Static Label and Help Message", "given as static");

                //Assert Link Text
                filesUploadSimpleLinkControl.AssertButtonText("Choose File(s)", "Fail: Not getting expected text on the files upload link.");

                //Compare Help Message text as per Expectation.
                FrameworkUnitTestAssertion.Assert(
                    filesUploadSimpleButtonControl.HelpMessage == WebTestConstants.HelpMessage,
                                    $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' " +
                                    $"and actual is '{filesUploadSimpleButtonControl.HelpMessage}'"
                );

                //Assert Horizontal Alignment of component.
                filesUploadSimpleButtonControl.AssertHorizontalAlignment(LabelAlignment.Left);
                // The two controls are set up with different horizontal alignments, so each
                // assertion checks its own configured value: left for the button and center for
                // the link.
                filesUploadSimpleLinkControl.AssertHorizontalAlignment(LabelAlignment.Center);

                //Assert the Vertical Alignment of component.
                filesUploadSimpleButtonControl.AssertVerticalAlignment(LabelVerticalAlignment.Bottom);
                // Likewise for vertical alignment: bottom for the button control and top for the
                // link control.
                filesUploadSimpleLinkControl.AssertVerticalAlignment(LabelVerticalAlignment.Top);

                //Assert validations on the filesUpload control 
                submitButton.Click();
                // Both validation checks run only after the submit click. The first is checked
                // against the name 'Files Upload', and the second against the overridden message
                // text.
                filesUploadSimpleButtonControl.AssertHasRequiredValidation("Files Upload");
                filesUploadSimpleLinkControl.AssertHasValidationWithMessage("Override required message");

                //Assert no validation on the filesUpload control with uploaded file
                FrameworkUnitTestAssertion.Assert(
                    filesUploadSimpleClipControl.HasNoValidations(),
                    "Validation is shown on the files upload which has upload file."
                );

                //Assert Upload files and its respective functionalities ('Upload File(s)' and 'Remove File(s)')
                filesUploadSimpleClipControl.UploadFiles.AssertUploadFileCount(1, "Fail: Not getting expected upload files count when given files as input.",timeout:5);
                // The clip control starts with exactly one file, Navigation_Error.png, which is
                // why the count of 1 above is expected before any removal.
                FrameworkUnitTestAssertion.Assert(
                    filesUploadSimpleClipControl.UploadFiles.HasFile("Navigation_Error.png"),
                    "Fail: Not getting expected given files as input, expected files name as 'Navigation_Error.png'."
                );

                // Removal goes by file name, so it depends on the name confirmed by HasFile just
                // above.
                filesUploadSimpleClipControl.UploadFiles.RemoveFile("Navigation_Error.png");
                // After removal the list must be empty. This count check gets the same timeout of
                // 5 as the first one, giving the page time to update.
                filesUploadSimpleClipControl.UploadFiles.AssertUploadFileCount(0, "Fail: Not getting expected upload files count after removing the upload file.",timeout:5);
            });
        }

        /// <summary>
        /// Follows the same three-form sequence as the file upload area visibility test, with the
        /// same text box, submit button and checkbox ids. Here the files upload controls use the
        /// button, link and clip types.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var portalForm = new RunFlowPage(driver, "e5fbb9e8-8c71-11eb-9bdf-0c9d9266b5e4");
                portalForm.WaitForPortalSpinner();

                TextBoxCompositeControl showTextBox = portalForm.GetComponentByID<TextBoxCompositeControl>("e0d78901-0c8e-4402-9f9e-17ea2ddb975f");
                TextBoxCompositeControl enableTextBox = portalForm.GetComponentByID<TextBoxCompositeControl>("5173314f-4a11-4c3a-a3d6-7ab7e5a4ef35");
                FilesUploadSimpleControl filesUploadSimpleVisible = portalForm.GetComponentByID<FilesUploadSimpleControl>("6fa76e61-b7f7-496d-8b88-049084834172");
                filesUploadSimpleVisible.SetButtonType(ButtonType.Button);

                ButtonCompositeControl submitButton = portalForm.GetComponentByID<ButtonCompositeControl>("05a8885c-4801-4769-8154-1b46a760c935");

                // Checking filesUpload control Visibility when InitiallyVisible flag is false
                FrameworkUnitTestAssertion.Assert(
                    !filesUploadSimpleVisible.IsVisible(),
                    "Fail: filesUpload control is still visible when InitiallyVisible is set to false."
                );

                // Checking filesUpload control is visible when typing 'show' in textbox
                showTextBox.Text = "show";
                // The control appears only after the visibility rule reacts to the text, so this
                // check waits. The hidden check above uses the immediate IsVisible.
                FrameworkUnitTestAssertion.Assert(
                    filesUploadSimpleVisible.IsVisibleWithWait(),
                    "Fail: filesUpload control is not visible via visibility rule, after entering 'show' text into showTextBox. "
                );

                // Checking filesUpload control remains disabled when InitiallyEnable flag is false
                FrameworkUnitTestAssertion.Assert(
                    filesUploadSimpleVisible.IsDisabled(),
                    "Fail: filesUpload control gets enabled after making it visible."
                );

                // Showing the control did not enable it; enablement has its own rule, triggered by
                // typing 'enable' into the second text box.
                enableTextBox.Text = "enable";
                FrameworkUnitTestAssertion.Assert(
                    filesUploadSimpleVisible.IsEnabledWithWait(),
                    "Fail: filesUpload control is not enable via visibility rule, after entering 'enable' text into enableTextBox."
                );

                // WaitForFormSubmit must finish before the second form's controls are fetched
                // below.
                submitButton.Click();
                portalForm.WaitForFormSubmit();

                FilesUploadSimpleControl filesUploadSimpleInvisible = portalForm.GetComponentByID<FilesUploadSimpleControl>("e5ee0a50-334c-47ec-b36e-15ac1e0307f8");
                // On the second form, the hidden control is a link and the disabled control is a
                // clip. Each is typed right after it is fetched.
                filesUploadSimpleInvisible.SetButtonType(ButtonType.Link);
                FilesUploadSimpleControl filesUploadSimpleDisable = portalForm.GetComponentByID<FilesUploadSimpleControl>("a972dded-9144-4c0a-8cc8-244787ff6704");
                filesUploadSimpleDisable.SetButtonType(ButtonType.Clip);
                ButtonCompositeControl submitButton1 = portalForm.GetComponentByID<ButtonCompositeControl>("0105ce5b-fff8-4fcc-957f-adcbdda696b0");

                FrameworkUnitTestAssertion.Assert(
                    !filesUploadSimpleInvisible.IsVisible(),
                    "Fail: filesUpload control is still visible when InitiallyVisible is set to false."
                );
                FrameworkUnitTestAssertion.Assert(
                    filesUploadSimpleDisable.IsDisabled(),
                    "Fail: filesUpload control is still enabled when InitiallyEnable is set to false."
                );

                // Submitting the second form leads to the form that holds the two checkboxes.
                submitButton1.Click();
                portalForm.WaitForFormSubmit();

                CheckBoxCompositeControl checkboxforVisible = portalForm.GetComponentByID<CheckBoxCompositeControl>("16283f05-3d4f-4120-a7a1-66325ad20c29");
                CheckBoxCompositeControl checkboxForEnable = portalForm.GetComponentByID<CheckBoxCompositeControl>("ebcc850b-28f9-4da4-a399-bb5d051af119");
                // The checkbox form's submit button has the same id as the first form's, so it is
                // fetched again after the page change.
                submitButton = portalForm.GetComponentByID<ButtonCompositeControl>("05a8885c-4801-4769-8154-1b46a760c935");
                checkboxforVisible.Value = true;
                checkboxForEnable.Value = true;
                submitButton.Click();
                portalForm.WaitForFormSubmit();

                // On return, both controls are fetched again and must have their button type set
                // again, because these are new objects.
                filesUploadSimpleInvisible = portalForm.GetComponentByID<FilesUploadSimpleControl>("e5ee0a50-334c-47ec-b36e-15ac1e0307f8");
                filesUploadSimpleInvisible.SetButtonType(ButtonType.Link);

                filesUploadSimpleDisable = portalForm.GetComponentByID<FilesUploadSimpleControl>("a972dded-9144-4c0a-8cc8-244787ff6704");
                filesUploadSimpleDisable.SetButtonType(ButtonType.Clip);
                // Visibility and enablement now come from the checkbox values passed as flow data,
                // so both checks wait for the page to apply them.
                FrameworkUnitTestAssertion.Assert(
                    filesUploadSimpleInvisible.IsVisibleWithWait(),
                    "Fail: filesUpload control is not visible, even when passing value as true to its Visible Flow Data."
                );
                FrameworkUnitTestAssertion.Assert(
                    filesUploadSimpleDisable.IsEnabledWithWait(),
                    "Fail: filesUpload control is not enabled, even when passing value as true to its Enable Flow Data."
                );
            });
        }

        /// <summary>
        /// Each key sent to the focused control fires a different configured action: 'v' runs
        /// validation, 'd' runs the data flow, 'c' moves focus to another control and 't' submits
        /// the form. The control is refocused before 'v', 'd' and 't'. 'c' is sent right after 'd'
        /// without refocusing.
        /// </summary>
        [Test]
        public void KeyTriggerTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var portalForm = new RunFlowPage(driver, "1a623258-a33d-11eb-9c2c-0c9d9266b5e4");
                portalForm.WaitForPortalSpinner();

                TextBoxCompositeControl dataProviderTextBox = portalForm.GetComponentByID<TextBoxCompositeControl>("b9d323b3-b8d5-4e2d-aaab-815a6d4d5208");
                TextBoxCompositeControl dataConsumerTextBox = portalForm.GetComponentByID<TextBoxCompositeControl>("63b53263-1de0-450b-b4ef-1ee993730cff");
                ButtonCompositeControl buttonForGotoControl = portalForm.GetComponentByID<ButtonCompositeControl>("aeb0f2db-da47-43e7-9169-6d636731b193");
                FilesUploadSimpleControl filesUploadSimpleinKeyTrigger = portalForm.GetComponentByID<FilesUploadSimpleControl>("710d97e2-1dbc-422e-ba23-73d6ec5c9292");
                filesUploadSimpleinKeyTrigger.SetButtonType(ButtonType.Link);

                //Assert that filesUpload control is loaded on the form1
                FrameworkUnitTestAssertion.Assert(
                    filesUploadSimpleinKeyTrigger.IsLoaded,
                    "Fail: filesUpload control is not loaded on the form."
                );
                // setting focus on the filesUpload control
                filesUploadSimpleinKeyTrigger.SetFocus();
                // IsActiveWithWait confirms that focus has landed before any key is sent, since a
                // key sent without focus would not reach this control's triggers.
                FrameworkUnitTestAssertion.Assert(
                    filesUploadSimpleinKeyTrigger.IsActiveWithWait(),
                    "Fail: FilesUpload control does not has focus after setting focus on it."
                );

                //Performing "Run Validation" action on the dataProviderTextBox control
                filesUploadSimpleinKeyTrigger.SendKey("v");
                // 'v' validates the data provider text box. That box is still empty, so its
                // required message must appear.
                FrameworkUnitTestAssertion.Assert(
                    dataProviderTextBox.HasValidationWithMessage(validationMessage: "TextBox can not be empty."),
                    "Fail: KeyTrigger - Run Validation, dataProviderTextBox control does not have validation after pressing key 'v'."
                );
                // The entered text clears the validation and gives the data flow a value to copy.
                // The match is awaited, with a limit of 5, before the validation check.
                dataProviderTextBox.Text = "Testing";
                dataProviderTextBox.AssertUntilTextMatch("Testing", 5, "Fail: dataProviderTextBox does not has entered value.");
                FrameworkUnitTestAssertion.Assert(
                    dataProviderTextBox.WaitUntilAllValidationsGone(),
                    "Fail: Validation is not gone from the dataProviderTextBox after entering a value."
                );

                //Performing "Run DataFlow" action on the filesUpload control
                filesUploadSimpleinKeyTrigger.SetFocus();
                // Typing into the text box moved focus away, so the control is focused again
                // before 'd' is sent.
                FrameworkUnitTestAssertion.Assert(
                    filesUploadSimpleinKeyTrigger.IsActiveWithWait(),
                    "Fail: FilesUpload control does not has focus after setting focus on it."
                );
                filesUploadSimpleinKeyTrigger.SendKey("d");
                // 'd' copies the provider's value into the consumer text box, so the consumer must
                // read 'Testing' within 5.
                dataConsumerTextBox.AssertUntilTextMatch(
                    "Testing", 5,
                    "Fail: KeyTrigger - Run DataFlow , Text of dataConsumerTextBox is "
                        + "not matching with text of dataProviderTextBox after running data flow by pressing key 'd'."
                );

                //Performing "goto control" action on the buttonForGotoControl
                filesUploadSimpleinKeyTrigger.SendKey("c");
                // 'c' moves focus to buttonForGotoControl, which leaves the upload control
                // unfocused. That is why it is refocused before 't'.
                FrameworkUnitTestAssertion.Assert(
                    buttonForGotoControl.IsActiveWithWait(),
                    "Fail: KeyTrigger - Goto Control, nextButton "
                        + "control does not get focused, even after setting focus on it by pressing key 'c'."
                );

                // Performing "Trigger Action" (i.e. click on Submit Button) on the filesUpload control  
                filesUploadSimpleinKeyTrigger.SetFocus();
                FrameworkUnitTestAssertion.Assert(
                    filesUploadSimpleinKeyTrigger.IsActiveWithWait(),
                    "Fail: FilesUpload control does not has focus after setting focus on it."
                );
                // 't' submits the form, so the flow moves on to a second form.
                filesUploadSimpleinKeyTrigger.SendKey("t");

                //Assert that the previous button control is present on the second form
                portalForm.WaitForFormSubmit();
                // The second form's previous button has the same id as the submit button in
                // BasicPropertyTest's form. Once it loads, the trigger is shown to have submitted.
                ButtonCompositeControl previousbuttonControlOnSecondForm = portalForm.GetComponentByID<ButtonCompositeControl>("2d64facb-ecf0-48f7-9425-2be6edf772e2");
                FrameworkUnitTestAssertion.Assert(
                    previousbuttonControlOnSecondForm.IsLoaded,
                    "Fail: KeyTrigger - TrigerAction, previous button control does "
                        + "not loaded on second form, after pressing key 't' to trigger action (i.e. click on nextButton)."
                );
            });
        }

        /// <summary>
        /// Reopens BasicPropertyTest's form under a translation account and checks two controls.
        /// Translation is off for the button control and on for the link control.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var portalForm = new RunFlowPage(driver, "e5fbb9d2-8c71-11eb-9bdf-0c9d9266b5e4", "TRANSLATION ACCOUNT", "<password>");
                portalForm.WaitForPortalSpinner();

                FileUploadSimpleControl filesUploadSimpleButtonControl = portalForm.GetComponentByID<FileUploadSimpleControl>("5065fc59-9729-426b-9312-0ef86466c25b");
                filesUploadSimpleButtonControl.SetButtonType(ButtonType.Button);
                FileUploadSimpleControl filesUploadSimpleLinkControl = portalForm.GetComponentByID<FileUploadSimpleControl>("cef9f756-a27a-4443-853d-6549975d1ce0");
                filesUploadSimpleLinkControl.SetButtonType(ButtonType.Link);

                // Checking the button text without translation and the link text with translation
                filesUploadSimpleButtonControl.AssertButtonText("File Upload(s)", "Fail: Not getting expected button text when 'Translate Text' property is set to false.");
                // With Translate Text on, the link shows the translation account's text instead of
                // the 'Choose File(s)' seen in BasicPropertyTest.
                filesUploadSimpleLinkControl.AssertButtonText("Vyberite fayl (y)", "Fail: Not getting expected link text when 'Translate Text' property is set to true.");
            });
        }
    }
}
