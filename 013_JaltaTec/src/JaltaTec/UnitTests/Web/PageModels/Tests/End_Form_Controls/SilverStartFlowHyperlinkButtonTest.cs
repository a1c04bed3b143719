/*
 * UI tests for the start-flow hyperlink button on end forms, each running inside
 * WebTestRunner.RunTest with a browser driver. Each test opens a flow in one of two ways: through
 * the home page report grid's "Run Flow" row action, which shows the flow in a FormDialog, or
 * directly through a RunFlowPage. It then gets past the first form, either inline or through the
 * shared NavigateToEndForm helper. Controls are then looked up by fixed IDs, and the tests check
 * size, help text, CSS styles, alignment, rule-driven visibility and enabled state, and key
 * triggers. Controls are looked up only after the spinner is gone, so the lookups run against the
 * end form.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.End_Form_Controls;
using JaltaTec.UnitTests.Web.PageModels.Report;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using Welnotec.Components;
using TorveNor.Design.Properties;
using SilverButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverButton;
using SilverCheckBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverCheckBox;
using SilverLabel = JaltaTec.UnitTests.Web.PageModels.Controls.SilverLabel;
using SilverTextBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverTextBox;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.End_Form_Controls
{
    /// <summary>
    /// NUnit fixture, grouped by FrameworkUnitTestCategory under "Form Controls" / "End Form
    /// Controls"; it inherits BaseUnitTest.
    /// </summary>
    [TestFixture]
	[FrameworkUnitTestCategory("Form Controls", "End Form Controls")]
	public class SilverStartFlowHyperlinkButtonTest : BaseUnitTest
	{
		[Test]
		public void BasicTest()
		{
			// RunTest hands the driver to this lambda, so all arrange, act and assert steps run
			// inside it.
			WebTestRunner.RunTest(driver => {
				// Arrange - Run 'BasicTestFlow' under 'EndFormSampleControls\FormsTests\EndFormControls\StartFlowHyperlinkButton' folder with below given input.
				HomePage homePage = new HomePage(driver, "9d3805d3-1414-11e9-b3ad-902b34b816c8", "List");
				// Waits up to 10 seconds for the portal spinner so the report part below is looked
				// up on a rendered page.
				homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
				ReportViewerPart reportPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
				// Grid mode is set before the row action because ExecuteActionForRow finds the row
				// by its name "BasicTestFlow" in the grid view; the spinner wait lets the grid
				// render first.
				reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				reportPart.WaitUntilSpinnerGone();
				reportPart.ReportViewer.GridView.ExecuteActionForRow("BasicTestFlow", "Run Flow");
				// The flow opens in a dialog over the home page, so from here on controls are
				// looked up through formDialog.
				var formDialog = new FormDialog(homePage);

				// Unlike the other tests, this one moves to the end form inline, because it has to
				// type into the input text box before pressing the same next button that
				// NavigateToEndForm uses.
				SilverTextBox inputTextBox = formDialog.GetComponentByID<SilverTextBox>("aa1de7f3-98cc-42c6-bee7-521d875a5c8c");
				SilverButton nextButton = formDialog.GetComponentByID<SilverButton>("12cfe0c4-e1e8-4da6-8887-168bbbfefeae");
				// Checks that the button is loaded before the text is typed, so a missing button
				// fails here with a clear message instead of at the click.
				FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded, "Fail: Button is not loaded on the form.");
				// The typed value is passed to the flow as given, and the end form is built from
				// this input.
				inputTextBox.Text = "4536634a-ea65-11e9-97cf-902b34399dbf";

                // Act: Navigate to the EndForm page with input.
				nextButton.Click();
				// Without this wait, the lookups below could run while the first form is still
				// shown.
				formDialog.WaitUntilSpinnerGone();

				// Each variable binds a differently configured instance of the same control by its
				// own ID; the assertions below read the original-size and special-character
				// instances.
				SilverStartFlowHyperlinkButton controlOriginalSize = formDialog.GetComponentByID<SilverStartFlowHyperlinkButton>("b3f1ffde-2a70-4fad-be91-3fb35f4b17cc");
				SilverStartFlowHyperlinkButton controlWithoutStyle = formDialog.GetComponentByID<SilverStartFlowHyperlinkButton>("7695e01e-1032-4173-8537-1ebc1745c15a");
				SilverStartFlowHyperlinkButton controlChangeSize = formDialog.GetComponentByID<SilverStartFlowHyperlinkButton>("8ffb61a9-2d2d-4b60-a357-56eda2eadb93");
				SilverStartFlowHyperlinkButton controlWithChangeText = formDialog.GetComponentByID<SilverStartFlowHyperlinkButton>("7fe2c059-05c1-4a8f-bac7-6836f2d72177");
				SilverStartFlowHyperlinkButton controlWithSpecialCharacter = formDialog.GetComponentByID<SilverStartFlowHyperlinkButton>("90adcaa8-60aa-4730-b206-5f0d56923cac");
				
                // Assert
				FrameworkUnitTestAssertion.Assert(controlOriginalSize.Size.Height == 50, $"Fail: StartFlowHyperLinkButton control is not loaded in given height. Given height '50', loaded in height '{controlOriginalSize.Size.Height}'");
				// Height 50 and width 500 are compared with ==, so a rendered size even one pixel
				// off fails the test.
				FrameworkUnitTestAssertion.Assert(controlOriginalSize.Size.Width == 500, $"Fail: StartFlowHyperLinkButton control is not loaded in given width. Given width '500', loaded in width '{controlOriginalSize.Size.Width}'");
				// The expected help message is the shared constant WebTestConstants.HelpMessage,
				// not a literal in this test.
				FrameworkUnitTestAssertion.Assert(controlOriginalSize.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Expected help message is not displayed on startFlowLinkButton control. Expected '{WebTestConstants.HelpMessage}' and actual is '{controlOriginalSize.HelpMessage}'");
				// The expected text is a C# string literal, so each \" in the source is one double
				// quote and each \\ is one backslash in the compared text.
				controlWithSpecialCharacter.AssertUntilTextMatch("Start Flow HyperLink Button\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.", "Fail: StartFlowHyperlinkButton does not has given text with special characters.");
			});
		}

		/// <summary>
		/// Opens the flow with RunFlowPage directly instead of going through the home page report
		/// grid.
		/// </summary>
		[Test]
		public void DisplayAttributeTest()
		{
			WebTestRunner.RunTest(
				(Driver) =>
					{
						// Arrange: Navigate to 'DisplayAttributesTest' flow's endform page with given input.
						var flowPage = new RunFlowPage(Driver, "1cc117ad-1415-11e9-b3ad-902b34b816c8");
						// Controls are looked up only after the helper has clicked "Done" and
						// waited, so they come from the end form.
						NavigateToEndForm(flowPage);
						SilverStartFlowHyperlinkButton previewControl = flowPage.GetComponentByID<SilverStartFlowHyperlinkButton>("968cb0b5-6356-42fb-84f9-b03108b9f1b9");
						SilverStartFlowHyperlinkButton preserveButton = flowPage.GetComponentByID<SilverStartFlowHyperlinkButton>("626b5d4c-c09d-4cf5-b691-15e94f791c56");
						SilverStartFlowHyperlinkButton styleButton = flowPage.GetComponentByID<SilverStartFlowHyperlinkButton>("12d011b0-458c-4c08-8a2b-991306991525");
						SilverStartFlowHyperlinkButton horizontalLeftButton = flowPage.GetComponentByID<SilverStartFlowHyperlinkButton>("4fb08afb-6710-4782-8801-27d265c80714");
						SilverStartFlowHyperlinkButton horizontalCenterButton = flowPage.GetComponentByID<SilverStartFlowHyperlinkButton>("bcb74b88-1317-429c-90bc-48ce99e7c80d");
						SilverStartFlowHyperlinkButton horizontalRightButton = flowPage.GetComponentByID<SilverStartFlowHyperlinkButton>("dc68ffe2-7816-4b0d-95ec-03096329fc7a");
						SilverStartFlowHyperlinkButton verticalTopButton = flowPage.GetComponentByID<SilverStartFlowHyperlinkButton>("206bc13c-7d8d-4387-bf16-c3f94eccca4b");
						SilverStartFlowHyperlinkButton verticalBottomButton = flowPage.GetComponentByID<SilverStartFlowHyperlinkButton>("87892ed5-a69c-4612-b4b2-251ba7ca8ea9");

						// Assert
						preserveButton.AssertButtonStyle("color", "rgba(112, 48, 160, 1)", "Fail: color on 'startFlowLinkButtomWithCustomStyle' does not match");
						// Expected values follow the way browsers report computed styles, e.g.
						// "700" for bold weight and rgba(112, 48, 160, 1) for color.
						preserveButton.AssertButtonStyle("font-style", "italic", "Fail: font-style on 'startFlowLinkButtomWithCustomStyle' does not match");
						preserveButton.AssertButtonStyle("text-decoration", "underline", "Fail: text-decoration on 'startFlowLinkButtomWithCustomStyle' does not match");
						preserveButton.AssertButtonStyle("font-size", "15px", "Fail: font-size on 'startFlowLinkButtomWithCustomStyle' does not match");
						preserveButton.AssertButtonStyle("font-weight", "700", "Fail: font-weight on 'startFlowLinkButtomWithCustomStyle' does not match");

						// According to its messages, this control's red color, chiller font and
						// yellow border come from a CSS class, not from control properties.
						previewControl.AssertButtonStyle("color", "rgba(255, 0, 0, 1)", "Fail: color on 'StartFlowHyperLinkButton' via CSS class does not match");
						previewControl.AssertButtonStyle("font-family", "chiller", "Fail: font-family on 'StartFlowHyperLinkButton' via CSS class does not match");
						previewControl.AssertButtonStyle("border-width", "2px", "Fail: border-width on 'StartFlowHyperLinkButton' via CSS class does not match");
						// Only the top border color is checked; it stands in for the border set by
						// the class.
						previewControl.AssertButtonStyle("border-top-color", "rgba(255, 255, 0, 1)", "Fail: border-top-color on 'StartFlowHyperLinkButton' via CSS class does not match");

						// The messages name this button's font as the form font, which is expected
						// to resolve to Roboto at 18px, italic, underlined and bold.
						styleButton.AssertButtonStyle("font-style", "italic", "Fail: font-style on 'startFlowLinkButtonWithFormFont' does not match");
						styleButton.AssertButtonStyle("text-decoration", "underline", "Fail: text-decoration on 'startFlowLinkButtonWithFormFont' does not match");
						styleButton.AssertButtonStyle("font-size", "18px", "Fail: font-size on 'startFlowLinkButtonWithFormFont' does not match");
						styleButton.AssertButtonStyle("font-weight", "700", "Fail: font-weight on 'startFlowLinkButtonWithFormFont' does not match");
						styleButton.AssertButtonStyle("font-family", "Roboto", "Fail: font-family on 'startFlowLinkButtonWithFormFont' via CSS class does not match");

						// The three alignment buttons each check one horizontal and one vertical
						// value, paired left/middle, center/bottom and right/top, so each enum
						// value is covered once.
						horizontalLeftButton.AssertHorizontalAlignmet(LabelAlignment.Left);
						horizontalLeftButton.AssertVerticalAlignmet(LabelVerticalAlignment.Middle);
						horizontalCenterButton.AssertHorizontalAlignmet(LabelAlignment.Center);
						horizontalCenterButton.AssertVerticalAlignmet(LabelVerticalAlignment.Bottom);
						horizontalRightButton.AssertHorizontalAlignmet(LabelAlignment.Right);
						horizontalRightButton.AssertVerticalAlignmet(LabelVerticalAlignment.Top);

						// The alignment buttons are reused for the underline cases: the left
						// button is the 'Always' case, the top button 'Never', and the bottom
						// button 'On Hover'.
						horizontalLeftButton.AssertButtonStyle("text-decoration", "underline", "Fail: Underline is not displayed on StartFlowLink when 'Show UnderLine' property is set to 'Always'");
						verticalTopButton.AssertButtonStyle("text-decoration", "none", "Fail: Underline is displayed on StartFlowLink when 'Show UnderLine' property is set to 'Never'");
						verticalBottomButton.AssertButtonStyle("text-decoration", "none", "Fail: Underline is displayed on StartFlowLink not hovered, when 'Show UnderLine' property is set to 'On Hover'");
						// Hover must come between the two checks on this button: the first expects
						// no underline before hovering, the second expects an underline while
						// hovering.
						verticalBottomButton.Hover();
						verticalBottomButton.AssertButtonStyle("text-decoration", "underline", "Fail: Underline is not displayed on StartFlowLink hovered, when 'Show UnderLine' property is set to 'On Hover'");
					});
		}
        /// <summary>
        /// Rules are applied on the same page after runResetButton is clicked, so this test does
        /// not call NavigateToEndForm.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(driver => {
                // Arrange
                var flowPage = new RunFlowPage(driver, "f3a409fc-ebfd-11e9-97d0-902b34399dbf");
				// The text box and the two check boxes are the inputs the rules read; they are set
				// before runResetButton is clicked.
				SilverTextBox visibleTextBox = flowPage.GetComponentByID<SilverTextBox>("6f09b857-c24b-46c0-828c-7616b13b3864");
				SilverTextBox targetTextBox = flowPage.GetComponentByID<SilverTextBox>("e83a5daa-e7cb-4de8-8f23-ae11e6d06c61");
				SilverCheckBox targetEnableCheckBox = flowPage.GetComponentByID<SilverCheckBox>("899aafb6-276e-455f-be4e-efbe8159ecba");
				SilverCheckBox targetVisibleCheckBox = flowPage.GetComponentByID<SilverCheckBox>("ac320566-42fd-4bf0-ae5a-b7baa2320fc0");
				SilverButton runResetButton = flowPage.GetComponentByID<SilverButton>("d0c163e9-a563-4dcb-9ef4-9fbf9a58e9bc");
				// Checks that both input and trigger controls are loaded before setting values, so
				// a missing control fails with a clear message.
				FrameworkUnitTestAssertion.Assert(visibleTextBox.IsLoaded,"Fail: visibleTextBox is not loaded on the form.");
				FrameworkUnitTestAssertion.Assert(runResetButton.IsLoaded, "Fail: button is not loaded on the form.");

				// Act: Set control properties to its default values first. Run the form.
                visibleTextBox.Text = "visible";
                // With the text box set to "visible" and the visible check box checked, the click
                // applies the rules to the buttons below.
                targetVisibleCheckBox.Value = true;
                runResetButton.Click();

                // Assert
                SilverStartFlowHyperlinkButton disableButton = flowPage.GetComponentByID<SilverStartFlowHyperlinkButton>("4d31beb5-9eaa-4174-ab25-a3f82ab32006");
                // The buttons are looked up after the click; their states are read through the
                // WithWait checks, not right after the click.
                SilverStartFlowHyperlinkButton visibleButton = flowPage.GetComponentByID<SilverStartFlowHyperlinkButton>("1c805a7c-aff9-41f6-8e44-2be69745fcf6");
                SilverStartFlowHyperlinkButton hiddenButton = flowPage.GetComponentByID<SilverStartFlowHyperlinkButton>("e155728b-82da-4d7b-82c5-ecba0c50c43d");
                SilverStartFlowHyperlinkButton enabledButton = flowPage.GetComponentByID<SilverStartFlowHyperlinkButton>("f83d573e-5ce9-4b35-a133-7e290c981b90");
				SilverStartFlowHyperlinkButton initialyHiddenButton = flowPage.GetComponentByID<SilverStartFlowHyperlinkButton>("fca02107-e402-44f3-923c-0e7b6f7fa2fb");
				FrameworkUnitTestAssertion.Assert(disableButton.IsDisabledWithWait() , "Fail: StartFlowHyperlinkButton does not get disabled via rule.");
                FrameworkUnitTestAssertion.Assert(visibleButton.IsVisibleWithWait(), "Fail: StartFlowHyperlinkButton does not get visible via rule.");
                FrameworkUnitTestAssertion.Assert(hiddenButton.IsHiddenWithWait(), "Fail: StartFlowHyperlinkButton does not get hidden from form input.");
                FrameworkUnitTestAssertion.Assert(enabledButton.IsEnabledWithWait(), "Fail: StartFlowHyperlinkButton does not get enable from form input.");
                // The initially hidden button must be both hidden and disabled; two separate
                // asserts show which of the two fails.
                FrameworkUnitTestAssertion.Assert(initialyHiddenButton.IsHiddenWithWait(), "Fail: StartFlowHyperlinkButton does not get initially hidden.");
                FrameworkUnitTestAssertion.Assert(initialyHiddenButton.IsDisabledWithWait(), "Fail: StartFlowHyperlinkButton does not get initially disabled.");
            });
        }

        /// <summary>
        /// Runs KeyTriggerTestFlow from the home page grid and presses keys on the button to
        /// trigger a dataflow, a focus move and a close action in turn.
        /// </summary>
        [Test]
        public void KeyTriggerTest()
        {
            WebTestRunner.RunTest(driver => {
				//Arrange: Run 'KeyTriggerTestFlow' under 'EndFormSampleControls\FormsTests\EndFormControls\StartFlowHyperlinkButton' folder.
				HomePage homePage = new HomePage(driver, "9d3805d3-1414-11e9-b3ad-902b34b816c8", "List");
				// Same home page setup as BasicTest; only the grid row name differs.
				homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
				ReportViewerPart reportPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
				reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				reportPart.WaitUntilSpinnerGone();
				reportPart.ReportViewer.GridView.ExecuteActionForRow("KeyTriggerTestFlow", "Run Flow");
				var formDialog = new FormDialog(homePage);

				// NavigateToEndForm takes a BasePage, so the dialog can be passed the same way
				// RunFlowPage is passed in DisplayAttributeTest.
				NavigateToEndForm(formDialog);
				SilverStartFlowHyperlinkButton startFlowLinkButton = formDialog.GetComponentByID<SilverStartFlowHyperlinkButton>("e7a60a1f-5029-41d5-8ef8-0842a5f11516");
				SilverCloseButton closeButton = formDialog.GetComponentByID<SilverCloseButton>("92adc5b5-8514-49b3-808f-ad654e83125b");
				SilverLabel outPutLabel = formDialog.GetComponentByID<SilverLabel>("55e9ce56-8d49-42b9-bcbf-86932fdc76aa");
				// The button must have focus on load so that the first SendKey acts on a focused
				// control.
				FrameworkUnitTestAssertion.Assert(startFlowLinkButton.IsActive() , "Fail: startFlowLinkButton control with tabIndex-1 does not have focus on form load.");
                // The label starts empty, so the later "admin" text shows that pressing 'd' ran
                // the dataflow.
                outPutLabel.AssertUntilTextMatch(String.Empty, " Fail: KeyTrigger - Run DataFlow, Label does not has expected text on form load.");

                // Act
                startFlowLinkButton.SendKey("d");
                // Assert
                outPutLabel.AssertUntilTextMatch("admin", "Fail: KeyTrigger - Run DataFlow, Label does not has expected text after running dataflow by pressing key 'd'.");
                // Focus must stay on the button after the dataflow runs; the following 'c' key is
                // sent through it.
                FrameworkUnitTestAssertion.Assert(startFlowLinkButton.IsActive(), "Fail: The focus of startFlowLinkButton control has gone, after running dataflow.");

                // Act
                startFlowLinkButton.SendKey("c");
                // Assert
                FrameworkUnitTestAssertion.Assert(closeButton.IsActive(), "Fail: KeyTrigger - Goto Control, closeLink control does not get focused, even after setting focus on it by pressing key 'c'.");

                // Act 
				startFlowLinkButton.SetFocus();
                // Assert
                FrameworkUnitTestAssertion.Assert(startFlowLinkButton.IsActive(), "Fail: startFlowLinkButton control does not get focused, even after setting focus on it");

                // Act
                startFlowLinkButton.SendKey("t");
                // Assert
                FrameworkUnitTestAssertion.Assert(formDialog.IsDialogClosed(), "Fail: KeyTrigger - Trigger Action, After clicking on closeButton, form dialog does not get closed.");
            });
        }

		/// <summary>
		/// Moves any BasePage from its first form to the end form: it finds the button with the
		/// given ID, expects it to be loaded and to read "Done", clicks it, and waits for the
		/// spinner. Callers look up end-form controls only after it returns.
		/// </summary>
		private static void NavigateToEndForm(BasePage flowPage)
		{
			// This is the same button ID that BasicTest uses inline as its next button.
			SilverButton button = flowPage.GetComponentByID<SilverButton>("12cfe0c4-e1e8-4da6-8887-168bbbfefeae");
			FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Button is not loaded on the form.");
			// The text check makes sure the page is still on the first form before the click; any
			// other text fails here.
			button.AssertUntilTextMatch("Done", "Fail: Not getting expected text on the button.");
			button.Click();
			// The spinner wait lets the caller's GetComponentByID calls find controls on the end
			// form, not on the first form.
			flowPage.WaitUntilSpinnerGone();
		}
	}
}
