/*
 * End-to-end UI tests for start-flow buttons, run through WebTestRunner.RunTest, which passes each
 * test's lambda a driver. Each test builds page objects (HomePage, RunFlowPage or FormDialog),
 * finds controls by fixed component IDs and asserts on size, text, style, visibility, focus and
 * what opens after a click. BasicTest, DisplayAttributeTest and KeyTriggerTest first call
 * NavigateToEndForm to move from the opening form to the form under test. After each click that
 * starts a flow, the tests wait for a spinner and build a new FormDialog before looking up the
 * next form's controls.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.End_Form_Controls;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;


namespace JaltaTec.UnitTests.Web.PageModels.Tests.End_Form_Controls
{
    /// <summary>
    /// NUnit fixture whose tests open flows in the browser and assert on start-flow button
    /// behaviour; all shared setup lives in the private helper at the end.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "End Form Controls")]
    [TestFixture]
    public class SilverStartFlowButtonTest : BaseUnitTest
    {
        /// <summary>
        /// Starts BasicTestFlow from the dashboard report grid, then clicks start-flow buttons of
        /// several flow types in turn and checks which form each one opens.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest(
                (driver) =>
                {
                    String flowId = "848113fc-1403-11e9-b3ad-902b34b816c8";
                    // The flow ID and the "List" argument together pick the dashboard page that
                    // HomePage opens; the ID is reused unchanged in KeyTriggerTest.
                    HomePage dashboard = new HomePage(driver, flowId, "List");
                    // Waits up to 10 seconds for the portal spinner, so the report part is looked
                    // up only after the dashboard has loaded.
                    dashboard.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    ReportViewerPart reportViewer = dashboard.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    // Switches the report to grid mode so that the row action below can go through
                    // GridView.
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewer.WaitUntilSpinnerGone();
                    // Runs the "Run Flow" action on the row named "BasicTestFlow", which opens the
                    // flow in a dialog.
                    reportViewer.ReportViewer.GridView.ExecuteActionForRow("BasicTestFlow", "Run Flow");
                    FormDialog dialog = new FormDialog(dashboard);
                    SilverTextBox textbox = dialog.GetComponentByID<SilverTextBox>("aa1de7f3-98cc-42c6-bee7-521d875a5c8c");
                    // Clicks past the first form so that the start-flow buttons below exist on the
                    // dialog.
                    NavigateToEndForm(dialog);
                    var startFlowBtn = dialog.GetComponentByID<SilverStartFlowButton>("f632337b-f3a6-40ef-a20f-a1b6c26ac608");
                    var startFlowBtn2 = dialog.GetComponentByID<SilverStartFlowButton>("f9a53124-da9c-4529-9094-86461fac3607");
                    var startFlowBtn3 = dialog.GetComponentByID<SilverStartFlowButton>("4f89f27a-59e8-4c1f-9683-852c46d53fc4");

                    // Size, help-message and text checks are split across two buttons: the first
                    // carries the layout settings, the third the special-character caption.
                    FrameworkUnitTestAssertion.Assert(startFlowBtn.Size.Height == 50, $"Fail: StartFlowButton control is not loaded in given height. Given height '50', loaded in height '{startFlowBtn.Size.Height}'");
                    FrameworkUnitTestAssertion.Assert(startFlowBtn.Size.Width == 500, $"Fail: StartFlowButton control is not loaded in given width. Given width '500', loaded in width '{startFlowBtn.Size.Width}'");
                    FrameworkUnitTestAssertion.Assert(startFlowBtn.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Expected help message is not displayed on startFlowButton control. Expected '{WebTestConstants.HelpMessage}' and actual is '{startFlowBtn.HelpMessage}'");
                    // The expected text is a C# literal with escaped quote and backslash
                    // characters, so the caption must reproduce every character exactly as
                    // written, escapes resolved.
                    startFlowBtn3.AssertUntilTextMatch("Start Flow\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.", "Fail: StartFlowButton does not has given text with special characters.");

                    // The assertion message at the next check calls this button's flow type 'Run
                    // Same'.
                    startFlowBtn2.Click();
                    dashboard.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    // A fresh FormDialog is built after the flow starts so that the lookups below
                    // run against the newly shown form.
                    dialog = new FormDialog(dashboard);
                    // This is the same ID NavigateToEndForm clicks, so finding it loaded shows the
                    // click led back to that first form.
                    SilverButton targetButton = dialog.GetComponentByID<SilverButton>("12cfe0c4-e1e8-4da6-8887-168bbbfefeae");
                    FrameworkUnitTestAssertion.Assert(targetButton.IsLoaded, "Fail: Button is not loaded on the form when clicked on startFlowButton with 'Run Same' flow type.");
                    // Clicking it moves on to the form holding the next start-flow button, which
                    // is clicked after the spinner clears.
                    targetButton.Click();
                    dialog.WaitUntilSpinnerGone();
                    var startFlow2Btn = dialog.GetComponentByID<SilverStartFlowButton>("87ec4329-7c46-4fb1-81da-32a87e6a371a");
                    startFlow2Btn.Click();
                    dashboard.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    dialog = new FormDialog(dashboard);
                    // The assertion message calls this the 'Pick' flow type; the close button
                    // shows its form appeared.
                    SilverCloseButton closeButton = dialog.GetComponentByID<SilverCloseButton>("864a07b6-e169-46c7-adbc-a878d2921d63");
                    FrameworkUnitTestAssertion.Assert(closeButton.IsLoaded, "Fail: Close button is not loaded on the form when clicked on startFlowButton with 'Pick' flow type.");
                    closeButton.Click();

                    // The next start-flow button is found through the same dialog object, without
                    // rebuilding it after the close.
                    var flowStartBtn = dialog.GetComponentByID<SilverStartFlowButton>("c3e0650b-f7b5-492d-86ed-a03a634cf1b5");
                    flowStartBtn.Click();
                    dashboard.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    dialog = new FormDialog(dashboard);
                    // The assertion message calls this the 'GetFromData' case; closing it must
                    // also close the dialog, which is asserted below.
                    closeButton = dialog.GetComponentByID<SilverCloseButton>("a4538fac-e5cf-4a02-942e-bffa1a0507c5");
                    FrameworkUnitTestAssertion.Assert(closeButton.IsLoaded, "Fail: Close button is not loaded on the form when clicked on startFlowButton with 'GetFromData' flow type.");
                    closeButton.Click();
                    FrameworkUnitTestAssertion.Assert(dialog.IsDialogClosed(), "Fail: Form dialog doesn't close after clicking on close button. ");

                    // With the dialog closed, the report part is fetched again and the flow rerun
                    // from the grid, repeating the opening steps.
                    reportViewer = dashboard.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewer.WaitUntilSpinnerGone();
                    reportViewer.ReportViewer.GridView.ExecuteActionForRow("BasicTestFlow", "Run Flow");
                    dialog = new FormDialog(dashboard);
                    NavigateToEndForm(dialog);
                    // The assertion message says this 'GetFromData' button takes its flow ID from
                    // data produced by a dataflow run at startup.
                    SilverStartFlowButton flowStartBtnAsID = dialog.GetComponentByID<SilverStartFlowButton>("8de096c6-2835-4adf-b840-325884728ba3");
                    flowStartBtnAsID.Click();
                    dashboard.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    dialog = new FormDialog(dashboard);
                    // The expected button ID matches the one VisibilityRuleTest clicks on its
                    // first form.
                    targetButton = dialog.GetComponentByID<SilverButton>("d0c163e9-a563-4dcb-9ef4-9fbf9a58e9bc");
                    FrameworkUnitTestAssertion.Assert(targetButton.IsLoaded, "Fail: Button is not loaded on the form when clicked on startFlowButton with 'GetFromData' flow type, will take flow id from data flow run at startup.");
                    targetButton.Click();
                });
        }

        /// <summary>
        /// Opens a flow page directly and checks the computed CSS of four start-flow buttons styled
        /// by CSS class, background override, custom style and form font.
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var flowId = "b7d26b99-1404-11e9-b3ad-902b34b816c8";
                RunFlowPage flowPage = new RunFlowPage(driver, flowId);
                // The four styled buttons sit on the end form, so the first form is clicked
                // through first.
                NavigateToEndForm(flowPage);

                var startFlowButtonWithCSS = flowPage.GetComponentByID<SilverStartFlowButton>("88797c9a-4838-49ee-b821-58ab2349b410");
                var startFlowButtonWithOverriddenBackgroundColor = flowPage.GetComponentByID<SilverStartFlowButton>("3dd13b72-4236-43d3-a438-74ffec3169a4");
                var startFlowButtonWithCustomStyle = flowPage.GetComponentByID<SilverStartFlowButton>("c5ba56f2-540c-4476-ab68-31eb3816c7af");
                var startFlowButtonWithFormFont = flowPage.GetComponentByID<SilverStartFlowButton>("00ddef55-1e5a-406a-82a7-8feb424e5c47");

                // Each button is asserted as loaded first, so a missing control fails with its own
                // message before any style check runs.
                FrameworkUnitTestAssertion.Assert(startFlowButtonWithCSS.IsLoaded, "Fail: SilverStartFlowButton as 'startFlowButtonWithCSS' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(startFlowButtonWithOverriddenBackgroundColor.IsLoaded, "Fail: startFlowButtonWithOverriddenBackgroundColor as 'submit' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(startFlowButtonWithCustomStyle.IsLoaded, "Fail: SilverStartFlowButton as 'startFlowButtonWithCustomStyle' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(startFlowButtonWithFormFont.IsLoaded, "Fail: SilverStartFlowButton as 'startFlowButtonWithFormFont' is not loaded on the form");

                //Assertions are applied only on styles which are basically visible on the screen.
                startFlowButtonWithCSS.AssertButtonStyle("background-color", "rgba(255, 192, 203, 1)", "Fail: background-color on 'StartFlowButton' via CSS class does not match");
                // Colours are expected in rgba form with alpha 1, the form in which browsers
                // report computed colour values.
                startFlowButtonWithCSS.AssertButtonStyle("color", "rgba(0, 128, 0, 1)", "Fail: font-color on 'StartFlowButton' via CSS class does not match");
                // Radius and border colour are checked on one longhand side, top-left and top,
                // rather than through the shorthand.
                startFlowButtonWithCSS.AssertButtonStyle("border-top-left-radius", "9px", "Fail: border-radius on 'StartFlowButton' via CSS class does not match");
                startFlowButtonWithCSS.AssertButtonStyle("border-width", "1px", "Fail: border-width on 'StartFlowButton' via CSS class does not match");
                startFlowButtonWithCSS.AssertButtonStyle("border-top-color", "rgba(255, 255, 0, 1)", "Fail: border-color on 'StartFlowButton' via CSS class does not match");
                startFlowButtonWithCustomStyle.AssertButtonStyle("color", "rgba(255, 0, 0, 1)", "Fail: color on startFlowButton given via custom style does not match");
                startFlowButtonWithCustomStyle.AssertButtonStyle("font-style", "italic", "Fail: font-style on startFlowButton given via custom style does not match");
                startFlowButtonWithCustomStyle.AssertButtonStyle("text-decoration", "underline", "Fail: text-decoration on startFlowButton given via custom style does not match");
                startFlowButtonWithCustomStyle.AssertButtonStyle("font-size", "18px", "Fail: font-size on startFlowButton given via custom style does not match");
                // Font weight is compared as a number, 700 here and 400 below, the form browsers
                // report for bold and normal.
                startFlowButtonWithCustomStyle.AssertButtonStyle("font-weight", "700", "Fail: font-weight on startFlowButton given via custom style does not match");
                // The expected font family keeps its double quotes, since a multi-word family name
                // is reported quoted.
                startFlowButtonWithCustomStyle.AssertButtonStyle("font-family", "\"Times New Roman\"", "Fail: font-family on startFlowButton given via custom style does not match");
                startFlowButtonWithFormFont.AssertButtonStyle("font-style", "normal", "Fail: font-style on startFlowButton given via form font does not match");
                startFlowButtonWithFormFont.AssertButtonStyle("font-size", "15px", "Fail: font-size on startFlowButton given via form font does not match");
                startFlowButtonWithFormFont.AssertButtonStyle("font-weight", "400", "Fail: font-weight on startFlowButton given via form font does not match");
                startFlowButtonWithFormFont.AssertButtonStyle("font-family", "Roboto", "Fail: font-family on startFlowButton given via form font does not match");
                startFlowButtonWithFormFont.AssertButtonStyle("text-decoration", "none", "Fail: text-decoration on startFlowButton given via form font does not match");
                // Only background-color is checked for the override button, the one property its
                // style changes.
                startFlowButtonWithOverriddenBackgroundColor.AssertButtonStyle("background-color", "rgba(55, 255, 146, 1)", "Fail: Custom style - background-color does not match");
            });
        }

        /// <summary>
        /// Sets form inputs, submits, and then checks that rules and form inputs hid, showed,
        /// enabled or disabled each start-flow button.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var flowId = "d6428d18-ea99-11e9-97cf-902b34399dbf";
                // No navigation helper is used; the controls checked are on the form the flow
                // opens with.
                RunFlowPage flowPage = new RunFlowPage(driver, flowId);

                var textbox = flowPage.GetComponentByID<SilverTextBox>("6f09b857-c24b-46c0-828c-7616b13b3864") ;
                var textboxEnable = flowPage.GetComponentByID<SilverTextBox>("e83a5daa-e7cb-4de8-8f23-ae11e6d06c61");
                var checkBox = flowPage.GetComponentByID<SilverCheckBox>("899aafb6-276e-455f-be4e-efbe8159ecba");
                var checkBox2 = flowPage.GetComponentByID<SilverCheckBox>("ac320566-42fd-4bf0-ae5a-b7baa2320fc0");
                var button = flowPage.GetComponentByID<SilverButton>("d0c163e9-a563-4dcb-9ef4-9fbf9a58e9bc");

                FrameworkUnitTestAssertion.Assert(textbox.IsLoaded, "Fail: SilverTextBox as 'visibleTextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(textboxEnable.IsLoaded, "Fail: SilverTextBox as 'enableTextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: SilverButton as 'button' is not loaded on the form");

                // The textbox text and the second checkbox are the inputs the rules read once the
                // button is clicked.
                textbox.Text = "visible";
                checkBox2.Value = true;
                button.Click();
                // The start-flow buttons are looked up only after the spinner clears, so their
                // rule-driven state has been applied.
                flowPage.WaitUntilSpinnerGone();

                var visibleFromStart = flowPage.GetComponentByID<SilverStartFlowButton>("670d6ac4-162b-4cd8-ab3e-5ed644b5bc85");
                var enabledFromStart = flowPage.GetComponentByID<SilverStartFlowButton>("7cf69908-739d-4bc6-9ed9-dd48af9458f6");
                var hiddenFromInput = flowPage.GetComponentByID<SilverStartFlowButton>("0af570df-7b4d-47e4-bbdb-a69fe83fd6e9");
                var enableFromInput = flowPage.GetComponentByID<SilverStartFlowButton>("4edb3ae3-9660-442c-a768-212822876243");
                var initiallyHidden = flowPage.GetComponentByID<SilverStartFlowButton>("204ed95b-ef68-40bc-85e7-b4945fef96f4");

                // Every state check uses a WithWait variant, which gives the rules time to apply
                // after the submit instead of reading the state at once.
                FrameworkUnitTestAssertion.Assert(visibleFromStart.IsDisabledWithWait(), "Fail: StartFlowButton does not get disabled via rule.");
                FrameworkUnitTestAssertion.Assert(enabledFromStart.IsVisibleWithWait(), "Fail: StartFlowButton does not get visible via rule.");
                FrameworkUnitTestAssertion.Assert(hiddenFromInput.IsHiddenWithWait(), "Fail: StartFlowButton does not get hidden from form input.");
                FrameworkUnitTestAssertion.Assert(enableFromInput.IsEnabledWithWait(), "Fail: StartFlowButton does not get enable from form input.");
                // The initially hidden button is asserted both hidden and disabled, so both checks
                // must pass.
                FrameworkUnitTestAssertion.Assert(initiallyHidden.IsHiddenWithWait(), "Fail: StartFlowButton does not get initially hidden.");
                FrameworkUnitTestAssertion.Assert(initiallyHidden.IsDisabledWithWait(), "Fail: StartFlowButton does not get initially disabled.");
            });
        }

        /// <summary>
        /// Runs KeyTriggerTestFlow from the dashboard and checks that keys sent to a focused
        /// start-flow button run a dataflow, move focus and trigger an action.
        /// </summary>
        [Test]
        public void KeyTriggerTest()
        {
            WebTestRunner.RunTest(
                (driver) =>
                {
                    String flowId = "848113fc-1403-11e9-b3ad-902b34b816c8";
                    HomePage dashboard = new HomePage(driver, flowId, "List");
                    dashboard.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    ReportViewerPart reportViewer = dashboard.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewer.WaitUntilSpinnerGone();
                    reportViewer.ReportViewer.GridView.ExecuteActionForRow("KeyTriggerTestFlow", "Run Flow");
                    FormDialog dialog = new FormDialog(dashboard);
                    NavigateToEndForm(dialog);

                    // The dialog is rebuilt after navigation so the controls below are found on
                    // the end form.
                    dialog = new FormDialog(dashboard);
                    var startFlowButtonWithTabIndex = dialog.GetComponentByID<SilverStartFlowButton>("5b5e1ae0-8800-4f11-9a31-904964269710");
                    var closeButton = dialog.GetComponentByID<SilverCloseButton>("92adc5b5-8514-49b3-808f-ad654e83125b");
                    var labelWithKeyTrigger = dialog.GetComponentByID<SilverLabel>("55e9ce56-8d49-42b9-bcbf-86932fdc76aa");

                    FrameworkUnitTestAssertion.Assert(startFlowButtonWithTabIndex.IsLoaded, "Fail: SilverStartFlowButton as 'startFlowButton' is not loaded on the form");
                    // The assertion message says this button has tabIndex 1 and must hold focus as
                    // soon as the form loads.
                    FrameworkUnitTestAssertion.Assert(startFlowButtonWithTabIndex.IsActive(),"Fail: startFlowButton control with tabIndex-1 does not have focus on form load.");

                    // The label must be empty before any key is sent, so the later "admin" text
                    // can only come from the key-triggered dataflow.
                    labelWithKeyTrigger.AssertUntilTextMatch(string.Empty, " Fail: KeyTrigger - Run DataFlow, Label does not has expected text on form load.");
                    startFlowButtonWithTabIndex.SendKey("d");
                    labelWithKeyTrigger.AssertUntilTextMatch("admin", "Fail: KeyTrigger - Run DataFlow, Label does not has expected text after running dataflow by pressing key 'd'.");
                    // Running the dataflow must leave focus on the button, because the next key is
                    // sent to it.
                    FrameworkUnitTestAssertion.Assert(startFlowButtonWithTabIndex.IsActive(), "Fail: The focus of startFlowButton control has gone, after running dataflow.");

                    startFlowButtonWithTabIndex.SendKey("c");
                    // Pressing 'c' must move focus to the close button, which this assertion
                    // checks.
                    FrameworkUnitTestAssertion.Assert(closeButton.IsActive(), "Fail: KeyTrigger - Goto Control, closeLink control does not get focused, even after setting focus on it by pressing key 'c'.");

                    // Focus went to the close button on 'c', so it is returned to the start-flow
                    // button before 't' is sent.
                    startFlowButtonWithTabIndex.SetFocus();
                    FrameworkUnitTestAssertion.Assert(startFlowButtonWithTabIndex.IsActive(), "Fail: startFlowButton control does not get focused, even after setting focus on it");
                    startFlowButtonWithTabIndex.SendKey("t");
                    // The 't' key must trigger the close action, so the dialog is expected closed
                    // afterwards.
                    FrameworkUnitTestAssertion.Assert(dialog.IsDialogClosed(), "Fail: KeyTrigger - Trigger Action, After clicking on closeButton, form dialog does not get closed.");
                });
        }

        /// <summary>
        /// Takes a BasePage so it works both for a RunFlowPage and for a FormDialog; it asserts
        /// that the first form's button is loaded and reads "Done", clicks it, and waits for the
        /// spinner so callers can look up end-form controls at once.
        /// </summary>
        private static void NavigateToEndForm(BasePage flowPage)
        {
            var targetButton = flowPage.GetComponentByID<SilverButton>("12cfe0c4-e1e8-4da6-8887-168bbbfefeae");
            FrameworkUnitTestAssertion.Assert(targetButton.IsLoaded, "Fail: Button is not loaded on the form.");
            targetButton.AssertUntilTextMatch("Done", "Fail: Not getting expected text on the button.");
            targetButton.Click();
            flowPage.WaitUntilSpinnerGone();
        }
    }
}
