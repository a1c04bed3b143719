/*
 * Runs NUnit browser tests through Selenium page models against a portal's user-defined entities,
 * folder entities and case entities. The tests cover form and group actions, validation rules and
 * flows, save and delete event flows, record fetches on flow forms, timelines and case pages.
 * One-time setup captures the root case-folder setting, forces it on and resolves the id of the
 * 'Test Case Entity Folders' folder, and one-time teardown writes the captured setting back.
 * Case-entity tests open that folder and add records through AddTestCaseEntityRecord, which
 * returns the new folder id from the page URL. Most of them remove those records in finally blocks
 * through DeleteCreatedCaseEntity, either by SQL or through the UI, and the input helpers re-query
 * elements and read values back with jQuery scripts, retrying until the DOM shows the typed text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using System.Drawing;
using JaltaTec.UnitTests.Web.PageModels;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer;
using OpenQA.Selenium.Support.UI;
using OpenQA.Selenium.Support.Extensions;
using JaltaTec.UnitTests.Web.PageModels.Action;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using System.Threading;
using JaltaTec.UnitTests.Web.PageModels.PageControls.FolderTimeLineSilverPart;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Sliders;
using Decisions.UnitTests.Web.PageModels;
using OpenQA.Selenium.Remote;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow;

namespace JaltaTec.UnitTests.Web.Datatypes_Test
{
    /// <summary>
    /// Tests share no in-memory state beyond the two fields below, which the one-time setup fills
    /// before any test runs. They do share persisted portal data, so records created by one test
    /// and not yet deleted are visible to the others, for example as extra rows in the test case
    /// folder's report.
    /// </summary>
    [TestFixture]
    public class UserDefinedEntityActionTest : BaseUnitTest
    {
        /// <summary>
        /// Holds the ShowRootCaseFolder value read in Init before the setting is forced to true.
        /// Teardown writes this value back once every test in the fixture has run.
        /// </summary>
        private bool? initialShowCaseFolderValue;

        /// <summary>
        /// Id of the folder named 'Test Case Entity Folders' under the CASES_FOLDER parent,
        /// resolved once in Init. Every case-entity test opens its 'Folder View' page with this id,
        /// AddTestCaseEntityRecord returns to it after creating a record, and
        /// AddCreateActionForCaseEntity deletes Folder rows by it in its cleanup.
        /// </summary>
        private string testCaseEntityFolderId;

        /// <summary>
        /// Runs once before any test in the fixture. The order matters: the current
        /// ShowRootCaseFolder value is captured before it is overwritten, otherwise Teardown would
        /// only have the forced true value to restore. The folder lookup at the end runs after the
        /// setting has been saved.
        /// </summary>
        [OneTimeSetUp]
        public override void Init()
        {
            base.Init();

            // Getting initial folder value
            initialShowCaseFolderValue = ModuleSettingsAccessor<CaseManagementSettings>.GetSettings().ShowRootCaseFolder;

            // Changing folder view property to Assert with new independent test case
            CaseManagementSettings caseManagementSettint = ModuleSettingsAccessor<CaseManagementSettings>.GetSettings();
            // The setting is changed on the object returned by GetSettings and then saved through
            // the same accessor, so every test in the fixture runs with the root case folder
            // shown.
            caseManagementSettint.ShowRootCaseFolder = true;
            ModuleSettingsAccessor<CaseManagementSettings>.SaveSettings();

            // The folder is looked up by parent id and display name in the current user context,
            // and FolderID is read straight off the result. Renaming the folder or moving it out
            // from under CASES_FOLDER changes what this lookup finds, and every case-entity test
            // depends on the result.
            testCaseEntityFolderId = FolderService.Instance.GetFolderByParentIDAndName(UserContextHolder.GetCurrent(), "CASES_FOLDER", "Test Case Entity Folders").FolderID;
        }

        #region Test

        /// <summary>
        /// Test cases fot form action of user defined entity.
        /// </summary>
        [Test]
        public void CreateAction()
        {
            // Opens a folder page by id, puts its report viewer part in grid mode, and starts the
            // 'Run Report' row action on the FolderEntityDataSourceReport row. Inside the
            // run-report dialog, the 'EntityRecordFlow' action on the 'First Record' row opens a
            // form whose labels must show that record's name and age. Each stage waits for the
            // portal spinner before the next lookup.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, "ab87b38e-96c6-11e6-9bd2-902b34b80ee3");
                homePage.WaitForPortalSpinner();

                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                // The row actions below are issued through GridView, so the part is switched to
                // grid mode before the spinner wait and the action call.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Wait for report to load & execute report action
                homePage.WaitForPortalSpinner();
                // The first argument is the text that identifies the row and the second is the
                // action name shown for that row. Here the call runs the report named in the row
                // rather than the folder's own report.
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("FolderEntityDataSourceReport", "Run Report");

                // The dialog is located by the report name it shows, which must match the row text
                // used above. Its own report viewer part is also switched to grid mode, because
                // the next row action runs inside it.
                RunReportDialog runReportDialog = new RunReportDialog(homePage, "FolderEntityDataSourceReport");
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // Verify the the report was loaded.
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(),
                     "'FolderEntityDataSourceReport' report not loaded");

                // Both the part and its grid view are asserted loaded before the row action. A
                // dialog that opened in another mode therefore fails here with a clear message
                // instead of at the row lookup.
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(),
                    "Report not loaded with Grid View");

                // The spinner must be gone before the row action is issued, because the dialog's
                // rows are only available after its report finishes loading.
                runReportDialog.WaitUntilSpinnerGone();
                // Execute action on the row
                runReportDialog.ReportViewerPart.GridView.ExecuteActionForRow("First Record", "EntityRecordFlow");

                // On action form dialog
                homePage.WaitForPortalSpinner();
                // The form opened by the flow is found through the home page. Its labels and
                // button are then looked up by fixed component ids from the form design, so any
                // change to that design means updating these ids.
                FormDialog formDialog = new FormDialog(homePage);

                SilverLabel nameLabel = formDialog.GetComponentByID<SilverLabel>("c8e73193-88e3-490e-adef-818c4ddfb8f7");
                SilverLabel age = formDialog.GetComponentByID <SilverLabel>("a7da74b1-88b9-4d3d-8881-1a4a80119bb5");
                SilverButton doneButton = formDialog.GetComponentByID<SilverButton>("6ecb34a9-4382-416f-a9ec-2bcda9c539aa");

                // Each component is asserted loaded before its text is read, so a component that
                // is not on the form is reported by name rather than as a failed text match.
                FrameworkUnitTestAssertion.Assert(nameLabel.IsLoaded, "Fail: Label displaying name is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(age.IsLoaded, "Fail: Label displaying age is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(doneButton.IsLoaded, "Fail: Done button is not loaded on form.");

                // The expected text is the name stored on the 'First Record' row, compared against
                // the label's displayed text.
                nameLabel.AssertUntilTextMatch("Ricky",
                    "Fail: Name value does not matched.");

                // The age is compared as the text '20', because the label exposes its displayed
                // text rather than a number.
                age.AssertUntilTextMatch("20",
                    "Fail: Name value does not matched.");
            });
        }

        /// <summary>
        /// Checks a group action on two selected rows. The report is run from the folder's list
        /// grid, multi-select is turned on, two rows are selected, and the 'All Records 2/2' group
        /// action opens a form that must show both records' names and ages. Unlike CreateAction, it
        /// runs through LoginUserAndRunTest with ignoreLogOut set.
        /// </summary>
        [Test]
        public void CreateGroupAction()
        {
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                // This 60-second wait is used only for the jQuery-style lookup of the visible form
                // surface near the end; the other steps use the page models' own waits.
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                HomePage homePage = new HomePage(driver, "ab87b38e-96c6-11e6-9bd2-902b34b80ee3");

                // Wait for 'folderEntityDataReport' to load 
                homePage.WaitForPortalSpinner();
                // The report row is looked up in the home page's list grid rather than in a report
                // viewer part, so this test depends on the folder opening on its list page.
                FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsRowPresent("FolderEntityDataSourceReport", 10),
                    "Fail: 'FolderEntityDataSourceReport' report is not present the folder.");

                // Click on the 'Run report' action for the user defined entity 'Folder Entity Report Data'
                homePage.ListPageGridView.ExecuteActionForRow("FolderEntityDataSourceReport", "Run Report");
                   
                // Find the run report dialog with the expected report name
                homePage.WaitUntilSpinnerGone();
                // Located by the same report name that was used in the row action above.
                RunReportDialog runReportDialog = new RunReportDialog(homePage, "FolderEntityDataSourceReport");
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // Verify the the report was loaded.
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(),
                     "'FolderEntityDataSourceReport' report not loaded");

                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(),
                    "Report not loaded with Grid View");

                // The filter chain on the dialog's report header must leave multi-select on, which
                // the next assertion confirms through IsMultiSelectModeEnabled before any row
                // selection icon is clicked.
                homePage.WaitUntilSpinnerGone();
                // Get report header.
                runReportDialog.ReportViewerPart.ReportHeader.ClickOnGridFilter().ToggleMultiSelect().Apply();

                // Assert MultiSelect button is enabled.
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.ReportHeader.IsMultiSelectModeEnabled,
                    "Fail: RVSP: MultiSelectMode is not enabled, even after enabling it.");

                // Click on multi select action icon for first and second row.
                runReportDialog.ReportViewerPart.GridView.ClickOnMultiSelectIconFromRowText("First Record");                
                // These two selected rows must be the ones whose values the four labels on the
                // group-action form are checked against below.
                runReportDialog.ReportViewerPart.GridView.ClickOnMultiSelectIconFromRowText("Second Record");

                // Get group action.
                GroupActions groupActions = new GroupActions(driver);
                // The group action menu is expected once rows are selected and is given 20 to
                // become visible. The action is matched by its full label, including the '2/2'
                // suffix, so the label must match exactly what the menu shows for the two selected
                // rows.
                FrameworkUnitTestAssertion.Assert(groupActions.IsVisibleWithWait(20),
                    "Fail: Group action menu is not displayed after selecting multiple rows.");

                // Verify define group action displayed.
                FrameworkUnitTestAssertion.Assert(groupActions.HasActionPresent("All Records 2/2", 5),
                    "Fail: 'All Records 2/2' action is not present on action menu, after selecting all rows.");

                // Click on the group action.
                groupActions.ClickOnAction("All Records 2/2");

                // The form is rendered after the action's flow runs, so the spinner is waited on
                // before the form dialog is located.
                homePage.WaitForPortalSpinner();

                // Work on Form Page.
                FormDialog formDialog = new FormDialog(homePage);

                // The four labels and the button are looked up by fixed component ids from this
                // group-action form, separate from the ids used by the single-row form in
                // CreateAction.
                SilverLabel firsRecordName = formDialog.GetComponentByID<SilverLabel>("466b3c45-08c1-41b6-bc58-f0feb4d8c81b");
                SilverLabel firstRecordAge = formDialog.GetComponentByID<SilverLabel>("2f25b6ba-e5dd-4719-8047-635d7558ee8b");
                SilverLabel secondRecordName = formDialog.GetComponentByID<SilverLabel>("5c235451-ecff-49a2-b2ff-07afe3534ec8");
                SilverLabel secondRecordAge = formDialog.GetComponentByID<SilverLabel>("52d682bb-efd4-4dce-ba65-aaa9f06e2c7f");
                SilverButton doneButton = formDialog.GetComponentByID<SilverButton>("724ce2df-bd3f-47a9-add5-e86d1e59b9f0");

                FrameworkUnitTestAssertion.Assert(firsRecordName.IsLoaded, "Fail: Label displaying first record name is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(firstRecordAge.IsLoaded, "Fail: Label displaying first record age is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(secondRecordName.IsLoaded, "Fail: Label displaying second record name is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(secondRecordAge.IsLoaded, "Fail: Label displaying second record age is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(doneButton.IsLoaded, "Fail: Done button is not loaded on form.");

                // The first pair of labels must show the first record's stored name and age, and
                // the second pair the second record's. All four checks are text comparisons.
                firsRecordName.AssertUntilTextMatch("Ricky",
                    "Fail: First record Name value does not matched.");
                firstRecordAge.AssertUntilTextMatch("20",
                    "Fail: First record age value does not matched.");
                secondRecordName.AssertUntilTextMatch("Jordan",
                    "Fail: Second record Name value does not matched.");
                secondRecordAge.AssertUntilTextMatch("25",
                    "Fail: Second record age value does not matched.");              

                // The selector relies on jQuery pseudo-classes such as :visible, which plain CSS
                // does not have. This lookup confirms that a form surface is visible before the
                // done button is clicked.
                IWebElement dialogId = waitableDriver.GetElementByCssSelector(".form-surface-view:visible");
                FrameworkUnitTestAssertion.AssertNotNull(dialogId,"Fail : Form not found");

                // Click on done button.
                doneButton.Click();
                
            },
            ignoreLogOut: true);
        }

        [Test]
        public void ValidationRule()
        {
            // Opens the 'App Store' view of the MY__DESIGNS__FOLDER__ID folder, starts the
            // TestFolderEntity create dialog from the folder tree's Add menu, and hands off to
            // AssertValidationRuleAndFlow. For the Age property, '20' must clear the '[Validation
            // Rule] Age Validation' message and '15' must bring it back, so the rule's boundary
            // lies between those two numbers.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "App Store");
                homePage.WaitForPortalSpinner();
                // Each lookup made through this wait inside AssertValidationRuleAndFlow is bounded
                // by five seconds.
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(5));
                ClickOnFolderEntityAction(homePage, "TestFolderEntity");
                AssertValidationRuleAndFlow(waitableDriver, driver, "[Validation Rule] Age Validation", "Age", "20", "15");
            });
        }

        /// <summary>
        /// Validation flow
        /// </summary>
        [Test]
        public void ValidationFlow()
        {
            // Same sequence as ValidationRule, but for the EmployeeName property and the
            // validation flow message "Name does not contains 'R' character". The valid value
            // contains an R and clears the message; the invalid value has none and makes the
            // message reappear.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "App Store");
                // This overload bounds the spinner wait at five seconds, unlike the parameterless
                // calls elsewhere.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(5));
                ClickOnFolderEntityAction(homePage, "TestFolderEntity");
                AssertValidationRuleAndFlow(waitableDriver, driver, "Name does not contains 'R' character", "EmployeeName", "Ricky", "Atish");
            });
        }

        [Test]
        public void AddAccessPattern()
        {
            // Runs a flow page by id, types a department name into its form, fetches records, and
            // checks that the dynamic data grid shows exactly two rows, each with an EntityName
            // cell. The expected count of two depends on the records stored for that department in
            // the test data.
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                RunFlowPage runFlowPage = new RunFlowPage(driver, "0d2cb4a9-99f5-11e6-9bd4-902b34b80ee3");
                runFlowPage.WaitForPortalSpinner();

                // Find the form in run flow portal page.
                IWebElement runFlowPageId = waitableDriver.GetElementByCssSelector("div.form-surface-view:visible");
                FrameworkUnitTestAssertion.AssertNotNull(runFlowPageId, "Fail : Form not found");

                // Enter dept name on the textbox.
                // Find the dept name property.
                IWebElement departmentNameInput = waitableDriver.GetElementByCssSelector("#8d964649-46f1-4112-9a0a-e67da5fc1862 input[type=text]");
                FrameworkUnitTestAssertion.AssertNotNull(departmentNameInput,
                    "Fail : Input element for department name not found on the form.");
                // The value is typed into the text input inside the component with that id. The
                // fetch button below is matched by its class only, so any other element with that
                // class on the page could be found instead.
                departmentNameInput.SendKeys("Account");

                // Find and click fetch record button.
                IWebElement fetchRecordButton = waitableDriver.GetElementByCssSelector("button.buttonControl");
                FrameworkUnitTestAssertion.AssertNotNull(fetchRecordButton,
                    "Fail : Fetch records button not found on form.");
                fetchRecordButton.Click();

                // The form is looked up again after the click, so the grid check runs against the
                // form as it is after the fetch.
                runFlowPageId = waitableDriver.GetElementByCssSelector("div.form-surface-view:visible");
                FrameworkUnitTestAssertion.AssertNotNull(runFlowPageId, "Fail : Form not found");

                // Check the dynamic data grid loaded on the form.
                IWebElement dynamicDataGrid = waitableDriver.GetElementByCssSelector("#ceeb2b84-3aab-405d-a44f-f02fc6d4fccc .ui-jqgrid-btable");
                FrameworkUnitTestAssertion.AssertNotNull(dynamicDataGrid,
                    "Fail : Dynamic data grid not found on form.");

                // Assert about the records length.
                int rowsLength = Convert.ToInt32(driver.ExecuteScript("return $('#ceeb2b84-3aab-405d-a44f-f02fc6d4fccc .ui-jqgrid-btable .jqgrow').length"));
                // The jQuery script counts the grid's data rows, which jqGrid marks with the
                // jqgrow class. ExecuteScript returns the count as a boxed number and
                // Convert.ToInt32 turns it into an int. With two fetched records rowsLength is 2
                // and the check passes; with three it fails and the message shows '3'.
                FrameworkUnitTestAssertion.Assert(rowsLength.Equals(2),
                    $"Fail : Records length does not matched. Expected is '2' and actual is '{rowsLength}'.");

                // Find the rows on the dynamic data grid table.
                IWebElement firstRow = waitableDriver.GetElementByCssSelector("#ceeb2b84-3aab-405d-a44f-f02fc6d4fccc .ui-jqgrid-btable tr:eq(1) [aria-describedby*=_EntityName]");
                // jQuery's :eq is zero-based and jqGrid's body table starts with a sizing row, so
                // eq(1) and eq(2) are the first and second data rows. The
                // [aria-describedby*=_EntityName] part picks the EntityName column cell in each.
                FrameworkUnitTestAssertion.AssertNotNull(firstRow,
                    "Fail : First record not found on dynamic data grid.");

                IWebElement secondRow = waitableDriver.GetElementByCssSelector("#ceeb2b84-3aab-405d-a44f-f02fc6d4fccc .ui-jqgrid-btable tr:eq(2) [aria-describedby*=_EntityName]");
                FrameworkUnitTestAssertion.AssertNotNull(secondRow,
                    "Fail : Second record not found on dynamic data grid.");
            },
            ignoreLogOut: true);
        }

        /// <summary>
        /// Creates a TestFolderEntity record and checks that saving it raises both the before-save
        /// and after-save flow notifications. It then deletes the record from the report's context
        /// menu and checks both delete flow notifications. The record name is kept in entityText so
        /// that the same text finds the row after saving and drives the delete.
        /// </summary>
        [Test]
        public void AfterBeforeSaveDelteFlow()
        {
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                HomePage homePage = new HomePage(driver, "ab87b38e-96c6-11e6-9bd2-902b34b80ee3");
                homePage.WaitForPortalSpinner();

                // Get report viewer part present on folder page.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // The report must be loaded in grid mode before the entity is added, because the
                // saved record is later looked for in this same grid.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                    "Fail : 'Report not loaded with grid view'.");

                // Opens the TestFolderEntity create dialog through the folder tree: a right-click
                // on the selected node, then Add, then 'Entity [User Defined]', then the given
                // entity name.
                ClickOnFolderEntityAction(homePage, "TestFolderEntity");

                // Check value entered for the properties.
                string entityText = "AfterBeforeSaveRecord";
                // Each call types a value and retries until the input reads back exactly that
                // value, so all four properties hold their values before SAVE is clicked.
                CheckValueEnteredOrNot(waitableDriver, driver, entityText, "EntityName");
                CheckValueEnteredOrNot(waitableDriver, driver, "25", "Age");
                CheckValueEnteredOrNot(waitableDriver, driver, "Finance", "Department");
                CheckValueEnteredOrNot(waitableDriver, driver, "Ravi", "EmployeeName");

                // The button is found by its SAVE label. jQuery's :contains matches
                // case-sensitively, so the label must be upper case.
                IWebElement saveButton = waitableDriver.GetElementByCssSelector(".dp-button:contains(SAVE)");
                FrameworkUnitTestAssertion.AssertNotNull(saveButton, "Fail : Ok button not found on 'TestFolderEntity' dialog.");
                saveButton.Click();

                // Check after save flow executed or not.
                IWebElement afterSaveFlowNotifaction = waitableDriver.GetElementByCssSelector("li.NotificationPOPUP:contains('After Save Flow'):visible");
                // Each flow notification is a separate lookup, so the test proves that both popups
                // are visible but not the order in which the two flows ran.
                FrameworkUnitTestAssertion.AssertNotNull(afterSaveFlowNotifaction,
                    "Fail : After save flow pop-up not found.");

                // Check before save flow executed or not.
                IWebElement beforeSaveFlowNotifaction = waitableDriver.GetElementByCssSelector("li.NotificationPOPUP:contains('Before Save Flow'):visible");
                FrameworkUnitTestAssertion.AssertNotNull(beforeSaveFlowNotifaction,
                    "Fail : Before save flow pop-up not found.");                

                // After the save, the report part is looked up again and set back to grid mode
                // rather than reusing the earlier reference. The row check then runs against the
                // list as it is after the save.
                homePage.WaitUntilSpinnerGone();

                // Come back to the folder after save action performed on the folder entity.
                reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPart.WaitUntilSpinnerGone();

                // The row is found by its displayed name, so the same entityText is also used
                // below to right-click it for the delete.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(entityText,10),
                    $"Fail: Created '{entityText}' record not visible on the list page.");

                // Right click on the saved entity name.
                reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(entityText);

                // Click on the delete action.
                ContextMenu contextMenu = new ContextMenu(driver);

                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5),
                    "Fail: Action menu is not displayed after right clicking on the created entity.");

                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Delete", 5),
                    "Fail : 'Delete' action is not present on the action menu");

                contextMenu.ClickOnAction("Delete");

                // Handling confirmation box dialog.
                ConfirmBoxDialog confirmBoxDialog = new ConfirmBoxDialog(homePage);
                // The delete only proceeds once the confirmation is accepted, and the delete flow
                // notifications are expected only after ClickYes.
                FrameworkUnitTestAssertion.Assert(confirmBoxDialog.IsDialogDisplayed(),
                    "Fail : Confirmation dialog is not displayed after clicking on the Delete button");
                confirmBoxDialog.ClickYes();

                // Check after delete flow executed or not.
                IWebElement afterDeleteFlowNotifaction = waitableDriver.GetElementByCssSelector("li.NotificationPOPUP:contains('After Delete Flow')");
                // Unlike the save checks, these two selectors have no :visible, so a matching
                // notification element that is present but hidden also satisfies them.
                FrameworkUnitTestAssertion.AssertNotNull(afterDeleteFlowNotifaction,
                    "Fail : After delete flow pop-up not found.");

                // Check before delete flow executed or not.
                IWebElement beforeDeleteFlowNotifaction = waitableDriver.GetElementByCssSelector("li.NotificationPOPUP:contains('Before Delete Flow')");
                FrameworkUnitTestAssertion.AssertNotNull(beforeDeleteFlowNotifaction,
                    "Fail : Before delete flow pop-up not found.");
            });
        }

        /// <summary>
        /// Folder Entity Advanced Validation Rule.
        /// </summary>
        [Test]
        public void FolderEntityAdvancedValidationRule()
        {
            // Types an entity name containing '@' into the TestFolderEntity create dialog and
            // checks that the advanced validation message about the '@' symbol appears in the
            // global validation area. It then replaces the value with one without '@' and waits
            // until that message is gone.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "App Store");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                ClickOnFolderEntityAction(homePage, "TestFolderEntity");

                // [data-path*=EntityName] is a substring match on the property's data path. The
                // property container is checked first, so a property that is not on the dialog
                // fails with its own message before the input lookup.
                IWebElement entityNameProperty = waitableDriver.GetElementByCssSelector($"[data-path*=EntityName]");
                FrameworkUnitTestAssertion.AssertNotNull(entityNameProperty, $"Fail : 'Entity Name' property on 'TestFolderEntity' dialog does not found.");

                IWebElement inputElementOfEntityName = waitableDriver.GetElementByCssSelector($"[data-path*=EntityName] input[type=text]");
                FrameworkUnitTestAssertion.AssertNotNull(inputElementOfEntityName, $"Fail : Input element for 'Entity Name' property does not found.");
                inputElementOfEntityName.SendKeys("ABC@Entity");

                IWebElement validationError = waitableDriver.GetElementByCssSelector($".dpc-property-grid__global-validation .dpc-validation-error__reason:contains('Entity name should not contain @ symbol')");

                FrameworkUnitTestAssertion.AssertNotNull(validationError, $"Fail : 'Entity name should not contain @ symbol' validation not found on global validation.");

                // Get the input element again for removing the validation error.
                inputElementOfEntityName = waitableDriver.GetElementByCssSelector($"[data-path*=EntityName] input[type=text]");
                // Looked up again rather than reusing the earlier reference, so the clear and the
                // retype act on the input as it is after the validation message rendered.
                FrameworkUnitTestAssertion.AssertNotNull(inputElementOfEntityName, $"Fail : Input element for 'Entity Name' property does not found.");
                inputElementOfEntityName.Clear();
                inputElementOfEntityName.SendKeys("ABCEntity");

                // Assert is validation disappear or not.
                string validationTextNotFound = waitableDriver.UntilWithoutTimeout(d =>
                {
                    // The condition returns null while the message is still present and a non-null
                    // marker once it is gone. The assertion after the wait requires that marker,
                    // so the test fails if the message never disappears.
                    IJavaScriptExecutor jsExecutor = d as IJavaScriptExecutor;
                    // If the driver cannot run scripts, the condition only ever returns null,
                    // which the final assertion reports as the validation still being shown.
                    if (jsExecutor != null)
                    {
                        // The script searches only inside the jQuery UI dialog that contains a
                        // span with the text TestFolderEntity, which it finds through
                        // closest('.ui-dialog'), and counts the matching validation reasons. A
                        // count of 0 means the message has disappeared.
                        object validationLength = jsExecutor.ExecuteScript($"return $('span:contains(TestFolderEntity)').closest('.ui-dialog').find('.dpc-property-grid__global-validation .dpc-validation-error__reason:contains(\"Entity name should not contain @ symbol\")').length");

                        if (Convert.ToInt32(validationLength) != 0)
                        {
                            return null;
                        }
                        else
                            return "validation disappear";
                    }
                    return null;
                });
                FrameworkUnitTestAssertion.AssertNotNull(validationTextNotFound, $"Fail : Validation still found on global validation after passing correct value to 'Entity Name' property input.");
            });
        }

        /// <summary>
        /// Flow to execute:
        /// 1) Create a new entity with a service method view using the context menu.
        /// 2) Edit the entity object and set add some text (change folder entity propertites), the save.
        /// 3) Delete the entity object using the context menu.
        /// </summary>
        [Test]
        public void CreateServiceMethod()
        {
            // Runs three stages on one record from the 'My Apps' list view. It adds a
            // FolderEntityWithService entity through a form, opens 'Edit Object' to check its
            // three stored values in the property grid before saving, and then removes it with
            // 'Delete Entity' and confirms. Each stage finds the record by the name typed into the
            // form, 'ServiceMethodRecord'.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                homePage.WaitForPortalSpinner();
                // The folder tree must finish loading before the selected-node check and the
                // right-click, both of which act on the tree's current selection.
                homePage.LeftPanel.FolderTree.WaitForTreeLoading();

                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsFolderSelected("My Apps"),
                    "Fail: 'PMy Apps' is not selected in the folder tree after navigating on it.");

                // The menu comes from right-clicking whichever node is selected, which the
                // previous assertion requires to be 'My Apps'.
                ContextMenu contextMenu = homePage.LeftPanel.FolderTree.ContextClickOnSelectedNode();
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5),
                        "Fail: Action menu is not displayed after right clicking on the selected folder");

                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Add"),
                        "Fail: 'Add' is not displayed on the menu");

                // Walks the nested menu: it hovers Add, hovers 'Entity [User Defined]', then
                // clicks the FolderEntityWithService entry, which opens the creation form.
                contextMenu.HoverOnAction("Add").HoverOnSubAction("Entity [User Defined]").ClickOnSubCategoryAction("FolderEntityWithService");

                FormDialog formDialog = new FormDialog(homePage);
                FrameworkUnitTestAssertion.Assert(formDialog.IsDialogDisplayed(),
                        "Fail: Form dialog is not displayed");

                // Enter the value in the entity name textbox.
                SilverTextBox entityNameTextbox = formDialog.GetComponentByID<SilverTextBox>("618fbf85-033d-43fa-9025-5099e06406b0");
                FrameworkUnitTestAssertion.Assert(entityNameTextbox.IsLoaded,
                        "Fail: Entity Name TextBox is not loaded on the form.");
                // Setting Text on the page-model textbox enters the value. This name is later used
                // to find the row, to check the edit dialog and to drive the delete.
                entityNameTextbox.Text = "ServiceMethodRecord";

                // Enter the value on the first name textbox.
                SilverTextBox firstNameTextbox = formDialog.GetComponentByID<SilverTextBox>("53f50e78-4b1f-463d-bdba-2cf98a8a4780");
                FrameworkUnitTestAssertion.Assert(firstNameTextbox.IsLoaded,
                        "Fail: First Name TextBox is not loaded on the form.");
                firstNameTextbox.Text = "Alen";

                // Enter the value on the last name textbox.
                SilverTextBox lastNameTextbox = formDialog.GetComponentByID<SilverTextBox>("d9ca0d93-7686-4fb3-95df-b9a17e43c729");
                FrameworkUnitTestAssertion.Assert(lastNameTextbox.IsLoaded,
                        "Fail: Entity Name TextBox is not loaded on the form.");
                lastNameTextbox.Text = "Solly";

                // Click ok button.
                SilverButton silverButton = formDialog.GetComponentByID<SilverButton>("2960856f-e41d-465b-9e8f-22bfbe3073a0");
                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded,
                        "Fail: SilverButton is not loaded on the form.");
                // The form must close after this click; the next steps assume the record has been
                // saved and appears in the list.
                silverButton.Click();

                FrameworkUnitTestAssertion.Assert(formDialog.IsDialogClosed(),
                        "Fail: Form dialog not closed after clicking on the silver button.");

                // Edit Object and execute flow.
                FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsRowPresent("ServiceMethodRecord", 60),
                        "Fail: Unable to find 'ServiceMethodRecord' flow on the list page.");
                // The record is given up to 60 by IsRowPresent, then the spinner is waited out
                // before the right-click on its row.
                homePage.ListPageGridView.WaitUntilSpinnerGone();
                homePage.ListPageGridView.ContextClickOnEntity("ServiceMethodRecord");

                // The ContextMenu object obtained from the folder tree is reused for the row's
                // menu. Its visibility is checked again after this right-click, before an action
                // is clicked.
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5),
                        "Fail: Action menu is not displayed after right clicking on the 'ServiceMethodRecord' row.");

                contextMenu.ClickOnAction("Edit Object");

                // The edit dialog is found by its title, and IsColumnPropertyEditorDialog is set
                // before the dialog is queried, as with the other property-grid dialogs in this
                // file.
                PropertyGridDialog propertyGridDialog = new PropertyGridDialog(homePage, "Edit Test Folder Entity With Service", true, true);
                propertyGridDialog.IsColumnPropertyEditorDialog = true;

                FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogDisplayed(),
                    "Fail: 'Edit Test Folder Entity With Service' dialog is not displayed");

                // Matching values.
                StringEditor editorName = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                // Each editor is found by its data label and compared with MatchTextWithWait,
                // which is given 10. The failure message reads the editor's current Text to show
                // the actual value.
                FrameworkUnitTestAssertion.Assert(editorName.MatchTextWithWait("ServiceMethodRecord", 10),
                    $"Fail: 'Name' field does not have expected value. Expected: 'ServiceMethodRecord' and Actual: '{editorName.Text}'.");

                StringEditor editorFirstName = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("FirstName");
                FrameworkUnitTestAssertion.Assert(editorFirstName.MatchTextWithWait("Alen", 10),
                    $"Fail: 'FirstName' field does not have expected value. Expected: 'Alen' and Actual: '{editorFirstName.Text}'.");

                StringEditor editorLastName = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("LastName");
                FrameworkUnitTestAssertion.Assert(editorLastName.MatchTextWithWait("Solly", 10),
                    $"Fail: 'LirstName' field does not have expected value. Expected: 'Solly' and Actual: '{editorLastName.Text}'.");

                // Submitting saves the edited object, and the dialog is required to close before
                // the record is deleted.
                propertyGridDialog.SubmitValueOnPropertyGrid();

                FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogClosed(),
                    "Fail: 'Edit Test Folder Entity With Service' dialog does not get closed after clicking on the Save button.");

                // Delete Object using context menu.
                homePage.ListPageGridView.WaitUntilSpinnerGone();
                homePage.ListPageGridView.ContextClickOnEntity("ServiceMethodRecord");

                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5),
                        "Fail: Action menu is not displayed after right clicking on the 'ServiceMethodRecord' row.");

                contextMenu.ClickOnAction("Delete Entity");

                // The confirmation dialog is located by its 'Delete Entity' title. After Yes, its
                // spinner must clear and the dialog must close for the delete to count as done.
                ConfirmBoxDialog confirmBox = new ConfirmBoxDialog(homePage, "Delete Entity");
                FrameworkUnitTestAssertion.Assert(confirmBox.IsDialogDisplayed(),
                        "Fail:  'Delete Entity' confirmation dialog is not displayed after clicking on the 'Delete Entity' action.");

                confirmBox.ClickYes();
                confirmBox.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(confirmBox.IsDialogClosed(),
                        "Fail: 'Delete Entity' confirmation dialog does not get closed after clicking on the Yes button.");
            });
        }

        #endregion

        /// <summary>
        /// Replaces the text of the input inside cssSelector with valueToPass. It clears the input,
        /// then checks a jQuery read of the input's value until it is empty, looking the input up
        /// again and clearing it on each pass where text remains. Only then is valueToPass typed,
        /// which covers a page that puts the old value back after Clear.
        /// </summary>
        private void EnterValueToFolderEntityMember(WebDriverWait waitableDriver, string cssSelector, string propertyName, string valueToPass)
        {
            IWebElement inputElementOfProperty = waitableDriver.GetElementByCssSelector($"{cssSelector} input[type=text]");
            FrameworkUnitTestAssertion.AssertNotNull(inputElementOfProperty, $"Fail : Input element not found for property {propertyName}.");
            inputElementOfProperty.Clear();

            string valueClear = waitableDriver.UntilWithoutTimeout(d =>
            {
                IJavaScriptExecutor jsExecutor = d as IJavaScriptExecutor;
                if (jsExecutor != null)
                {
                    // The variable named length holds the input's value, not a length. If the
                    // selector matches no input, jQuery's val() returns undefined, which arrives
                    // as null, and Convert.ToString gives an empty string for null, so that case
                    // also counts as cleared.
                    object length = jsExecutor.ExecuteScript($"return $('{cssSelector} input[type=text]').val()");
                    if (Convert.ToString(length) != String.Empty)
                    {
                        inputElementOfProperty = waitableDriver.GetElementByCssSelector($"{cssSelector} input[type=text]");
                        FrameworkUnitTestAssertion.AssertNotNull(inputElementOfProperty, $"Fail : Input element not found for property {propertyName}.");
                        inputElementOfProperty.Clear();
                        return null;
                    }
                    else
                        return "input value cleared.";
                }
                return null;
            });
            // The marker string is non-null only after an empty value was seen, so this assertion
            // fails if the input never reads back empty.
            FrameworkUnitTestAssertion.AssertNotNull(valueClear, $"Fail : Input value of '{propertyName}' property not cleared.");
            // Types into the element from the latest lookup made in the loop, which is not
            // necessarily the one found first.
            inputElementOfProperty.SendKeys(valueToPass);
        }

        /// <summary>
        /// Verify the integration details page opened from the entity service of the folder entity.
        /// </summary>
        [Test]
        public void FolderEntityServiceMethodViewIntegrationDetails()
        {
            // Opens a folder page by id, right-clicks its selected tree node, chooses 'Entity
            // Service' and then 'View Integration Details', and checks the header title on the
            // details page that opens in a new browser window. The title is compared with ==
            // against 'TestFolderEntityWithServiceService', so any difference in case or spacing
            // fails the test.
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                HomePage homePage = new HomePage(driver, "f7af24ef-ab11-11e6-9bd8-902b34b80ee3");
                homePage.WaitForPortalSpinner();
                homePage.WaitUntilSpinnerGone();

                // Open the integration details from the entity service menu of the selected folder.
                homePage.LeftPanel.FolderTree.ContextClickOnSelectedNode();
                // A fresh ContextMenu is built for the menu opened by the right-click above, and
                // the action lives under the 'Entity Service' submenu.
                new ContextMenu(driver).HoverOnAction("Entity Service").ClickOnSubAction("View Integration Details");

                // Work on the integration details page opened in the new window.
                NewWindowPage newWindowPage = homePage.SwitchToNextWindow();
                // The details page model wraps the window page returned by SwitchToNextWindow, so
                // the header is read from that window, not from the home page.
                IntegrationDetailsPage integrationDetailsPage = new IntegrationDetailsPage(newWindowPage);

                string headerTitle = integrationDetailsPage.HeaderTitle;
                string expectedHeaderTitle = "TestFolderEntityWithServiceService";
                FrameworkUnitTestAssertion.Assert(headerTitle == expectedHeaderTitle,
                    $"Fail: Not getting correct header title on the view integration details page of TestFolderEntityWithServiceService, expected '{expectedHeaderTitle}' but getting '{headerTitle}'.");
            });
        }

        #region Case Entity test cases

        /// <summary>
        /// Test scenario to verify the context menu on the 'Test Case Entity Folders' folder.
        /// </summary>
        [Test]
        public void CreateCaseEntityActionOnCasesFolder()
        {
            // Switches the notification box to 'Current Session', adds a case record without
            // returning to the folder, and opens the secondary 'MANAGE' action, whose menu must
            // hold exactly 21 actions. The record is removed in finally by SQL, using the id that
            // AddTestCaseEntityRecord returned.
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                HomePage homePage = new HomePage(driver, testCaseEntityFolderId, "Folder View");
                homePage.WaitForPortalSpinner();

                // We will remove created case entity record.
                string createEntity = string.Empty;
                // createEntity stays empty if a step fails before the record is added. The finally
                // block still runs the SQL deletes, in that case with an empty id.
                try
                {
                    // Check top bar header is visible or not.
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.IsDisplayed(), "Fail: Top bar header is not visible.");

                    homePage.TopBar.Header.ClickOnNotificationIcon();
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.HasNotification(),
                        "Fail: Notification box is not displayed after clicking on the notification icon");

                    // Change top bar to current session.
                    NotificationBox notificationBox = new NotificationBox(homePage);
                    // The 'Current Session' entry is clicked through a script-driven click on the
                    // switch's action list.
                    notificationBox.NotificationSwitch().ExecuteJSClickOnAction("Current Session");

                    // Add case data.
                    createEntity = AddTestCaseEntityRecord(homePage, driver, "CaseEntityRecord", "Peter", "Smith", false);

                    // Assert context actions displayed on folder or not.
                    PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);
                    // The record was added with navigation turned off, so the browser is still on
                    // the new record's 'Case View' page and MANAGE is the secondary action shown
                    // there.
                    portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "MANAGE");

                    ContextMenu contextMenu = new ContextMenu(driver);

                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5),
                        "Action menu is not displayed when clicked on the 'Manage' action.");

                    // The count is exact: adding or removing any action on this MANAGE menu moves
                    // it away from 21 and fails the test. GetActionCount is called a second time
                    // only to build the failure message.
                    FrameworkUnitTestAssertion.Assert(contextMenu.GetActionCount() == 21,
                        $"Fail: Action list menu does not contain expected actions. Expected: '21' and Actual: '{contextMenu.GetActionCount()}'.");
                }
                finally
                {
                    // Remove created case entity.
                    DeleteCreatedCaseEntity(waitableDriver, driver, createEntity, true);
                }
            });
        }

        /// <summary>
        /// Folder case entity add type button.
        /// </summary>
        [Test]
        public void AddCreateActionForCaseEntity()
        {
            // Fills the 'Add Case Entity Data Explicitly' form on the test case folder with a case
            // name and first and last names, submits it, and passes if the form closes. No record
            // id is captured, so the cleanup deletes by folder instead.
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                string createdEntity = string.Empty;
                try
                {
                    HomePage homePage = new HomePage(driver, testCaseEntityFolderId, "Folder View");
                    homePage.WaitForPortalSpinner();

                    WebDriverWait shortWaitTime = new WebDriverWait(driver, TimeSpan.FromSeconds(3));
                    PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);
                    portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "Add Case Entity Data Explicitly");
                    homePage.WaitForPortalSpinner();

                    // Find the 'TestCaseEntityFolder' dialog
                    FormDialog formDialog = new FormDialog(homePage);
                    // The three textboxes and the button are found by component ids.
                    // UpdateCaseEntity uses the same ids for the name fields and the button, so
                    // both tests rely on the same form design.
                    SilverTextBox caseNameTextbox = formDialog.GetComponentByID<SilverTextBox>("36b4754c-fc87-47a3-87d5-9d35330cf413");
                    SilverTextBox firstNameTextbox = formDialog.GetComponentByID<SilverTextBox>("713ce3e6-0663-4c35-a586-7f6dd8cd4a56");
                    SilverTextBox lastNameTextbox = formDialog.GetComponentByID<SilverTextBox>("5953cede-5a98-47cf-8526-a6e5b80af89e");
                    SilverButton doneButton = formDialog.GetComponentByID<SilverButton>("8dbd337b-3e76-42bc-ac4f-0b38909b098b");

                    // Assert form is loaded.
                    FrameworkUnitTestAssertion.Assert(caseNameTextbox.IsLoaded, "Fail: Textbox displaying case name is not loaded on form.");
                    FrameworkUnitTestAssertion.Assert(firstNameTextbox.IsLoaded, "Fail: Textbox displaying first name is not loaded on form.");
                    FrameworkUnitTestAssertion.Assert(lastNameTextbox.IsLoaded, "Fail: Textbox displaying first name is not loaded on form.");
                    FrameworkUnitTestAssertion.Assert(doneButton.IsLoaded, "Fail: Done button is not loaded on form.");

                    // Enter text on case name input.
                    caseNameTextbox.Text = "ExplicitCaseEntity";

                    // Enter text on first name input.
                    firstNameTextbox.Text = "Martin";

                    // Enter text on last name input.
                    lastNameTextbox.Text = "Charlie";

                    // Click on ok button.
                    doneButton.Click();

                    // The spinner and then the dialog's closing are awaited, so the submit has
                    // finished before the finally block deletes data.
                    formDialog.WaitUntilSpinnerGone();
                    formDialog.WaitForFormDialogClosed();
                }
                finally
                {
                    // Delete the create entity.
                    ORM<Folder> dynamicOrm = new ORM<Folder>();
                    // Removes every Folder row whose entity_folder_id column equals the fixture's
                    // folder id. This also covers records left in that folder by other tests, not
                    // only the one created here.
                    dynamicOrm.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, testCaseEntityFolderId));
                }
            });
        }

        /// <summary>
        /// Test scenario to update the case entity.
        /// </summary>
        [Test]
        public void UpdateCaseEntity()
        {
            // Creates a case record and runs its 'Update Case Entity' row action to change the
            // first and last names. It then runs 'Case Entity Action Flow' on the same row and
            // expects a notification containing the new names. The record is removed in finally by
            // SQL, using the id returned when it was added.
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                // Used for delete the entity.
                string createdEntity = string.Empty;
                try
                {
                    // Add the case entity.
                    HomePage homePage = new HomePage(driver, testCaseEntityFolderId, "Folder View");
                    homePage.WaitForPortalSpinner();

                    // The default navigation argument returns the browser to the folder page,
                    // where the report part below is found.
                    createdEntity = AddTestCaseEntityRecord(homePage, driver, "CaseEntityRecord", "Peter", "Smith");

                    // Update the case.
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(
                        "00614712-c614-4e46-91b8-61118e56033a");

                    // The folder's report part is put in grid mode so that the row action can be
                    // run by row text.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    // Execute 'Update Case' action on record.
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("CaseEntityRecord",
                       "Update Case Entity");

                    homePage.WaitForPortalSpinner();

                    // Find the 'Update Case Entity' dialog
                    FormDialog formDialog = new FormDialog(homePage);
                    // Only the first and last name are changed. The case name stays as created,
                    // which is how the row is found again below.
                    SilverTextBox firstNameTextbox = formDialog.GetComponentByID<SilverTextBox>("713ce3e6-0663-4c35-a586-7f6dd8cd4a56");
                    SilverTextBox lastNameTextbox = formDialog.GetComponentByID<SilverTextBox>("5953cede-5a98-47cf-8526-a6e5b80af89e");
                    SilverButton doneButton = formDialog.GetComponentByID<SilverButton>("8dbd337b-3e76-42bc-ac4f-0b38909b098b");

                    // Assert form is loaded.
                    FrameworkUnitTestAssertion.Assert(firstNameTextbox.IsLoaded, "Fail: Textbox displaying first name is not loaded on form.");
                    FrameworkUnitTestAssertion.Assert(lastNameTextbox.IsLoaded, "Fail: Textbox displaying first name is not loaded on form.");
                    FrameworkUnitTestAssertion.Assert(doneButton.IsLoaded, "Fail: Done button is not loaded on form.");

                    // Enter text on first name input.
                    firstNameTextbox.Text = "Martin";

                    // Enter text on last name input.
                    lastNameTextbox.Text = "Charlie";

                    // Click on ok button.
                    doneButton.Click();
                    // After the form closes, the report part is looked up again and set to grid
                    // mode before the next row action.
                    formDialog.WaitUntilSpinnerGone();

                    // Assert notification pop-up.
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("CaseEntityRecord",
                       "Case Entity Action Flow");

                    // The :contains text has two spaces between the updated first and last names,
                    // so the notification must render the names with exactly that spacing.
                    IWebElement afterUpdateFlowNotifaction = waitableDriver.GetElementByCssSelector("li.NotificationPOPUP:contains('Martin  Charlie' created case entity):visible");
                    FrameworkUnitTestAssertion.AssertNotNull(afterUpdateFlowNotifaction, "Fail : Case entity pop-up not found.");
                }
                finally
                {
                    // Delete the create entity.
                    DeleteCreatedCaseEntity(waitableDriver, driver, createdEntity, true);
                }
            });
        }

        /// <summary>
        /// Test scenario to verify create an action type 'CASE_ENTITY'.
        /// </summary>
        [Test]
        public void CreateActionCaseEntity()
        {
            // Creates a case record, right-clicks its row and clicks 'Case Entity Action Flow',
            // then expects a notification mentioning 'Test Case Entity Folders'. The home page is
            // opened before the try block, so a failure there skips the cleanup, but nothing has
            // been created at that point.
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                // Used for delete the entity.
                string createdEntity = string.Empty;
                HomePage homePage = new HomePage(driver, testCaseEntityFolderId, "Folder View");
                homePage.WaitForPortalSpinner();
                try
                {
                    // Add the case entity.
                    createdEntity = AddTestCaseEntityRecord(homePage, driver, "CaseEntityRecord", "Peter", "Smith");

                    // Check the notification after adding test case entity.
                    WebElementHelper.CheckNotification(waitableDriver, driver);

                    // Find the action with type 'Case Entity'
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    // Assert folder page loaded with grid report
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                        "'Folder View' Page not loaded");

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                        "Report View not loaded with Grid View");
                    
                    // Right click on added case entity record.
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("CaseEntityRecord");

                    // Assert action menu logged.
                    IWebElement actionMenu = waitableDriver.GetElementByCssSelector("ul.menu-holder-base:visible");
                    FrameworkUnitTestAssertion.AssertNotNull(actionMenu, "Fail : Action menu for created case entity does not found.");

                    // The menu item is first located through the wait to prove it is visible. The
                    // click itself is sent as a jQuery click through ExecuteScript on the same
                    // selector rather than through the element.
                    IWebElement caseEntityActionFlow = waitableDriver.GetElementByCssSelector("ul.menu-holder-base:visible li span:contains('Case Entity Action Flow'):visible");
                    FrameworkUnitTestAssertion.AssertNotNull(caseEntityActionFlow, "Fail : 'Case Entity Action Flow' action not visible on action menu holder.");
                    driver.ExecuteScript("$('ul.menu-holder-base:visible li span:contains(\"Case Entity Action Flow\"):visible').click()");

                    // Assert popup.
                    IWebElement afterUpdateFlowNotifaction = waitableDriver.GetElementByCssSelector("li.NotificationPOPUP:contains('Test Case Entity Folders'):visible");
                    // The popup is matched on the folder name it mentions, and :visible requires
                    // it to still be shown when it is found.
                    FrameworkUnitTestAssertion.AssertNotNull(afterUpdateFlowNotifaction,
                    "Fail : Case entity pop-up not found.");
                }
                finally
                {
                    // Delete the create entity.
                    DeleteCreatedCaseEntity(waitableDriver, driver, createdEntity, true);
                }
            });
        }

        /// <summary>
        /// Test validation flow and validation rule for the case entity.
        /// </summary>
        [Test]
        public void CaseEntityValidationFlow()
        {
            // Opens the explicit add form on the test case folder and submits values that break
            // both a validation flow and a validation rule, then checks that a single error dialog
            // reports both. The one-second sleeps leave time between fields after each value is
            // typed.
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                HomePage homePage = new HomePage(driver, testCaseEntityFolderId, "Folder View");
                homePage.WaitForPortalSpinner();
                WebDriverWait waitTime = new WebDriverWait(driver, TimeSpan.FromSeconds(5));

                PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);
                portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "Add Case Entity Data Explicitly");

                /**
                 * Fill the form with wrong value which lead to validation rule and validation flow
                 * then check the validation pop-up found or not.
                 */
                IWebElement formSurfaceView = waitableDriver.GetElementByCssSelector("div.form-surface-view:visible");
                FrameworkUnitTestAssertion.AssertNotNull(formSurfaceView, "Form is not loaded.");

                // Case Name textbox.
                IWebElement caseNameField = waitableDriver.GetElementByCssSelector("#36b4754c-fc87-47a3-87d5-9d35330cf413 input[type=text]");
                FrameworkUnitTestAssertion.AssertNotNull(caseNameField, "Fail : Case name textbox element not found on the form.");
                caseNameField.SendKeys("ExplicitCaseEntity");
                Thread.Sleep(TimeSpan.FromSeconds(1));

                // First name textbox.
                IWebElement firstNameField = waitableDriver.GetElementByCssSelector("#713ce3e6-0663-4c35-a586-7f6dd8cd4a56 input[type=text]");
                FrameworkUnitTestAssertion.AssertNotNull(firstNameField, "Fail : First name textbox element not found on the form.");
                firstNameField.SendKeys("Rayid");
                Thread.Sleep(TimeSpan.FromSeconds(1));

                // Last name textbox.
                IWebElement lastNameField = waitableDriver.GetElementByCssSelector("#5953cede-5a98-47cf-8526-a6e5b80af89e input[type=text]");
                FrameworkUnitTestAssertion.AssertNotNull(lastNameField, "Fail : Second name textbox element not found on the form.");
                lastNameField.SendKeys("Khan");
                Thread.Sleep(TimeSpan.FromSeconds(1));

                // Button control.
                IWebElement buttonControl = waitableDriver.GetElementByCssSelector("button.buttonControl");
                FrameworkUnitTestAssertion.AssertNotNull(buttonControl, "Fail : Button control not found on form.");
                // Submitting with these first and last names must open an error dialog instead of
                // closing the form.
                buttonControl.Click();

                // Case entity Validation rule
                IWebElement validationErrorDialog = waitableDriver.GetElementByCssSelector(".error-dialog");
                FrameworkUnitTestAssertion.AssertNotNull(validationErrorDialog, "Fail : Error dialog not appear even we disobey validation rule.");

                IWebElement errorMessageHolder = waitableDriver.GetElementByCssSelector(".error-message");
                FrameworkUnitTestAssertion.AssertNotNull(errorMessageHolder, "Fail : Error message not visible on error dialog.");

                // Check error message.
                string expectedErrorMessage = "First name does not contains 'N' character,\r\n[Validation Rule] Case Entity Last Name Rule";
                // The expected text holds both messages joined by a carriage return and line feed,
                // flow message first. The error text must therefore list them in that order with
                // that exact line break.
                string errorMessage = errorMessageHolder.Text;
                // IndexOf with OrdinalIgnoreCase accepts the expected text anywhere in the message
                // and ignores case. A null or empty message fails before IndexOf is reached,
                // because && short-circuits.
                FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(errorMessage) && errorMessage.IndexOf(expectedErrorMessage, StringComparison.OrdinalIgnoreCase) > -1,
                    $"Fail : Error dialog message does not matched. Expected is '{expectedErrorMessage}' and actual is '{errorMessage}'");
            });
        }

        /// <summary>
        /// Test scenario to verify all case entity events on folder.
        /// </summary>
        [Test]
        public void CaseEntityEntityEvents()
        {
            // Captures the current notification timeout before changing it. TimeSpan is a value
            // type, so the captured copy is not affected when the settings object is changed
            // below.
            System.TimeSpan initialClosingNotificationTime = PortalSettingsService.GetInternalPortalSettings().NotificationTimeout;
            PortalSettings portalSettings = PortalSettingsService.GetInternalPortalSettings();
            // Raised to 20 seconds for this test so that the notifications looked up with :visible
            // below have that long before they close. The finally block restores the captured
            // value even if the test fails.
            portalSettings.NotificationTimeout = TimeSpan.FromSeconds(20);
            ModuleSettingsAccessor<PortalSettings>.SaveSettings();
            try
            {
                // Logs in with explicit credentials and ignoreLogOut set. Because the record is
                // added without returning to the folder, the browser stays on the new case's 'Case
                // View' page, where the timeline part is found.
                WebTestRunner.LoginUserAndRunTest(driver =>
                {
                    WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                    HomePage homePage = new HomePage(driver, testCaseEntityFolderId, "Folder View");
                    homePage.WaitForPortalSpinner();

                    // The returned id is not needed, because this test deletes the record through
                    // the UI by its row text, CaseEntityRecordSample, which is how
                    // DeleteCreatedCaseEntity's non-SQL path finds the row.
                    AddTestCaseEntityRecord(homePage, driver, "CaseEntityRecordSample", "Peter", "Smith", false);

                    // Find the time line silver part on page.
                    FolderTimelineSilverPart folderTimelineSilverPart = homePage.GetComponentByID<FolderTimelineSilverPart>("50e9c3dd-3315-4d85-9adf-3d597edc157b");

                    FrameworkUnitTestAssertion.Assert(folderTimelineSilverPart.IsLoaded(),
                        "Fail : Folder time line not loaded on the Case View page");

                    // Assert the case states sequence.
                    string[] states = new string[] { "Started", "Processing", "Completed" };
                    // The timeline must show the states in exactly this order: Started, then
                    // Processing, then Completed.
                    folderTimelineSilverPart.Content.AssertStateSequence(states,
                        "Fail : States are not in expected sequence on the timeline control on Case View page");

                    // Assert data changed after save or update.
                    IWebElement afterSaveFlowNotifaction = waitableDriver.GetElementByCssSelector("li.NotificationPOPUP:contains('Case data added successfully'):visible");
                    FrameworkUnitTestAssertion.AssertNotNull(afterSaveFlowNotifaction, "Fail : After save flow pop-up not found.");

                    // Assert data changed before save or update.
                    IWebElement beforeSaveFlowNotifaction = waitableDriver.GetElementByCssSelector("li.NotificationPOPUP:contains('Case data wil be added'):visible");
                    FrameworkUnitTestAssertion.AssertNotNull(beforeSaveFlowNotifaction, "Fail : Before save flow pop-up not found.");

                    // Goes back to the folder page, because the UI delete path in
                    // DeleteCreatedCaseEntity binds to the current page and expects the folder's
                    // report part there.
                    driver.Navigate().Back();

                    // Delete the case record.
                    DeleteCreatedCaseEntity(waitableDriver, driver, "CaseEntityRecordSample", false);

                    // Assert data changed after delete or update.
                    IWebElement afterDeleteFlowNotifaction = waitableDriver.GetElementByCssSelector("li.NotificationPOPUP:contains('Case entity deleted'):visible");
                    FrameworkUnitTestAssertion.AssertNotNull(afterDeleteFlowNotifaction, "Fail : After delete flow pop-up not found.");

                    // Assert data changed before delete or update.
                    IWebElement beforeDeleteFlowNotifaction = waitableDriver.GetElementByCssSelector("li.NotificationPOPUP:contains('Case data will delete soon'):visible");
                    FrameworkUnitTestAssertion.AssertNotNull(beforeDeleteFlowNotifaction, "Fail : Before delete flow pop-up not found.");
                },
                ignoreLogOut: true, userName: "admin@company.example", password: "admin");
            }
            finally
            {
                // Setting default value.
                portalSettings = PortalSettingsService.GetInternalPortalSettings();
                // The settings are read again before the old timeout is written back and saved, so
                // the restore happens whether or not the test body threw.
                portalSettings.NotificationTimeout = initialClosingNotificationTime;
                ModuleSettingsAccessor<PortalSettings>.SaveSettings();
            }
        }

        /// <summary>
        /// Test scenario to verify case entity visibility rule.
        /// </summary>
        [Test]
        public void CaseEntityActionVisibilityRule()
        {
            // Creates a case record, moves it to the 'Processing' state, and checks that 'Case
            // Entity Action Flow' is then absent from the row's menu. It then opens the
            // 'Processing [Assignment]' item from the Inbox folder, checks that the case data page
            // shows the record, and returns to the test case folder. The record is removed in
            // finally by SQL.
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                HomePage homePage = new HomePage(driver, testCaseEntityFolderId, "Folder View");
                homePage.WaitForPortalSpinner();

                // Add the test record and change status property.
                string caseEntityText = "ActionVisibilityCaseEntity";
                string createdEntityId = string.Empty;
                string folderId = string.Empty;

                try
                {
                    // Create entity with Assigned to property.
                    createdEntityId = AddTestCaseEntityRecord(homePage, driver, caseEntityText, "Peter", "Smith");

                    // Refresh the home page.
                    homePage = new HomePage(driver);

                    // Update the case status to 'Processing'
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    homePage.WaitUntilSpinnerGone();

                    // Execute 'Change State' action on record.
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(caseEntityText, "Change State");
                    // The dialog is fetched by its title, but the radio button and the OK button
                    // below are found across the whole page, not inside it.
                    IWebElement changeStateDialog = WebElementHelper.GetDialogByTitle(waitableDriver, "Change State");

                    // The radio label is picked by its text; the state it sets is what the
                    // visibility check later depends on.
                    IWebElement radioButton = waitableDriver.GetElementByCssSelector(".radiobox label:contains('Processing')");
                    FrameworkUnitTestAssertion.AssertNotNull(radioButton, "Fail : Processing state not found in 'Change Case State' dialog.");
                    radioButton.Click();

                    IWebElement changeStateButton = waitableDriver.GetElementByCssSelector("#btOK");
                    FrameworkUnitTestAssertion.AssertNotNull(changeStateButton, "Fail : 'Change State' button not found on 'Change State' dialog.");
                    changeStateButton.Click();
                    homePage.WaitUntilSpinnerGone();

                    // assert opened notification.
                    NotificationBox notificationBox = new NotificationBox(homePage);
                    // The notification raised by the state change is waited for and closed before
                    // the refresh, and the report part is then fetched again from the refreshed
                    // page.
                    notificationBox.WaitUntillNotificationDisplayed();
                    notificationBox.CheckAndCloseNotification();
                    homePage.TopBar.NavigationBar.RefreshPage();
                    homePage.WaitUntilSpinnerGone();

                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    // Right click on the case record.
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(caseEntityText);

                    // Get the action menu.
                    ContextMenu contextMenu = new ContextMenu(driver);

                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on entity on report viewer.");
                    // This is a negative check: HasActionPresent is given 1, so the test does not
                    // wait long for an action that should be absent. If the action shows in the
                    // Processing state, the test fails.
                    FrameworkUnitTestAssertion.Assert(!contextMenu.HasActionPresent("Case Entity Action Flow", 1), "Fail : Fail : 'Change Entity Action flow' action is visible even we change the state to processing.");

                    // Launch 'Inbox' folder and open the assignment.
                    // Click on the inbox folder.
                    homePage.LeftPanel.FolderTree.Click("Inbox");
                    homePage.WaitForPortalSpinner();

                    // Right click on the case record.
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("74fcbc91-b1f3-456a-a79a-8d70fc4a776f");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    homePage.WaitUntilSpinnerGone();
                    // The Inbox row is found by the text 'Processing [Assignment]', so this row
                    // exists only after the state change above has produced that assignment.
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("Processing [Assignment]");

                    // Get the action menu.
                    contextMenu = new ContextMenu(driver);

                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on entity on report viewer.");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Open", 5), "Fail : 'Open' action does not found in action menu holder.");

                    contextMenu.ClickOnAction("Open");
                    homePage.WaitForPortalSpinner();

                    // Rebinds the page model to the page opened by 'Open'; the active navigation
                    // page must be 'CASE DATA PAGE'.
                    homePage = new HomePage(driver);
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.ActivePage == "CASE DATA PAGE", "");

                    // Get the folderId from current page url.
                    folderId = WebTestsHelper.GetUrlParameterValue(driver.Url, "FolderId");

                    IWebElement caseRecord = waitableDriver.GetElementByCssSelector($".ReportDataGridPreview_Panel span:contains('{caseEntityText}')");
                    FrameworkUnitTestAssertion.AssertNotNull(caseRecord, "Fail : Unable to find added case entity record on page folder header data part.");

                    // Return to file folder.
                    PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);

                    // The return action is labelled with the parent folder's name, so for this
                    // folder it must read 'Return To: Test Case Entity Folders'.
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.HasActionByCategory(ActionCategory.Secondary, "Return To: Test Case Entity Folders"),
                        "Fail : 'Return To Folder' action does not found on 'Case Data Page'.");
                    portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "Return To: Test Case Entity Folders");
                }
                finally
                {
                    // Delete the create entity.
                    DeleteCreatedCaseEntity(waitableDriver, driver, createdEntityId, true);
                }
            });
        }

        /// <summary>
        /// Folder case entity page test cases.
        /// </summary>
        [Test]
        public void CaseEntityCreatedPageTest()
        {
            // Creates a case record and clicks its row in the folder's report. It checks that the
            // opened page lists a 'Case Data Page' link and shows the record in its header data
            // part, then returns to the folder through the 'Return To' entry in the secondary
            // 'All' menu. The record is removed in finally by SQL.
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                HomePage homePage = new HomePage(driver, testCaseEntityFolderId, "Folder View");
                homePage.WaitForPortalSpinner();

                // Added and delete data process
                string caseEntityText = "CaseEntityRecord";
                string createdEntityId = string.Empty;

                try
                {
                    // Add the case entity.
                    createdEntityId = AddTestCaseEntityRecord(homePage, driver, "CaseEntityRecord", "Peter", "Smith");

                    // Check the notification after adding test case entity.
                    WebElementHelper.CheckNotification(waitableDriver, driver);

                    // Find the report viewer part on page.
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    // Double click on added case record.
                    WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver,
                        ".reportViewerData .dp-report-grid-viewer__row .dp-report-grid-viewer__cell:contains('CaseEntityRecord')", "Unable to find 'CaseEntityRecord'.");

                    // Assert page link.
                    IWebElement attachedElement = waitableDriver.GetElementByCssSelector(".dp-pagelinks .dp-pagelinks__item:contains('Case Data Page')");
                    FrameworkUnitTestAssertion.AssertNotNull(attachedElement, "Fail : 'Case Data Page' not found on added case data folder.");

                    // Assert added case data.
                    IWebElement caseRecord = waitableDriver.GetElementByCssSelector($".ReportDataGridPreview_Panel span:contains('{caseEntityText}')");
                    FrameworkUnitTestAssertion.AssertNotNull(caseRecord, "Fail : Unable to find added case entity record on page folder header data part.");

                    // Click on return to folder action.
                    PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);
                    // 'All' opens a menu of secondary actions. The 'Return To' item is then found
                    // inside the visible menu holder and clicked with ExecuteClickEvent.
                    portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");

                    // Assert action present or not on page.
                    IWebElement returnToActionText = waitableDriver.GetElementByCssSelector("ul.menu-holder-base:visible li span:contains('Return To: Test Case Entity Folders')");
                    FrameworkUnitTestAssertion.AssertNotNull(returnToActionText, "Fail : 'Return To Folder' action does not found on 'Case Data Page'.");

                    WebElementHelper.ExecuteClickEvent(returnToActionText, driver);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                }
                finally
                {
                    // Delete the create entity.
                    DeleteCreatedCaseEntity(waitableDriver, driver, createdEntityId, true);
                }
            });
        }

        /// <summary>
        /// Test scenario to validate case entity advanced validation rule.
        /// </summary>
        [Test]
        public void CaseEntityAdvancedValidationRule()
        {
            // Like CaseEntityValidationFlow, but only the case name and first name are filled, and
            // the first name contains '@'. That value must raise the advanced validation rule's
            // message in the error dialog.
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                HomePage homePage = new HomePage(driver, testCaseEntityFolderId, "Folder View");
                homePage.WaitForPortalSpinner();
                WebDriverWait waitTime = new WebDriverWait(driver, TimeSpan.FromSeconds(3));

                PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);
                portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "Add Case Entity Data Explicitly");

                /**
                 * Fill the form with wrong value which lead to validation rule and validation flow
                 * then check the validation pop-up found or not.
                 */
                IWebElement formSurfaceView = waitableDriver.GetElementByCssSelector("div.form-surface-view:visible");
                FrameworkUnitTestAssertion.AssertNotNull(formSurfaceView, "Form is not loaded.");

                // Case Name textbox.
                IWebElement caseNameField = waitableDriver.GetElementByCssSelector("#36b4754c-fc87-47a3-87d5-9d35330cf413 input[type=text]");
                FrameworkUnitTestAssertion.AssertNotNull(caseNameField, "Fail : Case name textbox element not found on the form.");
                caseNameField.SendKeys("ExplicitCaseEntity");
                Thread.Sleep(TimeSpan.FromSeconds(1));

                // First name textbox.
                IWebElement firstNameField = waitableDriver.GetElementByCssSelector("#713ce3e6-0663-4c35-a586-7f6dd8cd4a56 input[type=text]");
                FrameworkUnitTestAssertion.AssertNotNull(firstNameField, "Fail : First name textbox element not found on the form.");
                firstNameField.SendKeys("Rayid@Khan");
                Thread.Sleep(TimeSpan.FromSeconds(1));

                // Button control.
                IWebElement buttonControl = waitableDriver.GetElementByCssSelector("button.buttonControl");
                FrameworkUnitTestAssertion.AssertNotNull(buttonControl, "Fail : Button control not found on form.");
                buttonControl.Click();

                // Case entity Validation rule
                IWebElement validationErrorDialog = waitableDriver.GetElementByCssSelector(".error-dialog");
                FrameworkUnitTestAssertion.AssertNotNull(validationErrorDialog, "Fail : Error dialog not appear even we disobey validation rule.");

                IWebElement errorMessageHolder = waitableDriver.GetElementByCssSelector(".error-message");
                FrameworkUnitTestAssertion.AssertNotNull(errorMessageHolder, "Fail : Error message not visible on error dialog.");

                // Check error message.
                string expectedErrorMessage = "Case entity name should not contains @ symbol";
                string errorMessage = errorMessageHolder.Text;
                // The check is case-insensitive and accepts the message anywhere in the dialog
                // text, so other validation messages shown alongside it do not fail the test.
                FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(errorMessage) && errorMessage.IndexOf(expectedErrorMessage, StringComparison.OrdinalIgnoreCase) > -1,
                    $"Fail : Error dialog message does not matched. Expected is '{expectedErrorMessage}' and actual is '{errorMessage}'");
            });
        }

        /// <summary>
        /// Test scenario to verify create a new action with the Multi-selection property enabled and check the folder to make sure the actions with multi-selection property 
        /// and single documents between 0 and n as the recipient should be hidden on the folder.
        /// </summary>
        [Test]
        public void CaseEntityGroupAction()
        {
            // Creates two case records, turns on multi-select in the folder's report, selects both
            // rows, and runs the 'See All Case Entity 2/2' group action. The resulting form's data
            // grid must list both records' first and last names. Both records are deleted by SQL
            // in finally, each by its own returned id.
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                HomePage homePage = new HomePage(driver, testCaseEntityFolderId, "Folder View");
                homePage.WaitForPortalSpinner();

                string caseEntityText = "FirstExplicitCaseEntity";
                string firstCaseEntityId = string.Empty;
                string secondCaseEntityId = string.Empty;

                try
                {
                    // Add the first case entity.
                    firstCaseEntityId = AddTestCaseEntityRecord(homePage, driver, caseEntityText, "Martin", "Charlie");

                    // Check the notification after adding test case entity.
                    WebElementHelper.CheckNotification(waitableDriver, driver);

                    // Add the second case entity.
                    secondCaseEntityId = AddTestCaseEntityRecord(homePage, driver, "SecondExplicitCaseEntity", "Nora", "Cole");

                    // Find the report viewer part on page.
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    homePage.WaitUntilSpinnerGone();

                    // Set report multi select and select both the case entity created recently.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().ToggleMultiSelect().Apply();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsMultiSelectModeEnabled,
                            "Fail: MultiSelectMode is not enabled, even after enabling it.");

                    // Each row is selected by its case name and its selection icon is checked
                    // right after the click, so a click that did not register fails on that row.
                    reportViewerPart.ReportViewer.GridView.ClickOnMultiSelectIconFromRowText(caseEntityText);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(caseEntityText, true),
                        "Fail: RVSP: Multi-Selection Icon for 'FirstExplicitCaseEntity' row is not checked after clicking on it");

                    reportViewerPart.ReportViewer.GridView.ClickOnMultiSelectIconFromRowText("SecondExplicitCaseEntity");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked("SecondExplicitCaseEntity", true),
                        "Fail: RVSP: Multi-Selection Icon for 'FirstExplicitCaseEntity' row is not checked after clicking on it");

                    // Get context menu.
                    homePage.WaitUntilSpinnerGone();
                    GroupActions groupActions = new GroupActions(driver);
                    FrameworkUnitTestAssertion.Assert(groupActions.IsVisibleWithWait(5),
                        "Fail: Action menu is not displayed after selecting multiple rows.");

                    // The group action label includes '2/2' and must match the menu text exactly
                    // for two selected rows.
                    FrameworkUnitTestAssertion.Assert(groupActions.HasActionPresent("See All Case Entity 2/2", 5),
                        "Fail: 'See All Case Entity 2/2' action is not present on action menu, after selecting two rows.");

                    groupActions.ClickOnAction("See All Case Entity 2/2");
                    homePage.WaitForPortalSpinner();

                    // Work on form page.
                    FormDialog formDialog = new FormDialog(homePage);
                    FrameworkUnitTestAssertion.Assert(formDialog.IsDialogDisplayed(),
                        "Fail: Form dialog is not displayed after selecting all created case entity and executing 'See All Case Entity 2/2' action");

                    // Work on form page components.
                    SilverDynamicDataGrid silverDynamicDataGrid = formDialog.GetComponentByID<SilverDynamicDataGrid>(
                        "f95b3952-6d6d-46d6-817f-562f57608f4d").SetDataGridMode(DataGridMode.InfoOnly);
                    // The grid was switched to InfoOnly mode when it was looked up, before its
                    // cells are read below.
                    SilverButton doneButton = formDialog.GetComponentByID<SilverButton>("2efcf571-6873-4fb5-9a45-66742056dce2");

                    FrameworkUnitTestAssertion.Assert(doneButton.IsLoaded, "Fail: Done button is not loaded on form.");

                    // Verify case data added on data grid or not
                    FrameworkUnitTestAssertion.Assert(silverDynamicDataGrid.HasCellsValueMatchedByColumnName("FirstName", new string[] { "Martin", "Nora" }), "Data Grid: First Name column value does not match");
                    FrameworkUnitTestAssertion.Assert(silverDynamicDataGrid.HasCellsValueMatchedByColumnName("LastName", new string[] { "Charlie", "Cole" }), "Data Grid: Last Name column value does not match");

                    // Click on done button.
                    doneButton.Click();
                    formDialog.WaitUntilSpinnerGone();
                    formDialog.WaitForFormDialogClosed();
                }
                finally
                {
                    // Delete the created entity.
                    DeleteCreatedCaseEntity(waitableDriver, driver, firstCaseEntityId, true);
                    // The second delete runs even if the first id is empty. If the second add
                    // never happened, secondCaseEntityId is still empty and its SQL deletes use an
                    // empty id.
                    DeleteCreatedCaseEntity(waitableDriver, driver, secondCaseEntityId, true);
                }
            });
        }

        #region private methods

        /// <summary>
        /// Work on Assert validation rule and validation flow
        /// </summary>
        /// <param name="waitableDriver"></param>
        /// <param name="propertyName"></param>
        private void AssertValidationRuleAndFlow(WebDriverWait waitableDriver, RemoteWebDriver driver, string expectedValidationText, string propertyName, string validValueForProperty, string invalidValueForProperty)
        {
            // Precondition: the TestFolderEntity dialog is open and the property currently fails
            // validation, so the message is showing at the start. The method checks the message,
            // types the valid value and waits until the message is gone, then types the invalid
            // value and requires the message to return, which covers both directions of the rule
            // or flow.
            IWebElement dialog = WebElementHelper.GetDialogByTitle(waitableDriver, "TestFolderEntity");

            IWebElement globalValidationRule = waitableDriver.GetElementByCssSelector(dialog, ".dpc-property-grid__global-validation");
            FrameworkUnitTestAssertion.AssertNotNull(globalValidationRule, $"Fail : Global validation issues not found on 'TestFolderEntity' dialog.");

            // This lookup and the later message lookups search the whole page, not just the dialog
            // found above. expectedValidationText is placed inside :contains without quotes.
            IWebElement propertyValidation = waitableDriver.GetElementByCssSelector(".dpc-property-grid__global-validation .dpc-validation-error__reason:contains(" + expectedValidationText + ")");
            FrameworkUnitTestAssertion.AssertNotNull(propertyValidation, $"Fail : '{propertyName}' validation not found on global validation.");

            var validationMessage = propertyValidation.Text;
            // Re-checks the element's text with a case-insensitive search. An empty text fails the
            // first part of the condition.
            FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(validationMessage) && validationMessage.IndexOf(expectedValidationText,StringComparison.OrdinalIgnoreCase) > -1,
                $"Fail : Validation message does not match. Expected is '{expectedValidationText}' and actual is '{validationMessage}'.");

            IWebElement propertyField = waitableDriver.GetElementByCssSelector($"[data-path*={propertyName}]");
            FrameworkUnitTestAssertion.AssertNotNull(propertyField, $"Fail : {propertyName} property on 'TestFolderEntity' dialog does not found.");

            IWebElement inputElementOfProperty = waitableDriver.GetElementByCssSelector($"[data-path*={propertyName}] input[type=text]");
            FrameworkUnitTestAssertion.AssertNotNull(inputElementOfProperty, $"Fail : Input element for '{propertyName}' property does not found.");
            // The input is cleared before typing because SendKeys appends to any text already
            // there.
            inputElementOfProperty.Clear();
            inputElementOfProperty.SendKeys(validValueForProperty);


            // The condition looks the message up again on each call and is done once it is gone.
            // Because it assigns the outer propertyValidation variable, the assertion after the
            // wait reads the result of the last lookup made inside it.
            waitableDriver.UntilWithoutTimeout<bool>(d =>
            {
                propertyValidation = waitableDriver.GetElementByCssSelector(".dpc-property-grid__global-validation .dpc-validation-error__reason:contains(" + expectedValidationText + ")");
                return propertyValidation == null;
            });
            FrameworkUnitTestAssertion.Assert(propertyValidation == null, $"Fail :  Validation still found on global validation after passing correct value to '{propertyName}' property input.");

            // The input is looked up again after the wait rather than reused from before.
            inputElementOfProperty = waitableDriver.GetElementByCssSelector($"[data-path*={propertyName}] input[type=text]");
            FrameworkUnitTestAssertion.AssertNotNull(inputElementOfProperty, $"Fail : Input element for '{propertyName}' property does not found.");
            inputElementOfProperty.Clear();
            inputElementOfProperty.SendKeys(invalidValueForProperty);
           
            // With the invalid value typed, the message must appear again; only this final lookup
            // and its assertion verify that.
            propertyValidation = waitableDriver.GetElementByCssSelector(".dpc-property-grid__global-validation .dpc-validation-error__reason:contains(" + expectedValidationText + ")");
            FrameworkUnitTestAssertion.AssertNotNull(propertyValidation, $"Fail : '{propertyName}' validation not found on global validation.");
        }

        /// <summary>
        /// Work on:
        /// 1) Check value entered or not.
        /// 2) If not entered try to enter it.
        /// </summary>
        /// <param name="waitableDriver"></param>
        /// <param name="valueToPass"></param>
        /// <param name="propertyName"></param>
        private void CheckValueEnteredOrNot(WebDriverWait waitableDriver, RemoteWebDriver driver, string valueToPass, string propertyName)
        {
            // Find the property and enter text in entity name property input.
            IWebElement propertyInput = waitableDriver.GetElementByCssSelector($"[data-path*={propertyName}] input");
            // [data-path*=name] is a substring match on the data path, so it also matches any
            // property whose path merely contains propertyName. The selector has no type filter,
            // so any input under the property qualifies.
            FrameworkUnitTestAssertion.AssertNotNull(propertyInput, $"Fail : {propertyName} property input on 'TestFolderEntity' dialog does not found.");

            // The first attempt types without clearing, so it appends to any text already there.
            // The retry loop below clears before retyping whenever the value read back differs.
            propertyInput.SendKeys(valueToPass);

            // A separate two-second WebDriverWait is made for the empty-input checks.
            WebDriverWait newWaitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(2));
            IWebElement emptyValuedProperty = newWaitableDriver.UntilWithoutTimeout(d =>
            {
                IJavaScriptExecutor jsExecutor = d as IJavaScriptExecutor;
                // The script returns the first input under the property whose value is empty, or
                // undefined when there is none. Inside the interpolated string, {{ and }} are C#
                // escapes that emit single braces for the JavaScript function.
                return jsExecutor?.ExecuteScript($"return $('[data-path*={propertyName}] input').filter(function(){{return $(this).val()==''}})[0]") as IWebElement;
            });

            /**
             * Note : The page can re-render while the value is typed, which leaves the held input element
             * out of sync with the DOM. Because of this the input is looked up again before every retry.
             */
            string isValueMatching = waitableDriver.UntilWithoutTimeout(d =>
            {
                // Each pass reads the input's value with jQuery and compares it with valueToPass.
                // On a mismatch it looks the input up again, clears it, retypes it, runs the
                // empty-input check again and returns null, so the condition is evaluated again.
                // For example, typing '25' into Age that reads back as '2' leads to one retry, and
                // the next read of '25' ends the loop.
                IJavaScriptExecutor jsExecutor = d as IJavaScriptExecutor;
                if (jsExecutor != null)
                {
                    // jQuery's val() returns the value of the first matched input only, so when
                    // several inputs fall under a matching data path, the comparison uses the
                    // first one.
                    object length = jsExecutor.ExecuteScript($"return $('[data-path*={propertyName}] input').val()");
                    if (Convert.ToString(length) != valueToPass)
                    {
                        propertyInput = waitableDriver.GetElementByCssSelector($"[data-path*={propertyName}] input");
                        FrameworkUnitTestAssertion.AssertNotNull(propertyInput, $"Fail : {propertyName} property input on 'TestFolderEntity' dialog does not found.");
                        propertyInput.Clear();
                        propertyInput.SendKeys(valueToPass);
                        

                        // wait again until change done.
                        newWaitableDriver.UntilWithoutTimeout(d1 =>
                        {
                            jsExecutor = d1 as IJavaScriptExecutor;
                            return jsExecutor?.ExecuteScript($"return $('[data-path*={propertyName}] input').filter(function(){{return $(this).val()==''}})[0]") as IWebElement;
                        });
                        
                        return null;
                    }
                    else
                        return "Textbox value passed properly.";
                }
                return null;
            });
            // A null result means the value never read back as valueToPass, which fails the test
            // here.
            FrameworkUnitTestAssertion.AssertNotNull(isValueMatching, "Fail : Textbox value does not passed.");
        }

        /// <summary>
        /// Add the test case entity.
        /// </summary>
        /// <param name="homePage"></param>
        /// <param name="caseEntityText"></param>
        /// <param name="firstName"></param>
        /// <param name="lastName"></param>
        /// <param name="wantToNavigateToCaseFodler"></param>
        /// <returns></returns>
        private string AddTestCaseEntityRecord(HomePage homePage, RemoteWebDriver driver, string caseEntityText, string firstName, string lastName, bool wantToNavigateToCaseFodler = true)
        {
            // Adds one case record through the primary 'Create Test Case Entity Folder' action on
            // the current folder page. It returns the new case folder's id, read from the FolderId
            // parameter of the URL the browser lands on, and callers pass that id to
            // DeleteCreatedCaseEntity's SQL path. Each lookup here is bounded by this seven-second
            // wait.
            WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(7));

            // Add the data.
            homePage.WaitUntilSpinnerGone();
            PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);
            portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "Create Test Case Entity Folder");

            // Find the 'TestCaseEntityFolder' dialog
            IWebElement createCaseEntityDialog = WebElementHelper.GetDialogByTitle(waitableDriver, "Create Test Case Entity Folder");
            FrameworkUnitTestAssertion.AssertNotNull(createCaseEntityDialog, "Dialog with title: 'Create Test Case Entity Folder' is not displayed");

            // Name is entered first. [data-path*=Name] is a substring match that also matches the
            // FirstName and LastName paths, and the value check in EnterCaseEntityData reads the
            // first matching input in document order.
            EnterCaseEntityData(waitableDriver, "Name", caseEntityText);
            EnterCaseEntityData(waitableDriver, "FirstName", firstName);
            EnterCaseEntityData(waitableDriver, "LastName", lastName);

            // Click on Ok button.
            IWebElement okButton = waitableDriver.GetElementByCssSelector(".dp-button:contains('OK')");
            FrameworkUnitTestAssertion.AssertNotNull(okButton, "Fail : Ok button not found on 'Create Test Case Entity Folder' dialog.");
            okButton.Click();
            // After the OK click, the spinner is waited out and then the portal spinner, before
            // the page model is rebuilt for the page the browser is now showing.
            homePage.WaitUntilSpinnerGone();
            homePage.WaitForPortalSpinner();

            // Refresh the home page.
            homePage = new HomePage(driver);

            // After creation the browser must be on the 'Case View' page, and the active page name
            // is compared ignoring case.
            FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsPagePresent("Case View"), "Fail: Unable to find 'Case View' page link.");
            FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.ActivePage.Equals("Case View",StringComparison.OrdinalIgnoreCase), "Unable to find 'Case View' page link.");

            // Create case data and verify on timeline.
            IWebElement caseText = waitableDriver.GetElementByCssSelector($".FolderDataTextBlock:contains('{caseEntityText}')");
            FrameworkUnitTestAssertion.AssertNotNull(caseText, "Fail : Added case entity record not found on 'Case View' folder.");

            // Im my current session get folderId.
            Uri uri = new Uri(driver.Url);
            UriBuilder uriBuilder = new UriBuilder(uri);
            // ParseQueryString decodes the query part of the current URL, and Get returns the
            // FolderId value, or null when the parameter is absent. For a URL ending in
            // '?FolderId=abc&x=1', the result is 'abc'.
            var folderId = System.Web.HttpUtility.ParseQueryString(uriBuilder.Query).Get("FolderId");

            // When navigation is wanted, the folder page is opened again and the new record's row
            // must be visible in its report. The spinner waits go through the earlier homePage
            // object, which shares the same driver.
            if (wantToNavigateToCaseFodler)
            {
                HomePage caseFolderHomePage = new HomePage(driver, testCaseEntityFolderId, "Folder View");
                homePage.WaitForPortalSpinner();

                homePage.WaitUntilSpinnerGone();

                IWebElement parentFolderCaseRecord = waitableDriver.GetElementByCssSelector($".ReportViewerPart .dp-report-grid-viewer__row:contains('{caseEntityText}'):visible");
                FrameworkUnitTestAssertion.AssertNotNull(parentFolderCaseRecord, "Fail : Added case entity record not found on 'TestCaseEntityFolder' folder.");

                homePage.WaitUntilSpinnerGone();
            }

            // Returned whether or not the browser was moved back to the folder.
            return folderId;
        }

        /// <summary>
        /// Work on:
        /// 1) Enter text on case entity input.
        /// </summary>
        /// <param name="waitableDriver"></param>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        private void EnterCaseEntityData(WebDriverWait waitableDriver, string propertyName, string propertyValue)
        {
            // Find the in textbox and enter data.
            IWebElement caseEntityPropertyInput = waitableDriver.GetElementByCssSelector($"[data-path*={propertyName}] input[type=text]");
            // Types propertyValue into the property's text input and retries until a jQuery read
            // of the input returns exactly that value. On each mismatch it looks the input up
            // again, clears it and retypes. The one-second sleeps let the input settle before each
            // read.
            FrameworkUnitTestAssertion.AssertNotNull(caseEntityPropertyInput, $"Fail : Case entity '{propertyName}' property input on 'Create Test Case Entity Folder' dialog does not found.");
            caseEntityPropertyInput.SendKeys(propertyValue);
            Thread.Sleep(TimeSpan.FromSeconds(1));

            string valueEnteredProperly = waitableDriver.UntilWithoutTimeout(d =>
            {
                IJavaScriptExecutor jsExecutor = d as IJavaScriptExecutor;
                if (jsExecutor != null)
                {
                    // The variable named length holds the input's value. A null value from an
                    // input that is not found becomes an empty string through Convert.ToString,
                    // which matches only an empty propertyValue.
                    object length = jsExecutor.ExecuteScript($"return $('[data-path*={propertyName}] input[type=text]').val()");
                    if (Convert.ToString(length) != propertyValue)
                    {
                        caseEntityPropertyInput = waitableDriver.GetElementByCssSelector($"[data-path*={propertyName}] input[type=text]");
                        FrameworkUnitTestAssertion.AssertNotNull(caseEntityPropertyInput, $"Fail : Case entity '{propertyName}' property input on 'Create Test Case Entity Folder' dialog does not found.");
                        caseEntityPropertyInput.Clear();
                        caseEntityPropertyInput.SendKeys(propertyValue);
                        Thread.Sleep(TimeSpan.FromSeconds(1));
                        return null;
                    }
                    else
                        return "Value entered properly.";
                }
                return null;
            });
            FrameworkUnitTestAssertion.AssertNotNull(valueEnteredProperly, "Fail : Value not entered properly.");
        }

        /// <summary>
        /// Delete the case entity row using the context menu action or directly from the database.
        /// </summary>
        /// <param name="waitableDriver"></param>
        /// <param name="driver"></param>
        /// <param name="caseEntityId"></param>
        /// <param name="wantToDeleteByOrm"></param>
        private void DeleteCreatedCaseEntity(WebDriverWait waitableDriver, RemoteWebDriver driver, string caseEntityId, bool wantToDeleteByOrm = true)
        {
            // Removes a case record in one of two ways. With wantToDeleteByOrm false, it works
            // through the UI on the current page: it right-clicks the row whose text is
            // caseEntityId, chooses Manage and then 'Delete Folder', and submits the 'Delete'
            // property grid dialog. Otherwise it deletes by SQL from test_case_entity_folder and
            // entity_folder, matching the id against entity_id and folder_id.
            DynamicORM dynamicORM = new DynamicORM();
            if (!wantToDeleteByOrm)
            {
                // The page model binds to whatever page the browser shows, so callers must already
                // be on the test case folder page that holds this report part.
                HomePage homePage = new HomePage(driver);
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                homePage.WaitForPortalSpinner();

                reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(caseEntityId);

                // Click on the delete action.
                ContextMenu contextMenu = new ContextMenu(driver);
                contextMenu
                    .HoverOnAction("Manage")
                    .ClickOnSubAction("Delete Folder");
                homePage.WaitUntilSpinnerGone();

                // Handling confirm flow.
                PropertyGridDialog propertyGridDialog = new PropertyGridDialog(homePage, "Delete", true, true);
                propertyGridDialog.IsColumnPropertyEditorDialog = true;
                propertyGridDialog.SubmitValueOnPropertyGrid();
                propertyGridDialog.IsDialogClosed();
            }
            else
            {
                // A null id becomes empty, and every single quote is doubled so the id stays
                // inside the SQL string literals; for example, an id of a'b is written as 'a''b'.
                // The same value is used in both statements, which run as one query string.
                string escapedCaseEntityId = (caseEntityId ?? string.Empty).Replace("'", "''");
                dynamicORM.RunQuery($"Delete from test_case_entity_folder where entity_id = '{escapedCaseEntityId}'; Delete from entity_folder where folder_id = '{escapedCaseEntityId}';");
            }
        }
        /// <summary>
        /// Runs once after all tests and writes back the ShowRootCaseFolder value captured in Init,
        /// saving it through the same accessor.
        /// </summary>
        [OneTimeTearDown]
        public void Teardown()
        {
            // Change root case folder property value.
            CaseManagementSettings caseManagementSettint = ModuleSettingsAccessor<CaseManagementSettings>.GetSettings();
            caseManagementSettint.ShowRootCaseFolder = initialShowCaseFolderValue;
            ModuleSettingsAccessor<CaseManagementSettings>.SaveSettings();
        }
        #endregion

        [Test]
        public void FolderExtensionFlowAndPage()
        {
            // Creates a 'Create Car' folder extension entity from the folder tree's Add menu and
            // fills four Data fields in the property grid. It then focuses the added folder,
            // checks that its page is 'Car Details' with the record in the header data part, and
            // runs the primary 'Send Notification' action, expecting a popup that mentions 'Car
            // details'.
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                HomePage homePage = new HomePage(driver, "ab87b38e-96c6-11e6-9bd2-902b34b80ee3");
                homePage.WaitForPortalSpinner();

                // Get report viewer part present on folder page.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                homePage.WaitUntilSpinnerGone();

                ClickOnFolderEntityAction(homePage, "Create Car");

                // Entity data fill on property grid.
                PropertyGridDialog propertyGridDialog = new PropertyGridDialog(homePage, "Create Car", true, true);
                propertyGridDialog.IsColumnPropertyEditorDialog = true;

                // Editors here are found by data path, the Name member under Data, rather than by
                // label as in CreateServiceMethod.
                StringEditor editorName = propertyGridDialog.PropertyGrid.GetEditorByDataPath<StringEditor>("Data", "Name");
                editorName.Text = "Honda Ballade";

                StringEditor editorColor = propertyGridDialog.PropertyGrid.GetEditorByDataPath<StringEditor>("Data", "Color");
                editorColor.Text = "Red";

                StringEditor editorModel = propertyGridDialog.PropertyGrid.GetEditorByDataPath<StringEditor>("Data", "Model");
                editorModel.Text = "Ballade";

                StringEditor editorYear = propertyGridDialog.PropertyGrid.GetEditorByDataPath<StringEditor>("Data", "Year");
                // Year goes through a StringEditor, so it is entered as text.
                editorYear.Text = "1987";

                propertyGridDialog.SubmitValueOnPropertyGrid();
                propertyGridDialog.IsDialogClosed();

                // Accepting focus on added entity extension and verifying the page.
                try
                {
                    // The added folder is focused by its parent folder name and by the Name value
                    // typed above, so the two must match.
                    WebElementHelper.GetFocusOnAddedFolder(homePage, "Datatypes Testing", "Honda Ballade");
                    WebElementHelper.DetectLoadingOverlay(waitableDriver, "#loading-overlay");

                    // verify panel added to the page.
                    string pageName = Convert.ToString(driver.ExecuteScript("return Decisions.Navigation.currentPageName"));
                    // The page name comes from a navigation global in the browser through
                    // ExecuteScript. Equals is exact and case-sensitive, so it must read 'Car
                    // Details'.
                    FrameworkUnitTestAssertion.Assert(pageName.Equals("Car Details"),
                                 $"Fail : Invalid page name. Expected : 'Car Details' and getting : {pageName}");

                    IWebElement headerPartData = waitableDriver.GetElementByCssSelector(".ReportDataGridPreview_Panel span:contains('Honda Ballade')");
                    FrameworkUnitTestAssertion.AssertNotNull(headerPartData, "Fail : Unable to find added folder extension entity record on page 'folder header data' part.");

                    // Click on 'Send Notification' action.
                    PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);
                    portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "Send Notification");

                    // Assert notification is present or not.
                    IWebElement notification = waitableDriver.GetElementByCssSelector("li.NotificationPOPUP:contains('Car details')");
                    // jQuery's :contains is case-sensitive, so the popup must contain 'Car
                    // details' with a lower-case d.
                    FrameworkUnitTestAssertion.AssertNotNull(notification, "Fail : After delete flow pop-up not found.");
                }
                finally
                {
                }
            });
        }

        /// <summary>
        /// Flow with process data form.
        /// </summary>
        [Test]
        public void FlowWithProcessDataForm()
        {
            // Start flow.
            FlowExecutionStateInstruction flowStatus = FlowEngine.Start(flowId:"73417a95-f959-11e8-9e92-902b34b80ee3");
            // A flow is started by id through FlowEngine before the browser runs. The run-flow
            // page must then show a dynamic data grid with exactly one row whose FlowID and
            // FlowName cells hold the expected values. The finally block deletes entity_folder
            // rows whose entity_name contains FlowExecutionProcessData, along with every row of
            // UnitTests_DatatypesTesting_TestFlowExtensionData.
            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    RunFlowPage runFlowPage = new RunFlowPage(driver,"78dbe4cd-f95d-11e8-9e92-902b34b80ee3");
                    runFlowPage.WaitUntilSpinnerGone();

                    // find the dynamic data grid and assert details.
                    SilverDynamicDataGrid silverDynamicDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("15829ce8-cc53-404d-b666-e11bd7b561a8");
                    SilverButton fetchDetailsButton = runFlowPage.GetComponentByID<SilverButton>("9c0a5925-8df5-473a-93cf-092a7032bcfa");

                    FrameworkUnitTestAssertion.Assert(silverDynamicDataGrid.IsLoaded,
                        "Fail: dataGridWithProcessDataForm is not loaded on the form.");


                    // Assert total number of row
                    int rowCount = silverDynamicDataGrid.TotalRowCount();
                    // The row count is checked before the cell values, so an extra or absent row
                    // fails here with both counts in the message.
                    FrameworkUnitTestAssertion.Assert(rowCount == 1,
                        $"Data grid row count does not matched, expected row count is '1' and getting {rowCount}");

                    // Verify all rows data on grid.
                    FrameworkUnitTestAssertion.Assert(silverDynamicDataGrid.HasCellsValueMatchedByColumnNameWithWait("FlowID", new string[] { "0b93acc3-9c49-11e7-b72d-9cb6d0e06c46" }, 10),
                        "Fail : Data grid 'FlowID' column values does not update. Expected is '0b93acc3-9c49-11e7-b72d-9cb6d0e06c46', and actual is " + string.Join(",", silverDynamicDataGrid.GetCellValuesFromAllrowsByColumnName("FlowID")));

                    // HasCellsValueMatchedByColumnNameWithWait is given 10. On failure, the
                    // message lists the column's actual values joined by commas.
                    FrameworkUnitTestAssertion.Assert(silverDynamicDataGrid.HasCellsValueMatchedByColumnNameWithWait("FlowName", new string[] { "SilverNumberBox - BasicTest" }, 10), 
                        "Fail : Data grid 'FlowName' column values does not matched. Expected is 'SilverNumberBox - BasicTest' and actual is " + string.Join(",", silverDynamicDataGrid.GetCellValuesFromAllrowsByColumnName("FlowName")));
                }
                finally
                {
                    // Delete created orm.
                    DynamicORM dynamicORM = new DynamicORM();
                    // LIKE with % on both sides matches any entity_name that contains the text.
                    // The next statement has no WHERE clause and deletes every row in its table.
                    dynamicORM.RunQuery($"Delete from entity_folder where entity_name like '%FlowExecutionProcessData%'");
                    dynamicORM.RunQuery($"Delete from UnitTests_DatatypesTesting_TestFlowExtensionData");
                }
            });
        }

        /// <summary>
        /// Case entity flow extension testing.
        /// </summary>
        [Test]
        public void EntityExtensionCreateAction()
        {
            // Opens a folder by id, clicks the FirstToy row to open the report slider, and runs
            // the slider's primary 'Show Toy Data' action. It then checks that the form's dynamic
            // data grid shows ToyBus in the first data row and Ludo in the second, at zero-based
            // :eq indices 1 and 2.
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                HomePage homePage = new HomePage(driver, "bd1fce0a-2f2e-11e7-9bfb-902b34b80ee3");
                homePage.WaitForPortalSpinner();

                // Assert first toy present on folder.
                IWebElement reportRow = waitableDriver.GetElementByCssSelector(
                    ".reportViewerData .dp-report-grid-viewer__row .dp-report-grid-viewer__cell:contains('FirstToy')");
                FrameworkUnitTestAssertion.AssertNotNull(reportRow, "Fail : First toy data does not visible on 'Entity Extension Folder'.");

                // Click on reportviewer row.
                reportRow.Click();

                ReportSlider reportSlider = new ReportSlider(homePage);
                // The slider must be displayed before its entity details action bar is used. The
                // string is the context added to the failure message.
                reportSlider.AssertSliderDisplayed(true, "After clicking on the report default action row.");

                // Click on action.
                reportSlider.EntityDetails.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "Show Toy Data");
                homePage.WaitForPortalSpinner();

                // Assert data grid.
                IWebElement dataGrid = waitableDriver.GetElementByCssSelector("#c574a509-bb19-4dac-933e-fd5f2fe3d1c8 table[id^='reportGrid_']");
                // table[id^='reportGrid_'] matches a table whose id starts with that prefix, so
                // the generated rest of the id does not matter.
                FrameworkUnitTestAssertion.AssertNotNull(dataGrid, "Fail : Dynamic data grid does not visible on the form.");

                // Assert added records
                IWebElement firstRecordData = waitableDriver.GetElementByCssSelector("#c574a509-bb19-4dac-933e-fd5f2fe3d1c8 table[id^='reportGrid_'] tr:eq(1) td:contains(ToyBus)");
                FrameworkUnitTestAssertion.AssertNotNull(firstRecordData, "Fail : First toy details does not found on the dynamic data grid.");

                IWebElement secondRecordData = waitableDriver.GetElementByCssSelector("#c574a509-bb19-4dac-933e-fd5f2fe3d1c8 table[id^='reportGrid_'] tr:eq(2) td:contains(Ludo)");
                FrameworkUnitTestAssertion.AssertNotNull(secondRecordData, "Fail : Second toy details does not found on the dynamic data grid.");
            });
        }
        #region Helper methods

        /// <summary>
        /// Clicking on the created folder entity.
        /// </summary>
        /// <param name="homePage"></param>
        /// <param name="actionName"></param>
        private void ClickOnFolderEntityAction(HomePage homePage, string actionName)
        {
            // Right click on the folder.
            ContextMenu contextMenu = homePage.LeftPanel.FolderTree.ContextClickOnSelectedNode();

            // Execute the action for create the entity.
            contextMenu.HoverOnAction("Add")
                .HoverOnSubAction("Entity [User Defined]")
                .ClickOnSubCategoryAction(actionName);
        }

        #endregion
        #endregion
    }
}
