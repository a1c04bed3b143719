/*
 * Runs browser-driven tests of the mobile portal's assignment screens through WebTestRunner, which
 * hands each test lambda a Selenium driver. Each test creates a page model, finds controls by
 * fixed component IDs, acts on them and checks results with FrameworkUnitTestAssertion, waiting
 * for the portal spinner after each navigation. Test data comes from flows started by ID before
 * the page is read, so a flow must run before its assignment is looked for. Each test's finally
 * block deletes the assignment rows it relied on, whether the assertions passed or failed.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Tests;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Mobile;
using JaltaTec.UnitTests.Web.PageModels.Mobile;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Mobile_Portal
{
	/// <summary>
	/// Tags the fixture with two category strings for the test framework; BaseUnitTest is the
	/// shared base for these tests.
	/// </summary>
	[FrameworkUnitTestCategory("Mobile Portal", "Assignments UI")]
	[TestFixture]
	public class MobileAssignmentTest : BaseUnitTest
	{
		[Test]
		public void ToDoAssignmentTest()
		{
			// Runs before the browser session opens, so the assignment this flow creates can be in
			// the inbox report when the page first loads.
			FlowEngine.StartSyncFlow("c0c3802a-8b6e-11e9-b1ba-e0d55e9239a6");

			// The null second argument is passed through to the runner unchanged.
			WebTestRunner.RunTest(driver =>
			{
				try
				{
					var page = new MobileHomePage(driver, "INBOX_FOLDER_ID", "MyTaskList");
					page.WaitUntilSpinnerGone();

					var reportViewerPart = page.GetComponentByID<MobileReportViewerPart>("74fcbc91-b1f3-456a-a79a-8d70fc4a776f");
					// Text mode is set first because every lookup and click below goes through
					// TextView rows matched by text.
					reportViewerPart.ReportViewer.ReportViewMode = MobileReportViewMode.Text;

					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsDataLoaded(),
						"Fail: On 'Inbox' folders 'My Task List' page's report viewer data is not loaded.");
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.IsLoaded(),
						"Fail: 'Inbox' folders 'My Task List' page's report viewer is not loaded with TextView.");

					// The expected text stops after 'StartDate: ', so the row matches whatever
					// start date follows it.
					FrameworkUnitTestAssertion.Assert(
						reportViewerPart.ReportViewer.TextView.HasRowContainingText("EntityName: ToDo Task Assignment State: Current StartDate: "),
						"Fail: Created 'EntityName: ToDo Task Assignment State: Current StartDate: ' assignment is not present on 'Inbox' folder .");
					// Clicking the row opens the entity preview panel; the spinner wait lets the
					// panel render before the assertions below read it.
					reportViewerPart.ReportViewer.TextView.ClickOnRowContainingText("EntityName: ToDo Task Assignment State: Current");
					page.WaitUntilSpinnerGone();

					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.EntityPreviewPanel.IsDisplayed(),
						"After clicking on row having index 0 On 'Inbox' folders 'My Task List' page's report viewer, entity preview panel is not display. ");

					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.EntityPreviewPanel.HasTitleContainsText("EntityName: ToDo Task Assignment"),
						"Fail: Title showing on entity preview panel does not contains expected text.  Expected text - 'EntityName: ToDo Task Assignment' Title - " + reportViewerPart.ReportViewer.EntityPreviewPanel.Title);

					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.EntityPreviewPanel.HasDescriptionPanel(),
						"Fail: Description panel is not displayed on entity preview panel when clicked on ToDo assignment. ");
					// The entity description is only checked after this click, because the next
					// assertion expects it to appear as a result of the click.
					reportViewerPart.ReportViewer.EntityPreviewPanel.ClickOnDescriptionButton();

					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.EntityPreviewPanel.IsEntityDescriptionDisplayed(),
						"Fail: Entity Description panel is not displayed after clicking on description button present on EntityPreviewPanel.");

					string expectedTextOnAssignmentEntityDescriptionPanel = "Name: ToDo Task Assignment State: Current Description: A Task is Assigned To You";
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.EntityPreviewPanel.HasEntityDescriptionContainsText(expectedTextOnAssignmentEntityDescriptionPanel),
						"Fail: ToDo Assignment's entity description does not contains expected text.  Expected text - '" + expectedTextOnAssignmentEntityDescriptionPanel + "'.");

					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.EntityPreviewPanel.Actions.MatchActionCount(2),
						string.Format("Fail: ToDo Assignment entity does not has expected number of actions on entity preview panel .  Expected - '{0}' Actual - {1}.", 2,
							reportViewerPart.ReportViewer.EntityPreviewPanel.Actions.ActionCount));

					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.EntityPreviewPanel.Actions.HasAction("Open [ToDo Task Assignment] Assignment Test"),
						"Fail: ToDo Assignment entity does not has 'Open [ToDo Task Assignment] Assignment Test' actions on entity preview panel.");
					// This action navigates away to the 'Assignment Test' folder, so the inbox
					// page model and its components no longer match the screen.
					reportViewerPart.ReportViewer.EntityPreviewPanel.Actions.ClickOnAction("Open [ToDo Task Assignment] Assignment Test");
					page.WaitUntilSpinnerGone();

					page.TopBar.AssertHeaderTitle("Assignment Test",
						"Fail: After clicking on 'Open [ToDo Task Assignment] Assignment Test' action, 'Assignment Test' folder is not loaded on portal.");

					// A new page model reopens the inbox, and the report viewer part is looked up
					// again because the earlier reference belongs to the page the test left.
					page = new MobileHomePage(driver, new HomePageOptions { FolderId = "INBOX_FOLDER_ID", PageName = "MyTaskList" });
					page.WaitUntilSpinnerGone();

					reportViewerPart = page.GetComponentByID<MobileReportViewerPart>("74fcbc91-b1f3-456a-a79a-8d70fc4a776f");
					// View mode is set again because this is a new component instance, not the one
					// configured earlier.
					reportViewerPart.ReportViewer.ReportViewMode = MobileReportViewMode.Text;
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsDataLoaded(),
						"Fail: On 'Inbox' folders 'My Task List' page's report viewer data is not loaded.");
					reportViewerPart.ReportViewer.TextView.ClickOnRowContainingText("EntityName: ToDo Task Assignment State: Current");
					page.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.EntityPreviewPanel.Actions.HasAction("Mark Complete"),
						"Fail: ToDo Assignment entity does not has 'Mark Complete' actions on entity preview panel.");
					// Nothing is asserted after Mark Complete; the finally block then removes the
					// assignment row either way.
					reportViewerPart.ReportViewer.EntityPreviewPanel.Actions.ClickOnAction("Mark Complete");
					page.WaitUntilSpinnerGone();

				}
				finally
				{
					DynamicORM dormTest = new DynamicORM();
					dormTest.RunQuery("Delete from entity_assignment where entity_name= 'ToDo Task Assignment';");
				}
			}, null);
		}

		#region Mobile AssignmentViaLink

		[Test]
		public void AssignmentViaLinkTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				// The session context is what GetMyAssignments uses to return this user's
				// assignments.
				SessionUserContext sessionUserContext = Helpers.LoginAndGetSessionUserContext();

				// The flow is started after the session exists, and its assignment is searched for
				// immediately afterwards.
				FlowEngine.Start("19f59c56-8c43-11e9-b1bb-e0d55e9239a6");

				// Takes the first of the user's assignments whose EntityName equals
				// 'MobileAssignmentViaLink' exactly.
				TorveNor.ServiceLayer.Services.Assignments.Assignment assignment = AssignmentService.Instance.GetMyAssignments(sessionUserContext)?.FirstOrDefault(s => s.EntityName == "MobileAssignmentViaLink");

				// The link points at the mobile portal path with the assignment's ID as the
				// assignmentId query value, plus fixed Chrome and Location parameters.
				string url = Helpers.GetBaseUrl() + "/Primary/M/?assignmentId=" + assignment.AssignmentId + "&Chrome=Small&Location=Center";
				// The assignment is fetched before the try block so that the finally block can
				// delete that same object.
				try
				{
					// Opening the link in this browser session leads to the login page first,
					// which the next assertion requires before credentials are entered.
					var runAssignment = new RunAssingment(driver, url);
					FrameworkUnitTestAssertion.Assert(runAssignment.Login.IsPageDisplayed(), "Fail : Login page is not displayed,when running assignment via a link.");
					runAssignment.Login.DoLogin("admin@company.example", "admin");

					// After login the run-flow page hosts the assignment form dialog, whose four
					// controls are fetched by component ID.
					MobileRunFlowPage runFlowPage = new MobileRunFlowPage(driver);

					SilverImage dialogImage =
						runFlowPage.GetComponentByID<SilverImage>("a3c5f372-f220-445a-93d0-58dfd2056f6d");
					SilverLabel dialogMessage =
						runFlowPage.GetComponentByID<SilverLabel>("3470d233-9c8b-4b9d-8618-c8138dc8cd65");
					SilverButton dialogYesButton =
						runFlowPage.GetComponentByID<SilverButton>("16897a9e-c00d-4acc-9c2a-c7af838cd71b");
					SilverMobileDatePicker datePicker =
						runFlowPage.GetComponentByID<SilverMobileDatePicker>("e007f252-c931-4676-8898-00732fc47229");

					// All four controls must report loaded before the test types into the date
					// picker or clicks Yes.
					FrameworkUnitTestAssertion.Assert(dialogImage.IsLoaded,
						"Fail: silverImage control is not loaded on mobile portal's assignmentFormDialog, when opening assignment via link.");
					FrameworkUnitTestAssertion.Assert(dialogMessage.IsLoaded,
						"Fail: silverLabel control is not loaded on mobile portal's assignmentFormDialog, when opening assignment via link.");
					FrameworkUnitTestAssertion.Assert(dialogYesButton.IsLoaded,
						"Fail: silverButton control is not loaded on mobile portal's assignmentFormDialog, when opening assignment via link.");
					FrameworkUnitTestAssertion.Assert(datePicker.IsLoaded,
						"Fail: silverDatePicker control is not loaded on mobile portal's assignmentFormDialog, when opening assignment via link.");

					datePicker.Value = new DateTime(2017, 5, 23);
					// Waits until the picker shows the date just set, so Yes is clicked only after
					// the value has reached the control.
					datePicker.AssertUntilValueMatch(new DateTime(2017, 5, 23), "Fail: Entered value is not displayed on silverDatePicker");
					dialogYesButton.Click();
					runFlowPage.WaitForPortalSpinner();

					// Built without folder options, this model reads whatever home page the portal
					// shows after the dialog closes, using the same report viewer part ID as the
					// inbox checks above.
					MobileHomePage mobileHomePage = new MobileHomePage(driver);
					mobileHomePage.WaitUntilSpinnerGone();
					MobileReportViewerPart reportViewerPart = mobileHomePage.GetComponentByID<MobileReportViewerPart>("74fcbc91-b1f3-456a-a79a-8d70fc4a776f");
					reportViewerPart.ReportViewer.ReportViewMode = MobileReportViewMode.Text;
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsDataLoaded(),
											"Fail: On 'Inbox' folders 'My Task List' page's report viewer data is not loaded.");

					// Negated check: it passes only when no row with 'EntityName:
					// MobileAssignmentViaLink State: Current' remains after the form is completed.
					FrameworkUnitTestAssertion.Assert(
						!reportViewerPart.ReportViewer.TextView.HasRowContainingText("EntityName: MobileAssignmentViaLink" + " State: " + "Current"),
						"Fail: Assignment 'MobileAssignmentViaLink' is displayed on inbox folder even after completing this assignment via link.");
				}
				finally
				{
					// Removes the exact assignment object through the typed ORM instead of
					// deleting rows by name.
					ORM<TorveNor.ServiceLayer.Services.Assignments.Assignment> ormAssignment = new ORM<TorveNor.ServiceLayer.Services.Assignments.Assignment>();
					ormAssignment.Delete(assignment);
				}
			}, null);
		}
		#endregion

		[Test]
		public void AssignmentFormWithVisibilityRules()
		{
			WebTestRunner.RunTest(driver =>
			{
				try
				{
					var page = new MobileRunFlowPage(driver, "806f8073-a423-11eb-9d14-902b34b3f4ae");
					page.WaitForPortalSpinner();

					SilverDynamicDataGrid dataGrid1 = page.GetComponentByID<SilverDynamicDataGrid>("10f5d29f-63ac-4c50-b653-ac5d17e1fec9");
					SilverDynamicDataGrid dataGrid5 = page.GetComponentByID<SilverDynamicDataGrid>("20c7467e-ae90-4316-94c4-afcde1524dd3");
					SilverDynamicDataGrid dataGrid8 = page.GetComponentByID<SilverDynamicDataGrid>("027dadf9-8a5c-4669-a3b0-cf6fcca2494f");
					SilverDynamicDataGrid dataGrid11 = page.GetComponentByID<SilverDynamicDataGrid>("bc2289e5-a84c-4527-85ee-2d8347ac6f94");

					SilverTextBox silverContentSource = page.GetComponentByID<SilverTextBox>("1a7b1de4-6a06-4d03-ae46-95ca1c1276b8");

					FrameworkUnitTestAssertion.Assert(silverContentSource.IsLoaded,
						"Fail: SilverTextBox control is not loaded on mobile portal's assignmentFormDialog, when opening assignment via link.");
					// An empty textbox at load is the state in which the rules evaluate false; the
					// check waits up to five seconds.
					silverContentSource.AssertUntilTextMatch(string.Empty, "TextBox value does not match on form load", wait: TimeSpan.FromSeconds(5));

					// The WithWait checks wait for the state to change, because rule results are
					// applied after the form renders or the text changes.
					FrameworkUnitTestAssertion.Assert(dataGrid1.IsHiddenWithWait(),
						"Fail: Data Grid 1 is not hidden on form load when rule evaluates false on startup.");
					FrameworkUnitTestAssertion.Assert(dataGrid5.IsHiddenWithWait(),
						"Fail: Data Grid 2 is not hidden on form load when rule evaluates false on startup.");

					FrameworkUnitTestAssertion.Assert(dataGrid8.IsDisabledWithWait(),
						"Fail: Data Grid 1 is not disabled on form load when rule evaluates false on startup.");
					FrameworkUnitTestAssertion.Assert(dataGrid11.IsDisabledWithWait(),
						"Fail: Data Grid 2 is not disabled on form load when rule evaluates false on startup.");

					// Typing 'admin' makes the rules evaluate true, so all four grids should flip
					// at once.
					silverContentSource.Text = "admin";

					FrameworkUnitTestAssertion.Assert(dataGrid1.IsVisibleWithWait(),
						"Fail: Data Grid 1 does not get visible when rule evaluates true.");
					FrameworkUnitTestAssertion.Assert(dataGrid5.IsVisibleWithWait(),
						"Fail: Data Grid 2 does not get visible when rule evaluates true.");

					FrameworkUnitTestAssertion.Assert(dataGrid8.IsEnabledWithWait(),
						"Fail: Data Grid 1 does not get enabled when rule evaluates true.");
					FrameworkUnitTestAssertion.Assert(dataGrid11.IsEnabledWithWait(),
						"Fail: Data Grid 2 does not get enabled when rule evaluates true.");

					// Setting 'hi' checks the reverse change, so the rules are tested both on
					// startup and when they go from true back to false.
					silverContentSource.Text = "hi";

					FrameworkUnitTestAssertion.Assert(dataGrid1.IsHiddenWithWait(),
						"Fail: Data Grid 1 does not get hidden when rule evaluates false.");
					FrameworkUnitTestAssertion.Assert(dataGrid5.IsHiddenWithWait(),
						"Fail: Data Grid 2 does not get hidden when rule evaluates false.");

					FrameworkUnitTestAssertion.Assert(dataGrid8.IsDisabledWithWait(),
						"Fail: Data Grid 1 does not get disabled when rule evaluates false.");
					FrameworkUnitTestAssertion.Assert(dataGrid11.IsDisabledWithWait(),
						"Fail: Data Grid 2 does not get disabled when rule evaluates false.");

				}
				finally
				{
					// Cleans up the 'SampleMobileAssignment' rows by name, whatever the
					// assertions' outcome.
					DynamicORM dormTest = new DynamicORM();
					dormTest.RunQuery("Delete from entity_assignment where entity_name= 'SampleMobileAssignment';");
				}
			}, null);
		}
	}
}
