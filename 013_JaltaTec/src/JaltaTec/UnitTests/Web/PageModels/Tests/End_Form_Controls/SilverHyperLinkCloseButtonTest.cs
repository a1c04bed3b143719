/*
 * Runs browser tests of the hyperlink close button on end forms. Each test opens a page, reaches a
 * flow's end form, finds controls by fixed component IDs, and checks their text, focus, size,
 * visibility and style, and whether the dialog closes. BasicTest and KeyTriggerTest start from the
 * same list page and launch a named flow from a report grid row. VisibilityRuleTest and
 * DisplayAttributeTest open their flow pages directly. KeyTriggerTest and DisplayAttributeTest
 * share NavigateToEndForm to leave the first form. Steps within each test must stay in order,
 * because later checks rely on the focus, dialogs and form state left by earlier clicks and key
 * presses.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.End_Form_Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using Welnotec.Components;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Design.Properties;
using SilverButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverButton;
using SilverCheckBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverCheckBox;
using SilverLabel = JaltaTec.UnitTests.Web.PageModels.Controls.SilverLabel;
using SilverTextBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverTextBox;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.End_Form_Controls
{
    /// <summary>
    /// Each test body is passed as a lambda to WebTestRunner.RunTest, which supplies the browser
    /// driver used to build every page model in that test.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "End Form Controls")]
    [TestFixture]
    public class SilverHyperLinkCloseButtonTest : BaseUnitTest
    {
        #region tests

        /// <summary>
        /// In this test i have covered
        /// 1. Static ConfirmationMessage and Static Yes and No button text
        /// 2. ConfirmationMessage and Yes and No button text with Quicksilver DataMapping
        /// 3. DataMapping of HyperLinkCloseButton control's properties Height, Width and HelpMessage with input from First Form
        /// </summary>
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                //Setup
                //Get Page via UAL
                HomePage flowManagerPage = new HomePage(driver, "79f9888e-14c7-11e9-b3ae-902b34b816c8", "List");
                // Waits up to 10 seconds for the portal spinner, so the report viewer part exists
                // before it is looked up by ID.
                flowManagerPage.WaitForPortalSpinner(timeOut: TimeSpan.FromSeconds(10));

                //Run flow from List and switch to form
                ReportViewerPart viewerPart = flowManagerPage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                // Grid mode is set first because the flow is started through a row action on
                // GridView.
                viewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                viewerPart.WaitUntilSpinnerGone();
                // Starts the flow in the row named 'BasicTestFlow' with its 'Run Flow' action. Its
                // form is then handled through a FormDialog wrapped around the same page.
                viewerPart.ReportViewer.GridView.ExecuteActionForRow("BasicTestFlow", "Run Flow");
                FormDialog formDialog = new FormDialog(flowManagerPage);

                //Actual steps of the test
                SilverTextBox labelText = formDialog.GetComponentByID<SilverTextBox>("7d76c909-f8dd-480e-9221-c6602e6578a6");
                SilverTextBox linkText = formDialog.GetComponentByID<SilverTextBox>("350a03e4-7ec3-437e-9b6e-5aece0ea9926");
                SilverTextBox yesLinkText = formDialog.GetComponentByID<SilverTextBox>("3d1bd261-b46b-476f-8af5-7aa571e1e64e");
                SilverButton navigateToEndForm = formDialog.GetComponentByID<SilverButton>("629b4681-f54a-4f53-93a5-9355f2fdb939");

                //Enter the confirmation message and the Yes and No button texts, then navigate to the end form.
                labelText.Text = "Confirmation Message From Data Mapping";
                // Despite the variable names, linkText receives the Yes text and yesLinkText
                // receives the No text. These three strings are the values message2 is later
                // expected to show through data mapping.
                linkText.Text = "Yes From Data Mapping";
                yesLinkText.Text = "No From Data Mapping";
                // Waiting for the spinner after the click ensures the end-form controls are
                // present before the lookups below.
                navigateToEndForm.Click();
                formDialog.WaitUntilSpinnerGone();

                // message is configured with static texts and message2 with data-mapped texts.
                // Each is checked through the confirmation it opens.
                SilverHyperLinkCloseButton message = formDialog.GetComponentByID<SilverHyperLinkCloseButton>("f51cca39-f1ea-4def-ae75-688f69e1d22e");
                SilverHyperLinkCloseButton message2 = formDialog.GetComponentByID<SilverHyperLinkCloseButton>("643d3529-1c91-4fc7-8f02-516ca0c6d698");
                SilverHyperLinkCloseButton message3 = formDialog.GetComponentByID<SilverHyperLinkCloseButton>("e4efd7d5-3f23-4cf5-a694-7a5812cecb65");

                // The expected Yes and No texts are passed to ClickToConfirm. The ConfirmDialog it
                // returns is then queried for the message it shows.
                ConfirmDialog confirmation = message.ClickToConfirm(yesButtonText: "Static Yes Button Text", noButtonText: "Static No Button Text");
                FrameworkUnitTestAssertion.Assert(confirmation.GetMessage().Equals("Static Confirmation Message"), "Fail: Confirmation Message given from Control level does not match. Expected: 'Static Confirmation Message' but Getting: '" + confirmation.GetMessage() + "'");

                // Answering No must leave the form open and put focus back on the same link.
                confirmation.ClickNo();
                FrameworkUnitTestAssertion.Assert(message.IsActive(), "Fail: After clicking on NoButton on confirmation dialog, same close link is not focused.");

                // The earlier confirmation was dismissed with No, so the variable can be reused
                // for the dialog that message2 opens.
                confirmation = message2.ClickToConfirm(yesButtonText: "Yes From Data Mapping", noButtonText: "No From Data Mapping");

                FrameworkUnitTestAssertion.Assert(confirmation.GetMessage().Equals("Confirmation Message From Data Mapping"), "Fail: Confirmation Message given via Form Mapping from First Form does not match. Expected: 'Confirmation Message From Data Mapping' but Getting: '" + confirmation.GetMessage() + "'");

                // Dismissed with No so the form stays open for the message4 checks.
                confirmation.ClickNo();

                SilverHyperLinkCloseButton message4 = formDialog.GetComponentByID<SilverHyperLinkCloseButton>("b7a14289-56e5-4c41-8d76-bad73a3feba4");

                // The expected height of 40 and width of 500 are the sizes the control is given in
                // the form. The help message is compared with the shared WebTestConstants value.
                FrameworkUnitTestAssertion.Assert(message4.Size.Height == 40, string.Format("Fail: HyperLinkCloseButton control is not loaded in given height. Given height '40', loaded in height '{0}'", message4.Size.Height));
                FrameworkUnitTestAssertion.Assert(message4.Size.Width == 500, string.Format("Fail: HyperLinkCloseButton control is not loaded in given width. Given width '500', loaded in width '{0}'", message4.Size.Width));
                FrameworkUnitTestAssertion.Assert(message4.HelpMessage == WebTestConstants.HelpMessage, "Fail: Expected help message is not displayed on hyperLinkCloseButton control. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + message4.HelpMessage + "'");

                // The text comparison is allowed up to 5 seconds instead of being read only once.
                message4.AssertUntilTextMatch("Close Link With Fixed Size And Help Message", "Fail: Given text is not displayed on the hyperLinkCloseButton.", TimeSpan.FromSeconds(5));

                // This click comes last because it should close the form dialog, after which
                // nothing on it can be read.
                message4.Click();
                FrameworkUnitTestAssertion.Assert(formDialog.IsDialogClosed(), "Fail: After clicking on hyperLinkCloseButton, form dialog does not get closed.");
            });
        }

        /// <summary>
        /// Has following validations (each one is tested once) :
        /// 1. TabIndex (actually the compoment is "focused")
        /// 2. DataFlow triggers (TriggerAction.RunFlow & TriggerAction.GoToControl)
        /// 3. KeyTrigger with flow & GoTo (TriggerAction.RunFlow & TriggerAction.GoToControl)
        /// </summary>
        [Test]
        public void KeyTriggerTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                //Setup
                //Get Page via UAL
                HomePage flowManagerPage = new HomePage(driver, "79f9888e-14c7-11e9-b3ae-902b34b816c8", "List");
                flowManagerPage.WaitForPortalSpinner(timeOut: TimeSpan.FromSeconds(10));

                //Run flow from List and switch to form
                ReportViewerPart viewerPart = flowManagerPage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                viewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                viewerPart.WaitUntilSpinnerGone();
                // Uses the same list page and report part as BasicTest, but runs the
                // 'KeyTriggerTestFlow' row.
                viewerPart.ReportViewer.GridView.ExecuteActionForRow("KeyTriggerTestFlow", "Run Flow");
                FormDialog formDialog = new FormDialog(flowManagerPage);

                //Actual steps of the test
                NavigateToEndForm(formDialog);

                // These are the link that owns the key triggers, the close button the 'c' trigger
                // moves focus to, and the label the 'd' trigger's flow writes into.
                SilverHyperLinkCloseButton keyTriggerLinkCloseButton = formDialog.GetComponentByID<SilverHyperLinkCloseButton>("13f22b88-4866-4b19-bb0f-05d50685b8b7");
                SilverCloseButton gotoCloseButton = formDialog.GetComponentByID<SilverCloseButton>("92adc5b5-8514-49b3-808f-ad654e83125b");
                SilverLabel label = formDialog.GetComponentByID<SilverLabel>("55e9ce56-8d49-42b9-bcbf-86932fdc76aa");

                // The link is expected to hold focus as soon as the form loads, because of its tab
                // index.
                FrameworkUnitTestAssertion.Assert(keyTriggerLinkCloseButton.IsActive(), "Fail: linkCloseButton control with tabIndex-1 does not have focus on form load.");

                // The label must start empty, so the later 'admin' text can only come from the
                // flow run by key 'd'.
                label.AssertUntilTextMatch(string.Empty, " Fail: KeyTrigger - Run DataFlow, Label does not has expected text on form load.");
                keyTriggerLinkCloseButton.SendKey("d");
                label.AssertUntilTextMatch("admin", "Fail: KeyTrigger - Run DataFlow, Label does not has expected text after running dataflow by pressing key 'd'.");
                // Running the flow must not take focus away from the link, or the next key press
                // would not be sent from the active link.
                FrameworkUnitTestAssertion.Assert(keyTriggerLinkCloseButton.IsActive(), "Fail: The focus of linkCloseButton control has gone, after running dataflow.");

                // Key 'c' moves focus to gotoCloseButton, so the link is no longer active after
                // this step.
                keyTriggerLinkCloseButton.SendKey("c");
                FrameworkUnitTestAssertion.Assert(gotoCloseButton.IsActive(), "Fail: KeyTrigger - Goto Control, closeLink control does not get focused, even after setting focus on it by pressing key 'c'.");

                // Focus is put back on the link so the final 't' key press is sent while it is
                // active.
                keyTriggerLinkCloseButton.SetFocus();
                FrameworkUnitTestAssertion.Assert(keyTriggerLinkCloseButton.IsActive(), "Fail: linkCloseButton control does not get focused, even after setting focus on it");

                // Key 't' should close the form dialog. It runs last because no controls remain
                // afterwards.
                keyTriggerLinkCloseButton.SendKey("t");
                FrameworkUnitTestAssertion.Assert(formDialog.IsDialogClosed(), "Fail: KeyTrigger - Trigger Action, After clicking on closeButton, form dialog does not get closed.");
            });
        }

        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                //Setup
                //Get Page via UAL
                RunFlowPage flowPage = new RunFlowPage(driver, "354b3012-e8ff-11e9-97cd-902b34399dbf");
                // Opens the flow page directly by its ID instead of going through the list page.
                flowPage.WaitForPortalSpinner();

                SilverTextBox ruleCaseControl = flowPage.GetComponentByID<SilverTextBox>("6f09b857-c24b-46c0-828c-7616b13b3864");
                SilverTextBox hideClosePanelControl = flowPage.GetComponentByID<SilverTextBox>("e83a5daa-e7cb-4de8-8f23-ae11e6d06c61");
                SilverCheckBox hideCheckBox = flowPage.GetComponentByID<SilverCheckBox>("899aafb6-276e-455f-be4e-efbe8159ecba");
                SilverCheckBox enableCheckBox = flowPage.GetComponentByID<SilverCheckBox>("ac320566-42fd-4bf0-ae5a-b7baa2320fc0");
                SilverButton allEndFormButton = flowPage.GetComponentByID<SilverButton>("d0c163e9-a563-4dcb-9ef4-9fbf9a58e9bc");

                // The 'visible' rule text and the ticked enable box are the inputs the end-form
                // rules and settings below respond to.
                ruleCaseControl.Text = "visible";
                enableCheckBox.Value = true;
                allEndFormButton.Click();
                // The end-form links are looked up only after the spinner clears, because they do
                // not exist until the button click finishes.
                flowPage.WaitForPortalSpinner();

                SilverHyperLinkCloseButton disableViaFormSetting = flowPage.GetComponentByID<SilverHyperLinkCloseButton>("c4eebf2a-a9b4-4f45-a75c-547694d41caf");
                SilverHyperLinkCloseButton visibleViaRule = flowPage.GetComponentByID<SilverHyperLinkCloseButton>("cf455d2c-5d6c-4db3-9e85-d626dd767a0f");
                SilverHyperLinkCloseButton hideViaFormSetting = flowPage.GetComponentByID<SilverHyperLinkCloseButton>("f2847701-3f19-4c0d-a589-3d4d957f8a64");
                SilverHyperLinkCloseButton enableViaFormSetting = flowPage.GetComponentByID<SilverHyperLinkCloseButton>("5c414fa6-9040-409d-9743-5b878b1a6286");
                SilverHyperLinkCloseButton isInitiallyHidden = flowPage.GetComponentByID<SilverHyperLinkCloseButton>("24f7590f-bbe4-42ec-adfe-45ab723fc2b4");

                // Each link checks a different source of state: a rule, a form setting, or its
                // initial setting. isInitiallyHidden must be both hidden and disabled.
                FrameworkUnitTestAssertion.Assert(disableViaFormSetting.IsDisabledWithWait(), "Fail: HyperLinkCloseButton does not get disabled via rule.");
                FrameworkUnitTestAssertion.Assert(visibleViaRule.IsVisibleWithWait(), "Fail: HyperLinkCloseButton does not get visible via rule.");
                FrameworkUnitTestAssertion.Assert(hideViaFormSetting.IsHiddenWithWait(), "Fail: HyperLinkCloseButton does not get hidden from form input.");
                FrameworkUnitTestAssertion.Assert(enableViaFormSetting.IsEnabledWithWait(), "Fail: HyperLinkCloseButton does not get enable from form input.");
                FrameworkUnitTestAssertion.Assert(isInitiallyHidden.IsHiddenWithWait(), "Fail: HyperLinkCloseButton does not get initially hidden.");
                FrameworkUnitTestAssertion.Assert(isInitiallyHidden.IsDisabledWithWait(), "Fail: HyperLinkCloseButton does not get initially disabled.");
            });
        }

        /// <summary>
        /// In this test I have covered following functionalities ::
        /// StyleSheetOverride
        /// color, font-style, text-decoration, font-size, font-weight, font-family, border-width, border-color
        /// 
        /// HorizontalAlignment (Button Text setting)
        /// Left, Center, Right
        /// 
        /// VerticalAlignment (Button Text setting)
        /// Top, Center, Bottom
        /// 
        /// ShowUnderline (Button Text Setting)
        /// Always, Never, On Hover
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                //Setup
                //Get Page via UAL
                RunFlowPage flowPage = new RunFlowPage(driver, "99e1604a-14c8-11e9-b3ae-902b34b816c8");
                // This test reaches its end form by calling NavigateToEndForm on the run-flow page
                // itself, not on a dialog.
                NavigateToEndForm(flowPage);

                SilverHyperLinkCloseButton cssClassControl = flowPage.GetComponentByID<SilverHyperLinkCloseButton>("d83a8687-60ed-4f4d-86bd-ac8faa37d3e5");
                SilverHyperLinkCloseButton controlLevelControl = flowPage.GetComponentByID<SilverHyperLinkCloseButton>("cd1da110-1d53-4c7f-a379-ef898053c68e");
                SilverHyperLinkCloseButton formFontControl = flowPage.GetComponentByID<SilverHyperLinkCloseButton>("dcddc21e-de6f-410c-8f78-ac53e6ef65f2");
                SilverHyperLinkCloseButton alignLeft = flowPage.GetComponentByID<SilverHyperLinkCloseButton>("ef69a818-1e06-42c0-b3bf-95741ee4ea43");
                SilverHyperLinkCloseButton alignRight = flowPage.GetComponentByID<SilverHyperLinkCloseButton>("c994b63e-ea86-4c21-92af-e32576fae263");
                SilverHyperLinkCloseButton alignCenter = flowPage.GetComponentByID<SilverHyperLinkCloseButton>("5f847b01-f689-4dcf-8067-439f20f54267");
                SilverHyperLinkCloseButton underLineNever = flowPage.GetComponentByID<SilverHyperLinkCloseButton>("1e83ca76-f1bb-4a63-b9fc-3301cd6d8b33");
                SilverHyperLinkCloseButton underLineHover = flowPage.GetComponentByID<SilverHyperLinkCloseButton>("ce05ff26-a356-4d86-a348-8bf3050dfafe");

                // Computed styles come back as strings, so colors are expected in rgba form with
                // alpha 1 and bold as font-weight 700.
                controlLevelControl.AssertButtonStyle("color", "rgba(112, 48, 160, 1)", "Fail: color on 'closeLinkStyleAtControlLevel' does not match");
                controlLevelControl.AssertButtonStyle("font-style", "italic", "Fail: font-style on 'closeLinkStyleAtControlLevel' does not match");
                controlLevelControl.AssertButtonStyle("text-decoration", "underline", "Fail: text-decoration on 'closeLinkStyleAtControlLevel' does not match");
                controlLevelControl.AssertButtonStyle("font-size", "15px", "Fail: font-size on 'closeLinkStyleAtControlLevel' does not match");
                controlLevelControl.AssertButtonStyle("font-weight", "700", "Fail: font-weight on 'closeLinkStyleAtControlLevel' does not match");

                cssClassControl.AssertButtonStyle("color", "rgba(255, 0, 0, 1)", "Fail: color on 'CloseLink' via CSS class does not match");
                cssClassControl.AssertButtonStyle("font-family", "chiller", "Fail: font-family on 'CloseLink' via CSS class does not match");
                cssClassControl.AssertButtonStyle("border-width", "2px", "Fail: border-width on 'CloseLink' via CSS class does not match");
                // Border color is read from one side, border-top-color, and compared with the
                // yellow the CSS class sets.
                cssClassControl.AssertButtonStyle("border-top-color", "rgba(255, 255, 0, 1)", "Fail: border-color on 'CloseLink' via CSS class does not match");

                formFontControl.AssertButtonStyle("font-style", "italic", "Fail: font-style on 'closeLinkStyleAtControlLevel' via form font does not match");
                formFontControl.AssertButtonStyle("font-size", "18px", "Fail: font-size on 'closeLinkStyleAtControlLevel' via form font does not match");
                formFontControl.AssertButtonStyle("font-weight", "700", "Fail: font-weight on 'closeLinkStyleAtControlLevel' via form font does not match");
                // The expected family includes escaped double quotes because a family name
                // containing a space is returned quoted.
                formFontControl.AssertButtonStyle("font-family", "\"Arial Black\"", "Fail: font-family on 'CloseLink' via form font does not match");

                // Each aligned link is checked on both axes: left with top, right with bottom, and
                // center with middle.
                alignLeft.AssertHorizontalAlignmet(LabelAlignment.Left);
                alignLeft.AssertVerticalAlignmet(LabelVerticalAlignment.Top);
                alignRight.AssertHorizontalAlignmet(LabelAlignment.Right);
                alignRight.AssertVerticalAlignmet(LabelVerticalAlignment.Bottom);
                alignCenter.AssertHorizontalAlignmet(LabelAlignment.Center);
                alignCenter.AssertVerticalAlignmet(LabelVerticalAlignment.Middle);

                // alignLeft also serves as the 'Always' underline case.
                alignLeft.AssertButtonStyle("text-decoration", "underline", "Fail: Underline is not displayed on closeLink when 'Show UnderLine' property is set to 'Always'");

                underLineNever.AssertButtonStyle("text-decoration", "none", "Fail: Underline is displayed on closeLink when 'Show UnderLine' property is set to 'Never'");
                // The hover link must show no underline before Hover and an underline after it, so
                // these two checks cannot swap order.
                underLineHover.AssertButtonStyle("text-decoration", "none", "Fail: Underline is displayed on closeLink not hovered, when 'Show UnderLine' property is set to 'On Hover'");
                underLineHover.Hover();
                underLineHover.AssertButtonStyle("text-decoration", "underline", "Fail: Underline is not displayed on closeLink hovered, when 'Show UnderLine' property is set to 'On Hover'");
            });
        }

        #endregion Tests

        #region helperMethods
        /// <summary>
        /// Asserts that the first form's button is loaded, clicks it, then waits for the spinner so
        /// end-form controls can be found. It takes a BasePage, so both the FormDialog and
        /// RunFlowPage instances above can be passed in.
        /// </summary>
        private static void NavigateToEndForm(BasePage flowPage)
        {
            SilverButton button = flowPage.GetComponentByID<SilverButton>("12cfe0c4-e1e8-4da6-8887-168bbbfefeae");
            FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Button is not loaded on the form.");
            button.Click();
            flowPage.WaitUntilSpinnerGone();
        }

        #endregion helperMethods
    }
}
