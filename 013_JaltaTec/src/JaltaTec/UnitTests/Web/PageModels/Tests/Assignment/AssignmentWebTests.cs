/*
 * Exercises assignment features end to end through a browser. Each test starts a server-side flow,
 * either directly through FlowEngine.Start or through a report's Run Flow action. It then drives
 * Selenium page models to open the assigned form, work its controls and check what the portal
 * shows afterwards: report rows, folder timeline entries, completed-form dialogs and navigation
 * targets. Service and ORM calls run next to the UI to log in, look up assignment ids and
 * completion state, and delete the assignments, folders, groups and accounts a test created,
 * mostly inside finally blocks so cleanup also runs after a failed assertion. Private helpers
 * create, run or complete assignments for the tests that repeat those steps, and within a test the
 * steps must stay in order because each one waits for the spinner or dialog left by the step
 * before it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls.FolderTimeLineSilverPart;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Sliders;
using JaltaTec.UnitTests.Web.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.FrameworkUnitTests;
using static TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Assignment
{
    using Assignment = TorveNor.ServiceLayer.Services.Assignments.Assignment;

    /// <summary>
    /// The fixture holds no per-test state besides the constants below; each test builds its own
    /// page models from the driver that WebTestRunner.RunTest hands it, and all but one test pass
    /// null and false as that runner's trailing arguments.
    /// </summary>
    [FrameworkUnitTestCategory("Assignments UI")]
    [TestFixture]
    public class AssignmentWebTests : BaseUnitTest
    {
        /// <summary>
        /// Flow id started with no inputs by CompleteAssignmentByLink; after it runs, the test
        /// expects an assignment named 'User Assignment Form' in the inbox of the account it logged
        /// in as.
        /// </summary>
        private const string CREATE_ASSIGNMENT_FOR_USER_FLOW_ID = "c15b4ca1-601c-11e8-9e7d-902b34b80ee3";
        /// <summary>
        /// Folder id opened as the 'List' page by several tests, and also fetched as a Folder
        /// entity so its child entities can be searched for the process folder that a flow created.
        /// </summary>
        private const string ASSIGNMENT_FOLDER_ID = "7805398e-601c-11e8-9e7d-902b34b80ee3";
        /// <summary>
        /// Passed as the folder id to HomePage together with the 'My Task List' page name; the same
        /// literal appears in the expected URL checked after the portal is opened in a new window.
        /// </summary>
        private const string INBOX_FOLDER_ID = "INBOX_FOLDER_ID";

        /// <summary>
        /// Creates an assignment for a non-admin account, then completes it by loading a URL that
        /// carries its assignment id instead of clicking through the inbox. The checks span the
        /// whole round trip: the inbox report lists the assignment, the form shows the visitor
        /// label and Done button, finishing shows 'Flow Completed', Open Portal lands on 'My
        /// Documents', and the inbox no longer lists the row.
        /// </summary>
        [Test]
        public void CompleteAssignmentByLink()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Fetched by id so that its active flag and password can be read and changed
                // before any login; both the service login and the browser login below use this
                // account.
                ORM<Account> accountOrm = new ORM<Account>();
                Account account = accountOrm.Fetch("ALL USER ACCOUNT");

                // The active flag is changed on the in-memory entity and is only persisted by the
                // Store call below, after the password has been read.
                account.IsActive = true;

                // Read from the entity itself and reused for both the service-side login and the
                // HomePage login, so the two sessions belong to the same account.
                string password = account.GetPassword(account);
                accountOrm.Store(account);

                // Service-side session used only to resolve the assignment id by name further
                // down; the browser session is opened separately by HomePage with the same
                // credentials.
                SessionUserContext adminUserContext = AccountService.Instance.LoginUser(new PasswordCredentialsUserContext
                {
                    UserID = "user@testco.example",
                    Password = password
                });
                // Started before the browser loads the inbox, so the assignment already exists
                // when the report first renders; no flow inputs are passed.
                FlowEngine.Start(CREATE_ASSIGNMENT_FOR_USER_FLOW_ID, null);

                // Declared before try so that the finally block can delete by the same name
                // whether or not the assertions pass.
                string assignmentName = "User Assignment Form";
                try
                {

                    // Opens the inbox 'My Task List' page logged in with the activated account's
                    // credentials rather than the default test login.
                    HomePage homepage = new HomePage(driver, INBOX_FOLDER_ID, "My Task List", "user@testco.example", password);
                    homepage.WaitForPortalSpinner();

                    //Validate created assignment from the assignment report
                    ReportViewerPart reportViewer = homepage.GetComponentByID<ReportViewerPart>("74fcbc91-b1f3-456a-a79a-8d70fc4a776f");
                    // Grid mode is selected before any row query because every row check below
                    // goes through the GridView of this report viewer.
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    Assert(reportViewer.ReportViewer.IsReportViewerPartLoaded(), "Basic Test Report Page not loaded");
                    Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");
                    Assert(reportViewer.ReportViewer.GridView.IsRowPresent(assignmentName), "Fail: '" + assignmentName +
                                                "' created assignment is not present on the 'INBOX' folder.");
                    Assert(homepage.LeftPanel.FolderTree.IsNodeVisible("All Assignments", false, 5), "Fail: 'All Assignments' folder is displayed under the folder tree.");

                    // Looks the id up by entity name through the service session, because the URL
                    // built next needs the id, not the name.
                    string assignmentId = WebElementHelper.GetAssignmentId(assignmentName, adminUserContext);

                    //Run assignment via URL
                    string url = Helpers.GetBaseUrl() + "/" + Settings.GetSettings().DefaultInstanceName + "/?assignmentid="
                                 + assignmentId + "&Chrome=Small&Location=Center";
                    // The URL has the form
                    // <base>/<instance>/?assignmentid=<id>&Chrome=Small&Location=Center, built
                    // from the helper's base URL and the configured default instance name; loading
                    // it opens the assigned form directly.
                    driver.Navigate().GoToUrl(url);
                    // Waits for the load triggered by navigation before any component on the
                    // assigned form is looked up.
                    homepage.WaitUntilSpinnerGone();

                    //Assert label and Done button on the assignment form
                    SilverLabel userEmailLabel = homepage.GetComponentByID<SilverLabel>("a0aceef3-a21b-4248-8ad7-342711977086");

                    SilverButton doneButton = homepage.GetComponentByID<SilverButton>("e875afe1-41b5-4ac2-8148-9de04a63ea1e");
                    string expectedLabel = "user@testco.example has visited the form.";
                    // The expected text embeds the logged-in account's address, so a match shows
                    // the form received the identity of the user who opened the link.
                    userEmailLabel.AssertUntilTextMatch(expectedLabel, "Label value does not matched.");
                    Assert(doneButton.IsLoaded, "Fail: Done button is not loaded on form");
                    // Done finishes the form; the flow-complete dialog model is only built after
                    // the spinner has cleared.
                    doneButton.Click();
                    homepage.WaitUntilSpinnerGone();

                    //Assert flow complete message
                    FlowCompleteDialog flowCompleteDialog = new FlowCompleteDialog(homepage);
                    // Exact string comparison; the actual message is placed in the failure text so
                    // a run shows what appeared instead.
                    Assert(flowCompleteDialog.Message == "Flow Completed", "Flow complete message does not matched. Expected 'Flow Completed' and actual is '" + flowCompleteDialog.Message + "'");

                    //Click on Open Portal button
                    flowCompleteDialog.ClickOpenPortalButton();
                    // Open Portal reloads the portal, so the wait uses the portal spinner rather
                    // than the form spinner.
                    homepage.WaitForPortalSpinner();

                    //Assert that IS navigated to corresponding assignment folder on folder tree
                    homepage.LeftPanel.FolderTree.AssertSelectedNode("My Documents", "Fail: After completing the assignment and clicking on the Open Portal button, not navigated to the correct folder.");

                    //Assert that after completing assignment is not present on 'INBOX' folder
                    homepage.LeftPanel.FolderTree.Click("Inbox");
                    // After clicking Inbox, the breadcrumb is checked to confirm the navigation
                    // before the report is read again.
                    homepage.WaitUntilSpinnerGone();
                    homepage.TopBar.NavigationBar.AssertBreadCrumbPath("Inbox", "Fail: Not navigated to 'Inbox' folder via folder tree.");
                    // Fetched again because the earlier ReportViewerPart object was obtained
                    // before the page navigated away and back; grid mode has to be reselected on
                    // the new object too.
                    reportViewer = homepage.GetComponentByID<ReportViewerPart>("74fcbc91-b1f3-456a-a79a-8d70fc4a776f");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");
                    // Negated row check: it passes only when the completed assignment has dropped
                    // out of the inbox report.
                    Assert(!reportViewer.ReportViewer.GridView.IsRowPresent(assignmentName, 1), "Fail: '" + assignmentName +
                                                "' completed assignment is still present in the 'INBOX' folder.");
                }
                finally
                {
                    // Deletes every assignment whose entity_name equals the name, so a rerun
                    // starts without it; this runs even when an assertion above throws.
                    new ORM<Assignment>().Delete(new FieldWhereCondition("entity_name", QueryMatchType.Equals, assignmentName));
                }
            }, null, false);
        }

        /// <summary>
        /// Starts a flow whose assigned form holds a multi-select data grid, completes the form by
        /// selecting one row and pressing Next, and then confirms through the service that the
        /// assignment is marked completed. It also locates the process folder the flow created so
        /// that cleanup can delete it together with the assignment.
        /// </summary>
        [Test]
        public void CompleteAssignmentWhenDataGridInsideAssignedForm()
        {
            // Single input pair handed to the flow at start; the form assertions below do not read
            // it back.
            DataPair[] inputs = {new DataPair("name", "David")};
            // Logged in outside RunTest so the same session context serves both the lookup right
            // after the flow starts and the reload after the form is submitted.
            SessionUserContext adminUserContext = Helpers.LoginAndGetSessionUserContext();
            // Kept outside the try so finally can delete it; it stays null if the test fails
            // before the folder lookup runs.
            AbstractFolderEntity processFolder = null;
            WebTestRunner.RunTest(driver =>
            {
                FlowEngine.Start("ca03c7c1-718f-11e9-8c20-34f64bb288a0", inputs);
                // The null-conditional yields null both when the service returns no list and when
                // no assignment has that entity name; the first assertion in try turns either case
                // into a failure. The lookup sits before try, so finally sees whatever it found.
                Assignment assignment = AssignmentService.Instance.GetMyAssignments(adminUserContext)
                    ?.FirstOrDefault(s => s.EntityName == "DataGridInsideAssignedForm");
                try
                {
                    Assert(assignment != null, "Fail : Assignment should not be null");
                    // Guards the precondition: a Completed flag already set before the form is
                    // touched would make the final completion check prove nothing.
                    Assert((!assignment.Completed), "Assignment already in completed state before completing it");
                    HomePage homePage = new HomePage(driver, INBOX_FOLDER_ID, "My Task List");
                    homePage.WaitForPortalSpinner();
                    ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("74fcbc91-b1f3-456a-a79a-8d70fc4a776f");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewer.WaitUntilSpinnerGone();
                    Assert(reportViewer.ReportViewer.IsReportViewerPartLoaded(), "Basic Test Report Page not loaded");
                    Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");
                    // Runs the row's 'Work Task' action, which opens the assigned form in the
                    // dialog that FormDialog wraps next.
                    reportViewer.ReportViewer.GridView.ExecuteActionForRow("DataGridInsideAssignedForm", "Work Task");
                    FormDialog formDialog = new FormDialog(homePage);
                    // The mode is set on the page model before any selection, so the row selection
                    // below uses the multi-select behavior.
                    SilverDynamicDataGrid userDefined = formDialog.GetComponentByID<SilverDynamicDataGrid>("09f055f7-abf6-4870-8e7e-1d1ff36cf1ce")
                        .SetDataGridMode(DataGridMode.MultipleSelect);
                    SilverButton nextButton = formDialog.GetComponentByID<SilverButton>("4f0681d8-ea87-4fd3-a9b2-e888f4979195");
                    // Selects the row with id 1, and the following assertion confirms that exact
                    // row is selected before the form is submitted.
                    userDefined.SelectMultipleRows(new[] { 1 });
                    Assert(userDefined.HasMultipleRowsSelected(new[] { (int)1 }), "Rows with id '1' not selected on multi select data grid for 'With user defined Type' data grid.");
                    nextButton.Click();
                    // Waits for the dialog to close so the server-side checks below run only after
                    // the form has gone.
                    formDialog.WaitForFormDialogClosed();

                    //verify that folder it created for designer project and folder outcome.
                    Folder assignmentFolder = BaseORMEntity.Fetch<Folder>(ASSIGNMENT_FOLDER_ID);
                    // Takes the first child whose name contains the process-folder prefix; the
                    // result is null when the folder has no child list or nothing matches.
                    processFolder = assignmentFolder.AllFolderEntities?.FirstOrDefault(s => s.EntityName.Contains("PF_DataGridInsideAssignedForm"));

                    // Reads the Completed flag from a copy of the assignment fetched again after
                    // the form was submitted.
                    Assignment reloadedAssignment = AssignmentService.Instance.GetByID(adminUserContext, assignment.AssignmentId);
                    Assert(reloadedAssignment != null && reloadedAssignment.Completed, "Fail: After Completing assignment, Assignment should be in completed state");
                }
                finally
                {
                    // Cleanup order is the process folder first, then the assignment; either
                    // variable may still be null if the test stopped early.
                    ORM<AbstractFolderEntity> foldersOrm = new ORM<AbstractFolderEntity>();
                    foldersOrm.Delete(processFolder);

                    //Clean up assignment
                    ORM<Assignment> assignmentOrm = new ORM<Assignment>();
                    assignmentOrm.Delete(assignment);
                }
            }, null, false);
        }

        /// <summary>
        /// Adds a second account in the Change Assignment dialog, saves, and reopens the dialog to
        /// check that the admin account is still listed while the added account is not. The helper
        /// first creates the assignment and leaves the browser on the Inbox.
        /// </summary>
        [Test]
        public void CannotAssignFormToExcludedUser()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The helper runs the assignment flow with its default inputs and leaves the
                // browser on the Inbox, where the change-assignment button is found.
                HomePage homePage = CreateAssignment(driver);
                const string email = "user@testco.example";
                const string adminEmail = "admin@testco.example";
                // CSS attribute selector matching the button through its data-component-id
                // attribute.
                const string changeAssignmentButtonPath = "[data-component-id='ec040359-ed23-4df5-b57c-58b7ef10fa5e']";
                ChangeAssignmentDialog changeAssignmentDialog = ChangeAssignmentDialog.Open(driver, homePage, changeAssignmentButtonPath, "Form Assignment");
                // Fluent chain on the assignee list: each call returns the list, so the admin is
                // confirmed present and the other account confirmed addable before it is added.
                changeAssignmentDialog.AssigneeList
                    .AssertHasAccount(adminEmail)
                    .AssertAddAccount(email)
                    .AddAccount(email);
                // Submitting closes the dialog; the reopen below reads the saved assignee list
                // rather than the edited one.
                changeAssignmentDialog.ClickChange();
                changeAssignmentDialog = ChangeAssignmentDialog.Open(driver, homePage, changeAssignmentButtonPath, "Form Assignment");
                changeAssignmentDialog.AssigneeList
                    .AssertHasAccount(adminEmail)
                    .AssertHasNotAccount(email);
            }, null, false);
        }

        /// <summary>
        /// Steps an assignment's priority through Low, Medium, High and Urgent, one change per
        /// dialog session. Each reopen first asserts the value saved by the previous session, so a
        /// lost save fails at the next step; the final session only asserts Urgent and submits
        /// without a change.
        /// </summary>
        [Test]
        public void ChangePriority()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Same helper as the exclusion test: the assignment exists and the Inbox is
                // showing before the first dialog is opened.
                HomePage homePage = CreateAssignment(driver);
                const string changeAssignmentButtonPath = "[data-component-id='ec040359-ed23-4df5-b57c-58b7ef10fa5e']";

                // Change from Normal to Low.
                ChangeAssignmentDialog.Open(driver, homePage, changeAssignmentButtonPath, "Form Assignment")
                    .ChangePriority("Low")
                    .ClickChange();

                // Change from Low to Medium.
                ChangeAssignmentDialog.Open(driver, homePage, changeAssignmentButtonPath, "Form Assignment")
                    .AssertPriority("Low") // for debugging
                    .ChangePriority("Medium")
                    .ClickChange();

                // Change from Medium to High.
                ChangeAssignmentDialog.Open(driver, homePage, changeAssignmentButtonPath, "Form Assignment")
                    .AssertPriority("Medium") // for debugging
                    .ChangePriority("High")
                    .ClickChange();

                // Change from High to Urgent.
                ChangeAssignmentDialog.Open(driver, homePage, changeAssignmentButtonPath, "Form Assignment")
                    .AssertPriority("High") // for debugging
                    .ChangePriority("Urgent")
                    .ClickChange();

                // Close without doing the actual change.
                ChangeAssignmentDialog.Open(driver, homePage, changeAssignmentButtonPath, "Form Assignment")
                    .AssertPriority("Urgent") // for debugging
                    .ClickChange();

            }, null, false);
        }

        /// <summary>
        /// Covers the 'Assigned Form' prompt both ways and the completed-form view from a report. A
        /// first flow run assigns two forms in sequence, answered Yes each time; all of the admin's
        /// assignments are then deleted and the flow is run again, answering Yes to the first and
        /// No to the second. A report over the folder's assignments must then offer 'View Completed
        /// Form' only on the completed row, and, after the second assignment is completed through
        /// its Review action, on that row too.
        /// </summary>
        [Test]
        public void YesNoButtonAndViewCompletedAssignmentByAdminFromReportTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Session for the admin, whose assignments are deleted both in the middle of the
                // test and again in finally.
                SessionUserContext adminUserContext = Helpers.LoginAndGetSessionUserContext();
                try
                {
                    HomePage homePage = new HomePage(driver, ASSIGNMENT_FOLDER_ID, "List");
                    // The explicit five-second timeout is passed as a nullable TimeSpan.
                    homePage.WaitForPortalSpinner(new TimeSpan?(TimeSpan.FromSeconds(5.0)));
                    ReportViewerPart reportListPage = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportListPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    //Run flow to create an assignment
                    RunFlowToCreateAssignment(driver, homePage, reportListPage, "FlowToAssignMultipleAssignmentsToAdmin");

                    //Verify assigned form dialog and click on "Yes" button
                    AssignedFormDialog assignedFormDialog = new AssignedFormDialog(homePage);
                    // Expected prompt for the first of the two forms the flow assigns in sequence.
                    string requireMessage = "Form 'AssignmentForm' has been assigned to you. Do you want to fill it in now?";
                    Assert(assignedFormDialog.GetMessage() == requireMessage, "Fail: Not getting expected message on 'Assigned Form' message dialog, expected '" +
                                                requireMessage + "' but getting '" + assignedFormDialog.GetMessage() + "' ");
                    // Yes opens the form immediately; its Done button completes the first
                    // assignment.
                    assignedFormDialog.ClickYes();
                    FormDialog assignedForm = new FormDialog(homePage);
                    SilverButton doneButton = assignedForm.GetComponentByID<SilverButton>("e875afe1-41b5-4ac2-8148-9de04a63ea1e");
                    Assert(doneButton.IsLoaded, "Fail: Button controls is not loaded on assigned form.");
                    doneButton.Click();
                    // Waits for the form submit so that the next prompt, for the second form, is
                    // read only after it appears.
                    assignedForm.WaitForFormSubmit();

                    //Verify second assigned form dialog and click on "Yes" button
                    assignedFormDialog = new AssignedFormDialog(homePage);
                    // The second prompt names a different form, which completes through a
                    // different button.
                    requireMessage = "Form 'AssignmentWithDataGrid' has been assigned to you. Do you want to fill it in now?";
                    Assert(assignedFormDialog.GetMessage() == requireMessage, "Fail: Not getting expected message on second 'Assigned Form' message dialog, expected '" +
                                                requireMessage + "' but getting '" + assignedFormDialog.GetMessage() + "' ");
                    assignedFormDialog.ClickYes();
                    assignedForm = new FormDialog(homePage);
                    SilverButton yesButton = assignedForm.GetComponentByID<SilverButton>("426337ef-b7b5-459e-9792-d191cadf4ddb");
                    Assert(yesButton.IsLoaded,
                        "Fail: Button controls is not loaded on assigned form.");
                    yesButton.Click();
                    // The second form's Yes button closes the dialog, so the wait is on the dialog
                    // closing rather than on a form submit.
                    assignedForm.WaitForFormDialogClosed();

                    //Clean up assignments
                    ORM<Assignment> orm = new ORM<Assignment>();
                    // Deletes every assignment the admin holds, so the report checked later
                    // contains only what the second flow run creates; its column check expects
                    // exactly the two assignment names.
                    foreach (Assignment assignment in AssignmentService.Instance.GetMyAssignments(adminUserContext))
                    {
                        orm.Delete(assignment);
                    }

                    // Lets the list report settle after the deletions before the flow is run
                    // again.
                    reportListPage.WaitUntilSpinnerGone();
                    //Verify "View Completed Form" action is present on the assignment data source report
                    RunFlowToCreateAssignment(driver, homePage, reportListPage, "FlowToAssignMultipleAssignmentsToAdmin");

                    //Verify assigned form dialog and click on "Yes" button
                    assignedFormDialog = new AssignedFormDialog(homePage);
                    // The message was already checked on the first run, so this run answers Yes
                    // without reading it.
                    assignedFormDialog.ClickYes();
                    assignedForm = new FormDialog(homePage);
                    doneButton = assignedForm.GetComponentByID<SilverButton>("e875afe1-41b5-4ac2-8148-9de04a63ea1e");
                    Assert(doneButton.IsLoaded, "Fail: Button controls is not loaded on assigned form.");
                    doneButton.Click();
                    assignedForm.WaitForFormSubmit();



                    //Verify second assigned form dialog and click on "No" button
                    assignedFormDialog = new AssignedFormDialog(homePage);
                    // No leaves the second assignment open and unanswered; the list page must then
                    // still show it as a row.
                    assignedFormDialog.ClickNo();
                    Assert(reportListPage.ReportViewer.GridView.IsRowPresent("Second Assignment"),
                        "Fail: 'Second Assignment' assignment is not displayed on list page of folder when clicked on 'NO' button of 'Assigned Form' message dialog.");

                    //Click on report displaying all assignment of folder of list page and verify "View Completed Form" is visible only for completed assignment.
                    reportListPage.ReportViewer.GridView.ExecuteActionForRow("ReportToShowCurentFoldersAssignment", "Run Report");
                    homePage.WaitForPortalSpinner(new TimeSpan?(TimeSpan.FromSeconds(10.0)));
                    RunReportDialog runReportDialog = new RunReportDialog(homePage, "ReportToShowCurentFoldersAssignment");
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Fail: 'ReportToShowCurentFoldersAssignment' report is not loaded on the report dialog.");
                    // The 'Entity Name' column at index 1 must hold both names; the row indexes
                    // used below assume this order, "0" for the completed first assignment and "1"
                    // for the open second one.
                    runReportDialog.ReportViewerPart.GridView.AssertColumnValues("Entity Name", 1, new[] { "First Assignment", "Second Assignment" }, "Fail: Not getting expected values under 'entity Name' column.");

                    //Right click on "First Assignment" row.
                    runReportDialog.ReportViewerPart.GridView.ContextClickOnRow("0");
                    // A fresh ContextMenu wrapper is built after each right-click, waiting up to 5
                    // for the menu to show.
                    ContextMenu actionMenu = new ContextMenu(driver);
                    Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after right clicking on first row of report having assignment data source.");
                    // The first assignment was completed with Done, so its menu must contain the
                    // completed-form action.
                    Assert(actionMenu.HasActionPresent("View Completed Form"), "Fail : 'View Completed Form' action is not present on first assignment which is completed.");
                    actionMenu.ClickOnAction("View Completed Form");
                    homePage.WaitForPortalSpinner(new TimeSpan?(TimeSpan.FromSeconds(20.0)));
                    ViewCompletedFormDialog viewCompletedFormDialog = new ViewCompletedFormDialog(homePage);
                    doneButton = viewCompletedFormDialog.GetComponentByID<SilverButton>("e875afe1-41b5-4ac2-8148-9de04a63ea1e");
                    Assert(doneButton.IsLoaded, "Fail: Button controls is not loaded on completed form dialog.");
                    // Controls on a completed form are shown read-only, so the same Done button
                    // must now be disabled.
                    Assert(doneButton.IsDisabled(), "Fail: Button control is not disabled on completed form dialog.");
                    // The recorded outcome for the first assignment is the one its Done button
                    // produced, and the viewer also shows which account completed it.
                    viewCompletedFormDialog.AssertOutcome("Done");
                    viewCompletedFormDialog.AssertUserEmail("admin@testco.example");
                    viewCompletedFormDialog.Close();

                    //Right click on "Second Assignment".
                    runReportDialog.ReportViewerPart.GridView.ContextClickOnRow("1");
                    actionMenu = new ContextMenu(driver);
                    Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after right clicking on second row of report having assignment data source.");
                    // The open second assignment must not yet offer the completed-form view, while
                    // its Review action must be present.
                    Assert(!actionMenu.HasActionPresent("View Completed Form"), "Fail : 'View Completed Form' action is present on second assignment which is not completed.");
                    Assert(actionMenu.HasActionPresent("Review: AssignmentWithDataGrid"), "Fail : 'Review: AssignmentWithDataGrid' action is not present on second assignment which is not completed.");
                    actionMenu.ClickOnAction("Review: AssignmentWithDataGrid");
                    homePage.WaitForPortalSpinner(new TimeSpan?(TimeSpan.FromSeconds(10.0)));
                    // Looked up through the FormDialog object kept from the earlier prompt, using
                    // the same Yes button id as when this form was first shown.
                    yesButton = assignedForm.GetComponentByID<SilverButton>("426337ef-b7b5-459e-9792-d191cadf4ddb");
                    Assert(yesButton.IsLoaded, "Fail: Button controls is not loaded on assigned form.");
                    yesButton.Click();
                    // Waits for both the dialog close and the spinner so the report has refreshed
                    // before the row is right-clicked again.
                    assignedForm.WaitForFormDialogClosed();
                    assignedForm.WaitUntilSpinnerGone();
                    runReportDialog.ReportViewerPart.GridView.ContextClickOnRow("1");
                    actionMenu = new ContextMenu(driver);
                    Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after right clicking on second row of report having assignment data source.");
                    // After completion through Review, the same row must now offer the
                    // completed-form view.
                    Assert(actionMenu.HasActionPresent("View Completed Form"), "Fail : 'View Completed Form' action is present on second assignment after completing it.");
                    actionMenu.ClickOnAction("View Completed Form");
                    homePage.WaitForPortalSpinner(new TimeSpan?(TimeSpan.FromSeconds(20.0)));
                    viewCompletedFormDialog = new ViewCompletedFormDialog(homePage);
                    yesButton = assignedForm.GetComponentByID<SilverButton>("426337ef-b7b5-459e-9792-d191cadf4ddb");
                    Assert(yesButton.IsLoaded, "Fail: Button controls is not loaded on completed form dialog.");
                    Assert(yesButton.IsDisabled(), "Fail: Button control is not disabled on completed form dialog.");
                    // The second form was finished with its Yes button, so its recorded outcome
                    // differs from the first form's.
                    viewCompletedFormDialog.AssertOutcome("Exit");
                    viewCompletedFormDialog.AssertUserEmail("admin@testco.example");
                }
                finally
                {
                    //Clean up assignments
                    ORM<Assignment> orm = new ORM<Assignment>();
                    // Runs on every exit path, including after an assertion failure, so no
                    // assignments from either flow run are left for the admin.
                    foreach (Assignment assignment in AssignmentService.Instance.GetMyAssignments(adminUserContext))
                    {
                        orm.Delete(assignment);
                    }
                }

            }, null, false);
        }

        /// <summary>
        /// Test to verify that 'View Completed Form' action is visible and clickable only when assignments are completed.
        /// </summary>
        [Test]
        public void ViewCompletedAssignmentByDesignerUserFromProcessViewTest()
        {
            // Runs as a newly created designer account: it is added to the DESIGNERS group and
            // given full permission on the assignment folder, and a flow then creates a process
            // view folder with an assignment for it. The test completes the assignment from the
            // folder timeline and checks that the completed view shows the Done outcome and the
            // designer's address. The designer and the process folder are removed in finally.
            WebTestRunner.RunTest(
                (driver) =>
                {
                    //Create new designer account
                    Account designerAccount = WebElementHelper.CreateNewAccount(true, "<designer-password>");
                    Group designersGroup = GroupService.Instance.GetByGroupName(UserContextHolder.GetCurrent(), "DESIGNERS");
                    AccountService.Instance.AddAccountToGroups(UserContextHolder.GetCurrent(), designerAccount.AccountID,
                        new[] { designersGroup.GroupId });
                    // Full permission on the assignment folder is granted through an admin session
                    // before the designer opens the list page in the browser.
                    FolderService.Instance.AddAccountPermission(Helpers.LoginAndGetSessionUserContext(), ASSIGNMENT_FOLDER_ID, designerAccount.AccountID, FolderPermission.All);

                    //Run designer flow to create a process view and assignment on it
                    DataPair[] inputData = {
                        new DataPair("AssignedTo", designerAccount.EmailAddress)
                    };
                    // The 'AssignedTo' input directs the flow to assign the form to the new
                    // designer by address.
                    FlowEngine.Start("954fc33e-09d8-11ea-97de-902b34399dbf", inputData);
                    // Declared before try so finally can delete the process folder by name.
                    string processFolderName = "Testing Process View";
                    try
                    {
                        // The browser logs in with the designer's own credentials, read from the
                        // account entity.
                        HomePage homePage = new HomePage(driver, ASSIGNMENT_FOLDER_ID, "List", designerAccount.EmailAddress, designerAccount.GetPassword(designerAccount));
                        homePage.WaitForPortalSpinner(new TimeSpan?(TimeSpan.FromSeconds(5.0)));
                        ReportViewerPart reportListPage = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                        reportListPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                        reportListPage.WaitUntilSpinnerGone();

                        //Click on View to open process view folder
                        Assert(reportListPage.ReportViewer.GridView.IsRowPresent(processFolderName), "Fail: Process view folder is not created after running flow.");
                        reportListPage.ReportViewer.GridView.ExecuteActionForRow(processFolderName, "View");
                        homePage.WaitForPortalSpinner();

                        // Timeline part on the process view page; assignments are queried on it by
                        // state, here 'Started', and by name.
                        FolderTimelineSilverPart folderTimelineSilverPart = homePage.GetComponentByID<FolderTimelineSilverPart>("eded1f34-da37-4c85-bc65-4ab11c8883c5");
                        Assert(folderTimelineSilverPart.IsLoaded(), "Fail : Folder timeline is not loaded after clicking on process view.");
                        Assert(folderTimelineSilverPart.Content.HasAssignment("Started", "AssignmentCreatedForProcessView"),
                            "Fail: On folder timeline, current 'AssignmentCreatedForProcessView' is not present under 'Started' state.");
                        // Opens the assigned form through the assignment's 'Review:
                        // AssignmentForm' action on the timeline.
                        folderTimelineSilverPart.Content.OpenAction("AssignmentCreatedForProcessView", "Review: AssignmentForm");
                        homePage.WaitForPortalSpinner();
                        // Button model built straight from the home page and component id, with no
                        // dialog wrapper.
                        SilverButton doneButton = new SilverButton(homePage, "e875afe1-41b5-4ac2-8148-9de04a63ea1e");
                        Assert(doneButton.IsLoaded,
                            "Fail: Next button is not loaded on form when clicked on 'Review: AssignmentForm' action of Assignment.");
                        doneButton.Click();
                        homePage.WaitUntilSpinnerGone();

                        //Verify that assignment has "View Completed Form" action now.
                        Assert(folderTimelineSilverPart.Content.HasAssignment("Started", "AssignmentCreatedForProcessView", false),
                            "Fail: On folder timeline, completed 'AssignmentCreatedForProcessView' is not present under 'Started' state.");
                        // The trailing false is passed wherever the code addresses the completed
                        // timeline entry, both here and in the HasAssignment check just above.
                        folderTimelineSilverPart.Content.OpenAction("AssignmentCreatedForProcessView", "View Completed Form", false);
                        homePage.WaitForPortalSpinner(new TimeSpan?(TimeSpan.FromSeconds(20.0)));
                        ViewCompletedFormDialog viewCompletedFormDialog = new ViewCompletedFormDialog(homePage);
                        doneButton = new SilverButton(homePage, "e875afe1-41b5-4ac2-8148-9de04a63ea1e");
                        Assert(doneButton.IsLoaded, "Fail: Button controls is not loaded on completed form dialog.");
                        // The completed-form view shows the same Done button, which must now be
                        // disabled.
                        Assert(doneButton.IsDisabled(), "Fail: Button control is not disabled on completed form dialog.");
                        viewCompletedFormDialog.AssertOutcome("Done");
                        // The completer shown must match the designer's address, the account that
                        // clicked Done.
                        viewCompletedFormDialog.AssertUserEmail(designerAccount.EmailAddress);
                    }
                    finally
                    {
                        //Delete the created designer and process folder
                        new ORM<Folder>().Delete(new FieldWhereCondition("entity_name", QueryMatchType.Equals, processFolderName));

                        //Delete the created designer.
                        new ORM<Account>().Delete(designerAccount, true);
                    }
                }, null, false);
        }

        /// <summary>
        /// Verifies that visibility and enabled rules run at form startup both on the live assigned
        /// form and on its completed view. On each, two labels on the main form and two inside the
        /// first data-repeater row must come up hidden or disabled, and one repeater label must
        /// show its startup value. The finally block deletes everything in the folder the flow
        /// filled.
        /// </summary>
        [Test]
        public void VisibilityRulesOnCompletedForm()
        {
            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    FlowEngine.Start("3b8271ba-00e5-11eb-9cee-902b34b3f4ae", null);
                    // Folder id of the list page the flow populates; finally deletes all entities
                    // whose entity_folder_id equals it.
                    var homePage = new HomePage(driver, "73671bd9-22b4-11e8-9bce-902b34bb47a3", "List");
                    homePage.WaitForPortalSpinner();

                    //Click on the 'View Completed Form' action on the report view and verify FolderTimeline is displayed with the corresponding assignment
                    var reportListPage = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportListPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportListPage.ReportViewer.WaitUntilSpinnerGone();
                    Assert(reportListPage.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer not loaded with GridView");
                    // Runs the default action of the row named 'ViewCompletedForm', which opens
                    // the process view with its folder timeline.
                    reportListPage.ReportViewer.GridView.RunDefaultActionByName("ViewCompletedForm");
                    homePage.WaitForPortalSpinner();
                    var folderTimelineSilverPart = homePage.GetComponentByID<FolderTimelineSilverPart>("eded1f34-da37-4c85-bc65-4ab11c8883c5");
                    // The timeline's spinner is cleared before its loaded state and its entries
                    // are queried.
                    folderTimelineSilverPart.WaitUntilSpinnerGone();
                    Assert(folderTimelineSilverPart.IsLoaded(), "Fail: FolderTimeline is not loaded after clicking on process view.");
                    Assert(folderTimelineSilverPart.Content.HasAssignment("Started", "TestAssignmentWithVisibilityRules"),
                        "Fail: On FolderTimeline part, current 'TestAssignmentWithVisibilityRules' is not present under 'Started' state.");

                    //Click on the 'OPEN' assignment action on the folder timeline to verify assignment form
                    folderTimelineSilverPart.Content.OpenAction("TestAssignmentWithVisibilityRules", "OPEN");
                    homePage.WaitForPortalSpinner();
                    // The OPEN action shows the assigned form inside a dialog, wrapped here as
                    // FormDialog.
                    var formDialog = new FormDialog(homePage);
                    Assert(formDialog.IsDialogDisplayed(), "Fail: Form dialog is not displayed after clicking on the 'OPEN' action.");
                    var nextButton = formDialog.GetComponentByID<SilverButton>("c43f1793-f508-4f21-a43b-dc33dd32bebb");
                    Assert(nextButton.IsLoaded, "Fail: Next button is not loaded on the form");

                    //Assert Label control and data-repeater control on the assignment form
                    var label1 = formDialog.GetComponentByID<SilverLabel>("abdd6f09-de65-4a1d-bc50-e23961df3e63");
                    var label2 = formDialog.GetComponentByID<SilverLabel>("e9f04ff5-3e32-431e-b8c3-ac661a11842a");
                    var dataRepeater = formDialog.GetComponentByID<DataRepeater>("cc688a37-54fb-4f4d-ae64-74b3751fdc65");
                    Assert(dataRepeater.IsLoaded, "Fail: Data repeater within assigned form is not loaded on the form load");
                    // The message is built with string.Format before Assert runs, so
                    // GetAllItems().Count() is read on every run, even when the check passes; the
                    // wait allows up to ten seconds for the repeater to reach one row.
                    Assert(dataRepeater.MatchRowCountWithWait(1, TimeSpan.FromSeconds(10)), string.Format("Row items count does not match. Expected: '1' but getting: '{0}'",
                        dataRepeater.GetAllItems().Count()));
                    // Index 0 addresses the first repeater row, the only row the check above
                    // allows.
                    SilverLabel label3 = dataRepeater.GetComponentByID<SilverLabel>("92a4f24a-4edc-4dc8-9a94-c00a19e601ce", 0);
                    SilverLabel label4 = dataRepeater.GetComponentByID<SilverLabel>("7e2763fa-3274-4630-aad2-e3ad38a3f7a2", 0);
                    // The text is checked first so the enabled-state checks below apply to a label
                    // that has already received its startup value.
                    label4.AssertUntilTextMatch("Enable/Disable Label", "Value on the Label does not match when it gets value via DF at startup");
                    // Each of the four state checks uses a waiting call rather than a single read,
                    // giving startup rules time to apply.
                    Assert(label2.IsDisabledWithWait(), "Fail: On Assignment Form, 'Enable/Disable Label' within the main form is expected to be disable on form load as true triggers at startup and evaluates false but it is enabled.");
                    Assert(label1.IsHiddenWithWait(), "Fail: On Assignment Form, 'Hide/Shown Label' within the main form is expected to be hidden on form load as true triggers at startup and evaluates false but it is visible.");
                    Assert(label4.IsDisabledWithWait(), "Fail: On Assignment Form, 'Enable/Disable Label' within the data repeater form is expected to be disable on form load as true triggers at startup and evaluates false but it is enabled.");
                    Assert(label3.IsHiddenWithWait(), "Fail: On Assignment Form, 'Hide/Shown Label' within the data repeater form is expected to be hidden on form load as true triggers at startup and evaluates false but it is visible.");

                    //Click on the 'Next'(Done) assignment control on form dialog
                    nextButton.Click();
                    // Next is connected to the end step, so once the spinner clears the dialog
                    // must already be closed.
                    formDialog.WaitUntilSpinnerGone();
                    Assert(formDialog.IsDialogClosed(), "Fail: Form dialog is not closed after clicking on the button control which is connected to the end step");

                    //Verify FolderTimeline on having completed assignment and click on the 'View Completed Form' action of the assignment
                    folderTimelineSilverPart.WaitUntilSpinnerGone();
                    // Waiting variant, because the timeline has to refresh before the completed
                    // entry appears.
                    Assert(folderTimelineSilverPart.Content.HasAssignmentWithWait("Started", "TestAssignmentWithVisibilityRules", false),
                        "Fail: On FolderTimeline part, completed 'TestAssignmentWithVisibilityRules' is not present under 'Started' state.");
                    folderTimelineSilverPart.Content.OpenAction("TestAssignmentWithVisibilityRules", "View Completed Form", false);
                    homePage.WaitForPortalSpinner();
                    var viewCompleteFormDialog = new ViewCompletedFormDialog(homePage);
                    Assert(viewCompleteFormDialog.IsDialogDisplayed(), "Fail: 'View Completed Form' dialog is not displayed after clicking on the 'View Completed Form' action.");
                    // Same component id as on the live form: the completed view presents the same
                    // form layout.
                    nextButton = viewCompleteFormDialog.GetComponentByID<SilverButton>("c43f1793-f508-4f21-a43b-dc33dd32bebb");
                    Assert(nextButton.IsLoaded, "Fail: Next button is not loaded on the form");

                    //Assert Label control and data-repeater control on the assignment form
                    label1 = viewCompleteFormDialog.GetComponentByID<SilverLabel>("abdd6f09-de65-4a1d-bc50-e23961df3e63");
                    label2 = viewCompleteFormDialog.GetComponentByID<SilverLabel>("e9f04ff5-3e32-431e-b8c3-ac661a11842a");
                    // The repeater is fetched again from the completed-view dialog, since the
                    // earlier objects came from a dialog that has since closed.
                    dataRepeater = viewCompleteFormDialog.GetComponentByID<DataRepeater>("cc688a37-54fb-4f4d-ae64-74b3751fdc65");
                    Assert(dataRepeater.IsLoaded, "Fail: Data repeater within assigned form is not loaded on the form load");
                    Assert(dataRepeater.MatchRowCountWithWait(1, TimeSpan.FromSeconds(10)), string.Format("Row items count does not match. Expected: '1' but getting: '{0}'",
                        dataRepeater.GetAllItems().Count()));
                    label3 = dataRepeater.GetComponentByID<SilverLabel>("92a4f24a-4edc-4dc8-9a94-c00a19e601ce", 0);
                    label4 = dataRepeater.GetComponentByID<SilverLabel>("7e2763fa-3274-4630-aad2-e3ad38a3f7a2", 0);
                    // The same startup value must appear on the completed view, followed by the
                    // same four hidden or disabled checks.
                    label4.AssertUntilTextMatch("Enable/Disable Label", "Value on the Label does not match on the View Completed Form when it gets value via DF at startup");
                    Assert(label2.IsDisabledWithWait(), "Fail: On View Completed Form, 'Enable/Disable Label' within the main form is expected to be disable on form load as true triggers at startup and evaluates false but it is enabled.");
                    Assert(label1.IsHiddenWithWait(), "Fail: On Assignment Form, 'Hide/Shown Label' within the main form is expected to be hidden on form load as true triggers at startup and evaluates false but it is visible.");
                    Assert(label4.IsDisabledWithWait(), "Fail: On View Completed Form, 'Enable/Disable Label' within the data repeater form is expected to be disable on form load as true triggers at startup and evaluates false but it is enabled.");
                    Assert(label3.IsHiddenWithWait(), "Fail: On View Completed Form, 'Hide/Shown Label' within the data repeater form is expected to be hidden on form load as true triggers at startup and evaluates false but it is visible.");

                    // Close uses the dialog's cross icon; closure is asserted so the test ends
                    // with no dialog left open.
                    viewCompleteFormDialog.Close();
                    Assert(viewCompleteFormDialog.IsDialogClosed(), "Fail: 'View Completed Form' dialog does not n=get closed after clicking on the cross icon.");
                }
                finally
                {
                    new ORM<Folder>().Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals,
                        "73671bd9-22b4-11e8-9bce-902b34bb47a3"));
                }
            }, null, false);
        }

        /// <summary>
        /// Opens an assigned form that contains every file control (single and multiple upload and
        /// download, and both upload areas), completes it, and then opens its completed view. The
        /// completed view must raise no error dialog, and each file control plus the Done button
        /// must be present and disabled.
        /// </summary>
        [Test]
        public void CompletedFormWithFileControls()
        {
            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    // Run flow to create an assignment form
                    FlowEngine.Start("7e3d7748-569c-11eb-9861-00155d0af404", null);
                    // Same list folder as the visibility test, which is also the folder the
                    // finally block empties.
                    var homePage = new HomePage(driver, "73671bd9-22b4-11e8-9bce-902b34bb47a3", "List");
                    homePage.WaitForPortalSpinner();

                    //Click on the 'View Completed Form' action on the report view and verify FolderTimeline is displayed with the corresponding assignment
                    var reportListPage = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportListPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportListPage.ReportViewer.WaitUntilSpinnerGone();
                    Assert(reportListPage.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer not loaded with GridView");
                    reportListPage.ReportViewer.GridView.RunDefaultActionByName("ViewCompletedForm");
                    homePage.WaitForPortalSpinner();
                    var folderTimelineSilverPart = homePage.GetComponentByID<FolderTimelineSilverPart>("eded1f34-da37-4c85-bc65-4ab11c8883c5");
                    Assert(folderTimelineSilverPart.IsLoaded(), "Fail: FolderTimeline is not loaded after clicking on process view.");
                    Assert(folderTimelineSilverPart.Content.HasAssignment("Started", "TestAssignmentWithFileControls"),
                        "Fail: On FolderTimeline part, current 'TestAssignmentWithFileControls' is not present under 'Started' state.");

                    //Click on the 'OPEN' assignment action on the folder timeline to verify assignment form
                    folderTimelineSilverPart.Content.OpenAction("TestAssignmentWithFileControls", "OPEN");
                    homePage.WaitForPortalSpinner();
                    var formDialog = new FormDialog(homePage);
                    Assert(formDialog.IsDialogDisplayed(), "Fail: Form dialog is not displayed after clicking on the 'OPEN' action.");
                    var doneButton = formDialog.GetComponentByID<SilverButton>("053a7a61-d6c5-45ee-b715-3e2bccebbbe8");
                    Assert(doneButton.IsLoaded, "Fail: Silver button as done is not loaded on the form");

                    //Assert file controls on the assignment form
                    var silverFileDownload = formDialog.GetComponentByID<SilverFileDownload>("25cab70e-5b03-47d4-8f4b-42fdaf136b8c");
                    // Each of the four button-style file controls is switched to ButtonType.Button
                    // before its loaded check; the two upload areas are not switched.
                    silverFileDownload.SetButtonType(ButtonType.Button);
                    Assert(silverFileDownload.IsLoaded, "Fail: SilverFileDownload is not loaded on the form");
                    var silverFileUpload = formDialog.GetComponentByID<SilverFileUpload>("d597a07b-9e17-468a-b6a7-84cefde60973");
                    silverFileUpload.SetButtonType(ButtonType.Button);
                    Assert(silverFileUpload.IsLoaded, "Fail: SilverFileUpload is not loaded on the form");
                    var silverMultiFileDownload = formDialog.GetComponentByID<SilverMultiFileDownload>("0aebc917-0e6b-4805-8772-a58840a1afe0");
                    silverMultiFileDownload.SetButtonType(ButtonType.Button);
                    Assert(silverMultiFileDownload.IsLoaded, "Fail: SilverMultiFileDownload is not loaded on the form");
                    var silverMultiFileUpload = formDialog.GetComponentByID<SilverMultiFileUpload>("93720dc9-b239-4630-be23-7dbb0b18b0aa");
                    silverMultiFileUpload.SetButtonType(ButtonType.Button);
                    Assert(silverMultiFileUpload.IsLoaded, "Fail: SilverMultiFileUpload is not loaded on the form");
                    var silverFileUploadArea = formDialog.GetComponentByID<SilverFileUploadArea>("f848a477-c8bd-4f78-ae1f-3003904e6a5d");
                    Assert(silverFileUploadArea.IsLoaded, "Fail: SilverFileUploadArea is not loaded on the form");
                    var silverMultiFileUploadArea = formDialog.GetComponentByID<SilverMultiFileUploadArea>("18252e9c-f4d9-43cd-9ee9-fe3ad009c23c");
                    Assert(silverMultiFileUploadArea.IsLoaded, "Fail: SilverMultiFileUploadArea is not loaded on the form");

                    //Click on the 'Done' assignment control on form dialog
                    doneButton.Click();
                    // The dialog must close after Done because that button leads to the end step.
                    formDialog.WaitUntilSpinnerGone();
                    Assert(formDialog.IsDialogClosed(), "Fail: Form dialog is not closed after clicking on the button control which is connected to the end step");

                    //Verify FolderTimeline on having completed assignment and click on the 'View Completed Form' action of the assignment
                    folderTimelineSilverPart.WaitUntilSpinnerGone();
                    Assert(folderTimelineSilverPart.Content.HasAssignmentWithWait("Started", "TestAssignmentWithFileControls", false),
                        "Fail: On FolderTimeline part, completed 'TestAssignmentWithFileControls' is not present under 'Started' state.");
                    folderTimelineSilverPart.Content.OpenAction("TestAssignmentWithFileControls", "View Completed Form", false);
                    homePage.WaitForPortalSpinner();
                    var viewCompleteFormDialog = new ViewCompletedFormDialog(homePage);
                    Assert(viewCompleteFormDialog.IsDialogDisplayed(), "Fail: 'View Completed Form' dialog is not displayed after clicking on the 'View Completed Form' action.");

                    // Looks for an error dialog with a five-second timeout; a null result, meaning
                    // none appeared, is the passing case.
                    var errorDialog = homePage.GetErrorDialog(TimeSpan.FromSeconds(5));
                    AssertIsNull(errorDialog,
                        "Error dialog is displayed when viewing 'View Completed Form' dialog which has all file controls on it.");

                    //Assert file controls on the completed assignment form
                    doneButton = formDialog.GetComponentByID<SilverButton>("053a7a61-d6c5-45ee-b715-3e2bccebbbe8");
                    // The completed-view checks reuse the live form's component ids; each control
                    // must load and then be reported disabled by a waiting call.
                    Assert(doneButton.IsLoaded, "Fail: Silver button as done is not loaded on the view completed form");
                    Assert(doneButton.IsDisabledWithWait(), "Fail: SilverButton control is enabled on the view completed form.");
                    silverFileDownload = formDialog.GetComponentByID<SilverFileDownload>("25cab70e-5b03-47d4-8f4b-42fdaf136b8c");
                    Assert(silverFileDownload.IsLoaded, "Fail: SilverFileDownload is not loaded on the view completed form");
                    Assert(silverFileDownload.IsDisabledWithWait(), "Fail: SilverFileDownload control is enabled on the view completed form.");
                    silverFileUpload = formDialog.GetComponentByID<SilverFileUpload>("d597a07b-9e17-468a-b6a7-84cefde60973");
                    Assert(silverFileUpload.IsLoaded, "Fail: SilverFileUpload is not loaded on the view completed form");
                    Assert(silverFileUpload.IsDisabledWithWait(), "Fail: SilverFileUpload control is enabled on the view completed form.");
                    silverMultiFileDownload = formDialog.GetComponentByID<SilverMultiFileDownload>("0aebc917-0e6b-4805-8772-a58840a1afe0");
                    Assert(silverMultiFileDownload.IsLoaded, "Fail: SilverMultiFileDownload is not loaded on the view completed form");
                    Assert(silverMultiFileDownload.IsDisabledWithWait(), "Fail: SilverMultiFileDownload control is enabled on the view completed form.");
                    silverMultiFileUpload = formDialog.GetComponentByID<SilverMultiFileUpload>("93720dc9-b239-4630-be23-7dbb0b18b0aa");
                    Assert(silverMultiFileUpload.IsLoaded, "Fail: SilverMultiFileUpload is not loaded on the view completed form");
                    Assert(silverMultiFileUpload.IsDisabledWithWait(), "Fail: SilverMultiFileUpload control is enabled on the view completed form.");
                    silverFileUploadArea = formDialog.GetComponentByID<SilverFileUploadArea>("f848a477-c8bd-4f78-ae1f-3003904e6a5d");
                    Assert(silverFileUploadArea.IsLoaded, "Fail: SilverFileUploadArea is not loaded on the view completed form");
                    Assert(silverFileUploadArea.IsDisabledWithWait(), "Fail: SilverFileUploadArea control is enabled on the view completed form.");
                    silverMultiFileUploadArea = formDialog.GetComponentByID<SilverMultiFileUploadArea>("18252e9c-f4d9-43cd-9ee9-fe3ad009c23c");
                    Assert(silverMultiFileUploadArea.IsLoaded, "Fail: SilverMultiFileUploadArea is not loaded on the view completed form");
                    Assert(silverMultiFileUploadArea.IsDisabledWithWait(), "Fail: SilverMultiFileUploadArea control is enabled on the view completed form.");

                    viewCompleteFormDialog.Close();
                    // Closure is asserted so the test leaves no dialog open before the finally
                    // cleanup.
                    Assert(viewCompleteFormDialog.IsDialogClosed(), "Fail: 'View Completed Form' dialog does not get closed after clicking on the cross icon.");
                }
                finally
                {
                    // Delete folder entities created by flow
                    new ORM<Folder>().Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals,
                        "73671bd9-22b4-11e8-9bce-902b34bb47a3"));
                }
            }, null, false);
        }

        /// <summary>
        /// Completes an assigned form whose data repeater lists a file reference, then opens the
        /// completed view. On the live form the first row's label shows the real file name; on the
        /// completed view it shows the file_not_found name, no error dialog appears, the button and
        /// repeater are disabled, and a download link button is offered.
        /// </summary>
        [Test]
        public void CompletedAssignmentFormsWithUserControl()
        {
            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    FlowEngine.Start("0b7f960b-6fad-11ea-80df-00155d0a2c10", null);
                    var homePage = new HomePage(driver, "73671bd9-22b4-11e8-9bce-902b34bb47a3", "List");
                    homePage.WaitForPortalSpinner();

                    //Click on the 'View Completed Form' action on the report view and verify FolderTimeline is displayed with the corresponding assignment
                    var reportListPage = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportListPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportListPage.ReportViewer.WaitUntilSpinnerGone();
                    Assert(reportListPage.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer not loaded with GridView");
                    reportListPage.ReportViewer.GridView.RunDefaultActionByName("ViewCompletedForm");
                    homePage.WaitForPortalSpinner();
                    var folderTimelineSilverPart = homePage.GetComponentByID<FolderTimelineSilverPart>("eded1f34-da37-4c85-bc65-4ab11c8883c5");
                    Assert(folderTimelineSilverPart.IsLoaded(), "Fail: FolderTimeline is not loaded after clicking on process view.");
                    Assert(folderTimelineSilverPart.Content.HasAssignment("Started", "TestAssignment"),
                        "Fail: On FolderTimeline part, current 'TestAssignment' is not present under 'Started' state.");

                    //Click on the 'OPEN' assignment action on the folder timeline to verify assignment form
                    folderTimelineSilverPart.Content.OpenAction("TestAssignment", "OPEN");
                    homePage.WaitForPortalSpinner();
                    var formDialog = new FormDialog(homePage);
                    Assert(formDialog.IsDialogDisplayed(), "Fail: Form dialog is not displayed after clicking on the 'Run Flow In Dialog' action.");
                    // Although named as a user control, this is read as a DataRepeater whose rows
                    // list the file reference.
                    var userControl = formDialog.GetComponentByID<DataRepeater>("42d0627b-c15d-473f-8ef7-79931c4f58d7");
                    var doneButton = formDialog.GetComponentByID<SilverButton>("615d3491-64a1-42ff-a2fa-2aea02d7fca1");
                    Assert(doneButton.IsLoaded, "Fail: Next button is not loaded on the form");
                    Assert(userControl.IsLoaded, "Fail: Data repeater within assigned form is not loaded on the form load");
                    // Exactly one repeater row is expected, waited for up to ten seconds; the
                    // count in the message is computed before Assert runs.
                    Assert(userControl.MatchRowCountWithWait(1, TimeSpan.FromSeconds(10)), string.Format("Row items count does not match. Expected: '1' but getting: '{0}'",
                        userControl.GetAllItems().Count()));
                    Assert(doneButton.IsLoaded, "Fail: Next button is not loaded on the form");
                    SilverLabel infoLabel = userControl.GetComponentByID<SilverLabel>("d608d5d5-993a-484b-8406-b2474dc31ee9", 0);
                    Assert(infoLabel.IsLoaded, "Fail: SilverLabel within DataRpeater which shows file name is not loaded on the form");
                    // The live form shows the real file name in the first row's label.
                    infoLabel.AssertUntilTextMatch("Sample Text.txt", "Fail: File name on the label does not match");
                    doneButton.Click();
                    homePage.WaitUntilSpinnerGone();
                    // The form must close after Done before the timeline is checked for the
                    // completed entry.
                    Assert(formDialog.IsDialogClosed(), "Fail: Form dialog does not get closed when clicked on the next button.");
                    homePage.WaitUntilSpinnerGone();
                    folderTimelineSilverPart.WaitUntilSpinnerGone();
                    Assert(folderTimelineSilverPart.Content.HasAssignmentWithWait("Started", "TestAssignment", false),
                        "Fail: On FolderTimeline part, completed 'TestAssignment' is not present under 'Started' state.");
                    folderTimelineSilverPart.Content.OpenAction("TestAssignment", "View Completed Form", false);
                    homePage.WaitForPortalSpinner();
                    var viewCompleteFormDialog = new ViewCompletedFormDialog(homePage);
                    Assert(viewCompleteFormDialog.IsDialogDisplayed(), "Fail: 'View Completed Form' dialog is not displayed after clicking on the 'View Completed Form' action.");

                    var errorDialog = homePage.GetErrorDialog(TimeSpan.FromSeconds(5));
                    // The view must open without an error dialog even though, per the message, the
                    // file behind the reference is missing.
                    AssertIsNull(errorDialog, "Error dialog displayed when viewing 'View Completed Form' dialog which has data repeater control of file reference type with missing file");
                    doneButton = formDialog.GetComponentByID<SilverButton>("615d3491-64a1-42ff-a2fa-2aea02d7fca1");
                    Assert(doneButton.IsLoaded, "Fail: Next button is not loaded on the view completed form");
                    userControl = formDialog.GetComponentByID<DataRepeater>("42d0627b-c15d-473f-8ef7-79931c4f58d7");
                    Assert(userControl.IsLoaded, "Fail: Data repeater within assigned form is not loaded on the view completed form");
                    infoLabel = userControl.GetComponentByID<SilverLabel>("d608d5d5-993a-484b-8406-b2474dc31ee9", 0);
                    Assert(infoLabel.IsLoaded, "Fail: SilverLabel within DataRpeater which shows file name is not loaded on the form");
                    Assert(doneButton.IsDisabled(), "Fail: Button control is not disabled on the view completed form dialog.");
                    Assert(userControl.IsDisabled(), "Fail: Button control is not disabled on the view completed form dialog.");
                    // On the completed view the label shows a file_not_found name instead of the
                    // original file name.
                    infoLabel.AssertUntilTextMatch("file_not_found.txt", "Fail: File name on the label does not match");
                    // The completed view must still offer its download link button for the
                    // referenced file.
                    viewCompleteFormDialog.AssertDownloadLinkButtonDisplayed();
                    viewCompleteFormDialog.Close();
                    Assert(viewCompleteFormDialog.IsDialogClosed(), "Fail: 'View Completed Form' dialog does not n=get closed after clicking on the cross icon.");
                }
                finally
                {
                    // Delete folder entities created by flow
                    new ORM<Folder>().Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals,
                        "73671bd9-22b4-11e8-9bce-902b34bb47a3"));
                }
            }, null, false);
        }

        /// <summary>
        /// Covers an assignment set up not to save its result view. Before completion the row's
        /// context menu offers 'View' but not 'View Completed Form'; after the form is completed
        /// from the timeline, 'View Completed Form' raises a 'Warning' dialog with a fixed message
        /// instead of a form, and does so again on a second try after Dismiss.
        /// </summary>
        [Test]
        public void ViewCompletedFormWithSaveFromResultViewAsFalse()
        {
            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    // Run flow to create an assignment form
                    FlowEngine.Start("fe432db8-3404-11eb-9cf9-902b34b3f4ae", null);
                    var homePage = new HomePage(driver, "73671bd9-22b4-11e8-9bce-902b34bb47a3", "List");
                    homePage.WaitForPortalSpinner();

                    //Click on the 'View Completed Form' action on the report view and verify FolderTimeline is displayed with the corresponding assignment
                    var reportListPage = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportListPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportListPage.ReportViewer.WaitUntilSpinnerGone();
                    Assert(reportListPage.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer not loaded with GridView");
                    // Right-clicks the entity row instead of running its default action, so the
                    // menu's contents can be inspected.
                    reportListPage.ReportViewer.GridView.ContextClickOnEntity("ViewCompletedForm");
                    ContextMenu actionsMenu = new ContextMenu(driver);
                    // The menu may take up to 20 to appear after the right-click.
                    Assert(actionsMenu.IsVisibleWithWait(20), "Fail: Action menu is not displayed after context clicking on row containing text as 'ViewCompletedForm'.");
                    // Nothing is completed yet, so the completed-form action must be absent while
                    // 'View' is present.
                    Assert(!actionsMenu.HasActionPresent("View Completed Form"), "Fail : Fail : 'View Completed Form' action is visible even when assignment is not completed.");
                    Assert(actionsMenu.HasActionPresent("View"), "Fail : Fail : 'View' action is not visible on the action menu.");
                    actionsMenu.ClickOnAction("View");
                    homePage.WaitForPortalSpinner();
                    var folderTimelineSilverPart = homePage.GetComponentByID<FolderTimelineSilverPart>("eded1f34-da37-4c85-bc65-4ab11c8883c5");
                    Assert(folderTimelineSilverPart.IsLoaded(), "Fail: FolderTimeline is not loaded after clicking on process view.");
                    Assert(folderTimelineSilverPart.Content.HasAssignment("Started", "TestAssignment"),
                        "Fail: On FolderTimeline part, current 'TestAssignment' is not present under 'Started' state.");

                    //Click on the 'OPEN' assignment action on the folder timeline to verify assignment form
                    folderTimelineSilverPart.Content.OpenAction("TestAssignment", "OPEN");
                    homePage.WaitForPortalSpinner();
                    var formDialog = new FormDialog(homePage);
                    Assert(formDialog.IsDialogDisplayed(), "Fail: Form dialog is not displayed after clicking on the 'Open' assignment action.");
                    var nextButton = formDialog.GetComponentByID<SilverButton>("06460e75-140c-4eee-9081-f9de96a96e13");
                    Assert(nextButton.IsLoaded, "Fail: Next button is not loaded on the form");
                    // Next completes the form; the dialog must then close before the timeline is
                    // checked.
                    nextButton.Click();
                    homePage.WaitUntilSpinnerGone();
                    Assert(formDialog.IsDialogClosed(), "Fail: Form dialog does not get closed when clicked on the next button.");
                    homePage.WaitUntilSpinnerGone();
                    folderTimelineSilverPart.WaitUntilSpinnerGone();
                    Assert(folderTimelineSilverPart.Content.HasAssignmentWithWait("Started", "TestAssignment", false),
                        "Fail: On FolderTimeline part, completed 'TestAssignment' is not present under 'Started' state.");
                    folderTimelineSilverPart.Content.OpenAction("TestAssignment", "View Completed Form", false);
                    homePage.WaitForPortalSpinner();
                    // A dialog titled 'Warning' is expected in place of the completed form.
                    var warningDialog = new ErrorDialog(homePage, "Warning");
                    AssertNotNull(warningDialog, "Error dialog as Warning is not displayed when executing View Completed Form action when 'Save From Result View' is set to false on the Assignment Setup");
                    // The exact message text confirms why no completed form can be shown.
                    Assert(warningDialog.GetErrorMessage() == "View Instructions were not saved for this Assignment",
                        "Error message does not matched. Expected - 'View Instructions were not saved for this Assignment' and Getting - " +
                                warningDialog.GetErrorMessage());
                    Assert(warningDialog.HasAction("Dismiss"), "Fail: 'Dismiss' action is not displayed on the error dialog.");
                    // Dismiss must close the dialog; the timeline is then checked again before the
                    // second attempt.
                    warningDialog.ClickOnAction("Dismiss");
                    Assert(warningDialog.IsDialogClosed(), "Warning error dialog is not closed when clicked on the 'Dismiss' action");
                    folderTimelineSilverPart.WaitUntilSpinnerGone();
                    Assert(folderTimelineSilverPart.Content.HasAssignmentWithWait("Started", "TestAssignment", false),
                        "Fail: On FolderTimeline part, completed 'TestAssignment' is not present under 'Started' state.");
                    folderTimelineSilverPart.Content.OpenAction("TestAssignment", "View Completed Form", false);
                    homePage.WaitForPortalSpinner();
                    warningDialog = new ErrorDialog(homePage, "Warning");
                    // The second attempt must show the warning again, so the result does not
                    // change on repeat.
                    Assert(warningDialog.IsDialogDisplayed(), "Error dialog as Warning is not displayed when executing 'View Completed Form' action second time when 'Save From Result View' is set to false on the Assignment Setup");
                }
                finally
                {
                    // Delete folder entities created by flow
                    new ORM<Folder>().Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals,
                        "73671bd9-22b4-11e8-9bce-902b34bb47a3"));
                }
            }, null, false);
        }

        /// <summary>
        /// Create and submit an example Assignment
        /// </summary>
        private void CreateAndFillAssignment(HomePage homePage)
        {
            // Requires the home page to show the list report with a 'Create Example Forms' row;
            // grid mode is set before running that row's action.
            ReportViewerPart reportListPage = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
            reportListPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;

            //Click on 'Run Flow' to create Example Assignment.
            reportListPage.ReportViewer.GridView.ExecuteActionForRow("Create Example Forms", "Run Flow");
            homePage.WaitForPortalSpinner();
            // Flow input dialog titled 'Flow Input Data'; it is marked as a column property editor
            // dialog before its editor is read.
            PropertyGridDialog inputForm = new PropertyGridDialog(homePage, "Flow Input Data", true, true);
            inputForm.IsColumnPropertyEditorDialog = true;
            StringEditor folderName = inputForm.PropertyGrid.GetEditorByDataLabel<StringEditor>("Folder_name");
            // Sets Folder_name before submitting; the flow then prompts with the 'Form Example'
            // assignment checked below.
            folderName.Text = "assignment";
            inputForm.SubmitValueOnPropertyGrid();
            homePage.WaitUntilSpinnerGone();
            var assignmentDialog = new AssignedFormDialog(homePage);
            string expectedMessage = "Form 'Form Example' has been assigned to you. Do you want to fill it in now?";
            Assert(assignmentDialog.GetMessage() == expectedMessage, "Fail: Not getting expected message on 'Assigned Form' message dialog, expected '" +
                                        expectedMessage + "' but getting '" + assignmentDialog.GetMessage() + "' ");
            // Yes opens the form at once; its Done button submits it, and the method returns after
            // the spinner clears.
            assignmentDialog.ClickYes();
            var assignmentForm = new FormDialog(homePage);
            SilverButton assignmentFormDoneButton =
                assignmentForm.GetComponentByID<SilverButton>("6a6417f7-52b9-414f-a173-a4b96e8e28bb");
            Assert(assignmentFormDoneButton.IsLoaded,
                "Fail: Button controls is not loaded on assigned form.");
            assignmentFormDoneButton.Click();
            assignmentForm.WaitUntilSpinnerGone();
        }

        /// <summary>
        /// Run flow to create an assignment form and click on 'Run Flow' action from corresponding report.
        /// </summary>
        private static void RunFlowToCreateAssignment(OpenQA.Selenium.Remote.RemoteWebDriver driver, HomePage homePage,
            ReportViewerPart reportListPage,
            string flowName)
        {
            // The caller must already have switched the report to grid mode; the row is matched by
            // the given flow name.
            reportListPage.ReportViewer.GridView.ExecuteActionForRow(flowName, "Run Flow");
            // Waits up to ten seconds for the portal spinner; every caller then reads the
            // 'Assigned Form' prompt that the flow raises.
            homePage.WaitForPortalSpinner(new TimeSpan?(TimeSpan.FromSeconds(10.0)));
        }

        /// <summary>
        /// Run flow to create assignment.
        /// </summary>
        private HomePage CreateAssignment(RemoteWebDriver driver)
        {
            // Sixty-second wait handed to the helper that closes the 'Assign Form' dialog.
            WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
            // Opens the flow's run page by flow id and name and returns the home page model used
            // for the remaining steps.
            HomePage homePage = WebElementHelper.RunFlow(driver, "1180770e-ef3d-11e9-b110-9078415702be", "AssignFormWithExcludeWIthDefaultValues");
            FlowInputDialog inputData = new FlowInputDialog(homePage);
            // Runs the flow from its input dialog as presented, so the flow's default input values
            // are used.
            inputData.Run();
            // The dialog is found through the message built for the 'Assign Form' title, and
            // closed.
            AssigneeUtilities.CloseAssignmentDialog(wait, driver, AssigneeUtilities.GetAssignmentDialogMessage("Assign Form"));
            // Ends on the Inbox so callers find the change-assignment button for the new
            // assignment there.
            homePage.LeftPanel.FolderTree.Click("Inbox");
            homePage.WaitForPortalSpinner();
            return homePage;
        }

        /// <summary>
        /// Fills each list-style control on a first assigned form (drop-down, check-box list, radio
        /// list, dynamic grid and advanced grid), submits it, and checks that a second form shows
        /// the same selections mapped across. Finally deletes the assignments whose names contain
        /// the test's name.
        /// </summary>
        [Test]
        public void ListControlsOnAssignmentForm()
        {
            WebTestRunner.RunTest(d =>
            {
                // Run page opened straight from the flow id; its first form appears once the
                // portal spinner clears.
                RunFlowPage page = new RunFlowPage(d, "7dc6d2f3-c2a9-11ea-9de7-902b34ce825b");
                page.WaitForPortalSpinner();

                try
                {
                    SilverCombo comboInside = page.GetComponentByID<SilverCombo>("adcce1d9-e120-4ad8-bc5b-fda65b12c439");
                    Assert(comboInside.IsLoaded, "Fail : Drop-down is not loaded on the form.");
                    // All three options must be listed before one of them is chosen.
                    Assert(comboInside.IsInList("India", "USA", "Australia"), "Fail : All Options are not in Drop-down List.");
                    comboInside.SelectItem("India");
                    Assert(comboInside.HasValueWithWait("India"), "Fail: DropDown has not Selected Correct Value.");


                    SilverCheckBoxList checkBox = page.GetComponentByID<SilverCheckBoxList>("82d28a48-0790-462d-bf43-afa2acd8a7b8");
                    Assert(checkBox.IsLoaded, "Fail : CheckBox is not loaded on the form.");
                    Assert(checkBox.HasCheckBoxes("Bsc", "Msc", "Engineering"), "Fail:'Qualification CheckBoxList' is not loaded on 'CheckBox List Basic Test Form'.");
                    // The selection is set by assigning the labels, then read back through
                    // HasSelectedCheckBoxes.
                    checkBox.Selected = new[] { "Bsc", "Msc" };
                    Assert(checkBox.HasSelectedCheckBoxes("Bsc", "Msc"),
                        "Fail: checkBox has not Selected correct value.");


                    var radioButton = page.GetComponentByID<SilverRadioButtonList>("c93f83aa-2580-4a2b-923d-67d329b2975e");
                    Assert(radioButton.IsLoaded, "Fail: RadioButton List is not loaded on the form.");
                    // Index 0 is expected to be the 'Male' option; the failure message shows what
                    // was selected instead.
                    radioButton.SelectItemByIndex(0);
                    Assert(radioButton.HasSelectedItem("Male"), "Fail: " + radioButton.SelectedItem + " selected instead of Male option.");


                    SilverDynamicDataGrid userDefined = page.GetComponentByID<SilverDynamicDataGrid>("94ad63c5-7f34-42d9-a186-0f66aff15df6")
                        .SetDataGridMode(DataGridMode.MultipleSelect);
                    Assert(userDefined.IsLoaded, "Fail: DataGrid is not loaded on the form.");
                    // Five data rows are expected within ten seconds; the interpolated message is
                    // built before Assert is called, so TotalRowCount is read even when the check
                    // passes.
                    Assert(userDefined.TotalRowCountWithWait(5, TimeSpan.FromSeconds(10)), $"Data row count does not match, expected row count is '5' and getting '{userDefined.TotalRowCount()}'");
                    // Rows 1 and 2 are selected; both the row identities and a selected count of 2
                    // are then checked.
                    userDefined.SelectMultipleRows(1, 2);
                    Assert(userDefined.HasMultipleRowsSelected(1, 2), "Fail: Rows are not Selected Correctly.");
                    Assert(userDefined.MatchSelectedRowsCountWithWait(2, TimeSpan.FromSeconds(5)), $"Selected row count does not match, expected selected row count is '2', but getting '{userDefined.GetSelectedRowsCount()}'");


                    SilverAdvancedDataGrid advancedDataGrid = page.GetComponentByID<SilverAdvancedDataGrid>("a1877819-4512-4cef-baaf-e8c6973d53eb")
                        .SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                    Assert(advancedDataGrid.IsLoaded, "Fail : AdvancedDataGrid is not loaded on the form.");
                    Assert(advancedDataGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid not loaded with grid view");
                    Assert(advancedDataGrid.AdvancedGridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match, Expected: '5' and Getting: '{advancedDataGrid.AdvancedGridView.GetDataRowsCount()}'");
                    // Selecting index 0 and then shift-selecting index 3 selects the contiguous
                    // range 0 to 3, which is why four selected rows are expected next.
                    advancedDataGrid.AdvancedGridView.SelectRowByIndex(0);
                    advancedDataGrid.AdvancedGridView.DoMultipleSelectionByShiftKey(3);
                    Assert(advancedDataGrid.AdvancedGridView.MatchSelectedRowCountWithWait(4, 5), $"Fail: Selected row count does not match. Expected selected row count: '4' and Actual selected row count: {advancedDataGrid.AdvancedGridView.GetSelectedRowsCount()}");


                    SilverButton doneButton = page.GetComponentByID<SilverButton>("de481c69-fd28-4bf5-b396-8d9233554540");
                    Assert(doneButton.IsLoaded, "Fail : Done button is not loaded on the form.");

                    doneButton.Click();
                    // Submitting the first form brings up the second, whose controls carry
                    // different component ids.
                    page.WaitUntilSpinnerGone();


                    SilverCombo comboOutside = page.GetComponentByID<SilverCombo>("6e2da130-efe7-4728-8e7c-0c95b5799d45");
                    Assert(comboOutside.IsLoaded, "Fail : Drop-down is not loaded on the form.");
                    // The value chosen on the first form's drop-down must reach this one.
                    Assert(comboOutside.HasValueWithWait("India"), "Fail : Drop-down List value is not Matched with previous Form.");

                    SilverCheckBoxList checkBoxOut = page.GetComponentByID<SilverCheckBoxList>("ab1e56a8-3f41-401f-8ae8-6765f54818e9");
                    Assert(checkBoxOut.IsLoaded, "Fail : CheckBoxList is not loaded on the form.");
                    Assert(checkBoxOut.HasSelectedCheckBoxes("Bsc", "Msc"), "Fail : CheckBoxList selected value is not matched with previous Form.");

                    var radioButtonOut = page.GetComponentByID<SilverRadioButtonList>("607aa31b-3437-46b4-9ed3-41d2e041b133");
                    Assert(radioButtonOut.IsLoaded, "Fail : RadioButton is not loaded on the form");
                    Assert(radioButtonOut.HasSelectedItem("Male"), "Fail : Radio Button selected value is not matched with previous Form.");

                    SilverDynamicDataGrid userDefinedOut = page.GetComponentByID<SilverDynamicDataGrid>("1f30476a-490b-477d-90e1-056d4dbae76d")
                        .SetDataGridMode(DataGridMode.MultipleSelect);
                    Assert(userDefinedOut.IsLoaded, "Fail : DataGrid is not loaded");
                    // Two rows are expected, matching the two rows selected on the first form's
                    // dynamic grid, and their first-name values are compared next.
                    Assert(userDefinedOut.TotalRowCountWithWait(2, TimeSpan.FromSeconds(10)), $"Data row count does not match, expected row count is '2' and getting '{userDefinedOut.TotalRowCount()}'");
                    userDefinedOut.AssertColumnValues("FirstName", new[] { "Mira", "Sam" }, "Fail : Row values is not matching with previous selected rows.");

                    SilverAdvancedDataGrid advancedDataGridOut = page.GetComponentByID<SilverAdvancedDataGrid>("f456eeda-2158-4bcf-aca0-2277a6b306d6")
                        .SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                    Assert(advancedDataGridOut.IsLoaded, "Fail : Advanced DataGrid is not loaded on the form.");
                    // Four rows are expected, matching the shift-selected range 0 to 3 on the
                    // first form's advanced grid.
                    Assert(advancedDataGridOut.AdvancedGridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match, Expected: '4' and Getting: '{advancedDataGridOut.AdvancedGridView.GetDataRowsCount()}'");
                    advancedDataGridOut.AdvancedGridView.AssertColumnValues("FirstName", 1, new[] { "Mira", "Sam", "Theo", "Lena" }, "Fail : Unable to map values selected row of advanced data grid to the next form", 4, true);

                    SilverButton done = page.GetComponentByID<SilverButton>("6fa3cc80-5cd9-4eab-b9a9-ab722dfaac6e");
                    Assert(done.IsLoaded, "Fail : Button is not loaded on the form.");
                    // The final button completes the last form; the finally cleanup follows
                    // without a wait.
                    done.Click();
                }
                finally
                {
                    // Deferred filter over all assignments visible to the current context; each
                    // match is deleted with the extra true flag.
                    var assignments = AssignmentService.Instance.GetAll(UserContextHolder.GetCurrent()).Where(a => a.EntityName.Contains("ListControlsOnAssignmentForm"));
                    foreach (Assignment i in assignments)
                    {
                        new ORM<Assignment>().Delete(i, true);
                    }
                }
            }, null, false);
        }

        /// <summary>
        /// Checks that file controls render on a first assigned form, edits its CSV editor by
        /// inserting a row and filling it, submits, and confirms the second form's CSV editor holds
        /// the added row and value. Finally deletes the assignments whose names contain the test's
        /// name.
        /// </summary>
        [Test]
        public void FileControlsOnAssignmentForm()
        {
            WebTestRunner.RunTest(d =>
            {
                RunFlowPage page = new RunFlowPage(d, "1413a88f-c4db-11ea-9de8-902b34ce825b");
                page.WaitForPortalSpinner();

                try
                {
                    SilverFileDownload fileDownload = page.GetComponentByID<SilverFileDownload>("7a2c0449-597b-4f10-ac97-484d6fa28869");
                    Assert(fileDownload.IsVisible(), "Fail : File Download is not Visible.");

                    SilverMultiFileDownload multiFileDownload = page.GetComponentByID<SilverMultiFileDownload>("e0a8f183-5949-49aa-84e1-29231f577888");
                    Assert(multiFileDownload.IsVisible(), "Fail : MultiFileDownload control is not visible.");
                    // Both statically uploaded files must be listed for download.
                    Assert(multiFileDownload.IsFileNameExist("a.txt"), "Fail : Your static uploaded file is not available for download.");
                    Assert(multiFileDownload.IsFileNameExist("b.txt"), "Fail : Your static uploaded file is not available for download.");

                    SilverCSVEditor csvEditor = page.GetComponentByID<SilverCSVEditor>("f787a8d1-ff2d-4efa-a877-b8bddb47bfeb");
                    Assert(csvEditor.IsVisible(), "Fail : CSVEditor is not visible.");
                    // Baseline row count taken before editing; both the insert check and the
                    // second form's check compare against it.
                    int rowCount = csvEditor.GetRowsCount();

                    csvEditor.ClickOnCell(1, 0);
                    // Inserting above the clicked cell must add exactly one row: if the editor had
                    // 3 rows, it must now report 4.
                    csvEditor.ClickOnActionButton(CSVEditorButtons.InsertAbove);
                    Assert((rowCount + 1) == csvEditor.GetRowsCount(), $"Fail : Row has not added, still row count is {rowCount}");

                    csvEditor.ClickOnCell(1, 0);
                    // Fills the first column of the newly inserted row.
                    csvEditor.SetCellValue(1, 0, "Science");

                    // Sends a Tab keystroke through the cell setter on the same cell before the
                    // second column is filled.
                    csvEditor.SetCellValue(1, 0, Keys.Tab);

                    csvEditor.SetCellValue(1, 1, "100");

                    string[] columnValue = { "Science", "English", "Hindi", "Maths" };
                    // The new value is listed first among the expected subjects, consistent with
                    // the row having been inserted above the existing ones.
                    csvEditor.AssertColumnValues("Subject", columnValue, "Fail : Text is not added in new row.");

                    SilverFileUpload fileUpload = page.GetComponentByID<SilverFileUpload>("59652f77-e191-41d1-a5d7-b50e8a0499cf");
                    Assert(fileUpload.IsVisible(), "Fail : File upload is not visible.");

                    SilverFileUploadArea fileUploadArea = page.GetComponentByID<SilverFileUploadArea>("4c681b77-8b4d-4f12-8e70-61c1ccc5879f");
                    Assert(fileUploadArea.IsVisible(), "Fail : FileUplaodArea is not visible.");

                    SilverMultiFileUpload multiFileUpload = page.GetComponentByID<SilverMultiFileUpload>("e466f790-946b-4717-9244-3f1c397e463c");
                    Assert(multiFileUpload.IsVisible(), "Fail : MultiFileUpload control is not visible.");

                    SilverMultiFileUploadArea multiFileUploadArea = page.GetComponentByID<SilverMultiFileUploadArea>("0ce09827-e106-4418-b9ef-2268b80544dd");
                    Assert(multiFileUploadArea.IsVisible(), "Fail : MultiFileUploadArea control is not visible.");

                    SilverButton button = page.GetComponentByID<SilverButton>("251c38c5-8c10-45da-a0ce-37a5b62190ce");
                    Assert(button.IsLoaded, "Fail : next Button control is not visible.");
                    button.Click();
                    // Submitting moves to the second form, whose CSV editor has a different
                    // component id.
                    page.WaitUntilSpinnerGone();

                    // The second form's CSV editor must hold rowCount + 1 rows and the inserted
                    // value at cell (1, 0), showing the edit was mapped across.
                    csvEditor = page.GetComponentByID<SilverCSVEditor>("09fd9638-257e-41c7-a801-88113ec5fd1e");
                    Assert(csvEditor.IsVisible(), "Fail : CSVEditor is not visible.");
                    Assert((csvEditor.GetRowsCount() == (rowCount + 1)), "Fail : new row has not added this CSVEditor.");
                    Assert((csvEditor.GetCellValue(1, 0) == "Science"), "Fail : Value has not loaded in first row.");

                    SilverButton buttonOn = page.GetComponentByID<SilverButton>("5943e416-9f38-4827-873a-1caf9fb80ef8");
                    Assert(buttonOn.IsVisible(), "Fail : Button is not visible.");
                    // The final button is pressed; the finally cleanup follows without a wait.
                    buttonOn.Click();

                }
                finally
                {
                    // Same name-based cleanup as the list-controls test, matching on this test's
                    // name.
                    var assignments = AssignmentService.Instance.GetAll(UserContextHolder.GetCurrent()).Where(a => a.EntityName.Contains("FileControlsOnAssignmentForm"));
                    foreach (Assignment i in assignments)
                    {
                        new ORM<Assignment>().Delete(i, true);
                    }
                }
            }, null, false);
        }

        /// <summary>
        /// Feeds a flow-execution-extension input through the run slider and checks that the first
        /// assigned form receives all five values (string, integer, decimal, boolean, date-time).
        /// It then edits four of them and checks that a second assigned form receives the edited
        /// values.
        /// </summary>
        [Test]
        public void AssignmentWithFlowExecutionExtensionAsInput()
        {
            WebTestRunner.RunTest(driver =>
            {
                //Get homepage and verify report on page has assignment with flow structure as there is
                var homePage = new HomePage(driver, ASSIGNMENT_FOLDER_ID, "List");
                homePage.WaitForPortalSpinner();
                var reportListPage = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                reportListPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportListPage.WaitUntilSpinnerGone();
                Assert(reportListPage.ReportViewer.GridView.IsViewLoaded(), "Fail: list page's report viewer is not loaded in grid view.");
                // The flow must be listed on the assignment folder's list page before its Run Flow
                // action is used.
                Assert(reportListPage.ReportViewer.GridView.IsRowPresent("FlowHavingAssignmentWithFlowExecutionExtensionAsInput"),
                    "Fail: 'FlowHavingAssignmentWithFlowExecutionExtensionAsInput' flow is not present on the 'Assignment' Designer Project.");

                //Click on run on corresponding flow having assignment with flow execution extension as input and assert run flow dialog
                reportListPage.ReportViewer.GridView.ExecuteActionForRow("FlowHavingAssignmentWithFlowExecutionExtensionAsInput", "Run Flow");
                homePage.WaitForPortalSpinner();
                // The run input appears as a slider whose property grid holds the flow's inputs.
                Slider inputData = new Slider(homePage);
                inputData.AssertSliderDisplayed(true, "After running a flow,");

                //Provide the input for flow having flow execution extension as input and run the flow
                GridPopupEditor nativeType = inputData.PropertyGrid.GetEditorByDataLabel<GridPopupEditor>("Flow Execution Extension");
                // Picking a value opens an 'Edit' dialog where the extension's fields are filled.
                nativeType.PickValue();
                PropertyGridDialog inputFESubFlowData = new PropertyGridDialog(inputData, "Edit");
                StringEditor name = inputFESubFlowData.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                name.Text = "Bob";
                DigitsEditor age = inputFESubFlowData.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Age");
                age.ValueAsInt = 28;
                DigitsEditor height = inputFESubFlowData.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Height");
                // A double literal cast to decimal; the form later shows it as "5.11".
                height.ValueAsDecimal = (decimal)5.11;
                BoolEditor isMarried = inputFESubFlowData.PropertyGrid.GetEditorByDataLabel<BoolEditor>("IsMarried");
                isMarried.Value = true;
                DateAndTimeEditor feDOB = inputFESubFlowData.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("DOB");
                // Kept in a variable so the form's date-time control can be compared against
                // exactly this value.
                var valueForFeDOB = new DateTime(year: 2018, month: 2, day: 2, hour: 10, minute: 55, second: 18);
                feDOB.SelectDateTimeFromCalendar(valueForFeDOB);
                inputFESubFlowData.SubmitValueOnPropertyGrid();
                // The OK click must close the Edit dialog before the slider's Run is pressed.
                Assert(inputFESubFlowData.IsDialogClosed(), "Fail: 'Edit' input property grid dialog does not get close after clicking on its 'OK' button.");
                inputData.Run();

                //A assignment form dialog displayed with expected message text on window after rrunning a flow - clicking on 'Yes' button of the dialog.
                AssignedFormDialog assignedFormDialog = new AssignedFormDialog(homePage);
                // Expected prompt for the first assigned form.
                String expectedMessage = "Form 'FormWithFlowExecutionExtensionAsInput' has been assigned to you. Do you want to fill it in now?";
                string actualMessage = assignedFormDialog.GetMessage();
                Assert(actualMessage == expectedMessage, "Fail: Not getting expected message on 'Assigned Form' message dialog, expected '" +
                                            expectedMessage + "' but getting '" + actualMessage + "' ");
                assignedFormDialog.ClickYes();
                // Closes a notification if one appears within the given wait of 5, before the
                // form's slider is read.
                new NotificationBox(homePage).CheckAndCloseNotification(5);

                //Verify new assignment form, provide the input data and click on 'OK' button
                inputData = new Slider(homePage);
                inputData.AssertSliderDisplayed(true, "After giving input data and clicking on 'Run' button,");
                // Controls on the first assigned form, addressed by component id.
                SilverTextBox nameInform = inputData.GetComponentByID<SilverTextBox>("b1ba8a2c-73dc-4375-948f-c44f032d40d2");
                SilverNumberBox ageInform = inputData.GetComponentByID<SilverNumberBox>("12f8c0f7-895d-4046-a019-6bab4c9c99f0");
                SilverNumberBox heightInform = inputData.GetComponentByID<SilverNumberBox>("260d1375-5067-481e-a88f-f0ebb247ff3f");
                SilverCheckBox ismarriedInForm = inputData.GetComponentByID<SilverCheckBox>("1a1c7df2-c7bc-40e3-8761-75f80d0880b4");
                SilverDateTimePicker dobInForm = inputData.GetComponentByID<SilverDateTimePicker>("d7796f96-4225-412a-97f5-ad68cbc73d3d");
                SilverButton okButton = inputData.GetComponentByID<SilverButton>("b26e1b0b-ab85-4304-8a90-c39031d2806d");
                nameInform.AssertUntilTextMatch("Bob", "Fail: String value from FlowExecutionExtension type input is not mapped to the form");
                ageInform.AssertUntilTextMatch("28", "Fail: Integer value from FlowExecutionExtension type input is not mapped to the form");
                // The decimal box shows two decimal places, so 5.11 reads back as "5.11" and,
                // after the edit below, 6.10 as "6.10".
                heightInform.AssertUntilTextMatch("5.11", "Fail: Decimal value from FlowExecutionExtension type input is not mapped to the form");
                Assert(ismarriedInForm.GetCheckBoxValue() == true, $"Fail: Boolean value from FlowExecutionExtension type input is not mapped to the form, expected 'True' but getting '{ismarriedInForm.GetCheckBoxValue()}'");
                Assert(dobInForm.DateControl.HasDateTimeValueMatchWithWait(valueForFeDOB), $"Fail: DateTime value from FlowExecutionExtension type input is not mapped to the form, expected value as '{valueForFeDOB}' but getting value as '{dobInForm.DateControl.Value}'");
                // Four values are edited; the check box is left alone and must stay true.
                nameInform.Text = "Alice";
                ageInform.ValueAsInt = 24;
                heightInform.ValueAsDecimal = (decimal)6.10;
                // Reassigned so the date comparisons that follow, including those on the second
                // form, use the edited value.
                valueForFeDOB = new DateTime(year: 2019, month: 7, day: 15, hour: 19, minute: 48, second: 24);
                dobInForm.SelectDateTimeFromCalendar(valueForFeDOB);
                nameInform.AssertUntilTextMatch("Alice", "Fail: Text box does not has correct values after entering it.");
                ageInform.AssertUntilTextMatch("24", "Fail: Int number box does not has correct values after entering it.");
                heightInform.AssertUntilTextMatch("6.10", "Fail: Decimal number box does not has correct values after entering it.");
                Assert(ismarriedInForm.GetCheckBoxValue() == true, $"Fail: Check box does not has correct values after changing it, expected 'true' but getting '{ismarriedInForm.GetCheckBoxValue()}'");
                Assert(dobInForm.DateControl.HasDateTimeValueMatchWithWait(valueForFeDOB), $"Fail: Date time picker does not has correct values after selecting it, expected value as '{valueForFeDOB}' but getting value as '{dobInForm.DateControl.Value}'");
                // OK completes the first form; the flow then assigns the second form.
                okButton.Click();
                inputData.WaitUntilSpinnerGone();

                //A assignment form dialog displayed with expected message text on window after completing form having assignment with flow execution extension as input
                assignedFormDialog = new AssignedFormDialog(homePage);
                // Second prompt, for the form that receives the values mapped from the first.
                expectedMessage = "Form 'FormWIthFlowExecutionExtension&FlowStructureTypeMapping' has been assigned to you. Do you want to fill it in now?";
                actualMessage = assignedFormDialog.GetMessage();
                Assert(actualMessage == expectedMessage, "Fail: Not getting expected message on 'Assigned Form' message dialog, expected '" +
                                            expectedMessage + "' but getting '" + actualMessage + "' ");
                assignedFormDialog.ClickYes();
                new NotificationBox(homePage).CheckAndCloseNotification(5);

                //Verify form to assignment with flow execution extension input data and click on 'OK' button on it.
                inputData = new Slider(homePage);
                inputData.AssertSliderDisplayed(true, "After giving input data and clicking on 'Run' button,");
                // The second form's value fields reuse the first form's component ids, but its OK
                // button has a different id.
                okButton = inputData.GetComponentByID<SilverButton>("d20795e9-04a1-405a-8b89-4e151867ca76");
                nameInform = inputData.GetComponentByID<SilverTextBox>("b1ba8a2c-73dc-4375-948f-c44f032d40d2");
                ageInform = inputData.GetComponentByID<SilverNumberBox>("12f8c0f7-895d-4046-a019-6bab4c9c99f0");
                heightInform = inputData.GetComponentByID<SilverNumberBox>("260d1375-5067-481e-a88f-f0ebb247ff3f");
                ismarriedInForm = inputData.GetComponentByID<SilverCheckBox>("1a1c7df2-c7bc-40e3-8761-75f80d0880b4");
                dobInForm = inputData.GetComponentByID<SilverDateTimePicker>("d7796f96-4225-412a-97f5-ad68cbc73d3d");
                // The edited values, not the originals entered in the slider, must arrive on the
                // second form.
                nameInform.AssertUntilTextMatch("Alice", "Fail: String value from FlowExecutionExtension type input is not mapped from one form to another.");
                ageInform.AssertUntilTextMatch("24", "Fail: Integer value from FlowExecutionExtension type input is not mapped from one form to another.");
                heightInform.AssertUntilTextMatch("6.10", "Fail: Decimal value from FlowExecutionExtension type input is not mapped from one form to another.");
                Assert(ismarriedInForm.GetCheckBoxValue() == true, $"Fail: Boolean value from FlowExecutionExtension type input is not mapped from one form to another, expected 'true' but getting '{ismarriedInForm.GetCheckBoxValue()}'");
                Assert(dobInForm.DateControl.HasDateTimeValueMatchWithWait(valueForFeDOB), $"Fail: DateTime value from FlowExecutionExtension type input is not mapped from one form to another, expected value as '{valueForFeDOB}' but getting value as '{dobInForm.DateControl.Value}'");
            }, null, false);
        }

        /// <summary>
        /// Same sequence as the execution-extension test but with a Flow Structure input: the first
        /// form must show the five values entered in the 'Edit' dialog, and a second form must show
        /// the values edited on the first.
        /// </summary>
        [Test]
        public void AssignmentWithFlowStructureAsInput()
        {
            WebTestRunner.RunTest(driver =>
            {
                //Get homepage and verify report having flow structure as input flow.
                var homePage = new HomePage(driver, ASSIGNMENT_FOLDER_ID, "List");
                homePage.WaitForPortalSpinner();
                var reportListPage = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                reportListPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportListPage.WaitUntilSpinnerGone();
                Assert(reportListPage.ReportViewer.GridView.IsViewLoaded(), "Fail: list page's report viewer is not loaded in grid view.");
                Assert(reportListPage.ReportViewer.GridView.IsRowPresent("FlowHavingAssignmentWithFlowStructureAsInput"),
                    "Fail: 'FlowHavingAssignmentWithFlowStructureAsInput' flow is not present on the 'Assignment' Designer Project.");

                //Click on run on corresponding flow having assignment flow structure as input and assert run flow dialog
                reportListPage.ReportViewer.GridView.ExecuteActionForRow("FlowHavingAssignmentWithFlowStructureAsInput", "Run Flow");
                homePage.WaitForPortalSpinner();
                Slider inputData = new Slider(homePage);
                inputData.AssertSliderDisplayed(true, "After running a flow,");

                //Provide the input for flow having flow structure as input and run the flow
                GridPopupEditor nativeType = inputData.PropertyGrid.GetEditorByDataLabel<GridPopupEditor>("Flow Structure");
                nativeType.PickValue();
                PropertyGridDialog addFeedBackDialog = new PropertyGridDialog(inputData, "Edit");
                StringEditor name = addFeedBackDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                name.Text = "Alice";
                DigitsEditor age = addFeedBackDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Age");
                age.ValueAsInt = 25;
                DigitsEditor height = addFeedBackDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Height");
                // Entered as 5.8m; with two decimal places shown, the form is expected to read
                // "5.80".
                height.ValueAsDecimal = 5.8m;
                BoolEditor isMarried = addFeedBackDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("IsMarried");
                isMarried.Value = true;
                DateAndTimeEditor feDOB = addFeedBackDialog.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("DOB");
                var valueForFeDOB = new DateTime(year: 2016, month: 2, day: 14, hour: 5, minute: 55, second: 20);
                feDOB.SelectDateTimeFromCalendar(valueForFeDOB);
                addFeedBackDialog.SubmitValueOnPropertyGrid();
                Assert(addFeedBackDialog.IsDialogClosed(), "Fail: 'Edit' input property grid dialog does not get close after clicking on its 'OK' button.");
                inputData.Run();

                //A assignment form dialog displayed with expected message text on window after rrunning a flow - clicking on 'Yes' button of the dialog.
                AssignedFormDialog assignedFormDialog = new AssignedFormDialog(homePage);
                string expectedMessage = "Form 'FormWithFlowStructureAsInput' has been assigned to you. Do you want to fill it in now?";
                string actualMessage = assignedFormDialog.GetMessage();
                Assert(actualMessage == expectedMessage, "Fail: Not getting expected message on 'Assigned Form' message dialog, expected '" +
                                            expectedMessage + "' but getting '" + actualMessage + "' ");
                // Unlike after the second prompt below, no notification is closed after this Yes.
                assignedFormDialog.ClickYes();

                //Verify form to assignment with flow structure data and click on 'OK' button on it.
                inputData = new Slider(homePage);
                inputData.AssertSliderDisplayed(true, "After giving input data and clicking on 'Run' button,");
                SilverTextBox nameInform = inputData.GetComponentByID<SilverTextBox>("f6d26592-bfeb-4796-9f1d-8ed35682c56c");
                SilverNumberBox ageInform = inputData.GetComponentByID<SilverNumberBox>("c9a904cb-6129-4d7c-a172-c708eceb0d47");
                SilverNumberBox heightInform = inputData.GetComponentByID<SilverNumberBox>("7629bab3-3b90-4e4d-a838-635448d90f09");
                SilverCheckBox ismarriedInForm = inputData.GetComponentByID<SilverCheckBox>("3593b7b5-080e-426b-8e0f-938516e6d1ad");
                SilverDateTimePicker dobInForm = inputData.GetComponentByID<SilverDateTimePicker>("e513bcc7-a23d-41ae-a354-d82314521cc4");
                // This OK button id matches the first form's OK button in the execution-extension
                // test.
                SilverButton okButton = inputData.GetComponentByID<SilverButton>("b26e1b0b-ab85-4304-8a90-c39031d2806d");

                nameInform.AssertUntilTextMatch("Alice", "Fail: String value from FlowStructure type input is not mapped to the form");
                ageInform.AssertUntilTextMatch("25", "Fail: Integer value from FlowStructure type input is not mapped to the form");
                heightInform.AssertUntilTextMatch("5.80", "Fail: Decimal value from FlowStructure type input is not mapped to the form");
                Assert(ismarriedInForm.GetCheckBoxValue() == true, $"Fail: Boolean value from FlowStructure type input is not mapped to the form, expected 'True' but getting '{ismarriedInForm.GetCheckBoxValue()}'");
                Assert(dobInForm.DateControl.HasDateTimeValueMatchWithWait(valueForFeDOB), $"Fail: DateTime value from FlowStructure type input is not mapped to the form, expected value as '{valueForFeDOB}' but getting value as '{dobInForm.DateControl.Value}'");

                // The name is set to the value it already holds, so the changes carried forward
                // are in age, height and date.
                nameInform.Text = "Alice";
                ageInform.ValueAsInt = 24;
                heightInform.ValueAsDecimal = (decimal)6.10;
                valueForFeDOB = new DateTime(year: 2019, month: 7, day: 15, hour: 19, minute: 48, second: 24);
                dobInForm.SelectDateTimeFromCalendar(valueForFeDOB);
                nameInform.AssertUntilTextMatch("Alice", "Fail: Text box does not has correct values after entering it.");
                ageInform.AssertUntilTextMatch("24", "Fail: Int number box does not has correct values after entering it.");
                heightInform.AssertUntilTextMatch("6.10", "Fail: Decimal number box does not has correct values after entering it.");
                Assert(ismarriedInForm.GetCheckBoxValue() == true, $"Fail: Check box does not has correct values after changing it, expected 'true' but getting '{ismarriedInForm.GetCheckBoxValue()}'");
                Assert(dobInForm.DateControl.HasDateTimeValueMatchWithWait(valueForFeDOB), $"Fail: Date time picker does not has correct values after selecting it, expected value as '{valueForFeDOB}' but getting value as '{dobInForm.DateControl.Value}'");
                okButton.Click();
                inputData.WaitUntilSpinnerGone();

                //A assignment form dialog displayed with expected message text on window after completing form having assignment with flow structure as input
                assignedFormDialog = new AssignedFormDialog(homePage);
                // Both input tests end on the same second form, so its prompt text and component
                // ids match the other test's.
                expectedMessage = "Form 'FormWIthFlowExecutionExtension&FlowStructureTypeMapping' has been assigned to you. Do you want to fill it in now?";
                actualMessage = assignedFormDialog.GetMessage();
                Assert(actualMessage == expectedMessage, "Fail: Not getting expected message on 'Assigned Form' message dialog, expected '" +
                                            expectedMessage + "' but getting '" + actualMessage + "' ");
                assignedFormDialog.ClickYes();
                new NotificationBox(homePage).CheckAndCloseNotification(5);

                //Verify form to assignment with flow structure input data and click on 'OK' button on it.
                inputData = new Slider(homePage);
                inputData.AssertSliderDisplayed(true, "After giving input data and clicking on 'Run' button,");
                okButton = inputData.GetComponentByID<SilverButton>("d20795e9-04a1-405a-8b89-4e151867ca76");
                nameInform = inputData.GetComponentByID<SilverTextBox>("b1ba8a2c-73dc-4375-948f-c44f032d40d2");
                ageInform = inputData.GetComponentByID<SilverNumberBox>("12f8c0f7-895d-4046-a019-6bab4c9c99f0");
                heightInform = inputData.GetComponentByID<SilverNumberBox>("260d1375-5067-481e-a88f-f0ebb247ff3f");
                ismarriedInForm = inputData.GetComponentByID<SilverCheckBox>("1a1c7df2-c7bc-40e3-8761-75f80d0880b4");
                dobInForm = inputData.GetComponentByID<SilverDateTimePicker>("d7796f96-4225-412a-97f5-ad68cbc73d3d");
                // Values edited on the first form must arrive here unchanged.
                nameInform.AssertUntilTextMatch("Alice", "Fail: String value from FlowExecutionExtension type input is not mapped from one form to another.");
                ageInform.AssertUntilTextMatch("24", "Fail: Integer value from FlowExecutionExtension type input is not mapped from one form to another.");
                heightInform.AssertUntilTextMatch("6.10", "Fail: Decimal value from FlowExecutionExtension type input is not mapped from one form to another.");
                Assert(ismarriedInForm.GetCheckBoxValue() == true, $"Fail: Boolean value from FlowExecutionExtension type input is not mapped from one form to another, expected 'true' but getting '{ismarriedInForm.GetCheckBoxValue()}'");
                Assert(dobInForm.DateControl.HasDateTimeValueMatchWithWait(valueForFeDOB), $"Fail: DateTime value from FlowExecutionExtension type input is not mapped from one form to another, expected value as '{valueForFeDOB}' but getting value as '{dobInForm.DateControl.Value}'");
            }, null, false);
        }

        /// <summary>
        /// Enters a user-defined entity array with two 'Bikes' items and a native 'Folder' array
        /// with one defined and one picked folder, runs the flow, and checks that the assigned
        /// form's two list boxes show those values.
        /// </summary>
        [Test]
        public void AssignmentWithNativeAndUserDefindedEntityArrayAsInput()
        {
            WebTestRunner.RunTest(driver =>
            {
                //Get homepage and verify report has assignment with native and user defined entity array as input flow
                var homePage = new HomePage(driver, ASSIGNMENT_FOLDER_ID, "List");
                homePage.WaitForPortalSpinner();
                var reportListPage = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                reportListPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportListPage.WaitUntilSpinnerGone();
                Assert(reportListPage.ReportViewer.GridView.IsViewLoaded(), "Fail: list page's report viewer is not loaded in grid view.");
                Assert(reportListPage.ReportViewer.GridView.IsRowPresent("FlowHavingAssignmentWithNativeAndUserDefinedEntityArrayAsInput"),
                    "Fail: 'FlowHavingAssignmentWithNativeAndUserDefinedEntityArrayAsInput' flow is not present on the 'Assignment' Designer Project.");

                //Click on run on corresponding assignment form having native and user defined entity array as input flow and assert run flow dialog
                reportListPage.ReportViewer.GridView.ExecuteActionForRow("FlowHavingAssignmentWithNativeAndUserDefinedEntityArrayAsInput", "Run Flow");
                homePage.WaitForPortalSpinner();
                Slider inputData = new Slider(homePage);
                inputData.AssertSliderDisplayed(true, "After running a flow,");

                //Provide the input for flow having native and user defined entity array as input and run the flow, fill array of types native and user defined in form with the same input
                LinkArrayEditor linkArrayEditor = inputData.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Bikes");
                // Add opens an 'Add Bikes' dialog; Name becomes the item's label in the editor,
                // and BikeName the value the form later lists.
                linkArrayEditor.Add();
                PropertyGridDialog addBike1Dialog = new PropertyGridDialog(inputData, "Add Bikes");
                StringEditor nameInDialog = addBike1Dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                nameInDialog.Text = "1";
                StringEditor bikeName = addBike1Dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("BikeName");
                bikeName.Text = "KTM";
                addBike1Dialog.SubmitValueOnPropertyGrid();
                Assert(addBike1Dialog.IsDialogClosed(), "Fail: 'Add Bikes' input property grid dialog does not get close after clicking on its 'OK' button.");
                // The editor is fetched again before the second Add, after the first dialog has
                // closed.
                linkArrayEditor = inputData.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Bikes");
                linkArrayEditor.Add();
                PropertyGridDialog addBike2Dialog = new PropertyGridDialog(inputData, "Add Bikes");
                nameInDialog = addBike2Dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                nameInDialog.Text = "2";
                bikeName = addBike2Dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("BikeName");
                bikeName.Text = "Royal Enfield";
                addBike2Dialog.SubmitValueOnPropertyGrid();
                Assert(addBike2Dialog.IsDialogClosed(), "Fail: 'Add Bikes' input property grid dialog does not get close after clicking on its 'OK' button.");
                // Items are labelled by type and Name, so the two bikes read "[Bikes] 1" and
                // "[Bikes] 2".
                linkArrayEditor.AssertItems(new[] { "[Bikes] 1", "[Bikes] 2" }, "Fail: Not getting expected added values under 'Bikes' User Defined Entity array input.");
                linkArrayEditor = inputData.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Folder");
                linkArrayEditor.Add();
                // Pick-or-define dialog; its Define side creates a new folder named 'Automation'.
                PickOrDefineDialog pickOrDefineDialog = new PickOrDefineDialog(inputData);
                StringEditor folderNameInDefine = pickOrDefineDialog.Define.PropertyGrid.GetEditorByDataLabel<StringEditor>("EntityName");
                folderNameInDefine.Text = "Automation";
                pickOrDefineDialog.Define.ClickOnDefineButton();
                Assert(pickOrDefineDialog.IsDialogClosed(), "Fail: 'Pick or Define' dialog does not get close after clicking on its 'Define' button.");
                linkArrayEditor = inputData.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Folder");
                linkArrayEditor.Add();
                pickOrDefineDialog = new PickOrDefineDialog(inputData);
                Assert(pickOrDefineDialog.Pick.TreeView.IsNodeVisible("Current Folder: Assignment"),
                    "Fail: 'Current Folder: Assignment' node is not displayed for 'Pick folder'.");
                // The Pick side selects the current folder instead of defining a new one.
                pickOrDefineDialog.Pick.TreeView.Click("Current Folder: Assignment");
                pickOrDefineDialog.Pick.ClickOnPickButton();
                Assert(pickOrDefineDialog.IsDialogClosed(), "Fail: 'Pick or Define' dialog does not get close after clicking on its 'Pick' button.");
                // Defined and picked items carry different type prefixes: the picked current
                // folder shows as '[Designer Folder]', the defined one as '[Folder]'.
                linkArrayEditor.AssertItems(new[] { "[Designer Folder] Assignment", "[Folder] Automation" }, "Fail: Not getting expected added values under 'Folder' Native Type Entity array input.");
                inputData.Run();

                //Verify the assignment form has NativeandUserDefindedEntityArray as input and click on 'OK' button on it.
                AssignedFormDialog assignedFormDialog = new AssignedFormDialog(homePage);
                string firstExpectedMessage = "Form 'FormForAssignemntWithNativeAndUserDefinedEntityArrayAsInput' has been assigned to you. Do you want to fill it in now?";
                string firstActualMessage = assignedFormDialog.GetMessage();
                Assert(firstActualMessage == firstExpectedMessage, "Fail: Not getting expected message on 'Assigned Form' message dialog, expected '" +
                                            firstExpectedMessage + "' but getting '" + firstActualMessage + "' ");
                assignedFormDialog.ClickYes();
                inputData = new Slider(homePage);
                inputData.AssertSliderDisplayed(true, "After giving input data and clicking on 'Run' button,");
                SilverList folderList = inputData.GetComponentByID<SilverList>("a7bd7e3c-45f4-47c3-9c55-854dcc9c8047");
                SilverList bikeList = inputData.GetComponentByID<SilverList>("d80970aa-fd7f-4508-a0a3-0012c064dc67");
                SilverButton doneButton = inputData.GetComponentByID<SilverButton>("b26e1b0b-ab85-4304-8a90-c39031d2806d");
                // The folder list shows entity names, and the bike list shows BikeName values
                // rather than the Name labels used in the editor.
                Assert(folderList.IsInList("Automation", "Assignment"), "Fail: List box does not has given input value to Native Type Entity array input. Expected is 'Automation and Assignment' and actual is '" +
                                            string.Join(", ", folderList.GetListItems()) + "'");
                Assert(bikeList.IsInList("KTM", "Royal Enfield"), "Fail: List box does not has given input value to User Defined Type Entity array input. Expected is 'KTM and Royal Enfield' and actual is '" +
                                            string.Join(", ", bikeList.GetListItems()) + "'");

                doneButton.Click();
            }, null, false);
        }

        /// <summary>
        /// Creates a group, starts a flow that assigns a form to it, completes that assignment
        /// through the service and deletes the group, all server-side. The browser then runs a
        /// second flow whose info-only grid must still list the assignment by id after its group is
        /// gone, and whose submit must complete that flow.
        /// </summary>
        [Test]
        public void DisplayAssignmentInfoAfterDeletingAssignedGroup()
        {
            // Declared outside try so finally can check for the group and delete it.
            Group groupToDelete = null;
            Assignment assignmentForGroup = null;
            try
            {
                groupToDelete = Helpers.CreateNewGroup("TestGroup");

                // Starts the fetched flow with the group as its 'group' input; the returned token
                // identifies this run.
                string token = FlowEngine.Start(FlowEngine.GetFlow("880a3af8-b074-11ea-81a2-00155d4f7284"),
                    new FlowStateData(new DataPair("group", groupToDelete)));

                PrimaryFlowTrackingData trackingData = FlowEngine.GetTopFlowTrackingData(token);
                // Exactly one current step is required, since the next line reads step [0] as the
                // form step that holds the assignment.
                Assert(trackingData.GetCurrentSteps().Length == 1, "Should only have one current step");

                // The assignment id comes from the form step's custom data rather than from a
                // lookup by name.
                string assignmentID = trackingData.GetCurrentSteps()[0].GetStepCustomData<FormWrapperStepData>().AssignmentId;

                assignmentForGroup = AssignmentService.Instance.GetByID(UserContextHolder.GetCurrent(), assignmentID);
                AssertNotNull(assignmentForGroup, "Assignment does not assign to " + groupToDelete.EntityName);

                // Completed before the group is deleted, so the grid later shows a completed
                // assignment whose group no longer exists.
                AssignmentService.Instance.CompleteAssignment(UserContextHolder.GetCurrent(), assignmentID);
                GroupService.Instance.Delete(UserContextHolder.GetCurrent(), groupToDelete.GroupId);

                // The browser part starts only after the server-side setup, and this RunTest call
                // passes just the test body.
                WebTestRunner.RunTest(driver =>
                {
                    RunFlowPage runFlowPage = new RunFlowPage(driver, "a916c7fe-acef-11ea-8467-00155dcffe08");
                    runFlowPage.WaitForPortalSpinner();

                    // InfoOnly mode: the grid is only read here, with no row selection.
                    SilverDynamicDataGrid dataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("2daf12f4-898b-4e95-9208-b2abf1077c1f")
                        .SetDataGridMode(DataGridMode.InfoOnly);

                    SilverButton submitButton = runFlowPage.GetComponentByID<SilverButton>("98c9c392-4a7d-4917-94b5-1cb28898d94a");

                    Assert(dataGrid.HasRow(assignmentForGroup.AssignmentId), "Assignment with Id: " + assignmentForGroup.AssignmentId + " does not displayed on form");
                    submitButton.Click();

                    // The completion dialog is checked right after the submit click.
                    bool isFlowCompletedMessageDisplayed = new FlowCompleteDialog(runFlowPage).IsDialogDisplayed();
                    Assert(isFlowCompletedMessageDisplayed, "Flow does not get completed after clicking on submit button");
                });
            }
            finally
            {
                // Deletes the group only if it still exists, which happens when the test stopped
                // before its own delete ran.
                if(GroupService.Instance.GetByID(UserContextHolder.GetCurrent(), groupToDelete.GroupId) != null) 
                    GroupService.Instance.Delete(UserContextHolder.GetCurrent(), groupToDelete.GroupId);

            }
        }

        /// <summary>
        /// Moves between two assigned forms five times with Next and Previous, checking each time
        /// that the button of the form just reached is loaded. Both button models are fetched again
        /// after every click, because the form on screen changes with each one.
        /// </summary>
        [Test]
        public void CreateMultipleAssignmentsBackAndForthTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    // Run page for the flow; its first form carries the Next button.
                    RunFlowPage homePage = new RunFlowPage(driver, "9d8e7293-a916-11eb-9d15-902b34b3f4ae");
                    homePage.WaitForPortalSpinner();

                    //Verify the state on assigned form by back and forth navigation multiple times
                    SilverButton nextButton =
                        homePage.GetComponentByID<SilverButton>("2781c685-da55-4064-b0c8-9a8c59e0ba44");
                    Assert(nextButton.IsLoaded,
                        "Fail: SilverButton as 'Next' is not loaded on the first assigned form");
                    // Next moves to the second form, which carries the Previous button.
                    nextButton.Click();
                    SilverPreviousButton previousButton =
                        homePage.GetComponentByID<SilverPreviousButton>("43798daa-3927-49e2-800a-c1934d9d8e6b");
                    Assert(previousButton.IsLoaded,
                        "Fail: SilverPreviousButton as 'Previous' is not loaded on the second assigned form");
                    // Previous returns to the first form; the same cycle then repeats four more
                    // times.
                    previousButton.Click();
                    nextButton =
                        homePage.GetComponentByID<SilverButton>("2781c685-da55-4064-b0c8-9a8c59e0ba44");
                    Assert(nextButton.IsLoaded,
                        "Fail: SilverButton as 'Next' is not loaded on the first assigned form for the second time.");
                    nextButton.Click();
                    previousButton =
                        homePage.GetComponentByID<SilverPreviousButton>("43798daa-3927-49e2-800a-c1934d9d8e6b");
                    Assert(previousButton.IsLoaded,
                        "Fail: SilverPreviousButton as 'Previous' is not loaded on the second assigned form for the second time.");
                    previousButton.Click();
                    nextButton =
                        homePage.GetComponentByID<SilverButton>("2781c685-da55-4064-b0c8-9a8c59e0ba44");
                    Assert(nextButton.IsLoaded,
                        "Fail: SilverButton as 'Next' is not loaded on the first assigned form for the third time.");
                    nextButton.Click();
                    previousButton =
                        homePage.GetComponentByID<SilverPreviousButton>("43798daa-3927-49e2-800a-c1934d9d8e6b");
                    Assert(previousButton.IsLoaded,
                        "Fail: SilverPreviousButton as 'Previous' is not loaded on the second assigned form for the third time.");
                    previousButton.Click();
                    nextButton =
                        homePage.GetComponentByID<SilverButton>("2781c685-da55-4064-b0c8-9a8c59e0ba44");
                    Assert(nextButton.IsLoaded,
                        "Fail: SilverButton as 'Next' is not loaded on the first assigned form for the fourth time.");
                    nextButton.Click();
                    previousButton =
                        homePage.GetComponentByID<SilverPreviousButton>("43798daa-3927-49e2-800a-c1934d9d8e6b");
                    Assert(previousButton.IsLoaded,
                        "Fail: SilverPreviousButton as 'Previous' is not loaded on the second assigned form for the fourth time.");
                    previousButton.Click();
                    nextButton =
                        homePage.GetComponentByID<SilverButton>("2781c685-da55-4064-b0c8-9a8c59e0ba44");
                    Assert(nextButton.IsLoaded,
                        "Fail: SilverButton as 'Next' is not loaded on the first assigned form for the fifth time.");
                    nextButton.Click();
                    previousButton =
                        homePage.GetComponentByID<SilverPreviousButton>("43798daa-3927-49e2-800a-c1934d9d8e6b");
                    Assert(previousButton.IsLoaded,
                        "Fail: SilverPreviousButton as 'Previous' is not loaded on the second assigned form for the fifth time.");
                    previousButton.Click();
                }
                finally
                {
                    //Clean up assignments
                    ORM<Assignment> orm = new ORM<Assignment>();
                    // Logs in again inside finally and deletes all of that user's assignments,
                    // whatever the test left behind.
                    foreach (Assignment assignment in AssignmentService.Instance.GetMyAssignments(Helpers.LoginAndGetSessionUserContext()))
                    {
                        orm.Delete(assignment);
                    }
                }
            }, null, false);
        }

        /// <summary>
        /// Completes the link-opened assignment with the button whose end of session shows a
        /// message, then checks the message dialog's text.
        /// </summary>
        [Test]
        public void AssignmentViaLinkWithDisplayMessageAsEndFormSessionTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Initialized to null because it is used in finally; if the helper throws before
                // setting its out parameter, Delete is called with null.
                Assignment assignment = null;

                try
                {
                    HomePage homePage = CompleteTheAssignment(driver, "a499be9e-7824-4a23-8ebb-504dddf9ceff", out assignment);

                    //Verify message dialog is displayed after clicking on 'Done' on running assignment path
                    MessageDialog messageDialog = new MessageDialog(homePage);
                    Assert(messageDialog.GetMessage() == "Message From End Form Session Step",
                        "Fail: After completing assignment via link given message is not displayed on message dialog. expected 'Message From End Form Session Step' but getting '" +
                        messageDialog.GetMessage() + "'");
                }
                finally
                {
                    // Delete assignment created by flow
                    new ORM<Assignment>().Delete(assignment);
                }
            }, null, false);
        }

        /// <summary>
        /// Uses the button whose end of session shows a message and then navigates. After the
        /// message is closed, the URL must carry the target FolderId and pageName, the tree must
        /// select that folder, and its report must load in grid view.
        /// </summary>
        [Test]
        public void AssignmentViaLinkWithDisplayMessageAndNavigateAsEndFormSessionTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                Assignment assignment = null;

                try
                {
                    HomePage homePage = CompleteTheAssignment(driver, "5fd142c0-38e7-4146-8d58-a85d80a796f3", out assignment);

                    //Verify message dialog is displayed after clicking on 'Done' on running assignment path
                    MessageDialog messageDialog = new MessageDialog(homePage);
                    Assert(messageDialog.GetMessage() == "Navigating To 'AccountPage' of 'User Test Folder' Folder",
                        "Fail: After completing assignment via link given message is not displayed on message dialog. expected 'Navigating To 'AccountPage' of 'User Test Folder' Folder' but getting '" +
                        messageDialog.GetMessage() + "'");

                    //Close the dialog and assert navigated to given page
                    messageDialog.ClickOnCloseButton();
                    Assert(messageDialog.IsDialogClosed(), "Fail: Message dialog doesn't closed, after clicking on its close button.");
                    homePage.WaitForPortalSpinner();
                    // A new HomePage is wrapped around the page reached by navigation before its
                    // URL is read.
                    homePage = new HomePage(driver);
                    // FolderId is read from the query string of the current URL.
                    string folderId = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "FolderId");
                    Assert(folderId == "70381b25-c2cd-11e7-9c12-902b34b80ee3", "Fail: After completing assignment not navigated to correct given folder, expected navigated folder Id as '70381b25-c2cd-11e7-9c12-902b34b80ee3' but getting'" + folderId + "'");
                    string pageName = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "pageName");
                    Assert(pageName == "AccountPage", "Fail: After completing assignment not navigated to correct given page, expected page name as 'AccountPage' but getting'" + pageName + "'");

                    //Assert that given page is navigated on the folder tree
                    Assert(homePage.LeftPanel.FolderTree.SelectedNode == "User Test Folder", "Fail: 'User Test Folder' node is not displayed as selected on folder tree, when navigating on it, getting selected node as '" +
                                        homePage.LeftPanel.FolderTree.SelectedNode + "'");

                    //Assert Expected report is displayed on given page
                    ReportViewerPart viewerPart = homePage.GetComponentByID<ReportViewerPart>("e1d4f618-605a-40c8-a860-145c238cb5b4");
                    viewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    Assert(viewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report viewer of 'User Test Folder'.");
                }
                finally
                {
                    // Delete assignment created by flow
                    new ORM<Assignment>().Delete(assignment);
                }
            }, null, false);
        }

        /// <summary>
        /// Uses the navigate-only button; the URL must name the designs folder id and the 'Folder
        /// View' page, and the tree must select 'My Apps'.
        /// </summary>
        [Test]
        public void AssignmentViaLinkWithNavigateAsEndFormSessionTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                Assignment assignment = null;
                try
                {
                    HomePage homePage = CompleteTheAssignment(driver, "30a0a8cc-db08-4499-851e-db7324e78885", out assignment);
                    // Waits for the navigated portal to load before its URL and tree are read.
                    homePage.WaitForPortalSpinner();

                    //Verify the navigated URL and set of folder tree on it.
                    string folderId = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "FolderId");
                    Assert(folderId == "MY__DESIGNS__FOLDER__ID", "Fail: After completing assignment not navigated to correct given folder, expected navigated folder Id as 'MY__DESIGNS__FOLDER__ID' but getting'" + folderId + "'");
                    string pageName = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "pageName");
                    Assert(pageName == "Folder View", "Fail: After completing assignment not navigated to correct given page, expected page name as 'Folder View' but getting'" + pageName + "'");

                    //Assert that given page is navigated on the folder tree
                    Assert(homePage.LeftPanel.FolderTree.SelectedNode == "My Apps", "Fail: 'My Apps' node is not displayed as selected on folder tree, when navigating on it, getting selected node as '" +
                                        homePage.LeftPanel.FolderTree.SelectedNode + "'");

                    //Assert Expected report is displayed on given page
                    ReportViewerPart viewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    viewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    Assert(viewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report viewer of 'My Documents' folder.");
                }
                finally
                {
                    // Delete assignment created by flow
                    new ORM<Assignment>().Delete(assignment);
                }
            }, null, false);
        }

        /// <summary>
        /// Uses the open-URL button; the browser's current URL must then contain the configured
        /// documentation address.
        /// </summary>
        [Test]
        public void AssignmentViaLinkWithOpenURLAsEndFormSessionTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                Assignment assignment = null;

                try
                {
                    HomePage homePage = CompleteTheAssignment(driver, "0e1b31f2-ca06-4440-af97-653d796f93f0", out assignment);
                    homePage.WaitForPortalSpinner();

                    //Verify the navigated URL and set of folder tree on it.
                    Assert(homePage.GetCurrentURL().Contains("https://documentation.vendor.example/docs"),
                        "Fail: After completing assignment given URL is not opened, expected URL as 'https://documentation.vendor.example/docs' but getting as '" + homePage.GetCurrentURL() + "'");
                }
                finally
                {
                    // Delete assignment created by flow
                    new ORM<Assignment>().Delete(assignment);
                }
            }, null, false);
        }

        /// <summary>
        /// Uses the display-report button; a report dialog for 'ColumnColorReport' must load in
        /// grid view with the four expected columns.
        /// </summary>
        [Test]
        public void AssignmentViaLinkWithDisplayReportAsEndFormSessionTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                Assignment assignment = null;

                try
                {
                    HomePage homePage = CompleteTheAssignment(driver, "bc0aa1ec-5f7a-4ee1-8e7c-6db2bbf95ac6", out assignment);

                    //Verify message dialog is displayed after clicking on 'Done' on running assignment path
                    RunReportDialog reportDialog = new RunReportDialog(homePage, "ColumnColorReport");
                    reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    Assert(reportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report viewer of ColumnColorReport.");
                    reportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(new[] { "LAST NAME", "AGE", "IS MARRIED", "HEIGHT" }, "Fail: Not getting expected columns on the report viewer of ColumnColorReport");
                }
                finally
                {
                    // Delete assignment created by flow
                    new ORM<Assignment>().Delete(assignment);
                }
            }, null, false);
        }

        /// <summary>
        /// Uses the open-portal-in-new-window button and checks the portal it opens: header and
        /// breadcrumb visible, left panel hidden, and a URL matching the inbox page with collapsed
        /// folder-tree chrome.
        /// </summary>
        [Test]
        public void AssignmentViaLinkWithOpenPortalInNewWindowAsEndFormSessionTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                Assignment assignment = null;
                try
                {
                    HomePage homePage = CompleteTheAssignment(driver, "82c64ce4-8485-4d2b-8856-996af3eb7e28", out assignment);
                    homePage.WaitForPortalSpinner();
                    homePage = new HomePage(driver);
                    Assert(homePage.TopBar.Header.IsDisplayed(), "Fail: After opening portal, expected top bar header to be visible but it's hidden.");
                    // Expected URL: the base URL, then /Primary/StudioH/, then
                    // FolderId=INBOX_FOLDER_ID, pageName=My%20Task%20List with the space
                    // percent-encoded, and Chrome=TopBarFolderTreeCollapsed.
                    string expectedUrl = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=INBOX_FOLDER_ID&pageName=My%20Task%20List&Chrome=TopBarFolderTreeCollapsed";
                    Assert(homePage.IsURLContains(expectedUrl), "Fail: After completing assignment given URL is not opened, expected URL as '" + expectedUrl + "' but getting as '" + homePage.GetCurrentURL() + "'");
                    Assert(homePage.TopBar.NavigationBar.IsDisplayed(), "Fail: After opening portal, expected top bar breadcrumb to be visible but it's hidden.");
                    // The collapsed-tree chrome named in the URL hides the left panel while the
                    // top bar stays visible.
                    Assert(!homePage.LeftPanel.IsDisplayed(), "Fail: After opening portal, expected left panel to be hidden but it's visible.");
                }
                finally
                {
                    // Delete assignment created by flow
                    new ORM<Assignment>().Delete(assignment);
                }
            }, null, false);
        }

        /// <summary>
        /// Uses the update-URL-parameter button; the URL must then carry a 'parameter' query value
        /// equal to 'End'.
        /// </summary>
        [Test]
        public void AssignmentViaLinkWithUpdateURLParameterAsEndFormSessionTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                Assignment assignment = null;

                try
                {
                    HomePage homePage = CompleteTheAssignment(driver, "5a0d13ae-0264-4c7c-8f7f-e59ecf4cdd99", out assignment);
                    homePage.WaitForPortalSpinner();
                    homePage = new HomePage(driver);
                    // Presence is checked first, so a missing parameter fails with its own message
                    // before its value is compared.
                    Assert(WebTestsHelper.UrlHasParameter(homePage.GetCurrentURL(), "parameter"),
                        "New given parameter as 'parameter' is not present in the URL after completing the assignment having 'Update URL Parameter' as end form session, getting URL as '" +
                        homePage.GetCurrentURL() + "'");
                    string parameter = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "parameter");
                    Assert(parameter == "End",
                        "Fail: New given parameter as 'parameter' does not has correct given value in the URL, expected value as 'End' but getting '" + parameter +
                        "'");
                }
                finally
                {
                    // Delete assignment created by flow
                    new ORM<Assignment>().Delete(assignment);
                }
            }, null, false);
        }

        /// <summary>
        /// Run flow to create an assignment and complete it via the assignment track link of the assignment.
        /// </summary>
        private static HomePage CompleteTheAssignment(RemoteWebDriver driver, string buttonComponentId, out Assignment assignment)
        {
            //Run flow to create a designer project of 'Assignment' and run a flow having assignment path.
            FlowEngine.Start("4a5d2636-ff01-11ea-9b16-0c9d9266b5e4", null);

            //Verify assignment via track link
            assignment = AssignmentService.Instance.GetMyAssignments(Helpers.LoginAndGetSessionUserContext())
                ?.FirstOrDefault(s => s.EntityName == "AssignmentWithEndFormSession");
            // The track link has the form
            // <base>/StudioH/?assignmentId=<id>&Chrome=Small&Location=Center; the lookup above by
            // entity name supplies the id.
            string trackLink = Helpers.GetBaseUrl() + "/StudioH/?assignmentId="
                                                    + assignment.AssignmentId + "&Chrome=Small&Location=Center";
            // Opens the link in the browser, which first shows a login page.
            RunAssingment assingment = new RunAssingment(driver, trackLink);
            // The login page must appear within the given wait of 5 before credentials are
            // entered.
            Assert(assingment.Login.IsPageDisplayed(5), "Fail : Login page is not displayed, when running assignment via a link.");
            // Logs in as the admin, the same user whose assignments the lookup above searched.
            assingment.Login.DoLogin("admin@testco.example", "<admin-password>");
            assingment.WaitUntilSpinnerGone();
            var homePage = new HomePage(driver);
            // The caller's component id picks which button ends the form session, and so which end
            // behavior the caller then checks.
            SilverButton doneButton = homePage.GetComponentByID<SilverButton>(buttonComponentId);
            Assert(doneButton.IsLoaded, "Fail: Expected button control is not loaded on the form.");
            // Returns right after the click; callers do their own waiting, and some build a dialog
            // model straight away.
            doneButton.Click();
            return homePage;
        }
    }
}
