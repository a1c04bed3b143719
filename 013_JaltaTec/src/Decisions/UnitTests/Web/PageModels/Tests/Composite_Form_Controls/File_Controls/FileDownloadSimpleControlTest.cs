/*
 * Checks how the single-file download control renders and responds to rules on live flow forms,
 * driving a browser through WebTestRunner. Each test opens a flow page by id and waits for the
 * portal spinner. It then looks up page models by component id and asserts on their load state,
 * text, help message, visibility and enabled state. SetButtonType is called on each download
 * control before any of its text or state is read, choosing ButtonType.Button or ButtonType.Link.
 * After a form submit, the visibility test fetches controls again rather than reusing references
 * taken from an earlier form.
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
    /// Fixture grouped under the "Simple Form Controls" category; each test is independent and
    /// opens its own flow page.
    /// </summary>
    [TestFixture]
    [FrameworkUnitTestCategory("Simple Form Controls")]
    public class FileDownloadSimpleControlTest : BaseUnitTest
    {
        [Test]
        public void BasicPropertyTest()
        {
            // All steps run inside the lambda that RunTest calls with the browser driver, so
            // nothing here touches the driver outside that call.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the flow that holds both download controls; the trailing comment names
                // that flow.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "3d8f1f9e-887e-11eb-9bd1-0c9d9266b5e4");//FileDownloadSimpleControlTest
                // Components are looked up only after the spinner clears, so the lookups below
                // find the rendered form.
                runFlowPage.WaitForPortalSpinner();

                FileDownloadSimpleControl fileDownloadSimpleControl = runFlowPage.GetComponentByID<FileDownloadSimpleControl>("ff089189-d7d7-4c92-b79d-54e7887b9d70");
                // This control's text is checked as a button, so it is given ButtonType.Button
                // before any assertion reads it.
                fileDownloadSimpleControl.SetButtonType(ButtonType.Button);

                FileDownloadSimpleControl fileDownloadSimpleControlLink = runFlowPage.GetComponentByID<FileDownloadSimpleControl>("c83e4d9b-b3ad-48ca-af6e-d4ad0d28b011");
                // The second control is checked as a link, so its type is set to ButtonType.Link.
                fileDownloadSimpleControlLink.SetButtonType(ButtonType.Link);

                // Load checks come before the text checks, so a control missing from the form
                // fails with its own message rather than inside a text assertion.
                FrameworkUnitTestAssertion.Assert(fileDownloadSimpleControl.IsLoaded, "Fail: File download simple control is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(fileDownloadSimpleControlLink.IsLoaded, "Fail: File download link simple control is not loaded on the form.");

                // Each control is checked both for its label and for its button or link text; the
                // label strings differ because one label is static and the other comes from a data
                // name.
                fileDownloadSimpleControl.AssertLabelText("File Download Button With Static Label and Help Message", "given as static");
                fileDownloadSimpleControl.AssertButtonText("Download as ZIP", "Fail: Not getting expected text on the button");
                fileDownloadSimpleControlLink.AssertLabelText("File Download Button With Label From Data Name", "given from data name");
                fileDownloadSimpleControlLink.AssertButtonText("Download File As Link Button", "Fail: Not getting expected text on the link.");

                //FileDownloadSimpleControl - GetHelpMessage
                FrameworkUnitTestAssertion.Assert(fileDownloadSimpleControl.HelpMessage == WebTestConstants.HelpMessage,$"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{ fileDownloadSimpleControl.HelpMessage}'");
            });
        }

        /// <summary>
        /// Steps through rule-driven visibility and enabled state on page one, then through
        /// data-bound visibility and enabled state on page two, with submits in between.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Opens the visibility-rule flow; its first page holds the two text boxes that
                // drive the rules.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "62392c64-888d-11eb-9bd1-0c9d9266b5e4");//FileDownloadSimpleControlVisibilityRuleTest
                runFlowPage.WaitForPortalSpinner();

                // Typing "show" here makes the download control visible, and typing "enable" into
                // the next box enables it.
                TextBoxCompositeControl showTextBox = runFlowPage.GetComponentByID<TextBoxCompositeControl>("e0d78901-0c8e-4402-9f9e-17ea2ddb975f");
                TextBoxCompositeControl enableTextBox = runFlowPage.GetComponentByID<TextBoxCompositeControl>("5173314f-4a11-4c3a-a3d6-7ab7e5a4ef35");

                FileDownloadSimpleControl fileDownloadSimpleControl = runFlowPage.GetComponentByID<FileDownloadSimpleControl>("52af95fc-1a1d-4665-bccb-4e6b09d9a6a5");
                fileDownloadSimpleControl.SetButtonType(ButtonType.Button);
                // This button submits the current page; the same id is used again later on another
                // page.
                var clickBtn = runFlowPage.GetComponentByID<ButtonCompositeControl>("05a8885c-4801-4769-8154-1b46a760c935");
                // The initial hidden state is read at once with IsVisible, because nothing has yet
                // been done that could change it.
                FrameworkUnitTestAssertion.Assert(!fileDownloadSimpleControl.IsVisible(), "Fail: fileDownload control is still visible when InitiallyVisible is set to false.");


                // Making fileDownloadSimpleControl visible by entering 'show' in show text box:

                showTextBox.Text = "show";
                // The waiting variant is used because the rule reacts to the typed text and the
                // control may not appear at once.
                FrameworkUnitTestAssertion.Assert(fileDownloadSimpleControl.IsVisibleWithWait(),
                    "Fail: fileDownload control is not visible via visibility rule, after entering 'show' text into showTextBox. ");
                // A visible control is still expected to be disabled until the enable rule fires,
                // so visibility and enabled state are checked as separate steps.
                FrameworkUnitTestAssertion.Assert(fileDownloadSimpleControl.IsDisabled(),
                    "Fail: fileDownload control gets enabled after making it visible.");


                // Making fileDownloadSimpleControl enabled by entering 'enable' in enable text box:

                enableTextBox.Text = "enable";
                // Waits for the enable rule to take effect after "enable" is typed.
                FrameworkUnitTestAssertion.Assert(fileDownloadSimpleControl.IsEnabledWithWait(),
                    "Fail: fileDownload control is not enable via visibility rule, after entering 'enable' text into enableTextBox.");


                //Click on the submit button to get control into its initial state, where fileDownload control is invisible and disabled.
                clickBtn.Click();
                // Page-two controls are looked up only after the submit completes, so the lookups
                // hit the new form.
                runFlowPage.WaitForFormSubmit();


                //Go to Page-2: FileDownloadSimpleControlVisibilityRuleTestPage2 that contains all 3 file controls with their visibility and enable property bind to a data name.
                FileDownloadSimpleControl fileDownloadSimpleControlPageTwo = runFlowPage.GetComponentByID<FileDownloadSimpleControl>("51e2055a-e477-4210-910d-6a4d5e00d419");
                // On page two this control is handled as a link and the next one as a button.
                fileDownloadSimpleControlPageTwo.SetButtonType(ButtonType.Link);

                FileDownloadSimpleControl fileDownloadSimpleControlLinkPageTwo = runFlowPage.GetComponentByID<FileDownloadSimpleControl>("9efa3df1-4bbb-411a-ae84-5f1e49ea3a59");
                fileDownloadSimpleControlLinkPageTwo.SetButtonType(ButtonType.Button);

                var submitBtn = runFlowPage.GetComponentByID<ButtonCompositeControl>("0105ce5b-fff8-4fcc-957f-adcbdda696b0");
                // With no data bound yet, one control is expected hidden and the other disabled,
                // matching their initial settings.
                FrameworkUnitTestAssertion.Assert(!fileDownloadSimpleControlPageTwo.IsVisible(), "Fail: fileDownload control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(fileDownloadSimpleControlLinkPageTwo.IsDisabled(), "Fail: fileDownload control is still enabled when InitiallyEnable is set to false.");


                //Click on the submit button to get all 3 initial controls (inluding checkbox-visible and checkbox-enable) initialized to null, which means their default values will be used for visible/non-visible and enable/disable.
                submitBtn.Click();
                // Waits for the submit to finish before the checkbox page is read.
                runFlowPage.WaitForFormSubmit();


                // Given flowDataCheckBox_Visible and flowDataCheckBox_Enable Data initalized to 'null', values of the control will be set from what is set in their default setting.
                // So, Setting the value of those both checkbox to true, making respective controls visible and enabled, going back and forth to the fileDownload controls page.

                var flowDataCheckBoxVisible = runFlowPage.GetComponentByID<CheckBoxCompositeControl>("16283f05-3d4f-4120-a7a1-66325ad20c29");
                // The two checkboxes supply the Visible and Enable flow data that page two binds
                // to.
                var flowDataCheckBoxEnable = runFlowPage.GetComponentByID<CheckBoxCompositeControl>("ebcc850b-28f9-4da4-a399-bb5d051af119");
                // The button is fetched again by the same id, because the earlier reference was
                // taken from a form that has since been submitted.
                clickBtn = runFlowPage.GetComponentByID<ButtonCompositeControl>("05a8885c-4801-4769-8154-1b46a760c935");
                // Setting both checkboxes to true makes the page-two controls visible and enabled
                // when that page is shown again.
                flowDataCheckBoxVisible.Value = true;
                flowDataCheckBoxEnable.Value = true;


                //Submit button       
                clickBtn.Click();
                // Waits for the return to page two before the controls are looked up.
                runFlowPage.WaitForFormSubmit();


                //Go back to Page-2: FileDownloadSimpleControl file controls.
                fileDownloadSimpleControlPageTwo = runFlowPage.GetComponentByID<FileDownloadSimpleControl>("51e2055a-e477-4210-910d-6a4d5e00d419");
                // Fresh references are needed here, because the earlier ones belong to the
                // page-two form shown before the submits.
                fileDownloadSimpleControlPageTwo.SetButtonType(ButtonType.Link);

                fileDownloadSimpleControlLinkPageTwo = runFlowPage.GetComponentByID<FileDownloadSimpleControl>("9efa3df1-4bbb-411a-ae84-5f1e49ea3a59");
                fileDownloadSimpleControlLinkPageTwo.SetButtonType(ButtonType.Button);

                // Uses the waiting variants, since the bound values apply when the page is
                // rendered again.
                FrameworkUnitTestAssertion.Assert(fileDownloadSimpleControlPageTwo.IsVisibleWithWait(),"Fail: fileDownload control is not visible, even when passing value as true to its Visible Flow Data.");
                FrameworkUnitTestAssertion.Assert(fileDownloadSimpleControlLinkPageTwo.IsEnabledWithWait(), "Fail: fileDownload control is not enabled, even when passing value as true to its Enable Flow Data.");
            });
        }

        /// <summary>
        /// Reopens the basic-property flow under a translation account and checks which button text
        /// comes through translated.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Same flow id as BasicPropertyTest, now opened with the translation account's
                // credentials.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "3d8f1f9e-887e-11eb-9bd1-0c9d9266b5e4","TRANSLATION ACCOUNT","<translation-account-password>");//FileDownloadSimpleControlTest
                runFlowPage.WaitForPortalSpinner();

                // Same control id as in BasicPropertyTest, so its text can be compared with the
                // untranslated run.
                FileDownloadSimpleControl fileDownloadSimpleControl = runFlowPage.GetComponentByID<FileDownloadSimpleControl>("ff089189-d7d7-4c92-b79d-54e7887b9d70");
                fileDownloadSimpleControl.SetButtonType(ButtonType.Button);

                FileDownloadSimpleControl fileDownloadSimpleControlNotTranslatedText = runFlowPage.GetComponentByID<FileDownloadSimpleControl>("385342ff-9e75-41ff-bf5a-652407fd49a6");
                fileDownloadSimpleControlNotTranslatedText.SetButtonType(ButtonType.Button);

                // This control is expected to keep the same text it shows in BasicPropertyTest.
                fileDownloadSimpleControl.AssertButtonText("Download as ZIP", "Fail: Not getting expected button text when 'Translate Text' property is set to false.");
                // The expected string contains the HTML entity &#39;, so it matches only if the
                // button text comes back in that encoded form.
                fileDownloadSimpleControlNotTranslatedText.AssertButtonText("Skachat&#39; kak ZIP", "Fail: Not getting expected button text when 'Translate Text' property is set to true.");
            });
        }
    }
}
