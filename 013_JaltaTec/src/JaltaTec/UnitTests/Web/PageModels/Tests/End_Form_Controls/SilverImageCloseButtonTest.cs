/*
 * Runs browser tests for the image close button form control, each inside WebTestRunner with a
 * Selenium driver. Two tests start a flow from a report grid on a home page and work inside the
 * form dialog it opens. The other two open a flow page directly. A shared helper clicks through
 * the first form and waits for the spinner, so the end form is showing before its controls are
 * looked up. Every control is found by a fixed component ID, so the tests only pass against forms
 * that carry exactly those IDs.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.End_Form_Controls;
using JaltaTec.UnitTests.Web.PageModels.Report;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.End_Form_Controls
{
    /// <summary>
    /// The tests share no fields. Each builds its own page objects inside its runner callback, so
    /// they can run in any order.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "End Form Controls")]
    [TestFixture]
    public class SilverImageCloseButtonTest : BaseUnitTest
    {
        /// <summary>
        /// Checks where the confirmation text comes from: the first button's own settings, then
        /// data mapped from the first form into the second button. It then checks the size, help
        /// message and image of a fourth button, and that clicking it closes the dialog.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // The runner hands the driver to the lambda, and every page object in the test is
            // built from it.
            WebTestRunner.RunTest(driver =>
            {
                HomePage percentageHomePage = new HomePage(driver, "30fa47d1-189a-11e9-b3b3-902b34b816c8", "List");
                // Waits up to ten seconds for the portal spinner, because the report part is
                // looked up right after and may not exist yet.
                percentageHomePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                ReportViewerPart reportViewerPart = percentageHomePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                // Grid mode is needed for GridView row actions. Waiting for the spinner after
                // switching makes sure the rows are rendered before one is chosen.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPart.WaitUntilSpinnerGone();
                // Runs the action "Run Flow" on the row "BasicTestFlow", which opens the flow's
                // first form in a dialog.
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("BasicTestFlow", "Run Flow");
                // One FormDialog wraps both the first form and the end form shown after submit, so
                // the same object is used throughout.
                FormDialog flowFormDialog = new FormDialog(percentageHomePage);
                SilverTextBox confirmMessageTextBox = flowFormDialog.GetComponentByID<SilverTextBox>("7d76c909-f8dd-480e-9221-c6602e6578a6");
                SilverTextBox yesTextBox = flowFormDialog.GetComponentByID<SilverTextBox>("350a03e4-7ec3-437e-9b6e-5aece0ea9926");
                SilverTextBox noTextBox = flowFormDialog.GetComponentByID<SilverTextBox>("3d1bd261-b46b-476f-8af5-7aa571e1e64e");
                SilverButton submitButton = flowFormDialog.GetComponentByID<SilverButton>("629b4681-f54a-4f53-93a5-9355f2fdb939");
                // These three strings are mapped into the end form. The second close button later
                // expects exactly this message and these yes/no texts.
                confirmMessageTextBox.Text = "Confirmation Message From Data Mapping";
                yesTextBox.Text = "Yes From Data Mapping";
                noTextBox.Text = "No From Data Mapping";
                submitButton.Click();
                // The end form's controls are only looked up once the spinner is gone, otherwise
                // the lookups could run against the first form.
                flowFormDialog.WaitUntilSpinnerGone();
                SilverImageCloseButton firstImageCloseButton = flowFormDialog.GetComponentByID<SilverImageCloseButton>("f7c0b201-96a3-4b14-88f4-143105740502");
                SilverImageCloseButton secondImageCloseButton = flowFormDialog.GetComponentByID<SilverImageCloseButton>("7c656025-0bc6-4782-b7a1-765ddfec07d4");
                SilverImageCloseButton thirdImageCloseButton = flowFormDialog.GetComponentByID<SilverImageCloseButton>("ac6edeb9-b2c5-47fa-864a-eb12a235637c");
                // ClickToConfirm receives the expected yes/no texts. The message is compared
                // separately and must be the static text set on the control itself.
                ConfirmDialog confirmDialog = firstImageCloseButton.ClickToConfirm("Static Yes Button Text", "Static No Button Text");
                FrameworkUnitTestAssertion.Assert(confirmDialog.GetMessage().Equals("Static Confirmation Message"), $"Fail: Confirmation Message given from Control level does not match. Expected: 'Static Confirmation Message' but Getting: '{confirmDialog.GetMessage()}'");
                // Choosing No keeps the dialog open, and focus is expected to return to the button
                // that raised the confirmation.
                confirmDialog.ClickNo();
                FrameworkUnitTestAssertion.Assert(firstImageCloseButton.IsActive(), "Fail: After clicking on NoButton on confirmation dialog, same close image is not focused.");
                // The second button's texts come from data mapping, so its message must equal the
                // string typed into the first form.
                confirmDialog = secondImageCloseButton.ClickToConfirm("Yes From Data Mapping", "No From Data Mapping");
                FrameworkUnitTestAssertion.Assert(confirmDialog.GetMessage().Equals("Confirmation Message From Data Mapping"), $"Fail: Confirmation Message given via Form Mapping from First Form does not match. Expected: 'Confirmation Message From Data Mapping' but Getting: '{confirmDialog.GetMessage()}'");
                // No is chosen again so the dialog stays open for the remaining checks; the final
                // click depends on the dialog still being open.
                confirmDialog.ClickNo();
                SilverImageCloseButton imageCloseButton = flowFormDialog.GetComponentByID<SilverImageCloseButton>("0f931fca-d262-4691-b1f5-0b129426a22d");
                // The size is compared in pixels against the values configured on the control: 80
                // high and 400 wide.
                FrameworkUnitTestAssertion.Assert(imageCloseButton.Size.Height == 80,
                    $"Fail: ImageCloseButton control is not loaded in given height. Given height '80', loaded in height '{imageCloseButton.Size.Height}'");
                FrameworkUnitTestAssertion.Assert(imageCloseButton.Size.Width == 400,
                    $"Fail: ImageCloseButton control is not loaded in given width. Given width '400', loaded in width '{imageCloseButton.Size.Width}'");
                FrameworkUnitTestAssertion.Assert(imageCloseButton.HelpMessage == WebTestConstants.HelpMessage,
                    $"Fail: Expected help message is not displayed on imageCloseButton control. Expected '{WebTestConstants.HelpMessage}' and actual is '{imageCloseButton.HelpMessage}'");
                // HasImage matches the full source string, query parameters included, so any
                // change to the image or its requested size in the form breaks this check.
                FrameworkUnitTestAssertion.Assert(imageCloseButton.HasImage("/decisions/Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.material-d%7Ccar-directions_100_100.png&width=48&height=48"),
                    "Fail: Image source is not matching, given image is not displayed on SilverImageCloseButton.");
                // A plain Click with no confirmation step handled; the test expects the dialog to
                // close straight away.
                imageCloseButton.Click();
                FrameworkUnitTestAssertion.Assert(flowFormDialog.IsDialogClosed(), "Fail: After clicking on imageCloseButton, form dialog does not get closed.");
            });
        }

        /// <summary>
        /// Checks border styles that reach the button through a CSS class, compared as the computed
        /// strings the browser reports.
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage percentageRunFlowPage = new RunFlowPage(driver, "42ed98c2-189b-11e9-b3b3-902b34b816c8");
                NavigateToEndForm(percentageRunFlowPage);
                SilverImageCloseButton imageCloseButton = percentageRunFlowPage.GetComponentByID<SilverImageCloseButton>("6be5f8da-b790-4998-b895-ddd8080b04a2");
                // Colours must be given in the browser's rgba form. The left border differs from
                // the other three sides, which share one value.
                imageCloseButton.AssertImageButtonStyle("border-width", "3px",
                    "Fail: border-width on 'CloseImageButtonStyle' via CSS class does not match");
                imageCloseButton.AssertImageButtonStyle("border-left-color", "rgba(255, 192, 203, 1)",
                    "Fail: border-left-color on 'CloseImageButtonStyle' via CSS class does not match");
                imageCloseButton.AssertImageButtonStyle("border-right-color", "rgba(51, 102, 255, 1)",
                    "Fail: border-right-color on 'CloseImageButtonStyle' via CSS class does not match");
                imageCloseButton.AssertImageButtonStyle("border-top-color", "rgba(51, 102, 255, 1)",
                    "Fail: border-top-color on 'CloseImageButtonStyle' via CSS class does not match");
                imageCloseButton.AssertImageButtonStyle("border-bottom-color", "rgba(51, 102, 255, 1)",
                    "Fail: border-bottom-color on 'CloseImageButtonStyle' via CSS class does not match");
            });
        }

        /// <summary>
        /// Sets inputs on the first form that drive visibility and enabled rules on the next form,
        /// then checks five close buttons against those rules.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage percentageRunFlowPage = new RunFlowPage(driver, "9cedd1cc-ea62-11e9-97cf-902b34399dbf");
                SilverTextBox bandwidthTextBox = percentageRunFlowPage.GetComponentByID<SilverTextBox>("6f09b857-c24b-46c0-828c-7616b13b3864");
                SilverTextBox downloadedSizeTextBox = percentageRunFlowPage.GetComponentByID<SilverTextBox>("e83a5daa-e7cb-4de8-8f23-ae11e6d06c61");
                SilverCheckBox visibilityCheckBox = percentageRunFlowPage.GetComponentByID<SilverCheckBox>("899aafb6-276e-455f-be4e-efbe8159ecba");
                SilverCheckBox enabledCheckBox = percentageRunFlowPage.GetComponentByID<SilverCheckBox>("ac320566-42fd-4bf0-ae5a-b7baa2320fc0");
                SilverButton button = percentageRunFlowPage.GetComponentByID<SilverButton>("d0c163e9-a563-4dcb-9ef4-9fbf9a58e9bc");
                // Each input is confirmed loaded before its value is set, so a missing control
                // fails with a clear message and not on the setter.
                FrameworkUnitTestAssertion.Assert(bandwidthTextBox.IsLoaded, "Fail: TextBox not present on form load.");
                bandwidthTextBox.Text = "visible";
                FrameworkUnitTestAssertion.Assert(enabledCheckBox.IsLoaded, "Fail: CheckBox not present on form load.");
                enabledCheckBox.Value = true;
                // Submits and waits for the submit to finish before any button of the next form is
                // looked up.
                button.Click();
                percentageRunFlowPage.WaitForFormSubmit();
                SilverImageCloseButton disabledImageCloseButton = percentageRunFlowPage.GetComponentByID<SilverImageCloseButton>("6d0924e3-b965-4b9f-939f-55da608a94d5");
                SilverImageCloseButton visibleImageCloseButton = percentageRunFlowPage.GetComponentByID<SilverImageCloseButton>("0b265c7a-f95f-4a2b-b622-054572a748ec");
                SilverImageCloseButton hiddenImageCloseButton = percentageRunFlowPage.GetComponentByID<SilverImageCloseButton>("00c222f7-162e-4d41-b5da-0e8415789186");
                SilverImageCloseButton enabledImageCloseButton = percentageRunFlowPage.GetComponentByID<SilverImageCloseButton>("b598ded0-75c3-465d-87ba-e37848027c48");
                SilverImageCloseButton initiallyHiddenImageCloseButton = percentageRunFlowPage.GetComponentByID<SilverImageCloseButton>("9eaee372-dd79-444c-b17a-ec4231314366");
                // The WithWait checks poll, because the rules may be applied after the form first
                // renders.
                FrameworkUnitTestAssertion.Assert(disabledImageCloseButton.IsDisabledWithWait(), "Fail: ImageCloseButton does not get disabled via rule.");
                FrameworkUnitTestAssertion.Assert(visibleImageCloseButton.IsVisibleWithWait(), "Fail: ImageCloseButton does not get visible via rule.");
                FrameworkUnitTestAssertion.Assert(hiddenImageCloseButton.IsHiddenWithWait(), "Fail: ImageCloseButton does not get hidden from form input.");
                FrameworkUnitTestAssertion.Assert(enabledImageCloseButton.IsEnabledWithWait(), "Fail: ImageCloseButton does not get enable from form input.");
                // The same button must be both hidden and disabled, so it is checked twice.
                FrameworkUnitTestAssertion.Assert(initiallyHiddenImageCloseButton.IsHiddenWithWait(), "Fail: ImageCloseButton does not get initially hidden.");
                FrameworkUnitTestAssertion.Assert(initiallyHiddenImageCloseButton.IsDisabledWithWait(), "Fail: ImageCloseButton does not get initially disabled.");
            });
        }

        /// <summary>
        /// Checks three key triggers on the image close button: running a data flow, moving focus
        /// to another control, and triggering the close action.
        /// </summary>
        [Test]
        public void KeyTriggerTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                HomePage percentageHomePage = new HomePage(driver, "30fa47d1-189a-11e9-b3b3-902b34b816c8", "List");
                percentageHomePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                ReportViewerPart reportViewerPart = percentageHomePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPart.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("KeyTriggerTestFlow", "Run Flow");
                FormDialog flowFormDialog = new FormDialog(percentageHomePage);
                NavigateToEndForm(flowFormDialog);
                SilverImageCloseButton imageCloseButton = flowFormDialog.GetComponentByID<SilverImageCloseButton>("48456d00-a6da-4eb8-8bbb-dc8b3f55cf7f");
                SilverCloseButton closeButton = flowFormDialog.GetComponentByID<SilverCloseButton>("92adc5b5-8514-49b3-808f-ad654e83125b");
                SilverLabel label = flowFormDialog.GetComponentByID<SilverLabel>("55e9ce56-8d49-42b9-bcbf-86932fdc76aa");
                // The button is expected to hold focus as soon as the form loads, because of its
                // tab index setting.
                FrameworkUnitTestAssertion.Assert(imageCloseButton.IsActiveWithWait(), "Fail: imageCloseButton control with tabIndex-1 does not have focus on form load.");
                // The label starts empty. It only reads "admin" after the data flow triggered by
                // 'd' has run, so the empty check proves the text came from the key.
                label.AssertUntilTextMatch(string.Empty, " Fail: KeyTrigger - Run DataFlow, Label does not has expected text on form load.");
                imageCloseButton.SendKey("d");
                label.AssertUntilTextMatch("admin", "Fail: KeyTrigger - Run DataFlow, Label does not has expected text after running dataflow by pressing key 'd'.");
                // Running the data flow must not move focus away from the image button.
                FrameworkUnitTestAssertion.Assert(imageCloseButton.IsActive(), "Fail: The focus of imageCloseButton control has gone, after running dataflow.");
                // 'c' moves focus to the close button, so focus is set back and checked before
                // 't'. That way the close trigger fires from the image button.
                imageCloseButton.SendKey("c");
                FrameworkUnitTestAssertion.Assert(closeButton.IsActive(), "Fail: KeyTrigger - Goto Control, closeButton control does not get focused, even after setting focus on it by pressing key 'c'.");
                imageCloseButton.SetFocus();
                FrameworkUnitTestAssertion.Assert(imageCloseButton.IsActive(), "Fail: imageCloseButton control does not get focused, even after setting focus on it");
                imageCloseButton.SendKey("t");
                FrameworkUnitTestAssertion.Assert(flowFormDialog.IsDialogClosed(), "Fail: KeyTrigger - Trigger Action, After clicking on closeButton," +
                                                                                   " form dialog does not get closed.");
            });
        }

        /// <summary>
        /// Takes BasePage so it works for both a RunFlowPage and a FormDialog. It checks that the
        /// button is loaded and reads "Done" before clicking, then waits for the spinner so callers
        /// can look up end form controls right away.
        /// </summary>
        private static void NavigateToEndForm(BasePage flowPage)
        {
            SilverButton button = flowPage.GetComponentByID<SilverButton>("12cfe0c4-e1e8-4da6-8887-168bbbfefeae");
            FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Button is not loaded on the form.");
            button.AssertUntilTextMatch("Done", "Fail: Not getting expected text on the button.");
            button.Click();
            flowPage.WaitUntilSpinnerGone();
        }
    }
}
