/*
 * Checks that a flow, a portal page and a report can each be run under the guest account and under
 * a named session, the session being given either as "NS-" plus its name or by its session id.
 * Init records the guest account's active and portal flags and the portal's guest-enabled setting
 * once. The guest tests call EnablingAndActivatingGuestAccount first and
 * DeletingGroupAndSettingInitialValues in a finally block, which writes those recorded values
 * back. The named-session tests create the session through WebTestsHelper and delete it in
 * finally. Each test drives a browser inside WebTestRunner.RunTest and hands the resulting page
 * object to one of the shared Assert methods.
 */
using NUnit.Framework;
using TorveNor;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Data.ORMapper;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Miscellaneous
{
	[FrameworkUnitTestCategory("Integration Credentials")]
	[TestFixture]
	public class RunEntitiesViaDifferentIntegrationCredentialsTest : BaseUnitTest
	{
		#region For OneTimeSetup
		/// <summary>
		/// These snapshots are read once, before any test changes the guest account, and
		/// DeletingGroupAndSettingInitialValues writes them back, so they must hold the state from
		/// before the first test.
		/// </summary>
		protected bool isGuestActive;
		protected bool isGuestEnabled;
		protected bool guestCanUsePortal;
		/// <summary>
		/// The same account object is changed and saved by both the enable and the restore helpers,
		/// so its flags carry over between them.
		/// </summary>
		protected Account guestAccount;

		[OneTimeSetUp]
		public override void Init()
		{
			base.Init();
			this.guestAccount = AccountService.Instance.GetByEmail(UserContextHolder.GetCurrent(), "GUEST");
			this.isGuestActive = this.guestAccount.IsActive;
			this.guestCanUsePortal = this.guestAccount.CanUsePortal;
			// This portal-wide switch is separate from the account's own IsActive and CanUsePortal
			// flags; the enable helper turns on all three.
			this.isGuestEnabled = PortalSettingsService.GetInternalPortalSettings().EnableGuestAccount;
		}
		#endregion

		#region Virtual Function
		/// <summary>
		/// Builds a RunFlowPage from a flow id and a session id string; only the three
		/// named-session flow tests go through it, so a derived fixture can swap the page type for
		/// them, while RunFlowUsingGuest builds its page directly.
		/// </summary>
		protected virtual BasePage RunFlow(RemoteWebDriver driver, string id, string sessionId)
		{
			return new RunFlowPage(driver, id, sessionId);
		}
		#endregion

		#region Run Entities With Guest User

		[Test]
		public virtual void RunFlowUsingGuest()
		{
			Group newGruop;
			// Turns the guest on and gives a new group full rights on the given folder; the out
			// group is what the finally block deletes.
			EnablingAndActivatingGuestAccount(out newGruop, "1f76f6b6-44a0-11e8-9be9-902b34b816c8");

			try
			{
				WebTestRunner.RunTest((driver => {
					// Uses the boolean overload rather than the session-id overload that RunFlow
					// uses.
					RunFlowPage runFlowPage = new RunFlowPage(driver, "e2a3b0b3-c336-11e8-9be7-001fd0e6e669", true);
					AssertFlowExecution(runFlowPage);

					FlowCompleteDialog dialog = new FlowCompleteDialog(runFlowPage);
					// AssertFlowExecution has already clicked the form button, which is what
					// brings up this completion dialog.
					dialog.ClickOpenPortalButton();

					// The portal header is read only after the spinner clears, so the user name it
					// shows is current.
					runFlowPage.WaitUntilSpinnerGone();

					HomePage homePage = new HomePage(driver);
					// Passes only if the portal shows the guest account's email as the signed-in
					// user.
					FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.UserName == guestAccount.EmailAddress, $"Fail: Correct user email is not showing on portal when running flow with Guest account, Expected '{guestAccount.EmailAddress}'but Getting '{homePage.TopBar.Header.UserName}'.");
				}));
			}

			finally
			{
				// Runs even when an assertion fails, so the portal setting and the guest flags are
				// restored and the group is removed.
				DeletingGroupAndSettingInitialValues(newGruop);
			}
		}

		[Test]
		public void RunFlowUsingNamedSessionName()
		{
			NamedSession namedSession = WebTestsHelper.GetOrCreateTestNamedSession("TEST_NAMED_SESSION");
			// Refers to the session by name: an entity name X becomes the string "NS-X".
			string namedSessionWithName = "NS-" + namedSession.EntityName;
			try
			{
				WebTestRunner.RunTest((driver => {
					BasePage runFlowPage = RunFlow(driver, "e2a3b0b3-c336-11e8-9be7-001fd0e6e669", namedSessionWithName);
					AssertFlowExecution(runFlowPage);
				}));
			}
			finally
			{
				// Deleting by name means the next GetOrCreateTestNamedSession call creates a new
				// session instead of reusing this one.
				WebTestsHelper.DeleteTestNamedSession("TEST_NAMED_SESSION");
			}
		}

		[Test]
		public void RunFlowUsingNamedSessionNameWithSpace()
		{
			// Same as the underscore test, but the name contains spaces, so the "NS-" form is
			// exercised with spaces in it.
			NamedSession namedSession = WebTestsHelper.GetOrCreateTestNamedSession("TEST NAMED SESSION");
			string namedSessionWithName = "NS-" + namedSession.EntityName;
			try
			{
				WebTestRunner.RunTest((driver => {
					BasePage runFlowPage = RunFlow(driver, "e2a3b0b3-c336-11e8-9be7-001fd0e6e669", namedSessionWithName);
					AssertFlowExecution(runFlowPage);
				}));
			}
			finally
			{
				WebTestsHelper.DeleteTestNamedSession("TEST NAMED SESSION");
			}
		}

		[Test]
		public void RunFlowUsingNamedSessionWithId()
		{
			NamedSession namedSession = WebTestsHelper.GetOrCreateTestNamedSession("TEST_NAMED_SESSION");
			// Refers to the session by its id instead of its "NS-" name.
			string namedSessionWithId = namedSession.GetSessionId();
			try
			{
				WebTestRunner.RunTest((driver => {
					BasePage runFlowPage = RunFlow(driver, "e2a3b0b3-c336-11e8-9be7-001fd0e6e669", namedSessionWithId);
					AssertFlowExecution(runFlowPage);
				}));
			}
			finally
			{
				WebTestsHelper.DeleteTestNamedSession("TEST_NAMED_SESSION");
			}
		}

		[Test]
		public virtual void NavigateToPageUsingGuest()
		{
			Group newGruop;
			this.EnablingAndActivatingGuestAccount(out newGruop, "39305ddc-e3dc-11e7-b04a-902b34bb47a3");
			try
			{
				WebTestRunner.RunTest((driver => {
					// Opens the portal page by its id as the guest; the spinner wait lets the
					// report part load before AssertPageExecution reads it.
					HomePage homePage = new HomePage(driver, "pageId", "f28fcbcc-ea36-11e7-b04a-902b34bb47a3", true);
					homePage.WaitUntilSpinnerGone();

					AssertPageExecution(homePage);
				}));
			}
			finally
			{
				DeletingGroupAndSettingInitialValues(newGruop);
			}
		}

		[Test]
		public virtual void NavigateToPageUsingNamedSessionId()
		{
			NamedSession namedSession = WebTestsHelper.GetOrCreateTestNamedSession("TEST_NAMED_SESSION");
			string namedSessionWithId = namedSession.GetSessionId();

			try
			{
				WebTestRunner.RunTest((driver => {
					// The same page as NavigateToPageUsingGuest, reached through the named session
					// id instead.
					HomePage homePage = new HomePage(driver, "pageId", "f28fcbcc-ea36-11e7-b04a-902b34bb47a3", namedSessionWithId);
					homePage.WaitUntilSpinnerGone();

					AssertPageExecution(homePage);
				}));
			}
			finally
			{
				WebTestsHelper.DeleteTestNamedSession("TEST_NAMED_SESSION");
			}
		}

		[Test]
		public virtual void RunReportUsingGuest()
		{
			Group newGruop;
			this.EnablingAndActivatingGuestAccount(out newGruop, "39305ddc-e3dc-11e7-b04a-902b34bb47a3");
			try
			{
				WebTestRunner.RunTest((driver => {

					// The boolean argument selects the guest run, as in the flow and page guest
					// tests.
					RunReportPage runReportPage = new RunReportPage(driver, "0d067f53-ee2d-11e8-9c5c-902b34b3f4ae", true);
					runReportPage.WaitUntilSpinnerGone();

					AssertReportExecution(runReportPage);
				}));
			}
			finally
			{
				DeletingGroupAndSettingInitialValues(newGruop);
			}
		}

		[Test]
		public virtual void RunReportUsingNamedSessionId()
		{
			NamedSession namedSession = WebTestsHelper.GetOrCreateTestNamedSession("TEST_NAMED_SESSION");
			string namedSessionWithId = namedSession.GetSessionId();
			try
			{
				WebTestRunner.RunTest((driver => {
					RunReportPage runReportPage = new RunReportPage(driver, "0d067f53-ee2d-11e8-9c5c-902b34b3f4ae", namedSessionWithId);
					runReportPage.WaitUntilSpinnerGone();

					AssertReportExecution(runReportPage);
				}));
			}
			finally
			{
				WebTestsHelper.DeleteTestNamedSession("TEST_NAMED_SESSION");
			}
		}
		#endregion

		#region Virtual functions
		/// <summary>
		/// Order: the portal guest setting is set and saved, the guest is made active with portal
		/// access and saved, then a group is created, the guest is added to it and the group gets
		/// All on folderID. The group is returned and also set through out; callers must pass it to
		/// DeletingGroupAndSettingInitialValues.
		/// </summary>
		protected Group EnablingAndActivatingGuestAccount(out Group newGroup, string folderID = "39305ddc-e3dc-11e7-b04a-902b34bb47a3")
		{
			PortalSettingsService.GetInternalPortalSettings().EnableGuestAccount = true;
			// The setting change stays in memory until SaveSettings persists it.
			ModuleSettingsAccessor<PortalSettings>.SaveSettings();

			// change the setting of Guest gccount
			guestAccount.IsActive = true;
			guestAccount.CanUsePortal = true;
			AccountService.Instance.Save(UserContextHolder.GetCurrent(), guestAccount);

			// Create the new Group
			newGroup = WebElementHelper.CreateNewGroup("Group", "MY__DESIGNS__FOLDER__ID");
			// Add guest account to the new Group
			AccountService.Instance.AddAccountToGroups(UserContextHolder.GetCurrent(), guestAccount.AccountID, new string[] { newGroup.GroupId });
			// Add the new group's permission on the folder where the entity exists, so that members of that group can run the entity.
			FolderService.Instance.AddGroupPermission(UserContextHolder.GetCurrent(), folderID, newGroup.GroupId, FolderPermission.All);
			return newGroup;
		}

		/// <summary>
		/// Undoes EnablingAndActivatingGuestAccount: it restores the portal flag, deletes the
		/// group, then puts back the account flags recorded in Init and saves the account.
		/// </summary>
		protected void DeletingGroupAndSettingInitialValues(Group newGroup)
		{
			// change the Guest account setting to it's orignal settings
			PortalSettingsService.GetInternalPortalSettings().EnableGuestAccount = this.isGuestEnabled;
			ModuleSettingsAccessor<PortalSettings>.SaveSettings();

			new ORM<Group>().Delete(newGroup, true);
			this.guestAccount.IsActive = this.isGuestActive;
			this.guestAccount.CanUsePortal = this.guestCanUsePortal;
			AccountService.Instance.Save(UserContextHolder.GetCurrent(), guestAccount);
		}
		#endregion 

		#region Assert Methods

		/// <summary>
		/// Checks that the checkbox and button have loaded and that the checkbox holds true, then
		/// clicks the button and waits for the spinner. Callers depend on that click to move the
		/// flow forward.
		/// </summary>
		protected void AssertFlowExecution(BasePage flowPage)
		{
			// -- Assert
			SilverCheckBox checkBox = flowPage.GetComponentByID<SilverCheckBox>("93435aa7-9b1f-4830-bee0-41d4266b3a93");
			SilverButton button = flowPage.GetComponentByID<SilverButton>("cd006414-3320-48b5-8590-974daf82f468");

			FrameworkUnitTestAssertion.Assert(checkBox.IsLoaded, "Fail: Checkbox is not loaded on the form.");
			FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Button is not loaded on the form.");
			FrameworkUnitTestAssertion.Assert(checkBox.Value == true, $"Fail: Checkbox control does not has given value, expected 'true' getting '{checkBox.Value}'");

			//-- Act
			button.Click();
			flowPage.WaitUntilSpinnerGone();
		}

		/// <summary>
		/// Switches the report part to grid mode, checks the part and the grid have loaded, then
		/// compares the First Name column with five expected values.
		/// </summary>
		private static void AssertPageExecution(HomePage reportViewerPage)
		{
			// -- Assert
			var report = reportViewerPage.GetComponentByID<ReportViewerPart>("59f2fb66-6eb2-4a37-a832-7e569ca0a773");
			report.ReportViewer.ReportViewMode = ReportViewMode.Grid;

			FrameworkUnitTestAssertion.Assert(report.ReportViewer.IsReportViewerPartLoaded(), $"Report viewer is not loaded on 'BasicTestReportPage' not loaded.");
			FrameworkUnitTestAssertion.Assert(report.ReportViewer.GridView.IsViewLoaded(), $"Report Viewer is not loaded with Grid View.");

			string[] expectedFatstNameValues = new string[] { "Nora", "Felix", "Rowan", "Iris", "Rowan" };
			// Read once only to build the failure message; the comparison itself, with waiting, is
			// done by ColumnHasExpectedValuesWithWait.
			string[] actualFirstNameValues = report.ReportViewer.GridView.GetCellValuesByColumnName("First Name", 0, false);
			FrameworkUnitTestAssertion.Assert(report.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("First Name", 0, expectedFatstNameValues, false, true), $"Fail: 'First Name' column data values does not matched with expected values. Expected values :{string.Join(",", expectedFatstNameValues)} Getting : {string.Join(",", actualFirstNameValues)}.");
		}

		/// <summary>
		/// Runs the same checks as AssertPageExecution against a RunReportPage.
		/// </summary>
		private static void AssertReportExecution(RunReportPage reportViewerPage)
		{
			// -- Assert
			reportViewerPage.ReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
			FrameworkUnitTestAssertion.Assert(reportViewerPage.ReportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $" Report viewer part is not loaded on 'Basic Test Report Page'.");
			FrameworkUnitTestAssertion.Assert(reportViewerPage.ReportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report Viewer is not loaded with grid view.");

			// The last two expected values are in a different order from AssertPageExecution's
			// list, so the two lists cannot be shared without changing one test's expectation.
			string[] expectedFatstNameValues = new string[] { "Nora", "Felix", "Rowan", "Rowan", "Iris" };
			string[] actualFirstNameValues = reportViewerPage.ReportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName("First Name", 0, false);
			FrameworkUnitTestAssertion.Assert(reportViewerPage.ReportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("First Name", 0, expectedFatstNameValues, false, true), $"Fail: 'First Name' column data values does not matched with expected values. Expected values :{string.Join(",", expectedFatstNameValues)} Getting : {string.Join(",", actualFirstNameValues)}.");
		}

		#endregion
	}
}
