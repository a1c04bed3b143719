/*
 * Checks the multi-file download control on live flow forms, following the same open, wait,
 * look-up and assert pattern as the single-file tests. The basic test also reads the files each
 * control holds: it checks file counts and names through UploadFiles, and calls AssertNoFile on a
 * control that has no input. The visibility test repeats the single-file rule sequence without
 * setting button types. It reuses the same text-box, button and checkbox ids, so both flows depend
 * on those components having the same ids. Controls are fetched again after each submit, and the
 * translation test reopens the basic flow under a translation account.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls.File_Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls.File_Controls
{
    /// <summary>
    /// Fixture in the "Simple Form Controls" category; each test opens its own flow page, so the
    /// tests share no state.
    /// </summary>
    [TestFixture]
    [FrameworkUnitTestCategory("Simple Form Controls")]
    public class FilesDownloadSimpleControlTest : BaseUnitTest
    {
        [Test]
        public void BasicPropertyTest()
        {
            // RunTest supplies the browser driver, and every step below runs within that call.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the flow holding the three multi-file download controls.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "c2649c38-8c99-11eb-9bdf-0c9d9266b5e4");
                // Lookups wait for the spinner so the components are rendered.
                runFlowPage.WaitForPortalSpinner();

                FilesDownloadSimpleControl downloadSimpleControl = runFlowPage.GetComponentByID<FilesDownloadSimpleControl>("102251dc-eaaa-419b-8bb3-cc76d4b29597");
                // The button type is set only on controls whose button or link text is checked;
                // the help-message control is used only for label, help-message and file checks.
                downloadSimpleControl.SetButtonType(ButtonType.Button);

                // This control is read only for its label, help message and the absence of files.
                FilesDownloadSimpleControl downloadSimpleControlWithHelpMessage = runFlowPage.GetComponentByID<FilesDownloadSimpleControl>("0e9e8072-bfbe-4371-b7b1-d07940c57a1e");
                FilesDownloadSimpleControl downloadSimpleControlWithNameAsLink = runFlowPage.GetComponentByID<FilesDownloadSimpleControl>("f51667c6-cc11-4a07-9190-5cf462f3acc5");
                // This control's files are checked later and its text is read in TranslationTest,
                // where it is handled as a link.
                downloadSimpleControlWithNameAsLink.SetButtonType(ButtonType.Link);

                // Only the first control's load state is asserted; the others are exercised
                // directly by the checks below.
                FrameworkUnitTestAssertion.Assert(downloadSimpleControl.IsLoaded, "Fail: Files download simple control is not loaded on the form");

                // The expected button text is the plain "Button", the same value TranslationTest
                // expects when the text is not translated.
                downloadSimpleControl.AssertButtonText("Button", "Fail: Not getting expected text on the button");
                downloadSimpleControlWithHelpMessage.AssertLabelText("Files Download With No Input", "given from data name");

                //FilesDownloadSimpleControl - GetHelpMessage
                FrameworkUnitTestAssertion.Assert(downloadSimpleControlWithHelpMessage.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{downloadSimpleControlWithHelpMessage.HelpMessage}'");
                // The control with no input must hold no file, in contrast to the two controls
                // below, which each hold exactly one.
                downloadSimpleControlWithHelpMessage.AssertNoFile();

                //FilesDownloadSimpleControl - GetFile
                downloadSimpleControl.UploadFiles.AssertUploadFileCount(1, "Fail: Not getting expected upload files count when given files as input.");
                // The count of 1 together with this name check shows that the single attached file
                // is the named one.
                FrameworkUnitTestAssertion.Assert(downloadSimpleControl.UploadFiles.HasFile("Error page.png"), "Fail: Not getting expected given files as input, expected files name as 'Error page.png'.");
                // The link control gets its file from a different source but is held to the same
                // rule of one file with a known name.
                downloadSimpleControlWithNameAsLink.UploadFiles.AssertUploadFileCount(1, "Fail: Not getting expected upload files count when given files as input from file.");
                FrameworkUnitTestAssertion.Assert(downloadSimpleControlWithNameAsLink.UploadFiles.HasFile("Error in dialog.png"), "Fail: Not getting expected given files as input, expected files name as 'Error in dialog.png'.");
            });
        }

        /// <summary>
        /// Same rule sequence as the single-file visibility test, applied to the multi-file control
        /// with no button types set.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Opens the multi-file visibility-rule flow.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "c2649c55-8c99-11eb-9bdf-0c9d9266b5e4");
                runFlowPage.WaitForPortalSpinner();

                // The text-box ids match those in the single-file visibility flow; typing "show"
                // and "enable" here drives the rules.
                TextBoxCompositeControl showTextBox = runFlowPage.GetComponentByID<TextBoxCompositeControl>("e0d78901-0c8e-4402-9f9e-17ea2ddb975f");
                TextBoxCompositeControl enableTextBox = runFlowPage.GetComponentByID<TextBoxCompositeControl>("5173314f-4a11-4c3a-a3d6-7ab7e5a4ef35");

                FilesDownloadSimpleControl filesDownloadSimpleControl = runFlowPage.GetComponentByID<FilesDownloadSimpleControl>("7ad92b23-d167-4790-9257-975b57af0447");
                // Submits the first page; the same id is looked up again after later submits.
                var clickBtn = runFlowPage.GetComponentByID<ButtonCompositeControl>("05a8885c-4801-4769-8154-1b46a760c935");
                // The hidden state is checked straight away, since nothing has run yet that could
                // change it.
                FrameworkUnitTestAssertion.Assert(!filesDownloadSimpleControl.IsVisible(), "Fail: filesDownload control is still visible when InitiallyVisible is set to false.");


                // Making filesDownloadSimpleControl visible by entering 'show' in show text box:
                showTextBox.Text = "show";
                // Waits because the control appears only after the rule reacts to the typed text.
                FrameworkUnitTestAssertion.Assert(filesDownloadSimpleControl.IsVisibleWithWait(),
                    "Fail: filesDownload control is not visible via visibility rule, after entering 'show' text into showTextBox. ");
                // Visible but still disabled, because the enable rule has not been triggered.
                FrameworkUnitTestAssertion.Assert(filesDownloadSimpleControl.IsDisabled(),
                    "Fail: filesDownload control gets enabled after making it visible.");


                // Making filesDownloadSimpleControl enabled by entering 'enable' in enable text box:
                enableTextBox.Text = "enable";
                // Waits for the enable rule to apply after "enable" is typed.
                FrameworkUnitTestAssertion.Assert(filesDownloadSimpleControl.IsEnabledWithWait(),
                    "Fail: filesDownload control is not enable via visibility rule, after entering 'enable' text into enableTextBox.");

                //Click on the submit button to get control into its initial state, where filesDownload control is invisible and disabled.
                clickBtn.Click();
                // Page-two lookups must follow the completed submit.
                runFlowPage.WaitForFormSubmit();

                //Go to Page-2: FilesDownloadSimpleControlVisibilityRuleTestPage2 that contains all 3 file controls with their visibility and enable property bind to a data name.
                FilesDownloadSimpleControl fileDownloadSimpleControlPageTwo = runFlowPage.GetComponentByID<FilesDownloadSimpleControl>("28fbaac7-07ef-4b26-b089-0fb602fde787");
                // Unlike the single-file test, the page-two controls here are not given a button
                // type, because no text is read from them.
                FilesDownloadSimpleControl fileDownloadSimpleControlLinkPageTwo = runFlowPage.GetComponentByID<FilesDownloadSimpleControl>("e8e7d32d-6da8-48d2-b2fa-72bf779cab46");

                var submitBtn = runFlowPage.GetComponentByID<ButtonCompositeControl>("0105ce5b-fff8-4fcc-957f-adcbdda696b0");
                // Without bound data, one control is expected hidden and the other disabled,
                // matching their initial settings.
                FrameworkUnitTestAssertion.Assert(!fileDownloadSimpleControlPageTwo.IsVisible(), "Fail: filesDownload control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(fileDownloadSimpleControlLinkPageTwo.IsDisabled(), "Fail: filesDownload control is still enabled when InitiallyEnable is set to false.");

                //Click on the submit button to get all 3 initial controls (inluding checkbox-visible and checkbox-enable) initialized to null, which means their default values will be used for visible/non-visible and enable/disable.
                submitBtn.Click();
                // Waits for the checkbox page to load.
                runFlowPage.WaitForFormSubmit();

                //Given flowDataCheckBox_Visible and flowDataCheckBox_Enable Data initalized to 'null', values of the control will be set from what is set in their default setting.
                //So, Setting the value of those both checkbox to true, making respective controls visible and enabled, going back and forth to the filesDownload controls page.
                var flowDataCheckBoxVisible = runFlowPage.GetComponentByID<CheckBoxCompositeControl>("16283f05-3d4f-4120-a7a1-66325ad20c29");
                // These checkboxes provide the Visible and Enable flow data that page two binds
                // to.
                var flowDataCheckBoxEnable = runFlowPage.GetComponentByID<CheckBoxCompositeControl>("ebcc850b-28f9-4da4-a399-bb5d051af119");
                // The button is fetched again because the earlier reference came from a form that
                // has since been submitted.
                clickBtn = runFlowPage.GetComponentByID<ButtonCompositeControl>("05a8885c-4801-4769-8154-1b46a760c935");
                // True values make the page-two controls visible and enabled on the return visit.
                flowDataCheckBoxVisible.Value = true;
                flowDataCheckBoxEnable.Value = true;

                //Submit button       
                clickBtn.Click();
                // Waits for page two to reload before the controls are looked up again.
                runFlowPage.WaitForFormSubmit();

                //Go back to Page-2: FilesDownloadSimpleControl file controls.
                fileDownloadSimpleControlPageTwo = runFlowPage.GetComponentByID<FilesDownloadSimpleControl>("28fbaac7-07ef-4b26-b089-0fb602fde787");
                // The references are refreshed because the earlier ones point at the page-two form
                // shown before the submits.
                fileDownloadSimpleControlLinkPageTwo = runFlowPage.GetComponentByID<FilesDownloadSimpleControl>("e8e7d32d-6da8-48d2-b2fa-72bf779cab46");

                // The waiting variants allow for the bound values being applied as the page
                // renders.
                FrameworkUnitTestAssertion.Assert(fileDownloadSimpleControlPageTwo.IsVisibleWithWait(), "Fail: filesDownload control is not visible, even when passing value as true to its Visible Flow Data.");
                FrameworkUnitTestAssertion.Assert(fileDownloadSimpleControlLinkPageTwo.IsEnabledWithWait(), "Fail: filesDownload control is not enabled, even when passing value as true to its Enable Flow Data.");
            });
        }

        /// <summary>
        /// Opens the basic flow under the translation account and compares the button and link
        /// texts.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Same flow id as BasicPropertyTest, opened with the translation account's
                // credentials.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "c2649c38-8c99-11eb-9bdf-0c9d9266b5e4", "TRANSLATION ACCOUNT", "<translation-account-password>");
                runFlowPage.WaitForPortalSpinner();

                FilesDownloadSimpleControl downloadSimpleControl = runFlowPage.GetComponentByID<FilesDownloadSimpleControl>("102251dc-eaaa-419b-8bb3-cc76d4b29597");
                // The button type is set before the text is read, as in BasicPropertyTest.
                downloadSimpleControl.SetButtonType(ButtonType.Button);

                FilesDownloadSimpleControl downloadSimpleControlWithNameAsLink = runFlowPage.GetComponentByID<FilesDownloadSimpleControl>("f51667c6-cc11-4a07-9190-5cf462f3acc5");
                downloadSimpleControlWithNameAsLink.SetButtonType(ButtonType.Link);

                // The button is expected to show the same "Button" text as in BasicPropertyTest.
                downloadSimpleControl.AssertButtonText("Button", "Fail: Not getting expected button text when 'Translate Text' property is set to false.");
                // The link's expected text differs from the default text, so this assertion passes
                // only if the translation is applied to the link.
                downloadSimpleControlWithNameAsLink.AssertButtonText("Ssylka", "Fail: Not getting expected link text when 'Translate Text' property is set to true.");
            });
        }
    }
}
