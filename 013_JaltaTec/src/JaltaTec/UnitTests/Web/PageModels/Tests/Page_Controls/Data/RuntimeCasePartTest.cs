/*
 * Runs browser tests, through WebTestRunner and Selenium, against the portal part that shows a
 * case at runtime. Init runs once before the tests: it saves the current ShowRootCaseFolder
 * setting, forces it to true and looks up the folder ID that BasicTest opens. Teardown writes the
 * saved setting back. BasicTest and FlowTriggersAndUserActionsTest create case records through the
 * portal's dialogs, move to a runtime case page, assert on its states, and delete the rows they
 * made in finally blocks so reruns start from the same data. PropertyTest only reads parts already
 * placed on a fixed page.
 */
using System;
using System.Linq;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;

using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Action;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.ServiceLayer.Actions.Common;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Data
{
    using Assignment = TorveNor.ServiceLayer.Services.Assignments.Assignment;

    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    internal class RuntimeCasePartTest : BaseUnitTest
    {
        /// <summary>
        /// Holds the ShowRootCaseFolder value from before Init changes it, so Teardown can put it
        /// back; it is nullable so an unset value is also restored unchanged.
        /// </summary>
        bool? initialShowCaseFolderValue;
        /// <summary>
        /// Folder ID that Init resolves from the "Cases/Test Case Data Structures" path; BasicTest
        /// opens this folder's Folder View to create its record.
        /// </summary>
        private string testCaseDataStructureFolderId;

        /// <summary>
        /// Runs once before any test in the fixture, so the setting change and the folder ID apply
        /// to every test.
        /// </summary>
        [OneTimeSetUp]
        public override void Init()
        {
            base.Init();
            initialShowCaseFolderValue = ModuleSettingsAccessor<CaseManagementSettings>.GetSettings().ShowRootCaseFolder;
            var settingValue = ModuleSettingsAccessor<CaseManagementSettings>.GetSettings();
            settingValue.ShowRootCaseFolder = true;
            // SaveSettings takes no settings argument; it is called after the object returned by
            // GetSettings has been changed in place.
            ModuleSettingsAccessor<CaseManagementSettings>.SaveSettings();

            Folder caseManagementFolder = FolderService.Instance.GetFolderByPath(UserContextHolder.GetCurrent(), "Cases/Test Case Data Structures");
            testCaseDataStructureFolderId = caseManagementFolder.FolderID;

        }

        [Test]
        public void BasicTest()
        {
            // WebTestRunner supplies the Selenium driver; every UI step below runs inside this
            // callback.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, testCaseDataStructureFolderId, "Folder View");
                // Waits for the portal spinner to go, with a five-second limit, before looking up
                // components on the page.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                // Switches the report to Grid mode and asserts that the grid view loaded before
                // any action is taken on the page.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                    "Report View not loaded with Grid View");
                PortalActionsBar actions = new PortalActionsBar(homePage);
                actions.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "CREATE TEST CASE DATA STRUCTURE");
                // Wraps the dialog opened by the Create action, matching it by its title.
                PropertyGridDialog propertyGridDialog = new PropertyGridDialog(homePage, "Create Test Case Data Structure", true, true);
                propertyGridDialog.IsColumnPropertyEditorDialog = true;
                StringEditor nameEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                nameEditor.Text = "TestEntity";
                FrameworkUnitTestAssertion.Assert(nameEditor.Text == "TestEntity", "Fail : Name field does not contain 'TestEntity', Expected 'TestEntity' Actual " + nameEditor.Text + ".");
                DigitsEditor ageEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Age");
                ageEditor.Clear();
                ageEditor.Text = "21";
                FrameworkUnitTestAssertion.Assert(ageEditor.Text == "21", "Fail : Age field does not contain '21', Expected '21' Actual " + ageEditor.Text + ".");
                StringEditor firstNameStringEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("FirstName");
                firstNameStringEditor.Text = "Jordan";
                FrameworkUnitTestAssertion.Assert(firstNameStringEditor.Text == "Jordan", "Fail : FirstName field does not contain 'Jordan', Expected 'Jordan' Actual " + firstNameStringEditor.Text + ".");
                // Submitting creates the record; the values asserted above are the ones sent.
                propertyGridDialog.SubmitValueOnPropertyGrid();

                ActionsBar actionsBar = homePage.GetComponentByID<ActionsBar>("2ddfb904-c440-4b4c-a2bb-17a56fa15fc9");
                // Waiting for this actions bar to load shows that the portal has moved on to the
                // new record before its URL is read.
                actionsBar.ActionBar.IsActionBarLoadedWithWait(2);

                // The FolderId in the current URL identifies the record just created; it is used
                // both to open the runtime page and to delete the rows afterwards.
                string folderId = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "FolderId");
                // The finally block deletes the new record even when an assertion below fails.
                try
                {
                    //load run time case page
                    homePage = new HomePage(driver, folderId, "Runtime Case");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    RuntimeCasePart runtimeCasePart = homePage.GetComponentByID<RuntimeCasePart>("590dc575-0b32-4d29-be04-23627787e35b");
                    
                    FrameworkUnitTestAssertion.Assert(runtimeCasePart.IsCommentBoxDisplayed(), "Fail: Comment Box is not displayed on RunTime Case ");
                    
                    // The three state names are expected on the part for the created record; each
                    // is checked on its own so a failure points to one missing state.
                    FrameworkUnitTestAssertion.Assert(runtimeCasePart.HasRuntimeState("Started"), "Fail: Created RunTime State is not displayed");
                    FrameworkUnitTestAssertion.Assert(runtimeCasePart.HasRuntimeState("Completed"), "Fail: Created RunTime State is not displayed");
                    FrameworkUnitTestAssertion.Assert(runtimeCasePart.HasRuntimeState("In Testing"), "Fail: Created RunTime State is not displayed");
                }
                finally
                {
                    DynamicORM orm = new DynamicORM();
                    // Single quotes are doubled because the ID is spliced into SQL text; the ?.
                    // operator yields null instead of throwing when no FolderId was found.
                    string escapedFolderId = folderId?.Replace("'", "''");
                    // Two statements in one batch: rows in test_case_entity_folder whose entity_id
                    // is the folder ID go first, then the entity_folder row itself.
                    var query = @"Delete from test_case_entity_folder" +
                                " where entity_id" +
                                " = '" + escapedFolderId + "'; " +
                                "Delete from entity_folder" +
                                " where folder_id = '" + escapedFolderId + "';";

                    orm.RunQuery(query);
                }
            });
        }

        [Test]
        public void PropertyTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Opens a fixed folder on a page built for this test; the six parts looked up
                // below each carry a different property setup.
                HomePage homePage = new HomePage(driver, "308bf8ba-09a2-11e9-a38f-902b34bb47a3", "RuntimeCasePartTest");
                homePage.WaitForPortalSpinner();
                RuntimeCasePart runtimePart = homePage.GetComponentByID<RuntimeCasePart>("504c231d-3746-442b-9b8b-86607ffc1981");
                RuntimeCasePart runtimePartWithContainer = homePage.GetComponentByID<RuntimeCasePart>("851d04bc-8118-46c0-8652-dc76db8e3941");
                RuntimeCasePart runtimePartWithChild = homePage.GetComponentByID<RuntimeCasePart>("90c5b79b-0d1f-4baa-8ac3-67dca5788a9f");
                RuntimeCasePart runtimePartWithChromeless = homePage.GetComponentByID<RuntimeCasePart>("d6b92fb5-5687-4e95-87f4-662ac04dc7a5");
                RuntimeCasePart runtimePartInitiallyUnVisible = homePage.GetComponentByID<RuntimeCasePart>("395d18ce-e39e-4bc6-ba32-3a84fb4224be");
                RuntimeCasePart runtimePartWithHiddenTitleBar = homePage.GetComponentByID<RuntimeCasePart>("c8886f52-786c-4aa1-a400-388eec7bc703");

                // Each property is checked in pairs where possible: one part where it should hold
                // and another where it should not, so a part that ignores the property fails one
                // of the two.
                FrameworkUnitTestAssertion.Assert(runtimePart.IsLoaded, "InitiallyEnableAndVisibleRuntimeCase is not loaded on page");
                FrameworkUnitTestAssertion.Assert(runtimePart.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message on the Runtime Case does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is " + "'" + runtimePart.HelpMessage + "'");
                // The enable-false case is checked on the part fetched as runtimePartWithChild,
                // not on a separate part.
                FrameworkUnitTestAssertion.Assert(!runtimePartWithChild.IsEnable, "RuntimeCasePart is enable, even after setting 'Initially Enable' property as false");
                FrameworkUnitTestAssertion.Assert(runtimePart.IsEnable, "RuntimeCasePart is not enable, even after setting 'Initially Enable' property as true");
                FrameworkUnitTestAssertion.Assert(!runtimePartInitiallyUnVisible.IsVisible, "RuntimeCasePart is visible, even after setting 'Initially Visible' property as false");
                FrameworkUnitTestAssertion.Assert(runtimePart.IsVisible, "Fail: RuntimeCasePart is not visible, even after setting 'Initially Visible' property as true");
                FrameworkUnitTestAssertion.Assert(runtimePartWithContainer.Header.IsTitleBarSmall, "Fail: RuntimeCasePart does not obey 'Use Small TitleBar' property as true");
                // AssertTitleBarStyle checks the style in addition to the IsTitleBarSmall flag
                // asserted on the line above.
                runtimePartWithContainer.Header.AssertTitleBarStyle(TitleBarStyle.Small);
                FrameworkUnitTestAssertion.Assert(!runtimePartWithChild.Header.IsTitleBarSmall, "Fail: RuntimeCasePart does not obey 'Use Small TitleBar' property as false");
                runtimePartWithChild.Header.AssertTitleBarStyle(TitleBarStyle.Large);
                FrameworkUnitTestAssertion.Assert(!runtimePart.Header.IsTitleBarHidden, "Fail: TitleBar on RuntimeCasePart is not visible, even after passing No to its 'Hide TitleBar' property.");
                FrameworkUnitTestAssertion.Assert(runtimePartWithHiddenTitleBar.Header.IsTitleBarHidden, "Fail: TitleBar on RuntimeCasePart is visible, even after passing Yes to its 'Hide TitleBar' property.");
                // The four parts are expected to report the types BaseContent, Container, Child
                // and Chromeless, one each.
                FrameworkUnitTestAssertion.Assert(runtimePart.IsPartTypeMatching("BaseContent"), "Fail: Part type is not matched with Expected Part type for RuntimeCasePart");
                FrameworkUnitTestAssertion.Assert(runtimePartWithContainer.IsPartTypeMatching("Container"), "Fail: Part type is not matched with Expected Part type for RuntimeCasePart");
                FrameworkUnitTestAssertion.Assert(runtimePartWithChild.IsPartTypeMatching("Child"), "Fail: Part type is not matched with Expected Part type for RuntimeCasePart");
                FrameworkUnitTestAssertion.Assert(runtimePartWithChromeless.IsPartTypeMatching("Chromeless"), "Fail: Part type is not matched with Expected Part type for RuntimeCasePart");
            });
        }

        [Test]
        public void FlowTriggersAndUserActionsTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Looked up outside the try so the finally block can still use its FolderID for
                // cleanup.
                Folder passportAppTestFolder = FolderService.Instance.GetFolderByPath(UserContextHolder.GetCurrent(), "Cases/Passport Applications");
                string folderId = string.Empty;
                try
                {
                    HomePage homePage = new HomePage(driver, passportAppTestFolder.FolderID, "Folder View");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    PortalActionsBar actions = new PortalActionsBar(homePage);
                    actions.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "Create Passport Application");
                    PropertyGridDialog propertyGridDialog = new PropertyGridDialog(homePage, "Create Passport Application", true, true);
                    propertyGridDialog.IsColumnPropertyEditorDialog = true;
                    StringEditor nameEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                    StringEditor emailEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Email");
                    StringEditor nameOfApplicantEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("NameOfApplicant");
                    // Fill Property Grid Dialog
                   string emailAddress = "casey@mail.example";
                    nameEditor.Text = "001";
                    emailEditor.Text = emailAddress;
                    nameOfApplicantEditor.Text = "Casey";
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    // Called right after submit, before waiting for the spinner and reading the
                    // URL of the new record.
                    propertyGridDialog.IsDialogClosed();
                    homePage.WaitUntilSpinnerGone();
                    // Reads FolderId from driver.Url; the assignment lookups and the cleanup query
                    // both use this ID.
                    folderId = WebTestsHelper.GetUrlParameterValue(driver.Url, "FolderId");
                    // Navigate to Runtime Case page
                    homePage.TopBar.NavigationBar.ClickOnPage("RUNTIME CASE");
                    homePage.WaitForPortalSpinner();

                    RuntimeCasePart runtimeCasePart = homePage.GetComponentByID<RuntimeCasePart>("590dc575-0b32-4d29-be04-23627787e35b");
                    FrameworkUnitTestAssertion.Assert(runtimeCasePart.IsLoaded, "Fail: RuntimeCasePart is not loaded.");
                    // A new record is expected to open in the "Started" state.
                    FrameworkUnitTestAssertion.Assert(runtimeCasePart.IsItCurrentState("Started", 10), "Fail: 'Started' state is expected to be in Current state");
                    //change state from started to Verify and select event for 'user has clicked'
                    actions = new PortalActionsBar(homePage);
                    // The Secondary "All" action opens a context menu, from which "Change State"
                    // starts the drop-down selection dialog.
                    actions.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                    ContextMenu contextMenu = new ContextMenu(driver);
                    contextMenu.ClickOnAction("Change State");
                    MakeSelectionActionHandler makeSelectionActionHandler = new MakeSelectionActionHandler(homePage, MakeSelectionType.DropDown, "Change State");
                    makeSelectionActionHandler.Selector.SelectOption("Verify");
                    makeSelectionActionHandler.ClickOnOkButton();
                    makeSelectionActionHandler.IsDialogClosed();

                    // Moving to "Verify" opens a form; its email box is expected to hold the
                    // address entered when the record was created, which shows the value was
                    // carried into the flow.
                    FormDialog formDialog = new FormDialog(homePage);
                    SilverTextBox emailTextBox = formDialog.GetComponentByID<SilverTextBox>("6e85bedc-269c-4fc1-b084-724f0fba558c");
                    SilverButton okButton = formDialog.GetComponentByID<SilverButton>("a8979c17-a1b8-4dc3-842a-4f765500785a");
                    FrameworkUnitTestAssertion.Assert(emailTextBox.Text == emailAddress, "Fail: Value of email text box is not matching");
                    okButton.Click();
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    // The page is refreshed so the part shows the state set by the flow instead of
                    // the one loaded before the change.
                    homePage.TopBar.NavigationBar.RefreshPage();
                    runtimeCasePart.WaitUntilSpinnerGone();
                    //make assertion for assignment created
                    Assignment[] assignments = AssignmentService.Instance.GetAssignmentsForFolder(UserContextHolder.GetCurrent(), folderId);
                    // FirstOrDefault returns null when no assignment has this name, so the asserts
                    // below would then throw NullReferenceException instead of failing with their
                    // message.
                    Assignment assignment1 = assignments.FirstOrDefault(assignment => assignment.EntityName == "Assignment One");
                    Assignment assignment2 = assignments.FirstOrDefault(assignment => assignment.EntityName == "Assignment Two");
                    FrameworkUnitTestAssertion.Assert(assignment1.FolderState == "Approve",
                        "Fail: Assignment One is added in State 'Approve'. So, its FolderState expected to be 'Approve'.");
                    FrameworkUnitTestAssertion.Assert(assignment2.FolderState == "Approve",
                        "Fail: Assignment Two is added in State 'Approve'. So, its FolderState expected to be 'Approve'.");
                    // The part is fetched again after the refresh, because Selenium element
                    // references found before a page reload go stale.
                    runtimeCasePart = homePage.GetComponentByID<RuntimeCasePart>("590dc575-0b32-4d29-be04-23627787e35b");
                    FrameworkUnitTestAssertion.Assert(runtimeCasePart.IsItCurrentState("Approve", 10), "Fail: 'Approve' state is expected to be in Current state");
                    //next navigate to Approved step
                    actions = new PortalActionsBar(homePage);
                    // Clicking the approve button in this form is expected to move the case from
                    // "Approve" to "Done".
                    actions.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "Approve Or Reject");
                    formDialog = new FormDialog(homePage);
                    SilverButton approveStepButton = formDialog.GetComponentByID<SilverButton>("38d3262e-c579-4c04-98dc-8d7b062e4b2f");
                    approveStepButton.Click();
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    homePage.TopBar.NavigationBar.RefreshPage();
                    runtimeCasePart.WaitUntilSpinnerGone();

                    runtimeCasePart = homePage.GetComponentByID<RuntimeCasePart>("590dc575-0b32-4d29-be04-23627787e35b");
                    FrameworkUnitTestAssertion.Assert(runtimeCasePart.IsItCurrentState("Done", 10), "Fail: 'Done' state is expected to be in Current state");
                    // Once the case is done, its entity's custom default page must show up in the
                    // navigation bar.
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsPagePresent("PASSPORT CASE VIEW"),
                        "Fail: Custom Default page 'PASSPORT CASE VIEW' is given to 'Passport Application' case entity, but not shown on case runtime");
                    homePage.TopBar.NavigationBar.ClickOnPage("PASSPORT CASE VIEW");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    //Assert that custom default page for 'Passport Application' case is shown when case is completed
                    runtimeCasePart = homePage.GetComponentByID<RuntimeCasePart>("1c7c3c09-c95b-4a3b-9196-c4de1b1b46d4");
                    FrameworkUnitTestAssertion.Assert(runtimeCasePart.IsVisible, "Fail: RuntimeCasePart is not show on custom default page");
                }
                finally
                {
                    // Cleaning up the database, as specific test case entity is cretaed in this test and we need to delete the folder with entity name is Passport Application from DB
                    var assignments = AssignmentService.Instance.GetAssignmentsForFolder(UserContextHolder.GetCurrent(), folderId)
                        .Where(a => a.FolderName.Contains("PassPort"));
                    foreach (var assignment in assignments)
                    {
                        new ORM<Assignment>().Delete(assignment, true);
                    }
                    ORM<Folder> DBOrm = new ORM<Folder>();    
                    // Deletes Folder rows whose entity_folder_id equals the Passport Applications
                    // folder ID, which covers the record this test created under that folder.
                    DBOrm.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, passportAppTestFolder.FolderID));
                }
            });
        }

        #region Teardown
        /// <summary>
        /// Runs once after all tests and writes back the ShowRootCaseFolder value that Init saved,
        /// so the setting does not stay forced to true.
        /// </summary>
        [OneTimeTearDown]
        public void Teardown()
        {
            CaseManagementSettings settingValue = ModuleSettingsAccessor<CaseManagementSettings>.GetSettings();
            settingValue.ShowRootCaseFolder = initialShowCaseFolderValue;
            ModuleSettingsAccessor<CaseManagementSettings>.SaveSettings();
        }
        #endregion

    }
}
