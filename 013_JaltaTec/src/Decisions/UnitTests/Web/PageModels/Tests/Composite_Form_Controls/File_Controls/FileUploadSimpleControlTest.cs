/*
 * Browser tests for the file upload simple control, each run through WebTestRunner with a driver.
 * Every test opens a flow run page by its ID, waits for the portal spinner, fetches components by
 * fixed IDs with GetComponentByID, and checks them with FrameworkUnitTestAssertion or the
 * controls' own Assert helpers. Each FileUploadSimpleControl is given its button style (button,
 * link or clip) with SetButtonType right after it is fetched and before it is checked. After a
 * click that moves to another form, the test waits for the submit and then fetches the new form's
 * components afresh.
 */
using JaltaTec.UnitTests;
namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls.File_Controls
{
    using JaltaTec.UnitTests.Web;
    using JaltaTec.UnitTests.Web.PageModels;
    using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls.File_Controls;
    using TorveNor.Utilities.FrameworkUnitTests;
    using NUnit.Framework;

    /// <summary>
    /// Unit tests for file upload simple control.
    /// </summary>
    [FrameworkUnitTestCategory("Simple Form Controls")]
    [TestFixture]
    public class FileUploadSimpleControlTest : BaseUnitTest
    {
        /// <summary>
        /// Tests the basic properties of file upload simple control.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            // Three upload controls on one form, one per button style, are checked for loading,
            // label text, button text and help message. The form is then submitted with no file
            // chosen, so that the required validation can be checked afterwards.
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage pageModel = new RunFlowPage(driver, "fb745031-8b02-11eb-9bd9-0c9d9266b5e4");
                pageModel.WaitForPortalSpinner();
                var buttonFileUpload = pageModel.GetComponentByID<FileUploadSimpleControl>("3eed384e-de34-4682-ae96-5a32251cb486");
                buttonFileUpload.SetButtonType(ButtonType.Button);
                var linkFileUpload = pageModel.GetComponentByID<FileUploadSimpleControl>("311e101d-4d7e-42de-8525-7500cd7da63d");
                linkFileUpload.SetButtonType(ButtonType.Link);
                var clipFileUpload = pageModel.GetComponentByID<FileUploadSimpleControl>("d73eea3b-0734-481b-a670-b1f43feb41e5");
                clipFileUpload.SetButtonType(ButtonType.Clip);
                var submitButton = pageModel.GetComponentByID<Controls.Composite_Form_Controls.ButtonCompositeControl>("2d64facb-ecf0-48f7-9425-2be6edf772e2");

                FrameworkUnitTestAssertion.Assert(buttonFileUpload.IsLoaded, "Fail: File upload button simple control is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(linkFileUpload.IsLoaded, "Fail: File upload link simple control is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(clipFileUpload.IsLoaded, "Fail: File upload clip simple control is not loaded on the form.");
                // Only the button and link styles have their label and button text checked; the
                // clip control takes part only in the validation check.
                buttonFileUpload.AssertLabelText("File UploadButton With Static Label and Help Message", "given as static");
                buttonFileUpload.AssertButtonText("File Upload", "Fail: Not getting expected text on the button");
                linkFileUpload.AssertLabelText("File Upload LInk With Label From Data Name", "given from data name");
                linkFileUpload.AssertButtonText("Select File To Upload", "Fail: Not getting expected text on the link.");
                FrameworkUnitTestAssertion.Assert(buttonFileUpload.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{buttonFileUpload.HelpMessage}'");
                // No file is chosen and no WaitForFormSubmit follows, so the same component
                // objects are checked for validation afterwards. The button control expects
                // required validation for the name "File Upload", and the clip control expects an
                // overridden message.
                submitButton.Click();
                buttonFileUpload.AssertHasRequiredValidation("File Upload");
                clipFileUpload.AssertHasValidationWithMessage("Override Required Message");
            });
        }

        /// <summary>
        /// Visibility rule test for button file upload, link file upload and clip file upload.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            // Covers rules and flow data that drive visibility and enablement. On the first form,
            // a hidden upload control is revealed and then enabled by typing into two text boxes.
            // On the second form, two controls start hidden or disabled. The test then returns to
            // the first form, ticks two check boxes and moves on again, expecting those two
            // controls to become visible and enabled.
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage pageModel = new RunFlowPage(driver, "fb745025-8b02-11eb-9bd9-0c9d9266b5e4");
                pageModel.WaitForPortalSpinner();
                var showTextBoxControl = pageModel.GetComponentByID<Controls.Composite_Form_Controls.TextBoxCompositeControl>("e0d78901-0c8e-4402-9f9e-17ea2ddb975f");
                var enableTextBoxControl = pageModel.GetComponentByID<Controls.Composite_Form_Controls.TextBoxCompositeControl>("5173314f-4a11-4c3a-a3d6-7ab7e5a4ef35");
                var fileUploadSimpleButtonFileUpload = pageModel.GetComponentByID<FileUploadSimpleControl>("db8b4d97-38c3-49cc-9b40-dba05c6fdb43");
                fileUploadSimpleButtonFileUpload.SetButtonType(ButtonType.Button);
                var nextButton = pageModel.GetComponentByID<Controls.Composite_Form_Controls.ButtonCompositeControl>("05a8885c-4801-4769-8154-1b46a760c935");

                // The order matters: the control must be hidden before 'show' is typed, and still
                // disabled after it appears, because enabling is a separate rule keyed on the
                // other text box. The waiting checks are used wherever a rule has to take effect
                // first; the plain checks read the initial state.
                FrameworkUnitTestAssertion.Assert(!fileUploadSimpleButtonFileUpload.IsVisible(), "Fail: fileUpload control is still visible when InitiallyVisible is set to false.");
                showTextBoxControl.Text = "show";
                FrameworkUnitTestAssertion.Assert(fileUploadSimpleButtonFileUpload.IsVisibleWithWait(), "Fail: fileUpload control is not visible via visibility rule, after entering 'show' text into showTextBox. ");
                FrameworkUnitTestAssertion.Assert(fileUploadSimpleButtonFileUpload.IsDisabled(), "Fail: fileUpload control gets enabled after making it visible.");
                enableTextBoxControl.Text = "enable";
                FrameworkUnitTestAssertion.Assert(fileUploadSimpleButtonFileUpload.IsEnabledWithWait(), "Fail: fileUpload control is not enable via visibility rule, after entering 'enable' text into enableTextBox.");
                // Waiting for the submit before fetching lets the lookups below find the second
                // form's controls.
                nextButton.Click();
                pageModel.WaitForFormSubmit();

                var visibleFalseFileUploadSimpleLinkFileUpload = pageModel.GetComponentByID<FileUploadSimpleControl>("d8f4235d-9efd-4acd-acf1-b30d7dca8a6e");
                visibleFalseFileUploadSimpleLinkFileUpload.SetButtonType(ButtonType.Link);
                var enabledFalseFileUploadSimpleClipFileUpload = pageModel.GetComponentByID<FileUploadSimpleControl>("0c518a68-a2f4-4bab-a255-8412a3fadf1d");
                enabledFalseFileUploadSimpleClipFileUpload.SetButtonType(ButtonType.Clip);
                var previousButton = pageModel.GetComponentByID<Controls.Composite_Form_Controls.ButtonCompositeControl>("0105ce5b-fff8-4fcc-957f-adcbdda696b0");
                // Initial state on the second form: the link-style control is configured hidden
                // and the clip-style control disabled.
                FrameworkUnitTestAssertion.Assert(!visibleFalseFileUploadSimpleLinkFileUpload.IsVisible(), "Fail: fileUpload control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(enabledFalseFileUploadSimpleClipFileUpload.IsDisabled(), "Fail: fileUpload control is still enabled when InitiallyEnable is set to false.");
                // Goes back to the first form so the check boxes can be set; their values feed the
                // second form's visible and enable flow data.
                previousButton.Click();
                pageModel.WaitForFormSubmit();

                var enableVisibleTrueCheckBoxControl = pageModel.GetComponentByID<Controls.Composite_Form_Controls.CheckBoxCompositeControl>("16283f05-3d4f-4120-a7a1-66325ad20c29");
                var enableEnableTrueCheckboxControl = pageModel.GetComponentByID<Controls.Composite_Form_Controls.CheckBoxCompositeControl>("ebcc850b-28f9-4da4-a399-bb5d051af119");
                // Next is fetched again instead of reusing the object from before the two submits,
                // in the same way the upload controls are fetched again below.
                nextButton = pageModel.GetComponentByID<Controls.Composite_Form_Controls.ButtonCompositeControl>("05a8885c-4801-4769-8154-1b46a760c935");
                enableVisibleTrueCheckBoxControl.Value = true;
                enableEnableTrueCheckboxControl.Value = true;
                nextButton.Click();
                pageModel.WaitForFormSubmit();

                // Second visit to the second form: with both check boxes ticked, the same two
                // controls must now be visible and enabled, checked with the waiting variants.
                visibleFalseFileUploadSimpleLinkFileUpload = pageModel.GetComponentByID<FileUploadSimpleControl>("d8f4235d-9efd-4acd-acf1-b30d7dca8a6e");
                visibleFalseFileUploadSimpleLinkFileUpload.SetButtonType(ButtonType.Link);
                enabledFalseFileUploadSimpleClipFileUpload = pageModel.GetComponentByID<FileUploadSimpleControl>("0c518a68-a2f4-4bab-a255-8412a3fadf1d");
                enabledFalseFileUploadSimpleClipFileUpload.SetButtonType(ButtonType.Clip);
                FrameworkUnitTestAssertion.Assert(visibleFalseFileUploadSimpleLinkFileUpload.IsVisibleWithWait(), "Fail: fileUpload control is not visible, even when passing value as true to its Visible Flow Data.");
                FrameworkUnitTestAssertion.Assert(enabledFalseFileUploadSimpleClipFileUpload.IsEnabledWithWait(), "Fail: fileUpload control is not enabled, even when passing value as true to its Enable Flow Data.");
            });
        }

        /// <summary>
        /// Keyboard trigger, actions test for link file upload.
        /// </summary>
        [Test]
        public void KeyTriggerTest()
        {
            // Checks the keyboard triggers set on a button-style upload control: 'v' runs
            // validation, 'd' runs a data flow, 'c' moves focus to Next and 't' triggers Next's
            // action. Each key is sent while the upload control holds focus, and IsActiveWithWait
            // confirms that focus before the key is sent. The steps depend on each other: the
            // provider text box must be filled before 'd' so there is a value to copy, and 't'
            // comes last because it leaves the form.
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage pageModel = new RunFlowPage(driver, "aef6b385-8b0a-11eb-9bd9-0c9d9266b5e4");
                pageModel.WaitForPortalSpinner();
                var dataProviderTextBoxControl = pageModel.GetComponentByID<Controls.Composite_Form_Controls.TextBoxCompositeControl>("b9d323b3-b8d5-4e2d-aaab-815a6d4d5208");
                var dataConsumerTextBoxControl = pageModel.GetComponentByID<Controls.Composite_Form_Controls.TextBoxCompositeControl>("63b53263-1de0-450b-b4ef-1ee993730cff");
                var nextButtonControl = pageModel.GetComponentByID<Controls.Composite_Form_Controls.ButtonCompositeControl>("aeb0f2db-da47-43e7-9169-6d636731b193");
                var fileUploadSimpleButtonFileUploadControl = pageModel.GetComponentByID<FileUploadSimpleControl>("98e2154e-ee56-4671-8514-a0033c0d843a");
                fileUploadSimpleButtonFileUploadControl.SetButtonType(ButtonType.Button);
                FrameworkUnitTestAssertion.Assert(fileUploadSimpleButtonFileUploadControl.IsLoaded, "Fail: fileUpload control is not loaded on the form.");
                fileUploadSimpleButtonFileUploadControl.SetFocus();
                FrameworkUnitTestAssertion.Assert(fileUploadSimpleButtonFileUploadControl.IsActiveWithWait(), "Fail: FileUpload control does not has focus after setting focus on it.");
                // The provider text box is still empty at this point, so running validation must
                // flag it with the empty-text message.
                fileUploadSimpleButtonFileUploadControl.SendKey("v");
                FrameworkUnitTestAssertion.Assert(dataProviderTextBoxControl.HasValidationWithMessage("TextBox can not be empty."), "Fail: KeyTrigger - Run Validation, dataProviderTextBox control does not have validation after pressing key 'v'.");
                // Entering text both clears that validation and gives the data flow triggered by
                // 'd' a value to copy into the consumer text box.
                dataProviderTextBoxControl.Text = "Testing";
                dataProviderTextBoxControl.AssertUntilTextMatch("Testing", 5, "Fail: dataProviderTextBox does not has entered value.");
                FrameworkUnitTestAssertion.Assert(dataProviderTextBoxControl.WaitUntilAllValidationsGone(), "Fail: Validation is not gone from the dataProviderTextBox after entering a value.");

                fileUploadSimpleButtonFileUploadControl.SetFocus();
                FrameworkUnitTestAssertion.Assert(fileUploadSimpleButtonFileUploadControl.IsActiveWithWait(), "Fail: FileUpload control does not has focus after setting focus on it.");
                fileUploadSimpleButtonFileUploadControl.SendKey("d");
                dataConsumerTextBoxControl.AssertUntilTextMatch("Testing", 5, "Fail: KeyTrigger - Run DataFlow , Text of dataConsumerTextBox is not matching with text of dataProviderTextBox after running data flow by pressing key 'd'.");

                // Sent without refocusing, relying on focus staying on the upload control after
                // 'd'; success is seen as Next becoming the active element.
                fileUploadSimpleButtonFileUploadControl.SendKey("c");
                FrameworkUnitTestAssertion.Assert(nextButtonControl.IsActiveWithWait(), "Fail: KeyTrigger - Goto Control, nextButton control does not get focused, even after setting focus on it by pressing key 'c'.");

                // Focus has to be restored because 'c' moved it onto Next.
                fileUploadSimpleButtonFileUploadControl.SetFocus();
                FrameworkUnitTestAssertion.Assert(fileUploadSimpleButtonFileUploadControl.IsActiveWithWait(), "Fail: FileUpload control does not has focus after setting focus on it.");
                // 't' clicks Next through the trigger, so the test waits for the submit and proves
                // it happened by finding a button that belongs to the following form.
                fileUploadSimpleButtonFileUploadControl.SendKey("t");
                pageModel.WaitForFormSubmit();
                var previousButtonControl = pageModel.GetComponentByID<Controls.Composite_Form_Controls.ButtonCompositeControl>("2d64facb-ecf0-48f7-9425-2be6edf772e2");
                FrameworkUnitTestAssertion.Assert(previousButtonControl.IsLoaded, "Fail: KeyTrigger - TrigerAction, previous button control does not loaded on second form, after pressing key 't' to trigger action (i.e. click on nextButton).");
            });
        }

        /// <summary>
        /// Translation test for file upload simple control.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            // Opens the same flow as BasicPropertyTest, but under another account passed to
            // RunFlowPage so that translations apply. The button-style control has translation
            // turned off and keeps its source text, while a link-style control with translation on
            // must show the translated text.
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage pageModel = new RunFlowPage(driver, "fb745031-8b02-11eb-9bd9-0c9d9266b5e4", "TRANSLATION ACCOUNT", "decisions");
                pageModel.WaitForPortalSpinner();
                var fileuploadSimpleButtonFileUpload = pageModel.GetComponentByID<FileUploadSimpleControl>("3eed384e-de34-4682-ae96-5a32251cb486");
                fileuploadSimpleButtonFileUpload.SetButtonType(ButtonType.Button);
                var fileuploadSimpleLinkFileUpload = pageModel.GetComponentByID<FileUploadSimpleControl>("3768e3ee-0426-48d5-8320-ea4e171474a4");
                fileuploadSimpleLinkFileUpload.SetButtonType(ButtonType.Link);
                fileuploadSimpleButtonFileUpload.AssertButtonText("File Upload", "Fail: Not getting expected button text when 'Translate Text' property is set to false.");
                fileuploadSimpleLinkFileUpload.AssertButtonText("Fayl zagruzhen", "Fail: Not getting expected button text when 'Translate Text' property is set to true.");
            });
        }
    }
}
