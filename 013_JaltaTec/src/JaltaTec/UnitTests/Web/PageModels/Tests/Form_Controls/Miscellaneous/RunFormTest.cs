/*
 * Opens a list view in the portal, starts a form from a grid row's "Run Form" action, and drives
 * that form's controls to check required validation, visibility and enable/disable rules, an
 * open-URL button that opens a second window, and data-flow rules set off by text typed into a
 * trigger textbox. Rule effects show up after each change, so every check uses a WithWait or
 * WaitUntil helper. The steps depend on order, because each one starts from the control state the
 * previous step left.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Miscellaneous
{
	[FrameworkUnitTestCategory("Form Controls")]
	[TestFixture]
	public class RunFormTest : BaseUnitTest
	{
		#region Basic Test
		[Test]
		public void BasicTest()
		{
			WebTestRunner.RunTest((driver =>
			{
				// Opens the home page on the given id in "List" view and waits up to 5 seconds for
				// the portal spinner.
				HomePage homePage = new HomePage(driver, "5fa47d36-2638-11e6-814b-005056c00008", "List");
				homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
				ReportViewerPart report = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
				// Grid mode is set before ExecuteActionForRow, which finds the row by its name in
				// the grid view.
				report.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				report.WaitUntilSpinnerGone();
				report.ReportViewer.GridView.ExecuteActionForRow("VisbilityValidationAndDataFlowTestForm", "Run Form");

				// The form opens as a dialog over the home page, so its controls are looked up
				// through FormDialog.
				var formDialog = new FormDialog(homePage);

				SilverTextBox textboxToTriggerVisibilityRule = formDialog.GetComponentByID<SilverTextBox>("5ca1c64d-ff79-4ae7-bad3-51ea2fe2e7e8"); // dataName = textboxToTriggerVisibilityRule
				textboxToTriggerVisibilityRule.DataName = "textboxToTriggerVisibilityRule";
				SilverTextBox textBoxToTriggerEnableDisableRule = formDialog.GetComponentByID<SilverTextBox>("a3b200a9-19a8-44c9-bd5f-05802a5aa496");
				SilverList listBox_Dropdown_List = formDialog.GetComponentByID<SilverList>("d50aeba1-70b2-4c49-a57a-4cc1580b0d78");
				SilverButtonOpenURL actionButton = formDialog.GetComponentByID<SilverButtonOpenURL>("191dc333-bb62-4b22-ba56-94dfe543274f");
				SilverButton btn_TriggerValidationWhichHasTrueOutput = formDialog.GetComponentByID<SilverButton>("4750eefd-b21b-481b-a474-4aabccb7a455");

				#region Visibility and enable disable rules assertions
				// Clicking this button runs validation first, which is why the required marker is
				// checked right after.
				btn_TriggerValidationWhichHasTrueOutput.Click();
				FrameworkUnitTestAssertion.Assert(textboxToTriggerVisibilityRule.HasRequiredValidation(), "No required validation on textbox which has required outcome scenarios as true." );
				FrameworkUnitTestAssertion.Assert(textboxToTriggerVisibilityRule.IsVisibleWithWait(), $"Fail: Text box to trigger visibility rule is expected to get visible iniitally, but it is hidden.");
				FrameworkUnitTestAssertion.Assert(textboxToTriggerVisibilityRule.IsEnabledWithWait(), $"Fail: Text Box to trigger visibility rule is expected to get enable iniitally, but it is disable.");
			

				// Starting state: the list is visible but disabled.
				FrameworkUnitTestAssertion.Assert(listBox_Dropdown_List.IsVisibleWithWait(), $"Fail: List box is expected to get visible iniitally, but it is hidden.");
				FrameworkUnitTestAssertion.Assert(listBox_Dropdown_List.IsDisabledWithWait(), $"Fail: List box is expected to get disable iniitally, but it is enable.");
				

				// Visibility rule: "google" in the first textbox hides the list and "admin" shows
				// it again.
				textboxToTriggerVisibilityRule.Text = "google";
				FrameworkUnitTestAssertion.Assert(listBox_Dropdown_List.IsHiddenWithWait(), $"Fail: List box is expected to get hidden on entering incorrect value in 'textboxToTriggerVisibilityRule', but it is visible."); 
				

				textboxToTriggerVisibilityRule.Text = "admin";

				FrameworkUnitTestAssertion.Assert(listBox_Dropdown_List.IsVisibleWithWait(), $"Fail: List box is expected to get visible on entering correct value in 'textboxToTriggerVisibilityRule', but it is hidden.");
				// The enable rule reads the second textbox: "decisions" enables the list, "google"
				// disables it and shows the "Value should be admin" message, and "admin" clears
				// that message.
				textBoxToTriggerEnableDisableRule.Text = "decisions";
				FrameworkUnitTestAssertion.Assert(listBox_Dropdown_List.IsEnabledWithWait(), $"Fail: List box is expected to get enable on entering correct value in 'textboxToTriggerVisibilityRule', but it is disable.");

				textBoxToTriggerEnableDisableRule.Text = "google";
				FrameworkUnitTestAssertion.Assert(listBox_Dropdown_List.IsDisabledWithWait(), $"Fail: List box is expected to get disable on entering incorrect value in 'textboxToTriggerVisibilityRule', but it is enable.");
				FrameworkUnitTestAssertion.Assert(textBoxToTriggerEnableDisableRule.HasValidationWithMessage("Value should be admin"), $"Fail : Fatal Validation is not showing on 'textboxToTriggerEnableDisableRule' textbox after entering the invalid value.");

				textBoxToTriggerEnableDisableRule.Text = "admin";
				FrameworkUnitTestAssertion.Assert(textBoxToTriggerEnableDisableRule.WaitUntilAllValidationsGone(), $"Fail: Fatal validation still visible on 'textboxToTriggerEnableDisableRule' even after entering the valid value.");

				// Setting "decisions" again leaves the list enabled, so the item selection in the
				// next region acts on an enabled list.
				textBoxToTriggerEnableDisableRule.Text = "decisions";
				FrameworkUnitTestAssertion.Assert(listBox_Dropdown_List.IsEnabledWithWait(new TimeSpan(0, 0, 5)), $"Fail: List box is expected to get enable on entering correct value in 'textboxToTriggerVisibilityRule', but it is disable.");
				#endregion

				#region Action Button click and selection in 'Dropdown list'.
				listBox_Dropdown_List.SelectItem("Google");
				FrameworkUnitTestAssertion.Assert(listBox_Dropdown_List.IsItemSelected("Google"), $"Fail: 'Honda' item does not selected in the list box. Actual selected item - '{string.Join(", ", listBox_Dropdown_List.GetSelectedItem())}'.");
				// Clicking the button opens a second window; SwitchToNextWindow returns a page
				// object for it.
				actionButton.Click();
				var googlePage = actionButton.SwitchToNextWindow();
				var expectedURL = "https://www.google.com/";
				FrameworkUnitTestAssertion.Assert(googlePage.IsURLContains(expectedURL), $"Fail: URL value does not matched : Expected URL - '{expectedURL}', actual URL - '{googlePage.GetCurrentURL()}'");
				googlePage.Close();
				// After the window is closed, the driver is moved back to the form window so later
				// lookups find the dialog's controls.
				actionButton.SwitchBack();
				#endregion

				#region Data Flow Assertions

				SilverTextBox textBoxToTriggerDataFlowRule = formDialog.GetComponentByID<SilverTextBox>("6e091375-77f1-454b-ae12-6528ed92befb");
				SilverTextArea textAreaToGetUpdatedbyDataFlow = formDialog.GetComponentByID<SilverTextArea>("092a05e5-ff74-4d96-9d98-220f62f1ea21");
				SilverCombo comboboxToGetUpdatedbyDataFlow = formDialog.GetComponentByID<SilverCombo>("6fac7873-24f3-4900-a490-510f0f69e8ff");
				SilverEventButton eventButtonToTriggerDataFlow = formDialog.GetComponentByID<SilverEventButton>("a136b49b-ae6c-48e7-98f6-6306d02ecb25");

				// Each letter set off a different rule: "g" makes the validation button active,
				// "v" puts a validation message on the textarea, "d" fills the combo with AP and
				// MP, and "t" clears the textarea's validations.
				textBoxToTriggerDataFlowRule.Text = "g";
				FrameworkUnitTestAssertion.Assert(btn_TriggerValidationWhichHasTrueOutput.IsActiveWithWait(new TimeSpan(0, 0, 5)), $"Fail: Validation rule does not trigger and validation on textarea does not visible after pressing 'v' key.");

				textBoxToTriggerDataFlowRule.Text = "v";
				FrameworkUnitTestAssertion.Assert(textAreaToGetUpdatedbyDataFlow.HasValidationWithMessage("Value should be admin"), $"Fail: Validation rule does not trigger and validation on textarea does not visible after pressing 'v' key.");

				textBoxToTriggerDataFlowRule.Text = "d";
				FrameworkUnitTestAssertion.Assert(comboboxToGetUpdatedbyDataFlow.IsInList("AP", "MP"), $"Fail: Data flow does not trigger after pressing the 'd' key and value does not updated in dropdown list expected count is '2' and actual is '{comboboxToGetUpdatedbyDataFlow.TotalItemsInList}'.");

				// The textarea is set and confirmed as "admin" before "t" is typed, so the last
				// check sees only the validation being removed.
				textAreaToGetUpdatedbyDataFlow.Text = "admin";
				textAreaToGetUpdatedbyDataFlow.AssertUntilTextMatch("admin", "Textarea value does not matched");

				textBoxToTriggerDataFlowRule.Text = "t";
				FrameworkUnitTestAssertion.Assert(textAreaToGetUpdatedbyDataFlow.WaitUntilAllValidationsGone(), $"Fail: Validation from textarea does not disappear after pressing 't' key.");
				#endregion
				 
			}));
		}
		#endregion
	}
}
