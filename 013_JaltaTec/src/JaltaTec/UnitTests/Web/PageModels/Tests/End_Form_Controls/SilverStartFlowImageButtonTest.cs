/*
 * UI tests for a start-flow image button placed on a flow's end form, each run inside
 * WebTestRunner.RunTest, which supplies the driver. Two tests start the flow from a row action in
 * a home-page grid, and two open a RunFlowPage directly by its flow ID. BasicTest,
 * DisplayAttributeTest and KeyTriggerTest reach the end form by clicking the button that reads
 * "Done" and waiting for the spinner. BasicTest does this inline and fills a text box first; the
 * other two use NavigateToEndForm. VisibilityRuleTest instead sets inputs, clicks a rule button,
 * and checks the resulting enabled and visible states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.End_Form_Controls;
using System.Drawing;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.End_Form_Controls
{
    /// <summary>
    /// Files the fixture under both category names, given as one string array.
    /// </summary>
    [FrameworkUnitTestCategoryAttribute(new string[] { "Form Controls", "End Form Controls" })]
    [TestFixture]
    public class SilverStartFlowImageButtonTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            // The lambda receives the driver from the runner, and every page object below is built
            // on it.
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, "b70bd96f-14a8-11e9-b3ae-902b34b816c8", "List");
                // Waits up to ten seconds for the portal spinner so the grid part exists before it
                // is looked up.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                ReportViewerPart grid1 = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                // Switches the report to grid mode so GridView row actions are available, then
                // waits for the reload before acting on a row.
                grid1.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                grid1.WaitUntilSpinnerGone();
                // Runs the "Run Flow" action on the row matching "BasicTestFlow", which opens the
                // flow in a dialog over the home page.
                grid1.ReportViewer.GridView.ExecuteActionForRow("BasicTestFlow", "Run Flow");
                FormDialog dialogPage = new FormDialog(homePage);
                SilverTextBox textBoxID = dialogPage.GetComponentByID<SilverTextBox>("aa1de7f3-98cc-42c6-bee7-521d875a5c8c");
                SilverButton button1 = dialogPage.GetComponentByID<SilverButton>("12cfe0c4-e1e8-4da6-8887-168bbbfefeae");
                FrameworkUnitTestAssertion.Assert(button1.IsLoaded, "Fail: Button is not loaded on the form.");
                // Polls until the button reads "Done", so the click below happens only once the
                // form has settled.
                button1.AssertUntilTextMatch("Done", "Fail: Not getting expected text on the button.");
                // The text box is filled before the click so its value is present when the form
                // advances.
                textBoxID.Text = "4536634a-ea65-11e9-97cf-902b34399dbf";
                button1.Click();
                // Waits for the dialog spinner so the end-form controls are rendered before they
                // are looked up by ID.
                dialogPage.WaitUntilSpinnerGone();

                SilverStartFlowImageButton startFlowImageButtonControl = dialogPage.GetComponentByID<SilverStartFlowImageButton>("234b90c4-f241-4ed8-8eac-80e2894134c8");
                SilverStartFlowImageButton startFlowImageButtonHasIconClassControl = dialogPage.GetComponentByID<SilverStartFlowImageButton>("52837cf9-ee1b-459f-85ee-495428c895df");
                SilverStartFlowImageButton startFlowImageButtonHasHelpTextControl = dialogPage.GetComponentByID<SilverStartFlowImageButton>("82c6dd73-ac05-4dd5-a1c1-2707061a2261");
                SilverStartFlowImageButton startFlowImageButtonHasImageControl = dialogPage.GetComponentByID<SilverStartFlowImageButton>("435053a8-4c99-4140-9e77-ddab8237a75a");

                // Expected size is 50 high and 300 wide; the failure message reports the actual
                // value so a mismatch shows by how much.
                FrameworkUnitTestAssertion.Assert(startFlowImageButtonControl.Size.Height == 50, string.Format("Fail: StartFlowImageButton control is not loaded in given height. Given height '50', loaded in height '{0}'", startFlowImageButtonControl.Size.Height));
                FrameworkUnitTestAssertion.Assert(startFlowImageButtonControl.Size.Width == 300, string.Format("Fail: StartFlowImageButton control is not loaded in given width. Given width '300', loaded in width '{0}'", startFlowImageButtonControl.Size.Width));
                // Help text is compared exactly with the shared constant, and both values go into
                // the failure message.
                FrameworkUnitTestAssertion.Assert(startFlowImageButtonControl.HelpMessage == WebTestConstants.HelpMessage, "Fail: Expected help message is not displayed on startFlowImageButton control. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + startFlowImageButtonControl.HelpMessage + "'");
                // Checks the button's image source against a base64 PNG data URI.
                FrameworkUnitTestAssertion.Assert(startFlowImageButtonControl.HasImage("data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAABLAAAAJ2CAMAAAB4notuAAAAGXRFWHRTb2Z0d2FyZQBBZG9iZSBJ", false), "Fail: Image source does not match on On SilverStartFlowImageButton");
            });
        }

        [Test]
        public void DisplayAttributeTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the flow directly by ID rather than through the home-page grid.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "eeb24ce0-14aa-11e9-b3ae-902b34b816c8");

                NavigateToEndForm(runFlowPage);

                SilverStartFlowImageButton startFlowImageButton = runFlowPage.GetComponentByID<SilverStartFlowImageButton>("f3ab45b9-ab0f-408e-8ddf-797470d73584");

                // Colours below are written in rgba form, the form in which these assertions
                // expect the browser to report them.
                startFlowImageButton.AssertImageButtonStyle("border-width", "3px", "Fail: border-width on 'StartFlowImageButton' via CSS class does not match.");
                // The left border colour differs from the other three sides, so a single uniform
                // border colour fails at least one of these checks.
                startFlowImageButton.AssertImageButtonStyle("border-left-color", "rgba(255, 192, 203, 1)", "Fail: border-left-color on 'StartFlowImageButton' via CSS class does not match.");
                startFlowImageButton.AssertImageButtonStyle("border-top-color", "rgba(51, 102, 255, 1)", "Fail: border-top-color on 'StartFlowImageButton' via CSS class does not match.");
                startFlowImageButton.AssertImageButtonStyle("border-bottom-color", "rgba(51, 102, 255, 1)", "Fail: border-bottom-color on 'StartFlowImageButton' via CSS class does not match.");
                startFlowImageButton.AssertImageButtonStyle("border-right-color", "rgba(51, 102, 255, 1)", "Fail: border-right-color on 'StartFlowImageButton' via CSS class does not match");
            });
        }

        [Test]
        public void KeyTriggerTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Same grid route as BasicTest, but the row chosen is "KeyTriggerTestFlow".
                HomePage homePage = new HomePage(driver, "b70bd96f-14a8-11e9-b3ae-902b34b816c8", "List");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                ReportViewerPart grid1 = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                grid1.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                grid1.WaitUntilSpinnerGone();
                grid1.ReportViewer.GridView.ExecuteActionForRow("KeyTriggerTestFlow", "Run Flow");

                FormDialog formDialog = new FormDialog(homePage);

                // The helper accepts the dialog because it takes any BasePage.
                NavigateToEndForm(formDialog);

                SilverStartFlowImageButton startFlowImageButton = formDialog.GetComponentByID<SilverStartFlowImageButton>("4cfba90e-0085-4785-8254-5e93fc497ddd");
                SilverCloseButton silverCloseButton = formDialog.GetComponentByID<SilverCloseButton>("92adc5b5-8514-49b3-808f-ad654e83125b");
                SilverLabel userNameLabel = formDialog.GetComponentByID<SilverLabel>("55e9ce56-8d49-42b9-bcbf-86932fdc76aa");

                // The button is expected to hold focus as soon as the form loads.
                FrameworkUnitTestAssertion.Assert(startFlowImageButton.IsActive(), "Fail: startFlowImageButton control with tabIndex-1 does not have focus on form load.");
                // The label must start empty so that the later "admin" text can only come from the
                // key trigger.
                userNameLabel.AssertUntilTextMatch(string.Empty, " Fail: KeyTrigger - Run DataFlow, Label does not has expected text on form load.");
                // Pressing 'd' runs a dataflow whose result appears in the label;
                // AssertUntilTextMatch keeps checking until the text matches.
                startFlowImageButton.SendKey("d");
                userNameLabel.AssertUntilTextMatch("admin", "Fail: KeyTrigger - Run DataFlow, Label does not has expected text after running dataflow by pressing key 'd'.");
                // Running the dataflow must not take focus away from the button.
                FrameworkUnitTestAssertion.Assert(startFlowImageButton.IsActive(), "Fail: The focus of startFlowImageButton control has gone, after running dataflow.");
                startFlowImageButton.SendKey("c");
                // Pressing 'c' is expected to move focus to the close button.
                FrameworkUnitTestAssertion.Assert(silverCloseButton.IsActive(), "Fail: KeyTrigger - Goto Control, closeImage control does not get focused, even after setting focus on it by pressing key 'c'.");
                // Focus is moved back first so that 't' goes to the start-flow button rather than
                // to the close button that 'c' focused.
                startFlowImageButton.SetFocus();
                FrameworkUnitTestAssertion.Assert(startFlowImageButton.IsActive(), "Fail: startFlowImageButton control does not get focused, even after setting focus on it");
                startFlowImageButton.SendKey("t");
                // Pressing 't' triggers the close action, so the dialog must be gone afterwards.
                FrameworkUnitTestAssertion.Assert(formDialog.IsDialogClosed(), "Fail: KeyTrigger - Trigger Action, After clicking on closeButton, form dialog does not get closed.");
            });
        }

        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "675bcf0f-ee56-11e9-97d0-902b34399dbf");

                // Uses the default spinner timeout, unlike the explicit ten seconds in the
                // grid-based tests.
                runFlowPage.WaitForPortalSpinner();

                SilverTextBox setText = runFlowPage.GetComponentByID<SilverTextBox>("6f09b857-c24b-46c0-828c-7616b13b3864");
                SilverTextBox getText = runFlowPage.GetComponentByID<SilverTextBox>("e83a5daa-e7cb-4de8-8f23-ae11e6d06c61");
                SilverCheckBox enableCheck = runFlowPage.GetComponentByID<SilverCheckBox>("899aafb6-276e-455f-be4e-efbe8159ecba");
                SilverCheckBox hiddenCheck = runFlowPage.GetComponentByID<SilverCheckBox>("ac320566-42fd-4bf0-ae5a-b7baa2320fc0");
                SilverButton setRuleButton = runFlowPage.GetComponentByID<SilverButton>("d0c163e9-a563-4dcb-9ef4-9fbf9a58e9bc");

                // Both inputs are set before the rule button is clicked, so the rules run against
                // these values.
                setText.Text = "visible";
                hiddenCheck.Value = true;
                setRuleButton.Click();

                // The buttons are looked up after the click, once the rules have been applied.
                SilverStartFlowImageButton isDisabled = runFlowPage.GetComponentByID<SilverStartFlowImageButton>("08452170-52ec-4111-8c69-b22dcaa83631");
                SilverStartFlowImageButton isVisible = runFlowPage.GetComponentByID<SilverStartFlowImageButton>("0859aa02-022e-49fb-9dc4-a27505a845d8");
                SilverStartFlowImageButton isHidden = runFlowPage.GetComponentByID<SilverStartFlowImageButton>("effaf773-999f-4fa3-86f0-3cb3fd9b8bfa");
                SilverStartFlowImageButton isEnabled = runFlowPage.GetComponentByID<SilverStartFlowImageButton>("58fe3bed-9ccc-46b4-8519-516e4322be42");
                SilverStartFlowImageButton initialHidden = runFlowPage.GetComponentByID<SilverStartFlowImageButton>("70e1c261-c5d9-4410-85df-9a73b11043db");

                // The WithWait checks allow for the delay between the click and each rule taking
                // effect.
                FrameworkUnitTestAssertion.Assert(isDisabled.IsDisabledWithWait(), "Fail: StartFlowImageButton does not get disabled via rule.");
                FrameworkUnitTestAssertion.Assert(isVisible.IsVisibleWithWait(), "Fail: StartFlowImageButton does not get visible via rule.");
                FrameworkUnitTestAssertion.Assert(isHidden.IsHiddenWithWait(), "Fail: StartFlowImageButton does not get hidden from form input.");
                FrameworkUnitTestAssertion.Assert(isEnabled.IsEnabledWithWait(), "Fail: StartFlowImageButton does not get enable from form input.");
                // This button must be both hidden and disabled from the start, so it gets two
                // separate checks.
                FrameworkUnitTestAssertion.Assert(initialHidden.IsHiddenWithWait(), "Fail: StartFlowImageButton does not get initially hidden.");
                FrameworkUnitTestAssertion.Assert(initialHidden.IsDisabledWithWait(), "Fail: StartFlowImageButton does not get initially disabled.");
            });
        }

        // Shared route to the end form: the page must show the button with this ID reading "Done".
        // No text is entered first, unlike BasicTest.
        private static void NavigateToEndForm(BasePage flowPage)
        {
            SilverButton button = flowPage.GetComponentByID<SilverButton>("12cfe0c4-e1e8-4da6-8887-168bbbfefeae");
            FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Button is not loaded on the form.");
            button.AssertUntilTextMatch("Done", "Fail: Not getting expected text on the button.");
            button.Click();
            // Waits until the next form has loaded, so callers can look up end-form controls right
            // after this returns.
            flowPage.WaitUntilSpinnerGone();
        }
    }
}
