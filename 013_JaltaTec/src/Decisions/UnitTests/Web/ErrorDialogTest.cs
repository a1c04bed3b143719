/*
 * Runs browser-based end-to-end checks of the "Flow Run Error" dialog that appears when a flow
 * cannot go on, and of the recovery actions in its "Try Again" menu. Each test passes a lambda to
 * WebTestRunner, which supplies the Selenium driver. The lambda builds page models (pages,
 * dialogs, report grids, buttons) on that driver and asserts on the text and actions they expose.
 * The two assignment tests start a flow from a grid row and click through the assigned and
 * in-session forms until the flow reaches an outcome with no path, then try each recovery action
 * in turn. Both wrap their steps in try/finally, so the assignment created by the run is deleted
 * through the ORM even when an assertion fails.
 */
using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web
{
	[TestFixture]
	public class ErrorDialogTest : BaseUnitTest
	{
		[Test]
		public void NoStartStepFlow()
		{
			// Opens the flow by its ID straight in a RunFlowPage. The flow fails as soon as it
			// starts because it has no start step, so the error dialog is read without any clicks.
			WebTestRunner.RunTest(driver =>
			{
				RunFlowPage flowPage = new RunFlowPage(driver, "8ef5e6f9-6ee7-11e6-bd77-441ca8e40b62");
				ErrorDialog errorDialog = new ErrorDialog(flowPage, "Flow Run Error");
				string errorMessage = errorDialog.GetErrorMessage();
				// Contains is used instead of equality because the dialog text holds several
				// labelled lines. Only the flow-name and message fragments are checked here.
				FrameworkUnitTestAssertion.Assert(errorMessage.Contains("Flow: NoStartStep"), $"Fail: Not getting expected flow name on error dialog, expected 'Flow: NoStartStep', getting error message as '{errorMessage}'");
				FrameworkUnitTestAssertion.Assert(errorMessage.Contains("Message: Could not find start step"), $"Fail: Not getting expected message on error dialog, expected 'Message: Could not find start step', getting error message as '{errorMessage}'");
			});
		}

		[Test]
		public void IncompleteInSessionFlowAfterAssignedTask()
		{
			WebTestRunner.RunTest(driver =>
			{
				// Go to Assignments Page and get the tasks
				HomePage homePage = new HomePage(driver, "73d310f8-6ee7-11e6-bd77-441ca8e40b62", "List");
				// The portal spinner must be gone before the report viewer part is looked up by
				// its component ID on the List view.
				homePage.WaitForPortalSpinner();

				ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
				// Grid view is required because ExecuteActionForRow and IsRowPresent are GridView
				// operations. The spinner wait comes before the load check so the grid has
				// finished rendering after the view change.
				reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				reportViewerPart.WaitUntilSpinnerGone();
				FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer on List page not loaded with GridView");
				// Everything after the grid check runs inside try, so the finally block still
				// removes the assignment this flow run leaves behind.
				try
				{

					reportViewerPart.WaitUntilSpinnerGone();
					// Starts the flow from the "InSessionAfterAssigned" row through its "Run Flow"
					// action. The flow first assigns OkForm to the current user, which brings up
					// the assigned-form prompt checked below.
					reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("InSessionAfterAssigned", "Run Flow");
					homePage.WaitForPortalSpinner();

					AssignedFormDialog assignedFormDialog = new AssignedFormDialog(homePage);
					string assignedFormDialogMessage = "Form 'OkForm' has been assigned to you. Do you want to fill it in now?";
					// The prompt text must match exactly, so any change in wording fails this
					// check.
					FrameworkUnitTestAssertion.Assert(assignedFormDialog.GetMessage() == assignedFormDialogMessage, $"Fail: Not getting expected message on 'Assigned Form' message dialog, expected '{assignedFormDialogMessage}' but getting '{assignedFormDialog.GetMessage()}' ");
					assignedFormDialog.ClickYes();
					homePage.WaitForPortalSpinner();

					// Submit assigned (Step 1) form
					FormDialog formDialog = new FormDialog(homePage);
					// The button is found by component ID on the assigned form. The test uses
					// WaitForFormSubmit rather than a close wait because the same dialog goes on
					// to show the in-session second form.
					SilverButton continueButton = formDialog.GetComponentByID<SilverButton>("ce0b6de7-44d3-48ed-9a9c-9aac7a4cb772");
					FrameworkUnitTestAssertion.Assert(continueButton.IsLoaded, "Fail: Button controls is not loaded on assigned form.");
					continueButton.Click();
					formDialog.WaitForFormSubmit();

					// Submit InSession Form (Step 5) form
					SilverButton continueButtonOnSecondForm = formDialog.GetComponentByID<SilverButton>("d5001b07-89b3-48c2-a476-f2ec8259bbe5");
					FrameworkUnitTestAssertion.Assert(continueButtonOnSecondForm.IsLoaded, $"Fail: Button control is not loaded on the second from.");
					continueButtonOnSecondForm.Click();
					// Submitting the second form hits an outcome with no path, so the form dialog
					// closes and the error dialog takes its place.
					formDialog.WaitForFormDialogClosed();

					// FLOW RUN 1 -- Click Try again and Retry Assigned Form link
					ErrorDialog errorDialog = homePage.GetErrorDialog(TimeSpan.FromSeconds(10));
					FrameworkUnitTestAssertion.AssertNotNull(errorDialog, "Error dialog is not displayed when clicking on the button where it is not connected to end step.");
					FrameworkUnitTestAssertion.Assert(errorDialog.GetErrorMessage().Contains("No result path defined for outcome [ok]"), "Error message does not matched. Expected - 'No result path defined for outcome [ok]' and Getting - " + errorDialog.GetErrorMessage());
					FrameworkUnitTestAssertion.Assert(errorDialog.HasAction("Try Again"), "Fail: 'Try Again' action is not displayed on the error dialog.");
					errorDialog.ClickOnAction("Try Again");

					// For a flow with an assigned form followed by an in-session form, the Try
					// Again menu must list these four recovery options.
					ContextMenu actionMenu = new ContextMenu(driver);
					FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on 'Try Again' action of error dialog.");
					string[] actions = new string[]
					{
						"Retry Assigned Form",
						"Retry Last Form",
						"Retry Last Form Later",
						"Rollback To Last Assignment"
					};
					actionMenu.AssertExpectedActions(actions,
						"Fail: Correct actions are not displayed on actionMenu of 'Try Again' action on error dialog of multiple assigned form");
					// Retry Assigned Form restarts from the assignment, so the prompt and both
					// forms come back and the same error is reached again.
					actionMenu.ClickOnAction("Retry Assigned Form");
					
					// Submit assigned (Step 1) form
					homePage.WaitUntilSpinnerGone();
					assignedFormDialog = new AssignedFormDialog(homePage);
					FrameworkUnitTestAssertion.Assert(assignedFormDialog.GetMessage() == assignedFormDialogMessage, $"Fail: Not getting expected message on 'Assigned Form' message dialog after clicking on 'Retry Assigned Form', expected '{assignedFormDialogMessage}' but getting '{assignedFormDialog.GetMessage()}' ");
					assignedFormDialog.ClickYes();
					homePage.WaitForPortalSpinner();
					formDialog = new FormDialog(homePage);
					continueButton = formDialog.GetComponentByID<SilverButton>("ce0b6de7-44d3-48ed-9a9c-9aac7a4cb772");
					FrameworkUnitTestAssertion.Assert(continueButton.IsLoaded, "Fail: Button controls is not loaded on assigned form.");
					continueButton.Click();

					// Submit InSession Form (Step 5) form
					formDialog.WaitForFormSubmit();
					continueButtonOnSecondForm = formDialog.GetComponentByID<SilverButton>("d5001b07-89b3-48c2-a476-f2ec8259bbe5");
					FrameworkUnitTestAssertion.Assert(continueButtonOnSecondForm.IsLoaded, $"Fail: Button control is not loaded on the second from.");
					continueButtonOnSecondForm.Click();
					formDialog.WaitForFormDialogClosed();

					// FLOW RUN 2 --  Click Try again and Retry Last Form link
					errorDialog = new ErrorDialog(homePage, "Flow Run Error");
					FrameworkUnitTestAssertion.Assert(errorDialog.HasAction("Try Again"), "Fail: 'Try Again' action is not displayed on the error dialog.");
					errorDialog.ClickOnAction("Try Again");
					actionMenu = new ContextMenu(driver);
					FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on 'Try Again' action of error dialog.");
					// Retry Last Form reopens only the second form, so only its button is clicked
					// before the error returns.
					actionMenu.ClickOnAction("Retry Last Form");

					// Submit InSession Form (Step 5) form
					homePage.WaitUntilSpinnerGone();
					formDialog = new FormDialog(homePage);
					continueButtonOnSecondForm = formDialog.GetComponentByID<SilverButton>("d5001b07-89b3-48c2-a476-f2ec8259bbe5");
					FrameworkUnitTestAssertion.Assert(continueButtonOnSecondForm.IsLoaded, $"Fail: Button control is not loaded on the second from after clicking on 'Retry Last Form' Action.");
					continueButtonOnSecondForm.Click();
					formDialog.WaitForFormDialogClosed();
					
					// FLOW RUN 3 --  Click Try again and Retry Last Form later link

					errorDialog = new ErrorDialog(homePage, "Flow Run Error");
					FrameworkUnitTestAssertion.Assert(errorDialog.HasAction("Try Again"), "Fail: 'Try Again' action is not displayed on the error dialog.");
					errorDialog.ClickOnAction("Try Again");
					actionMenu = new ContextMenu(driver);
					FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on 'Try Again' action of error dialog.");
					// Retry Last Form Later saves the form to the inbox instead of reopening it.
					// The test then opens Inbox through the folder tree to find the saved form.
					actionMenu.ClickOnAction("Retry Last Form Later");
					homePage.WaitUntilSpinnerGone();
					homePage.LeftPanel.FolderTree.Click("Inbox");
					homePage.WaitUntilSpinnerGone();
					
					// Complete assignment "Resume Form: (InSessionAfterAssigned: SecondForm) - Saved on" which is put in inbox after clicking on Retry Last Form Later
					homePage = new HomePage(driver);
					homePage.TopBar.NavigationBar.AssertBreadCrumbPath("Inbox", "Fail: Not navigated to 'Inbox' folder via folder tree.");
					reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("74fcbc91-b1f3-456a-a79a-8d70fc4a776f");
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");
					string assignmentName = "Resume Form: (InSessionAfterAssigned: SecondForm) - Saved on";
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(assignmentName), $"Fail: 'assingmentName' assignment is not present under 'Inbox' folder after clicking on 'Retry Last Form Later' action.");
					// The "Review: SecondForm" row action reopens the saved form, and submitting
					// it fails again at the same outcome.
					reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(assignmentName, "Review: SecondForm");
					homePage.WaitUntilSpinnerGone();
					formDialog = new FormDialog(homePage);
					continueButtonOnSecondForm = formDialog.GetComponentByID<SilverButton>("d5001b07-89b3-48c2-a476-f2ec8259bbe5");
					FrameworkUnitTestAssertion.Assert(continueButtonOnSecondForm.IsLoaded, $"Fail: Button control is not loaded on the second from after clicking on 'Retry Last Form' Action.");
					continueButtonOnSecondForm.Click();
					formDialog.WaitForFormDialogClosed();

					// FLOW RUN 4 -- Click Close - assignment will remain in Inbox
					errorDialog = new ErrorDialog(homePage, "Flow Run Error");
					errorDialog.ClickOnAction("Close");
					FrameworkUnitTestAssertion.Assert(errorDialog.IsDialogClosed(), "Fail: Error dialog does not get closed after clicking on 'Close' action.");
					homePage.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(assignmentName), $"Fail: '{assignmentName}' assignment is not present under 'Inbox' folder after reviewing the assignment.");
					reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(assignmentName, "Review: SecondForm");
					homePage.WaitUntilSpinnerGone();
					formDialog = new FormDialog(homePage);
					continueButtonOnSecondForm = formDialog.GetComponentByID<SilverButton>("d5001b07-89b3-48c2-a476-f2ec8259bbe5");
					FrameworkUnitTestAssertion.Assert(continueButtonOnSecondForm.IsLoaded, $"Fail: Button control is not loaded on the second from after clicking on 'Retry Last Form' Action.");
					continueButtonOnSecondForm.Click();
					formDialog.WaitForFormDialogClosed();

					// FLOW RUN 5 -- Click Try again and Retry  Rollback To Last Assignment link
					errorDialog = new ErrorDialog(homePage, "Flow Run Error");
					errorDialog.ClickOnAction("Try Again");
					actionMenu = new ContextMenu(driver);
					FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on 'Try Again' action of error dialog.");
					// Rollback To Last Assignment goes back to the assigned-form prompt, so both
					// forms are submitted once more to reach the error.
					actionMenu.ClickOnAction("Rollback To Last Assignment");
					homePage.WaitUntilSpinnerGone();
					assignedFormDialog = new AssignedFormDialog(homePage);
					FrameworkUnitTestAssertion.Assert(assignedFormDialog.GetMessage() == assignedFormDialogMessage, $"Fail: Not getting expected message on 'Assigned Form' message dialog after clicking on 'Rollback To Last Assignment' action, expected '{assignedFormDialogMessage}' but getting '{assignedFormDialog.GetMessage()}' ");
					assignedFormDialog.ClickYes();
					homePage.WaitForPortalSpinner();
					formDialog = new FormDialog(homePage);
					continueButton = formDialog.GetComponentByID<SilverButton>("ce0b6de7-44d3-48ed-9a9c-9aac7a4cb772");
					FrameworkUnitTestAssertion.Assert(continueButton.IsLoaded, "Fail: Button controls is not loaded on assigned form.");
					continueButton.Click();
					formDialog.WaitForFormSubmit();
					continueButtonOnSecondForm = formDialog.GetComponentByID<SilverButton>("d5001b07-89b3-48c2-a476-f2ec8259bbe5");
					FrameworkUnitTestAssertion.Assert(continueButtonOnSecondForm.IsLoaded, $"Fail: Button control is not loaded on the second from.");
					continueButtonOnSecondForm.Click();
					formDialog.WaitForFormDialogClosed();

					// FLOW RUN 6 -- Close error and check inbox
					errorDialog = new ErrorDialog(homePage, "Flow Run Error");
					errorDialog.ClickOnAction("Close");
					FrameworkUnitTestAssertion.Assert(errorDialog.IsDialogClosed(), "Fail: Error dialog does not get closed after clicking on 'Close' action.");
					homePage.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.IsRowPresent(assignmentName), $"Fail: '{assignmentName}' assignment is not present under 'Inbox' folder after reviewing the assignment.");
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("IncompleteSessionAfterAssignment"), $"Fail: 'IncompleteSessionAfterAssignment' assignment is not present under 'Inbox' folder after clicking on 'Rollback To Last Assignment' action.");
				}
				finally
				{
					// Delete assignment created for run
					string assignmentID = WebElementHelper.GetAssignmentId("IncompleteSessionAfterAssignment");
					new ORM<Assignment>().Delete(assignmentID, true);
				}
			});
		}


		[Test]
		public void IncompleteAssignedTaskFlow()
		{
			// Same start as the multi-form test, but the "SingleAssignedForm" flow has only one
			// assigned form. After its submit the test therefore waits for the dialog to close
			// rather than for a second form.
			WebTestRunner.RunTest(driver =>
			{
				// Go to Assignments Page and get the tasks
				HomePage homePage = new HomePage(driver, "73d310f8-6ee7-11e6-bd77-441ca8e40b62", "List");
				homePage.WaitForPortalSpinner();

				ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
				reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				reportViewerPart.WaitUntilSpinnerGone();
				try
				{
					// No explicit grid-load assertion comes before this row action.
					// ExecuteActionForRow is called right after the spinner wait.
					reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("SingleAssignedForm", "Run Flow");
					homePage.WaitForPortalSpinner();

					AssignedFormDialog assignedFormDialog = new AssignedFormDialog(homePage);
					string assignedFormDialogMessage = "Form 'OkForm' has been assigned to you. Do you want to fill it in now?";
					FrameworkUnitTestAssertion.Assert(assignedFormDialog.GetMessage() == assignedFormDialogMessage, $"Fail: Not getting expected message on 'Assigned Form' message dialog, expected '{assignedFormDialogMessage}' but getting '{assignedFormDialog.GetMessage()}' ");
					assignedFormDialog.ClickYes();
					homePage.WaitForPortalSpinner();

					// Submit assigned form
					FormDialog formDialog = new FormDialog(homePage);
					SilverButton continueButton = formDialog.GetComponentByID<SilverButton>("ce0b6de7-44d3-48ed-9a9c-9aac7a4cb772");
					FrameworkUnitTestAssertion.Assert(continueButton.IsLoaded, "Fail: Button controls is not loaded on assigned form.");
					continueButton.Click();
					formDialog.WaitForFormDialogClosed();

					// Get Error dialog and click on Try again
					ErrorDialog errorDialog = homePage.GetErrorDialog(TimeSpan.FromSeconds(10));
					FrameworkUnitTestAssertion.AssertNotNull(errorDialog, "Error dialog is not displayed when clicking on the button where it is not connected to end step.");
					FrameworkUnitTestAssertion.Assert(errorDialog.GetErrorMessage().Contains("No result path defined for outcome [ok]"), "Error message does not matched. Expected - 'No result path defined for outcome [ok]' and Getting - " + errorDialog.GetErrorMessage());
					FrameworkUnitTestAssertion.Assert(errorDialog.HasAction("Try Again"), "Fail: 'Try Again' action is not displayed on the error dialog.");
					errorDialog.ClickOnAction("Try Again");

					// Click on single action 'redo <current form> and have two options Redo Form and Rollback to last assignment
					ContextMenu actionMenu = new ContextMenu(driver);
					FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on 'Try Again' action of error dialog.");
					// A single assigned form offers only these two recovery choices, compared with
					// four when an in-session form follows.
					string[] actions = new string[]
						{
							"Redo Form",
							"Rollback To Last Assignment"
						};
					actionMenu.AssertExpectedActions(actions,
						"Fail: Correct actions are not displayed on actionMenu of 'Try Again' action on error dialog of single assigned form");

					// Redo Form brings back the assigned-form prompt, so the prompt text is
					// checked again before the form is refilled.
					actionMenu.ClickOnAction("Redo Form");

					// Submit Assigned form again
					homePage.WaitUntilSpinnerGone();
					assignedFormDialog = new AssignedFormDialog(homePage);
					FrameworkUnitTestAssertion.Assert(assignedFormDialog.GetMessage() == assignedFormDialogMessage, $"Fail: Not getting expected message on 'Assigned Form' message dialog after clicking on 'Redo Form' action, expected '{assignedFormDialogMessage}' but getting '{assignedFormDialog.GetMessage()}' ");
					assignedFormDialog.ClickYes();
					homePage.WaitForPortalSpinner();
					formDialog = new FormDialog(homePage);
					continueButton = formDialog.GetComponentByID<SilverButton>("ce0b6de7-44d3-48ed-9a9c-9aac7a4cb772");
					FrameworkUnitTestAssertion.Assert(continueButton.IsLoaded, "Fail: Button controls is not loaded on assigned form.");

					// Click on continue and get error dialog
					continueButton.Click();
					// After the resubmit the flow fails at the same outcome, and the run ends once
					// the error dialog is built for this second failure.
					errorDialog = new ErrorDialog(homePage, "Flow Run Error");
				}
				finally
				{
					// Delete assignment created for run
					string assignmentID = WebElementHelper.GetAssignmentId("IncompleteSingleAssignment");
					new ORM<Assignment>().Delete(assignmentID, true);
				}
			});
		}

		[Test]
		public void IncompleteSessionFlow()
		{
			// Uses LoginUserAndRunTest, which takes credentials after the lambda, so the flow runs
			// as the given signed-in user.
			WebTestRunner.LoginUserAndRunTest(driver =>
			{
				// This flow opens straight into an in-session form. Clicking its button hits the
				// outcome with no path and raises the error dialog on the flow page itself.
				RunFlowPage flowPage = new RunFlowPage(driver, "a52750f4-6ee7-11e6-bd77-441ca8e40b62");
				SilverButton buttonControl = flowPage.GetComponentByID<SilverButton>("ce0b6de7-44d3-48ed-9a9c-9aac7a4cb772");
				FrameworkUnitTestAssertion.Assert(buttonControl.IsLoaded, "Fail: Button control is not loaded on in session form.");
				buttonControl.Click();

				ErrorDialog errorDialog = new ErrorDialog(flowPage, "Flow Run Error");
				string errorMessage = errorDialog.GetErrorMessage();
				// Four fragments of the dialog text are asserted: the flow name, the message, the
				// step name and the step type.
				FrameworkUnitTestAssertion.Assert(errorMessage.Contains("Flow: SingleSessionForm"), $"Fail: Not getting expected flow name on error dialog, expected 'Flow: SingleSessionForm', getting error message as '{errorMessage}'");
				FrameworkUnitTestAssertion.Assert(errorMessage.Contains("Message: No result path defined for outcome [ok]"), $"Fail: Not getting expected message on error dialog, expected 'Message: No result path defined for outcome [ok]', getting error message as '{errorMessage}'");
				FrameworkUnitTestAssertion.Assert(errorMessage.Contains("Step Name: OkForm"), $"Fail: Not getting expected step name on error dialog, expected 'Step Name: OkForm', getting error message as '{errorMessage}'");
				FrameworkUnitTestAssertion.Assert(errorMessage.Contains("Step Type: FormWrapperStep"), $"Fail: Not getting expected step type on error dialog, expected 'Step Type: FormWrapperStep', getting error message as '{errorMessage}'");
				FrameworkUnitTestAssertion.Assert(errorDialog.HasAction("Try Again"), "Fail: 'Try Again' action is not displayed on the error dialog.");
				errorDialog.ClickOnAction("Try Again");

				ContextMenu actionMenu = new ContextMenu(driver);
				FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on 'Try Again' action of error dialog.");
				// An in-session-only flow offers these three recovery options. The test stops
				// after checking the menu and does not pick any of them.
				string[] actions = new string[]
				{
					"Retry Flow",
					"Retry Last Form",
					"Retry Later"
				};
				actionMenu.AssertExpectedActions(actions,
					"Fail: Correct actions are not displayed on actionMenu of 'Try Again' action on error dialog");
			}, null, true, null, "admin@company.example", "admin");
		}
	}
}
