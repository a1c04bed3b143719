/*
 * Browser tests for a simple file upload area control on portal forms that are opened by flow id.
 * Each test runs inside WebTestRunner.RunTest, which supplies a driver. The test then opens a
 * RunFlowPage, waits for the portal spinner, and fetches controls by their fixed component ids
 * before asserting anything. BasicPropertyTest checks the label, placeholder link text, help
 * message and required validation. VisibilityRuleTest walks one flow through three forms, checking
 * visibility and enablement driven both by rules and by flow data. TranslationTest reopens the
 * first flow under a translation account and compares link text. The component ids are hard-coded
 * against the flows, so changing a flow means updating the ids here.
 */
using System.IO;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using Welnotec.Components;
using JaltaTec.UnitTests;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls.File_Controls;

namespace Torsanix.UnitTests.Web.PageModels.Tests.Composite_Form_Controls.File_Controls
{
    /// <summary>
    /// Each test opens its own flow from the start, so the tests do not rely on one another or on
    /// run order.
    /// </summary>
    [FrameworkUnitTestCategory("Simple Form Controls")]
    [TestFixture]
    public class FileUploadAreaSimpleControlTest : BaseUnitTest
    {
        /// <summary>
        /// Two upload areas on one form are used, each set up for different assertions. The first
        /// has the static label and help message. The second has the placeholder link text and an
        /// overridden required message.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // TranslationTest opens this same flow id under another account, so both tests
                // read the same two upload areas.
                var portalForm = new RunFlowPage(driver, "61e1c5ce-8bbd-11eb-9bdd-0c9d9266b5e4");
                // Waiting for the spinner first means the lookups below run against the rendered
                // form.
                portalForm.WaitForPortalSpinner();
                FileUploadAreaSimpleControl fileUploadAreaSimpleControl = portalForm.GetComponentByID<FileUploadAreaSimpleControl>("a78850e8-1a6c-4d11-a5a8-abe2eb9da3f4");
                FileUploadAreaSimpleControl fileUploadAreaSimpleControl1 = portalForm.GetComponentByID<FileUploadAreaSimpleControl>("8325b060-2879-4a2f-a25f-4a2045810fa6");
                ButtonCompositeControl submitButton = portalForm.GetComponentByID<ButtonCompositeControl>("2d64facb-ecf0-48f7-9425-2be6edf772e2");

                //Assert with static label and Help Message and static label version of control is loaded or not.
                FrameworkUnitTestAssertion.Assert(fileUploadAreaSimpleControl.IsLoaded, "Fail: File upload area simple control is not loaded on the form.");
                fileUploadAreaSimpleControl.AssertLabelText("File Upload Area With Static Label and Help Message", "given as static");

                //Assert whether fileUploadArea link has placeholder text or not
                fileUploadAreaSimpleControl1.AssertFileUploadLinkText("Choose File", "Fail: Not getting expected text on the file upload area.");

                //Compare Help Message text as per Expectation.
                FrameworkUnitTestAssertion.Assert(
                    fileUploadAreaSimpleControl.HelpMessage == WebTestConstants.HelpMessage,
                                    $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' " +
                                    $"and actual is '{fileUploadAreaSimpleControl.HelpMessage}'"
                );

                //Assert whether required field validation is as expected or not.
                submitButton.Click();
                // Validation shows only after the submit click, so both validation checks must
                // follow it. The first is checked against the name 'File Upload Area', and the
                // second against the overridden message text.
                fileUploadAreaSimpleControl.AssertHasRequiredValidation("File Upload Area");
                fileUploadAreaSimpleControl1.AssertHasValidationWithMessage("Override required Message");
            });
        }

        /// <summary>
        /// One flow is walked across three forms. The first form tests text-box rules for
        /// visibility and enablement. The second checks two other upload areas that start hidden
        /// and disabled. The third sets checkboxes and submits, and the test then expects those two
        /// controls to be visible and enabled.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var portalForm = new RunFlowPage(driver, "61e1c5e3-8bbd-11eb-9bdd-0c9d9266b5e4");
                portalForm.WaitForPortalSpinner();

                TextBoxCompositeControl showTextBox = portalForm.GetComponentByID<TextBoxCompositeControl>("e0d78901-0c8e-4402-9f9e-17ea2ddb975f");
                TextBoxCompositeControl enableTextBox = portalForm.GetComponentByID<TextBoxCompositeControl>("5173314f-4a11-4c3a-a3d6-7ab7e5a4ef35");
                FileUploadAreaSimpleControl fileUploadAreaSimpleControlVisible = portalForm.GetComponentByID<FileUploadAreaSimpleControl>("15873493-38d8-4d6f-b588-aad622301d73");

                ButtonCompositeControl submitButton = portalForm.GetComponentByID<ButtonCompositeControl>("05a8885c-4801-4769-8154-1b46a760c935");

                // Checking fileUploadArea control Visibility when InitiallyVisible flag is false
                FrameworkUnitTestAssertion.Assert(
                    !fileUploadAreaSimpleControlVisible.IsVisible(),
                    "Fail: fileUploadArea control is still visible when InitiallyVisible is set to false."
                );

                // Checking fileUploadArea control is visible when typing 'show' in textbox
                showTextBox.Text = "show";
                // The control appears only after the rule reacts to the text change, so this check
                // waits. The negative check above uses the immediate IsVisible.
                FrameworkUnitTestAssertion.Assert(
                    fileUploadAreaSimpleControlVisible.IsVisibleWithWait(),
                    "Fail: fileUploadArea control is not visible via visibility rule, after entering 'show' text into showTextBox. "
                );

                // Checking fileUploadArea control remains disabled when InitiallyEnable flag is false
                FrameworkUnitTestAssertion.Assert(
                    fileUploadAreaSimpleControlVisible.IsDisabled(),
                    "Fail: fileUploadArea control gets enabled after making it visible."
                );

                // Visibility and enablement are separate rules. Showing the control leaves it
                // disabled until the second text box receives 'enable'.
                enableTextBox.Text = "enable";
                FrameworkUnitTestAssertion.Assert(
                    fileUploadAreaSimpleControlVisible.IsEnabledWithWait(),
                    "Fail: fileUploadArea control is not enable via visibility rule, after entering 'enable' text into enableTextBox."
                );

                // Submitting moves the flow to the next form. WaitForFormSubmit has to finish
                // before the lookups below, or they would run against the first form.
                submitButton.Click();
                portalForm.WaitForFormSubmit();

                // These two controls belong to the second form and are hidden or disabled by their
                // initial flags alone, with no rule involved.
                FileUploadAreaSimpleControl fileUploadAreaSimpleControlInvisible = portalForm.GetComponentByID<FileUploadAreaSimpleControl>("e2397dc1-fe44-4b11-a9b7-c410b8eff786");
                FileUploadAreaSimpleControl fileUploadAreaSimpleControlDisable = portalForm.GetComponentByID<FileUploadAreaSimpleControl>("951de8a9-30c8-4a01-a159-6f16fe0cd650");
                ButtonCompositeControl submitButton1 = portalForm.GetComponentByID<ButtonCompositeControl>("0105ce5b-fff8-4fcc-957f-adcbdda696b0");

                FrameworkUnitTestAssertion.Assert(
                    !fileUploadAreaSimpleControlInvisible.IsVisible(),
                    "Fail: fileUploadArea control is still visible when InitiallyVisible is set to false."
                );
                FrameworkUnitTestAssertion.Assert(
                    fileUploadAreaSimpleControlDisable.IsDisabled(),
                    "Fail: fileUploadArea control is still enabled when InitiallyEnable is set to false."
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

                // Both upload areas are fetched again on return, because the earlier references
                // were taken before two submits.
                fileUploadAreaSimpleControlInvisible = portalForm.GetComponentByID<FileUploadAreaSimpleControl>("e2397dc1-fe44-4b11-a9b7-c410b8eff786");
                fileUploadAreaSimpleControlDisable = portalForm.GetComponentByID<FileUploadAreaSimpleControl>("951de8a9-30c8-4a01-a159-6f16fe0cd650");
                FrameworkUnitTestAssertion.Assert(
                    fileUploadAreaSimpleControlInvisible.IsVisibleWithWait(),
                    "Fail: fileUploadArea control is not visible, even when passing value as true to its Visible Flow Data."
                );
                FrameworkUnitTestAssertion.Assert(
                    fileUploadAreaSimpleControlDisable.IsEnabledWithWait(),
                    "Fail: fileUploadArea control is not enabled, even when passing value as true to its Enable Flow Data."
                );
            });
        }

        /// <summary>
        /// Opens BasicPropertyTest's flow as a translation account. The variable names are swapped
        /// relative to that test: Link1 is the static-label control and Link is the placeholder
        /// control.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var portalForm = new RunFlowPage(driver, "61e1c5ce-8bbd-11eb-9bdd-0c9d9266b5e4", "TRANSLATION ACCOUNT", "<password>");
                portalForm.WaitForPortalSpinner();

                FileUploadAreaSimpleControl fileUploadAreaSimpleControlLink = portalForm.GetComponentByID<FileUploadAreaSimpleControl>("8325b060-2879-4a2f-a25f-4a2045810fa6");
                FileUploadAreaSimpleControl fileUploadAreaSimpleControlLink1 = portalForm.GetComponentByID<FileUploadAreaSimpleControl>("a78850e8-1a6c-4d11-a5a8-abe2eb9da3f4");

                // Checking the file upload area text without and with translation
                fileUploadAreaSimpleControlLink1.AssertFileUploadLinkText("File Upload", "Fail: Not getting expected file upload area text when 'Translate Text' property is set to false.");
                // The control with Translate Text off keeps its configured 'File Upload' text. The
                // control with it on shows the translation account's text in place of 'Choose
                // File'.
                fileUploadAreaSimpleControlLink.AssertFileUploadLinkText("Vyberite fayl", "Fail: Not getting expected file upload area text when 'Translate Text' property is set to true.");
            });
        }
    }
}
