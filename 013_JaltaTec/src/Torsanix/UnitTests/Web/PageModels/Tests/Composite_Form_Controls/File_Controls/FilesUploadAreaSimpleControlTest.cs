/*
 * Browser-driven tests for the files upload area control. Each test passes a lambda to
 * WebTestRunner.RunTest, which supplies the driver. The lambda opens a flow page by id, waits for
 * the portal spinner, looks up controls by their component ids and asserts on them. Any control
 * object fetched before a form submit is fetched again afterwards, because the next page replaces
 * it. The basic and translation tests open the same flow and read the same two upload areas, so
 * their expected link texts differ only by the account that opens the page.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls.File_Controls;

namespace Torsanix.UnitTests.Web.PageModels.Tests.Composite_Form_Controls.File_Controls
{
    [FrameworkUnitTestCategory("Simple Form Controls")]
    [TestFixture]
    public class FilesUploadAreaSimpleControlTest : BaseUnitTest
    {
        /// <summary>
        /// Checks static properties first and submit-time validation after them. That order matters
        /// because clicking submit adds validation messages to the same controls.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage flow = new RunFlowPage(driver, "bdb2194a-8bd2-11eb-9bdd-0c9d9266b5e4");
                // Components are looked up only after the spinner clears, so each id lookup finds
                // a rendered control.
                flow.WaitForPortalSpinner();

                var filesUploadArea =
                    flow.GetComponentByID<FilesUploadAreaSimpleControl>("f2d2c54e-3d60-4c76-8641-2f8c3b63d256");
                var filesUploadAreaOverrideLinkText =
                    flow.GetComponentByID<FilesUploadAreaSimpleControl>("daa1ea19-bc67-4e65-81fb-6077ffd36b84");
                var filesUploadAreaWithFileInput =
                    flow.GetComponentByID<FilesUploadAreaSimpleControl>("b17b730d-9ca9-4826-bf81-9a53c52ece9f");
                var submitButton = flow.GetComponentByID<ButtonCompositeControl>("2d64facb-ecf0-48f7-9425-2be6edf772e2");

                FrameworkUnitTestAssertion.Assert(filesUploadArea.IsLoaded,
                    "Fail: files upload area simple control is not loaded on the form.");
                // This area has no overridden link text; TranslationTest expects "File Upload(s)"
                // on it.
                filesUploadArea.AssertLabelText("Files Upload Area With Static Label and Help Message", "given as static");
                filesUploadAreaOverrideLinkText.AssertFileUploadLinkText("Choose File(s)",
                    "Fail: Not getting expected text on the file upload link text.");
                // The help message must equal the shared constant exactly; the failure text shows
                // both values.
                FrameworkUnitTestAssertion.Assert(
                    filesUploadArea.HelpMessage == WebTestConstants.HelpMessage,
                    $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{filesUploadArea.HelpMessage}'");

                // No WaitForFormSubmit follows this click, and the same control objects are used
                // below. The test therefore relies on the form staying on this page when required
                // validation fails.
                submitButton.Click();
                filesUploadArea.AssertHasRequiredValidation("Files Upload Area");
                filesUploadAreaOverrideLinkText.AssertHasValidationWithMessage("Override required message");
                // This area already holds a file, so it must show no validation at all after the
                // same submit.
                FrameworkUnitTestAssertion.Assert(filesUploadAreaWithFileInput.HasNoValidations(),
                    "Validation is shown on the files upload area which has upload file.");

                filesUploadAreaWithFileInput.UploadFiles.AssertUploadFileCount(1,
                    "Fail: Not getting expected upload files count when given files as input.");
                FrameworkUnitTestAssertion.Assert(
                    filesUploadAreaWithFileInput.UploadFiles.HasFile("Error page.png"),
                    "Fail: Not getting expected given files as input, expected files name as 'Error page.png'.");

                //Behavior Test
                filesUploadAreaWithFileInput.UploadFiles.RemoveFile("Error page.png");
                filesUploadAreaWithFileInput.UploadFiles.AssertUploadFileCount(0,
                    "Fail: Not getting expected upload files count after removing the upload file.");
            });
        }

        /// <summary>
        /// Walks through three form submits: rule-driven visibility and enable state, then empty
        /// flow data, then true flow data.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage flow = new RunFlowPage(driver, "bdb2195c-8bd2-11eb-9bdd-0c9d9266b5e4");
                flow.WaitForPortalSpinner();

                //Loading initial values and validating
                var showTextBox =
                    flow.GetComponentByID<TextBoxCompositeControl>("e0d78901-0c8e-4402-9f9e-17ea2ddb975f");
                var enableTextBox =
                    flow.GetComponentByID<TextBoxCompositeControl>("5173314f-4a11-4c3a-a3d6-7ab7e5a4ef35");
                var filesUploadArea =
                    flow.GetComponentByID<FilesUploadAreaSimpleControl>("80dbb6b0-9fd7-458a-b159-a4e1ac1dc36e");
                var submitButton = flow.GetComponentByID<ButtonCompositeControl>("05a8885c-4801-4769-8154-1b46a760c935");
                // The plain IsVisible check is used for states right after a page load. The
                // WithWait variants below are used after typing, where the rule result may arrive
                // later.
                FrameworkUnitTestAssertion.Assert(!filesUploadArea.IsVisible(),
                    "Fail: filesUploadArea control is still visible when InitiallyVisible is set to false.");

                //Testing visible
                showTextBox.Text = "show";
                FrameworkUnitTestAssertion.Assert(filesUploadArea.IsVisibleWithWait(),
                    "Fail: filesUploadArea control is not visible via visibility rule, after entering 'show' text into showTextBox. ");
                // Visible but still disabled is expected because the enable text has not been
                // entered yet. Typing "enable" before this check would make it fail.
                FrameworkUnitTestAssertion.Assert(filesUploadArea.IsDisabled(),
                    "Fail: filesUploadArea control gets enabled after making it visible.");
                //Testing enable
                enableTextBox.Text = "enable";
                FrameworkUnitTestAssertion.Assert(filesUploadArea.IsEnabledWithWait(),
                    "Fail: filesUploadArea control is not enable via visibility rule, after entering 'enable' text into enableTextBox.");

                //Behavior Test - passing wrong visible/enable data value (i.e. "" in place of true and false)
                submitButton.Click();
                // The next page holds two upload areas. Their visible and enable flow data are
                // given empty strings, and both are expected to stay hidden or disabled.
                flow.WaitForFormSubmit();
                var filesUploadAreaSimpleWrongVisibleData =
                    flow.GetComponentByID<FilesUploadAreaSimpleControl>("ae9dbc9e-8863-4ce7-84bb-c5b9cb377a80");
                var filesUploadAreaSimpleWrongEnableData =
                    flow.GetComponentByID<FilesUploadAreaSimpleControl>("61ae00f3-4620-46bb-9ac4-037cdc3af7d4");
                var submitButtonAfterWrongVisibleEnableData =
                    flow.GetComponentByID<ButtonCompositeControl>("0105ce5b-fff8-4fcc-957f-adcbdda696b0");

                FrameworkUnitTestAssertion.Assert(!filesUploadAreaSimpleWrongVisibleData.IsVisible(),
                    "Fail: filesUploadArea control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(filesUploadAreaSimpleWrongEnableData.IsDisabled(),
                    "Fail: filesUploadArea control is still enabled when InitiallyEnable is set to false.");

                // This submit leads to a page with two checkboxes that feed the visible and enable
                // flow data.
                submitButtonAfterWrongVisibleEnableData.Click();
                flow.WaitForFormSubmit();
                var checkBoxVisibleFlowData =
                    flow.GetComponentByID<CheckBoxCompositeControl>("16283f05-3d4f-4120-a7a1-66325ad20c29");
                var checkBoxEnableFlowData =
                    flow.GetComponentByID<CheckBoxCompositeControl>("ebcc850b-28f9-4da4-a399-bb5d051af119");

                //Get submit button again as we have reloaded the page again (submit), and previous submit button object is no longer displaying
                submitButton = flow.GetComponentByID<ButtonCompositeControl>("05a8885c-4801-4769-8154-1b46a760c935");
                //Passing some data into checkBox visible and enable flow data type and setting up into true
                checkBoxVisibleFlowData.Value = true;
                checkBoxEnableFlowData.Value = true;

                submitButton.Click();
                flow.WaitForFormSubmit();

                //Again Get files upload simple control after reloading the page
                filesUploadAreaSimpleWrongVisibleData =
                    flow.GetComponentByID<FilesUploadAreaSimpleControl>("ae9dbc9e-8863-4ce7-84bb-c5b9cb377a80");
                filesUploadAreaSimpleWrongEnableData =
                    flow.GetComponentByID<FilesUploadAreaSimpleControl>("61ae00f3-4620-46bb-9ac4-037cdc3af7d4");
                // With true instead of empty strings, both areas are expected to become visible
                // and enabled. The waiting variants allow time for that state to apply after load.
                FrameworkUnitTestAssertion.Assert(
                    filesUploadAreaSimpleWrongVisibleData.IsVisibleWithWait(),
                    "Fail: filesUploadArea control is not visible, even when passing value as true to its Visible Flow Data.");
                FrameworkUnitTestAssertion.Assert(
                    filesUploadAreaSimpleWrongEnableData.IsEnabledWithWait(),
                    "Fail: filesUploadArea control is not enabled, even when passing value as true to its Enable Flow Data.");
            });
        }

        /// <summary>
        /// Checks which upload link texts are translated when the page is opened with a translation
        /// account.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(driver =>
                {
                    //Opening with translation account and getting text from system TMS.
                    RunFlowPage flow = new RunFlowPage(driver, "bdb2194a-8bd2-11eb-9bdd-0c9d9266b5e4",
                        "TRANSLATION ACCOUNT", "PASSWORD_PLACEHOLDER");
                    flow.WaitForPortalSpinner();

                    var filesUploadAreaOverrideLinkText =
                        flow.GetComponentByID<FilesUploadAreaSimpleControl>("daa1ea19-bc67-4e65-81fb-6077ffd36b84");
                    var filesUploadArea =
                        flow.GetComponentByID<FilesUploadAreaSimpleControl>("f2d2c54e-3d60-4c76-8641-2f8c3b63d256");

                    // According to its failure message, this area has Translate Text off, so its
                    // default link text must come through unchanged.
                    filesUploadArea.AssertFileUploadLinkText("File Upload(s)",
                        "Fail: Not getting expected file upload link text when 'Translate Text' property is set to false.");
                    // In BasicPropertyTest this same control shows "Choose File(s)". Under this
                    // account it is expected to show the translated text instead.
                    filesUploadAreaOverrideLinkText.AssertFileUploadLinkText("Vyberite fayl (y)",
                        "Fail: Not getting expected file upload link text when 'Translate Text' property is set to true.");
                });
        }
    }
}
