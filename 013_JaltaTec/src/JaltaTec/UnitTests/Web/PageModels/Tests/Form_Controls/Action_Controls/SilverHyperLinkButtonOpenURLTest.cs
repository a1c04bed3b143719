/*
 * Browser-driven NUnit tests for the open-URL hyperlink button control. Each test hands a lambda
 * to WebTestRunner.RunTest, builds a RunFlowPage from the Selenium driver and a fixed page ID, and
 * looks up controls through GetComponentByID using fixed ID strings. It then drives those controls
 * by typing into text boxes, clicking, sending keys and hovering. Clicks that open a page follow
 * one sequence: click, SwitchToNextWindow to get a page object for the new window, assert on its
 * URL, Close it, then SwitchBack so later steps act on the form again. Some tests submit the first
 * form and then look up controls on the next form, so those lookups rely on WaitForFormSubmit
 * having returned first.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using System;
using System.Linq;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Report;
using Welnotec.Components;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.PageModels;
using TorveNor.Design.Properties;
using SilverButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverButton;
using SilverEventButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverEventButton;
using SilverTextBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverTextBox;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
    
	/// <summary>
	/// NUnit fixture derived from BaseUnitTest. It declares no fields, so every test builds its own
	/// page and controls inside its RunTest lambda. The only link between tests is that several
	/// reuse the same page IDs and control IDs.
	/// </summary>
	[TestFixture]
	[FrameworkUnitTestCategory("Form Controls","Form Action Controls")]
	public class SilverHyperLinkButtonOpenURLTest : BaseUnitTest
	{

		/// <summary>
		/// Basic testing of on Silver Open URL Link control, which checks following things on form load:
		/// 1.Loading of control
		/// 2.Classification of control as semantic control
		/// 3.Button Text as form name
		/// 4.Button Text as Using Data Name coming from data flow
		/// 5.Button Return From Data Flow
		/// 6.Help Message
		/// 7.Option To Open Decisions URL
		/// 8.Option to Open User Folder URL
		/// </summary>
		[Test]
		public void BasicTest()
		{
			// Make sure there are no exceptions when rendering the page.
			WebTestRunner.RunTest((driver) =>
			{
				// This page ID is shared with KeyTriggersTest and TranslationTest. The control IDs
				// below only resolve on the form this ID opens, so a changed ID on that form
				// breaks the matching lookup.
				RunFlowPage runFlowPage = new RunFlowPage(driver, "5d09828f-b246-11e7-9bfc-902b34cef3f9");
                // Testing - to check label link button control with button text as form name.
                var openURLLink1 = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("e7a9fbe2-b4ed-40e9-b517-2638eff957ab");
				// Only IsLoaded is checked here. This link's display, help message, text and URL
				// are checked further down, after the data-driven links have been exercised.
				FrameworkUnitTestAssertion.Assert(openURLLink1.IsLoaded, "Fail: SilverHyperLinkButtonOpenURL which opens Decisions URL is not loaded on the form");

                // Testing - to check label link button control with option to open user folder url.
                var openURLLink5 = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("a86a3b6a-6988-45b8-be38-f53a5e2d70e4");
                // Only its loaded state is checked now. The click and the URL this link builds are
                // tested at the end of the method.
                FrameworkUnitTestAssertion.Assert(openURLLink5.IsLoaded, "Fail: SilverHyperLinkButtonOpenURL which opens My Task Folder is not loaded on the form");

                // Testing - to check label link button control with "Button text is Using Data Name" option.
                var openURLLink2 = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("4ba9d6d2-44c9-4c57-95ed-7d5f718badf6");
                // Per the assertion messages, openURLLink2 takes its text from a data name set in
                // the flow designer, and openURLLink7 takes its text from data flowing in from the
                // form.
                var openURLLink7 = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("484d0f2c-34bc-47e6-95f8-c87fe26241fe");
                // These two boxes feed the links: the value typed into inputURL is what both links
                // open, and inputDataName supplies the text of openURLLink7.
                var inputDataName = runFlowPage.GetComponentByID<SilverTextBox>("8ca5041d-afb0-49c2-bfaa-027bb16e3d79");
                var inputURL = runFlowPage.GetComponentByID<SilverTextBox>("ed67d16c-74d4-4e33-a672-0c51b0f06c1e");
                // All four lookups are verified before any text is typed. A missing control then
                // fails here with its own message rather than as a later text or URL mismatch.
                FrameworkUnitTestAssertion.Assert(openURLLink2.IsLoaded, "Fail: SilverHyperLinkButtonOpenURL which gets text from Data Name is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(openURLLink7.IsLoaded, "Fail: SilverHyperLinkButtonOpenURL which gets text from Data Flow is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(inputDataName.IsLoaded, "Fail: SilverTextBox which sends Data Name is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(inputURL.IsLoaded, "Fail: SilverTextBox which send URL is not loaded on the form");

                // Check whether button text of openURL is equal to data name coming form flow designer variable and data flow.
                openURLLink2.AssertUntilTextMatch("Open Google 1", "HyperLink button text does not matched that coming form data name from flow designer");
                // Before any typing, openURLLink2 must read "Open Google 1" and openURLLink7 must
                // read "Open Google". Because the values differ, a swap of the text sources
                // between the two links fails one of the checks.
                openURLLink7.AssertUntilTextMatch("Open Google", "HyperLink button text does not matched that coming form data name from data flow");

                // Both data links are expected to open this value once it is typed into inputURL.
                // The checks use IsURLContains against it rather than an equality test.
                string primaryURL = "https://www.google.com/";

                // Entering URL and data name and checking that both links open the entered URL.
                inputURL.Text = primaryURL;
                // Typing "Google" here must change openURLLink7's text from "Open Google" to
                // "Google". openURLLink2 keeps its designer-set text and is not re-checked.
                inputDataName.Text = "Google";
                // Checking openURLLink7's text before clicking confirms the typed data has reached
                // the links before the URL assertions depend on it.
                openURLLink7.AssertUntilTextMatch("Google", "HyperLink button text does not matched that coming form data name from data flow");
                // openURLLink2 is expected to open the primaryURL value typed into inputURL above,
                // in a new window.
                openURLLink2.Click();
                // SwitchToNextWindow returns a page object for the opened window. The URL
                // assertion and Close act on that window, not on the form.
                var newWindowPage1 = openURLLink2.SwitchToNextWindow();
                FrameworkUnitTestAssertion.Assert(newWindowPage1.IsURLContains(primaryURL), "Link to open Google website : Expected URL - '" + primaryURL +
                    "', Received URL - '" + newWindowPage1.GetCurrentURL() + "'");
                newWindowPage1.Close();
                // The opened window is closed and control returns to the form before openURLLink7
                // is clicked, because openURLLink7 is a control on the form, not on the opened
                // window.
                openURLLink2.SwitchBack();
                // The same click, switch, assert, close and return sequence is repeated for the
                // data-flow link, reusing the newWindowPage1 variable for the second window.
                openURLLink7.Click();
                newWindowPage1 = openURLLink7.SwitchToNextWindow();
                FrameworkUnitTestAssertion.Assert(newWindowPage1.IsURLContains(primaryURL), "Link to open Google website : Expected URL - '" + primaryURL +
                    "', Received URL - '" + newWindowPage1.GetCurrentURL() + "'");
                newWindowPage1.Close();
				openURLLink7.SwitchBack();

                // Testing - to check label link button control with Help Message and "Button text is Constant" option.
                openURLLink1.WaitUntil(() => openURLLink1.IsDisplayed());
                // openURLLink1 is checked only after WaitUntil sees it displayed. This means the
                // semantic flag, help message and text are all read from a rendered control.
                FrameworkUnitTestAssertion.Assert(openURLLink1.IsSemantic(), "Fail: Silver Open URL Link button is not semantic control.");
				// The help message must equal WebTestConstants.HelpMessage exactly, and the
				// failure text prints both the expected and the actual value.
				FrameworkUnitTestAssertion.Assert(openURLLink1.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" +
					WebTestConstants.HelpMessage + "' and actual is '" + openURLLink1.HelpMessage + "'");
				// The expected constant text is split across two concatenated literals and uses C#
				// escapes for quotes and backslashes. Any edit must keep those escapes in step
				// with the text configured on the control.
				openURLLink1.AssertUntilTextMatch("Click To Open Decisions \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")" +
					"_+=-`{0O}][\\|;:/?.'>,</*-+.", "Fail: Given text with special character is not displayed on open URL link.");
                // Unlike the two data links above, this link is expected to open secondaryURL, not
                // the URL typed into inputURL.
                openURLLink1.Click();
                var newWindowPage2 = openURLLink1.SwitchToNextWindow();
                string secondaryURL = "https://vendor.example/";
                FrameworkUnitTestAssertion.Assert(newWindowPage2.IsURLContains(secondaryURL), "Link to open Decisions website : Expected URL - '" + secondaryURL +
                    "', Received URL - '" + newWindowPage2.GetCurrentURL() + "'");
                newWindowPage2.Close();
                openURLLink1.SwitchBack();

                // Testing - to check label link button control with Option to open user folder and "Page Name" and "Other Parameters" option.
                openURLLink5.Click();
                // The folder link opens a page whose address is compared against a URL built from
                // the server base URL plus a folder and page query.
                var newWindowPage4 = openURLLink5.SwitchToNextWindow();
                // The expected URL is Helpers.GetBaseUrl() followed by a fixed path and a query
                // string carrying FolderId, pageName=AccountPage, ForceFormat=true and
                // Chrome=TopBarOnly. Changing any of the control's folder, page name or parameter
                // settings means changing this string.
                string expectedURL = Helpers.GetBaseUrl() + "/Primary/H/?FolderId=70381b25-c2cd-11e7-9c12-902b34b80ee3&pageName=AccountPage&ForceFormat=true&Chrome=TopBarOnly";
                FrameworkUnitTestAssertion.Assert(openURLLink5.IsURLContains(expectedURL), "Button To user portal folder : Expected URL - '" + expectedURL +
                    "', Received URL - '" + newWindowPage4.GetCurrentURL() + "'");
                // The report viewer part is looked up on the new window's page object, not on
                // runFlowPage, because it belongs to the opened AccountPage.
                var reportViewer = newWindowPage4.GetComponentByID<ReportViewerPart>("e1d4f618-605a-40c8-a860-145c238cb5b4");
                // The view mode is set to Grid before the loaded checks, so that the GridView
                // assertion that follows inspects the grid view.
                reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // The part must report itself loaded first; only then is its grid view checked.
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.IsReportViewerPartLoaded(), "AccountPage report viewer part does not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Grid view of AccountPage report viewer does not loaded.");

            }, null, false);
		}
		
		/// <summary>
		/// Testing of on Open URL Link control with keyboard triggers, which checks following things:
		/// 1.Loading of control
		/// 2.Trigger To Set Focus
		/// 3.Trigger To Open URL - Decisions URL
		/// 4.Trigger To Open URL - URL from data
		/// </summary>
		[Test]
		public void KeyTriggersTest()
		{
			// Make sure there are no exceptions when rendering the page.
			WebTestRunner.RunTest((driver) =>
			{
                // Same page ID as BasicTest. The control stored here as openURLLink2 uses the ID
                // that BasicTest calls openURLLink1.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "5d09828f-b246-11e7-9bfc-902b34cef3f9");
				// Testing - key triggers link button control to set focus on link2 and open the vendor website.
				var keyTriggerLink1 = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("fbc20a2a-985e-45d3-a705-e1d78456c180");
				// Each of the four controls used by the key triggers is confirmed loaded before
				// any focus or key is sent, so a missing control fails with a load message.
				FrameworkUnitTestAssertion.Assert(keyTriggerLink1.IsLoaded, "Fail: SilverHyperLinkButtonOpenURL is not loaded on the form");
				var keyTriggerLink2 = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("0ae54596-d213-4506-922e-085be55b664a");
				FrameworkUnitTestAssertion.Assert(keyTriggerLink2.IsLoaded, "Fail: SilverHyperLinkButtonOpenURL is not loaded on the form");
				var openURLLink2 = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("e7a9fbe2-b4ed-40e9-b517-2638eff957ab");
				FrameworkUnitTestAssertion.Assert(openURLLink2.IsLoaded, "Fail: SilverHyperLinkButtonOpenURL is not loaded on the form");
				var url = runFlowPage.GetComponentByID<SilverTextBox>("ed67d16c-74d4-4e33-a672-0c51b0f06c1e");
				FrameworkUnitTestAssertion.Assert(url.IsLoaded, "Fail: SilverTextBox is not loaded on the form");
				// WaitUntil ensures keyTriggerLink1 is displayed before SetFocus, and the key is
				// sent only after the link has focus.
				keyTriggerLink1.WaitUntil(() => keyTriggerLink1.IsDisplayed());
				keyTriggerLink1.SetFocus();
                keyTriggerLink1.SendKey("f");
                // Pressing "f" on keyTriggerLink1 is expected to move focus to openURLLink2, which
                // is read through IsActive.
                FrameworkUnitTestAssertion.Assert(openURLLink2.IsActive(), "Link to open URL is not focused after triggering 'f' key on Key Trigger Link 1.");

				// Focus is set again because the "f" trigger just moved it to openURLLink2.
				// Without this, the "t" key would go to that link instead.
				keyTriggerLink1.SetFocus();
				keyTriggerLink1.SendKey("t");
				// The "t" trigger opens a new window without any click. The page returned by
				// SwitchToNextWindow must contain primaryURL.
				var newWindowPage1 = keyTriggerLink1.SwitchToNextWindow();
				string primaryURL = "https://vendor.example/";
				FrameworkUnitTestAssertion.Assert(newWindowPage1.IsURLContains(primaryURL), "Button to open decisions website : Expected URL - '" + primaryURL +
					"', Received URL - '" + openURLLink2.GetCurrentURL() + "'");
				newWindowPage1.Close();
				keyTriggerLink1.SwitchBack();
                
                // Testing - Key Triggers link button control to show validation tool tip on focussed link.
                keyTriggerLink2.SetFocus();
                // The url box has not been filled by this test yet. The "r" trigger on
                // keyTriggerLink2 must then show the message "Please enter valid url.".
                keyTriggerLink2.SendKey("r");
                FrameworkUnitTestAssertion.Assert(keyTriggerLink2.HasValidationWithMessage("Please enter valid url."), "Open URL Key Trigger Link 2 does not have validation after pressing 'R' key.");

                // Testing - Key Triggers link button control to open URL.
                url.Text = primaryURL;
                // After primaryURL is typed into the url box, the "d" key is sent and the link is
                // clicked. WaitUntilSpinnerGone lets processing finish before the switch, so the
                // window picked up is the one the link opened.
                keyTriggerLink2.SendKey("d");
                keyTriggerLink2.Click();
                keyTriggerLink2.WaitUntilSpinnerGone();
                newWindowPage1 = keyTriggerLink2.SwitchToNextWindow();
                // The opened window must contain the value typed into the url box, which ties
                // keyTriggerLink2's target to that text box.
                FrameworkUnitTestAssertion.Assert(newWindowPage1.IsURLContains(primaryURL), "Decisions website is not opened after clicking on key trigger link 2 : Expected URL" +
                    " - '" + primaryURL + "', Received URL - '" + newWindowPage1.GetCurrentURL() + "'");

            }, null, false);
		}

		/// <summary>
		/// Testing of on Silver Open URL Link control with and without visibility rule, which checks following things on form load:
		/// 1.Loading of control
		/// 2.Control To Enabled
		/// 3.Control To Validations
		/// 4.Should Handle Data From Flow - Enabled
		/// 5.Should Handle Data From Flow - Visible
		/// </summary>
		[Test]
		public void VisibilityRuleTest()
		{
			// Make sure there are no exceptions when rendering the page.
			WebTestRunner.RunTest((driver) =>
			{
                // This page ID differs from BasicTest's. Its links start hidden and disabled and
                // change state only for specific text box values.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "5d0982b5-b246-11e7-9bfc-902b34cef3f9");
                // Testing - link button controls with visibilty rule.
                var requiredOpenURLLink1 = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("3ca9b35b-d421-47a5-99b3-349dd2f48e2d");
                var requiredOpenURLLink2 = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("581be1c0-eb35-4dfa-b382-6b2447b7ed33");
                // The submit button is not checked for loading; it is only clicked at the end to
                // reach the next form.
                var submitButton = runFlowPage.GetComponentByID<SilverButton>("35b21d03-37ff-462c-944a-ebf127a2db48");
                var textBox1 = runFlowPage.GetComponentByID<SilverTextBox>("df1bfa98-3976-492c-b4b7-43c5f6616052");
                var textBox2 = runFlowPage.GetComponentByID<SilverTextBox>("ceb86643-cdd3-4295-9f07-c558d464a8e1");
                // Both text boxes must load before their values are used to drive the visibility
                // and enabled rules.
                FrameworkUnitTestAssertion.Assert(textBox1.IsLoaded, "Fail: SilverTextBox 1 is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(textBox2.IsLoaded, "Fail: SilverTextBox 2 is not loaded on the form");
                // Both links must start hidden and disabled. Every state check in this test uses
                // the WithWait variants, since each one follows page load or typing.
                FrameworkUnitTestAssertion.Assert(requiredOpenURLLink1.IsHiddenWithWait(),
                    "'Open URL Link1' is visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(requiredOpenURLLink1.IsDisabledWithWait(),
                    "Open URL Link1' is enabled when InitiallyEnabled is set to false.");
                FrameworkUnitTestAssertion.Assert(requiredOpenURLLink2.IsHiddenWithWait(),
                    "'Open URL Link2' is visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(requiredOpenURLLink2.IsDisabledWithWait(),
                    "'Previous Link2' is enabled when InitiallyEnabled is set to false.");

                // Testing - link button control to become ebable and visible on entering valid value.
                textBox1.Text = "dalrovel";
                textBox2.Text = "decisions";
                FrameworkUnitTestAssertion.Assert(requiredOpenURLLink1.IsVisibleWithWait(),
                    "'Open URL Link1' is not visible after entering valid value inside 'Textbox1'.");
                FrameworkUnitTestAssertion.Assert(requiredOpenURLLink1.IsEnabledWithWait(),
                    "'Open URL Link1' is not enabled after entering valid value inside 'Textbox1'.");
                FrameworkUnitTestAssertion.Assert(requiredOpenURLLink2.IsVisibleWithWait(),
                    "'Open URL Link2' is not visible after entering valid value inside 'Textbox2'.");
                FrameworkUnitTestAssertion.Assert(requiredOpenURLLink2.IsEnabledWithWait(),
                    "'Open URL Link2' is not enabled after entering valid value inside 'Textbox2'.");

                // Check button control open url functionality.
                requiredOpenURLLink2.Click();
                // Once visible and enabled, Link2 must open primaryURL in a new window, which is
                // closed before control returns to the form.
                var newWindowPage1 = requiredOpenURLLink2.SwitchToNextWindow();
                string primaryURL = "https://vendor.example/";
                FrameworkUnitTestAssertion.Assert(newWindowPage1.IsURLContains(primaryURL), "Decisions website on click of open URL link2 : Expected URL - '" + primaryURL +
                    "', Received URL - '" + newWindowPage1.GetCurrentURL() + "'");
                newWindowPage1.Close();
                requiredOpenURLLink2.SwitchBack();

                // Testing - link button control to become disable and invisible on entering invalid value.
                textBox1.Text = "abc";
                // With "abc" and "xyz", both links must return to hidden and disabled. This shows
                // the rules are applied again when the values change, not only the first time they
                // are met.
                textBox2.Text = "xyz";
                FrameworkUnitTestAssertion.Assert(requiredOpenURLLink1.IsHiddenWithWait(),
                    "'Open URL Link1' is visible when invalid value entered inside textebox1.");
                FrameworkUnitTestAssertion.Assert(requiredOpenURLLink1.IsDisabledWithWait(),
                    "Open URL Link1' is enabled when invalid value entered inside textebox1.");
                FrameworkUnitTestAssertion.Assert(requiredOpenURLLink2.IsHiddenWithWait(),
                    "'Open URL Link2' is visible when invalid value entered inside textebox2.");
                FrameworkUnitTestAssertion.Assert(requiredOpenURLLink2.IsDisabledWithWait(),
                    "'Open URL Link2' is enabled when invalid value entered inside textebox2.");

                // Testing - submitting flow to check whether data value coming visible and enable.
                submitButton.Click();
                // WaitForFormSubmit must complete before thirdFormOpenURLLink is looked up,
                // because that ID belongs to the form shown after submission.
                runFlowPage.WaitForFormSubmit();
                var thirdFormOpenURLLink = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("f4c667a9-20b2-4cf1-a1af-3572b2c85cd4");
                // On the next form, the link must be both visible and enabled. The failure
                // messages attribute this to Initially Visible and Initially Enabled values mapped
                // as true from the previous form.
                FrameworkUnitTestAssertion.Assert(thirdFormOpenURLLink.IsVisibleWithWait(),
                    "'Open URL Link On Second Form' is not visible when Initially Visible from flow data value is mapped as true from previous form.");
                FrameworkUnitTestAssertion.Assert(thirdFormOpenURLLink.IsEnabledWithWait(),
                    "'Open URL Link On Second Form' is not enabled when Initially Enabled from flow data value is mapped as true from previous form.");

            }, null, false);
		}

		/// <summary>
		/// Testing of on Silver Open URL Link control with and without validation rule, which checks following things on form load:
		/// 1.Loading of control
		/// 2.Control To Validations
		/// </summary>
		[Test]
		public void ValidationRuleTest()
		{
			// Make sure there are no exceptions when rendering the page.
			WebTestRunner.RunTest((driver) =>
			{
                // This page ID is used only by this test. Its first form holds the validated link
                // and its second form holds two more links checked after submit.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "5d0982c2-b246-11e7-9bfc-902b34cef3f9");
                // Testing - link buttons controls with validation rule.
                var input = runFlowPage.GetComponentByID<SilverTextBox>("10acbc59-8010-4c51-8473-1e6e7f36e1c9");
                // All five first-form controls are confirmed loaded before the event button is
                // clicked, so any missing control is reported by name.
                FrameworkUnitTestAssertion.Assert(input.IsLoaded, "Fail: SilverTextBox as input is not loaded on the form");
                var output = runFlowPage.GetComponentByID<SilverTextBox>("30447526-09f2-4e01-9c4d-d222a537d053");
                FrameworkUnitTestAssertion.Assert(output.IsLoaded, "Fail: SilverTextBox as output is not loaded on the form");
                var eventButton = runFlowPage.GetComponentByID<SilverEventButton>("7d20cb40-2364-4e13-a99f-3e14c75dbed4");
                FrameworkUnitTestAssertion.Assert(eventButton.IsLoaded, "Fail: SilverEventButton is not loaded on the form");
                var openURLLink = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("8624f47b-1a5f-4fe9-9057-b7bba9cdbffb");
                FrameworkUnitTestAssertion.Assert(openURLLink.IsLoaded, "Fail: SilverHyperLinkButtonOpenURL is not loaded on the form");
                var submitButton = runFlowPage.GetComponentByID<SilverButton>("643e914e-586d-4686-b4b8-25d8236b889a");
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: SilverButton is not loaded on the form");

                // Validating whether button control of open URL still checks validation even if there is no TextBox viw given constant text as data source.
                eventButton.Click();
                // After the event button click, with neither box filled, GetAllIssues on the link
                // must return exactly two messages: one fatal and one warning.
                string[] allIssues = openURLLink.GetAllIssues();
                FrameworkUnitTestAssertion.Assert(allIssues.Length == 2,
                    string.Format("Validation tool tip on open URL link before entering any value in TextBox's: Expected - 2, Getting - {0}", allIssues.Length));
                FrameworkUnitTestAssertion.Assert(allIssues.Contains("Please enter decisions to avoid fatal validation."),
                    "Fatal validation tool tip is not present on open URL link.");
                FrameworkUnitTestAssertion.Assert(allIssues.Contains("Enter dalrovel to avoid warning validation."),
                    "Warning validation tool tip is not present on open URL link.");

                // Testing whether control of open URL link still checks validation after entering valid value in one textbox and invalid value in another textbox.
                input.Text = "decisions";
                // Worked case: input "decisions" with output "abc" leaves one issue, the warning.
                // This shows the input box governs the fatal rule and the output box governs the
                // warning rule.
                output.Text = "abc";
                string[] allIssues2 = openURLLink.GetAllIssues();
                FrameworkUnitTestAssertion.Assert(allIssues2.Length == 1,
                    string.Format("Number of validation tool tip on open URL link after entering valid text in input TextBox and invalid text in output textbox: Expected - 1, Getting - {0}", allIssues2.Length));
                FrameworkUnitTestAssertion.Assert(!allIssues2.Contains("Please enter decisions to avoid fatal validation."),
                    "Fatal validation tool tip is still present on open URL link after entering valid text inside input textbox.");
                FrameworkUnitTestAssertion.Assert(allIssues2.Contains("Enter dalrovel to avoid warning validation."),
                    "Warning validation tool tip is not present on open URL link after entering invalid text inside output textbox.");
                // Reversed case: output "dalrovel" with input "abc" again leaves exactly one
                // issue, and this time it is the fatal message.
                output.Text = "dalrovel";
                input.Text = "abc";
                string[] allIssues3 = openURLLink.GetAllIssues();
                FrameworkUnitTestAssertion.Assert(allIssues3.Length == 1,
                    string.Format("Number of validation tool-tips on open URL link after entering valid text in output TextBox and invalid text in input textbox: Expected - 0, Getting - {0}", allIssues3.Length));
                FrameworkUnitTestAssertion.Assert(!allIssues3.Contains("Enter dalrovel to avoid warning validation."),
                    "Warning validation tool tip is still present on open URL link after entering valid text inside output textbox.");
                FrameworkUnitTestAssertion.Assert(allIssues3.Contains("Please enter decisions to avoid fatal validation."),
                    "Fatal validation tool tip is not present on open URL link after entering invalid text inside input textbox.");

                // Testing whether control of open URL link is working proper when linked to data  flows.
                submitButton.Click();
                // After submit, lookups target the next form. There the checks split by kind:
                // fourthFormOpenURLLink2 is read for fatal validations and fourthFormOpenURLLink3
                // for warnings.
                runFlowPage.WaitForFormSubmit();
                var fourthFormOpenURLLink2 = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("f668eebb-f326-4af5-864f-0ee6a566607c");
                var fourthFormOpenURLLink3 = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("898abc82-3728-4f6b-8f42-401c62e25c31");
                // Both next-form links and both text boxes are confirmed loaded before any value
                // is typed into them.
                FrameworkUnitTestAssertion.Assert(fourthFormOpenURLLink2.IsLoaded, "Fail: SilverHyperLinkButtonOpenURL which opens Google URL is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(fourthFormOpenURLLink3.IsLoaded, "Fail: SilverHyperLinkButtonOpenURL which opens Decisions URL is not loaded on the form");
                var input2 = runFlowPage.GetComponentByID<SilverTextBox>("893a8979-cab3-4b18-88af-23ad999ad283");
                var output2 = runFlowPage.GetComponentByID<SilverTextBox>("405b26c1-d3fc-4c0f-b152-d6b280a90b27");
                FrameworkUnitTestAssertion.Assert(input2.IsLoaded, "Fail: SilverTextBox 1 URL is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(output2.IsLoaded, "Fail: SilverTextBox 2 URL is not loaded on the form");
                // "abc" in input2 must raise exactly one fatal validation on
                // fourthFormOpenURLLink2. output2 is set to "abc" afterwards and checked
                // separately against fourthFormOpenURLLink3.
                input2.Text = "abc";
                string[] fatalValidation = fourthFormOpenURLLink2.GetAllFatalValidations();
                FrameworkUnitTestAssertion.Assert(fatalValidation.Length == 1,
                    "No fatal validation present on 'googleOpenURLLink' after entering invalid value inside TextBox 1.");
                output2.Text = "abc";
                string[] warningValidation1 = fourthFormOpenURLLink3.GetAllWarningValidations();
                FrameworkUnitTestAssertion.Assert(warningValidation1.Length == 1,
                    "No warning validation present on 'decisionsOpenURLLink' after entering invalid value inside TextBox 2.");
                // On this form the valid values are "dalrovel" for input2 and "decisions" for
                // output2, the reverse of the first form's pairing. With them, each link must
                // report zero validations of its kind.
                input2.Text = "dalrovel";
                output2.Text = "decisions";
                string[] validationCount1 = fourthFormOpenURLLink2.GetAllFatalValidations();
                FrameworkUnitTestAssertion.Assert(validationCount1.Length == 0,
                    "Fatal validation present on 'googleOpenURLLink' after entering valid value inside TextBox 1.");
                string[] validationCount2 = fourthFormOpenURLLink3.GetAllWarningValidations();
                FrameworkUnitTestAssertion.Assert(validationCount2.Length == 0,
                    "Warning validation present on 'decisionsOpenURLLink' after entering valid value inside TextBox 2.");
            }, null, false);
		}

		/// <summary>
		/// Testing of on Open URL Link control with form processed, which checks following things on form load:
		/// 1.Load the control
		/// 2.Button Text From Constant, Data, Flow
		/// 3.Open URL From Constant, Data, Flow
		/// </summary>
		[Test]
		public void DataConsumerTest()
		{
			// Make sure there are no exceptions when rendering the page.
			WebTestRunner.RunTest((driver) =>
			{
                // This page ID is used only by this test. One link is expected to open a fixed URL
                // and the other a URL taken from the text box.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "5d0982a1-b246-11e7-9bfc-902b34cef3f9");
                // Testing - link buttons controls to open constant,data and flow url.
                var input2 = runFlowPage.GetComponentByID<SilverTextBox>("3205126b-66b5-41e3-ab1f-c970dcf48425");
                // The text box is confirmed loaded before it is filled, because consumerLink2's
                // target depends on its value.
                FrameworkUnitTestAssertion.Assert(input2.IsLoaded, "Fail: SilverTextBox is not loaded on the form");
                var consumerLink1 = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("32c21a0b-0eaa-437d-87af-6a056d35f257");
                var consumerLink2 = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("2d77abad-f6d1-4c62-8578-3ba3e758c75d");
                FrameworkUnitTestAssertion.Assert(consumerLink1.IsLoaded, "Fail: SilverHyperLinkButtonOpenURL which opens Decisions URL is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(consumerLink2.IsLoaded, "Fail: SilverHyperLinkButtonOpenURL which opens Twitter URL is not loaded on the form");
                // The URL is typed into input2 before any click. consumerLink2 is then expected to
                // open it, while consumerLink1 is expected to ignore it and open primaryURL.
                input2.Text = "https://twitter.com/";
                consumerLink1.Click();
                var newWindowPage1 = consumerLink1.SwitchToNextWindow();
                string primaryURL = "https://vendor.example/";
                FrameworkUnitTestAssertion.Assert(newWindowPage1.IsURLContains(primaryURL), "Decisions website is not opened after clicking on 'Constant Value Open URL Link' : Expected URL" +
                    " - '" + primaryURL + "', Received URL - '" + newWindowPage1.GetCurrentURL() + "'");
                newWindowPage1.Close();
                // Control returns to the form before consumerLink2 is clicked, since that link is
                // on the form and not in the closed window.
                consumerLink1.SwitchBack();
                consumerLink2.Click();
                newWindowPage1 = consumerLink2.SwitchToNextWindow();
                primaryURL = "https://twitter.com/";
                // The assertion only requires the opened URL to contain "twitter.com". primaryURL
                // is reassigned here solely for the failure message.
                FrameworkUnitTestAssertion.Assert(newWindowPage1.IsURLContains("twitter.com"), "Twitter website is not opened after clicking on 'Using Data Flow Open URL Link' : Expected URL" +
                    " - '" + primaryURL + "', Received URL - '" + newWindowPage1.GetCurrentURL() + "'");

            }, null, false);
		}

		/// <summary>
		/// Testing of on Open URL Link control with css and custom style, which checks following things on form load:
		/// 1.Custom Style
		/// 2.Custom Style With Form Font
		/// 3.Apply CSS class
		/// 4.Horizontal Alignment
		/// 5.Vertical Alignment
		/// 6.Show Underline
		/// </summary>
		[Test]
		public void DisplayAttributeTest()
		{
			// Make sure there are no exceptions when rendering the page.
			WebTestRunner.RunTest((driver) =>
			{
                // Page ID shared with WindowSizeAndTabbingTest, and the three link IDs below are
                // identical in both tests.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "5d098299-b246-11e7-9bfc-902b34cef3f9");
                // Testing - to check label link button control with different style attribute.
                var cwsLink1 = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("912cd81a-25a0-44b4-a54e-685cc5744390");
                var cwsLink2 = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("e4f94cac-5bca-4b30-aa10-8a2b7344e8c4");
                var cwsLink3 = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("c6ccaf35-eade-417b-b1b3-946f85ef8dcb");
                // Each styled link is confirmed loaded before its CSS is read, so a missing link
                // fails with a load message rather than a style mismatch.
                FrameworkUnitTestAssertion.Assert(cwsLink1.IsLoaded, "Fail: SilverHyperLinkButtonOpenURL with custom style is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(cwsLink2.IsLoaded, "Fail: SilverHyperLinkButtonOpenURL with form level style is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(cwsLink3.IsLoaded, "Fail: SilverHyperLinkButtonOpenURL with css style is not loaded on the form");
                // The submit button is clicked only after the style and alignment checks, to reach
                // the form that holds the underline-mode links.
                var submitButton = runFlowPage.GetComponentByID<SilverButton>("058a2f05-1b7d-4055-a888-a3dbd4d9edd8");

                // Font family goes through HasFontFamily, while every other property is compared
                // as a string by AssertButtonStyle. Expected values must keep the exact form
                // shown, such as "rgba(209, 140, 0, 1)" for color and "700" for weight.
                FrameworkUnitTestAssertion.Assert(cwsLink1.HasFontFamily("Courier New"), "Custom Style Open URL Link : font-family is not properly applied.");
                cwsLink1.AssertButtonStyle("font-Size", "16px", "Custom Style Open URL Link font-size");
                cwsLink1.AssertButtonStyle("color", "rgba(209, 140, 0, 1)", "Custom Style Open URL Link font-color");
                cwsLink1.AssertButtonStyle("font-weight", "700", "Custom Style Open URL Link font-weight");
                cwsLink1.AssertButtonStyle("text-decoration", "underline", "Custom Style Open URL Link text-decoration");
                cwsLink1.AssertButtonStyle("font-style", "italic", "Custom Style Open URL Link font-style");

                // The form-font link is expected to show Times New Roman at 20px with bold,
                // underline and italic. Unlike cwsLink1, its color is not checked.
                FrameworkUnitTestAssertion.Assert(cwsLink2.HasFontFamily("Times New Roman"), "Custom Style Using Form Font On Open URL Link : Inavlid font-family is applied");
                cwsLink2.AssertButtonStyle("font-Size", "20px", "Custom Style Using Form Font On Open URL Link font-size");
                cwsLink2.AssertButtonStyle("font-weight", "700", "Custom Style Using Form Font On Open URL Link font-weight");
                cwsLink2.AssertButtonStyle("text-decoration", "underline", "Custom Style Using Form Font On Open URL Link text-decoration");
                cwsLink2.AssertButtonStyle("font-style", "italic", "Custom Style Using Form Font On Open URL Link font-style");

                // The CSS-class link is checked for size, weight, uppercase transform, colors and
                // a border. The border is read through its top side only: 1px, solid, and the same
                // rgba as the background.
                cwsLink3.AssertButtonStyle("font-Size", "18px", "Custom style using css class Open URL Link font-size");
                cwsLink3.AssertButtonStyle("font-weight", "700", "Custom style using css class Open URL Link font-weight");
                cwsLink3.AssertButtonStyle("text-transform", "uppercase", "Custom style using css class Open URL Link text-transform");
                cwsLink3.AssertButtonStyle("color", "rgba(255, 255, 255, 1)", "Custom style using css class Previous Link font-color");
                cwsLink3.AssertButtonStyle("background-color", "rgba(42, 164, 235, 1)", "Custom style using css class Open URL Link background-color");
                cwsLink3.AssertButtonStyle("border-top-width", "1px", "Custom style using css class Open URL Link border-width");
                cwsLink3.AssertButtonStyle("border-top-style", "solid", "Custom style using css class Open URL Link border-style");
                cwsLink3.AssertButtonStyle("border-top-color", "rgba(42, 164, 235, 1)", "Custom style using css class Open URL Link border-color");

                // Each link has its own alignment pair (Top/Left, Middle/Center, Bottom/Right), so
                // mixing up the links fails at least one of these six checks.
                cwsLink1.AssertVerticalAlignmet(LabelVerticalAlignment.Top);
                cwsLink2.AssertVerticalAlignmet(LabelVerticalAlignment.Middle);
                cwsLink3.AssertVerticalAlignmet(LabelVerticalAlignment.Bottom);

                cwsLink1.AssertHorizontalAlignmet(LabelAlignment.Left);
                cwsLink2.AssertHorizontalAlignmet(LabelAlignment.Center);
                cwsLink3.AssertHorizontalAlignmet(LabelAlignment.Right);
                // WaitForFormSubmit must finish before the next-form link IDs are looked up.
                submitButton.Click();
                runFlowPage.WaitForFormSubmit();
                var secondFormOpenURLLink1 = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("05b3b599-4b47-4b07-9114-5d037c19ab07");
                var secondFormOpenURLLink2 = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("6881684b-d638-4864-8650-ab0fbd6f2703");
                var secondFormOpenURLLink3 = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("f4f2a7b2-f87c-4aac-ae23-348bf19166bc");
                // Underline modes traced: Always reads underline before and after Hover, OnHover
                // reads none and then underline, and None reads none both times. Each Hover must
                // come before the second read of its link.
                secondFormOpenURLLink1.AssertButtonStyle("text-decoration", "underline", "Text-decoration of control with property" +
                    " 'Show Underline as Always' does not match");
                secondFormOpenURLLink1.Hover();
                secondFormOpenURLLink1.AssertButtonStyle("text-decoration", "underline", "After hovering text-decoration of control with property" +
                    " 'Show Underline as Always' does not match");
                // OnHover must show no underline until the pointer is over the link.
                secondFormOpenURLLink2.AssertButtonStyle("text-decoration", "none", "Text-decoration of control with property" +
                    " 'Show Underline as OnHover' does not match");
                secondFormOpenURLLink2.Hover();
                secondFormOpenURLLink2.AssertButtonStyle("text-decoration", "underline", "After hovering text-decoration of control with property" +
                    " 'Show Underline as OnHover' does not match");
                // None must show no underline either before or after hovering.
                secondFormOpenURLLink3.AssertButtonStyle("text-decoration", "none", "Text-decoration of control with property" +
                    " 'Show Underline as None' does not match");
                secondFormOpenURLLink3.Hover();
                secondFormOpenURLLink3.AssertButtonStyle("text-decoration", "none", "After hovering text-decoration of control with property" +
                    " 'Show Underline as None' does not match");

            }, null, false);
		}

		/// <summary>
		/// Testing of on Open URL Link control with tabbing between other components, which checks following things on form load:
		/// 1.On Tab Setting Focus - Focus Style
		/// </summary>
		[Test]
		public void WindowSizeAndTabbingTest()
		{
			// Make sure there are no exceptions when rendering the page.
			WebTestRunner.RunTest((driver) =>
			{
                // Same page ID as DisplayAttributeTest, with the same three link IDs, so both
                // tests read the same controls.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "5d098299-b246-11e7-9bfc-902b34cef3f9");
                // Testing - to check label link button control with tabbing between other components.
                var cwsLink1 = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("912cd81a-25a0-44b4-a54e-685cc5744390");
				// All three links are confirmed loaded, although only cwsLink1 and cwsLink2 take
				// part in the focus and tab checks below.
				FrameworkUnitTestAssertion.Assert(cwsLink1.IsLoaded, "Fail: SilverHyperLinkButtonOpenURL with custom style is not loaded on the form");
                var cwsLink2 = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("e4f94cac-5bca-4b30-aa10-8a2b7344e8c4");
				FrameworkUnitTestAssertion.Assert(cwsLink2.IsLoaded, "Fail: SilverHyperLinkButtonOpenURL with form level style is not loaded on the form");
                var cwsLink3 = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("c6ccaf35-eade-417b-b1b3-946f85ef8dcb");
				FrameworkUnitTestAssertion.Assert(cwsLink3.IsLoaded, "Fail: SilverHyperLinkButtonOpenURL with css style is not loaded on the form");
				// The tab steps below expect fontFamilyInput to come directly after cwsLink1 in
				// tab order, with cwsLink2 directly after it.
				var fontFamilyInput = runFlowPage.GetComponentByID<SilverTextBox>("925ef1af-20f8-4258-87e4-baf885e0f3df");
                cwsLink1.WaitUntil(() => cwsLink1.IsDisplayed());
                cwsLink1.SetFocus(); //set focus on custom style open URL link
                // On focus, a link is expected to show a 1px solid top border in rgba(255, 172,
                // 76, 1). This is checked on cwsLink1 here and on cwsLink2 after tabbing.
                FrameworkUnitTestAssertion.Assert(cwsLink1.IsActiveWithWait(), "'Custom Style Open URL Link' is not focused after setting focus on it.");
                cwsLink1.AssertButtonStyle("border-top-color", "rgba(255, 172, 76, 1)", "'Custom Style Open URL Link' border-color after setting focus on it.");
                cwsLink1.AssertButtonStyle("border-top-style", "solid", "'Custom Style Open URL Link' border-style after setting focus on it.");
                cwsLink1.AssertButtonStyle("border-top-width", "1px", "'Custom Style Open URL Link' border-width after setting focus on it.");
                // Keys.Tab sent to the focused link must move focus onto the text box, confirmed
                // through IsActiveWithWait.
                cwsLink1.SendKey(Keys.Tab);
                FrameworkUnitTestAssertion.Assert(fontFamilyInput.IsActiveWithWait(), "TextBox is not focus after tabbing out from 'Custom Style Open URL Link.'");

                // Tabout on the text box must land focus on cwsLink2, which must then show the
                // same focus border as cwsLink1.
                fontFamilyInput.Tabout();
                FrameworkUnitTestAssertion.Assert(cwsLink2.IsActiveWithWait(), "'Custom Style Using Form Font Open URL Link' is not focus after tabbing out from TextBox.");
                cwsLink2.AssertButtonStyle("border-top-color", "rgba(255, 172, 76, 1)", "'Custom Style Using Form Font Open URL Link' border-color after setting focus on it.");
                cwsLink2.AssertButtonStyle("border-top-style", "solid", "'Custom Style Using Form Font Open URL Link' border-style after setting focus on it.");
                cwsLink2.AssertButtonStyle("border-top-width", "1px", "'Custom Style Using Form Font Open URL Link' border-width after setting focus on it.");
            }, null, false);
		}


		/// <summary>
		/// silver Open URL Link translation test.
		/// </summary>
		[Test]
		public void TranslationTest()
		{
			// Make sure there are no exceptions when rendering the page.
			WebTestRunner.RunTest((driver) =>
			{
                // Same page ID as BasicTest, but the page is opened under the account arguments
                // passed to the constructor, for which openURLLink1's text is expected in
                // translated form.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "5d09828f-b246-11e7-9bfc-902b34cef3f9", "TRANSLATION ACCOUNT", "<password>");
                // Testing - to check Open URL link translation.
                var openURLLink1 = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("4e84b2bc-0c20-4852-b03f-6e362b5442b4");
                var openURLLink2 = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("7e3b80eb-21c9-4d49-8ba0-1929f4dda8f8");
                // Both links must load before their text is compared, so a missing link is not
                // reported as a translation mismatch.
                FrameworkUnitTestAssertion.Assert(openURLLink1.IsLoaded, "Fail: SilverHyperLinkButtonOpenURL with translated link is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(openURLLink2.IsLoaded, "Fail: SilverHyperLinkButtonOpenURL without translated link is not loaded on the form");

                // openURLLink1 must read "Ssylka" while openURLLink2 keeps "Link". The second
                // check guards against translation being applied to a link that is not expected to
                // have one.
                openURLLink1.AssertUntilTextMatch("Ssylka", "Fail: Control 'SilverHyperLinkButtonOpenURL' is expected to have translated text");
                openURLLink2.AssertUntilTextMatch("Link", "Fail: Control 'SilverHyperLinkButtonOpenURL' is not expected to have translated text");
            }, null, false);
		}

    }
}
