/*
 * Runs browser tests that create each kind of database integration entity (stored procedure,
 * table, view, SQL query and table relationship) through the portal's create wizard, then check
 * that the new entity appears as a row in the folder's report grid. Each test runs inside
 * WebTestRunner.RunTest, opens the home page on the shared folder ID and calls
 * CreateDatabaseInetgrationEntity with a template name before stepping through the wizard pages.
 * Across the tests, the same component IDs find the connection grid, the first-page button, the
 * later-page button and the report viewer. The row each test creates is deleted by a direct
 * DynamicORM query in a finally block, so that cleanup runs whether or not the grid checks inside
 * the try block pass.
 */
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Sliders;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.DatabaseIntegration
{
    /// <summary>
    /// The fixture keeps no fields of its own beyond the folder constant; each test builds fresh
    /// page objects from the driver it is handed, so tests do not share page state.
    /// </summary>
    [FrameworkUnitTestCategory("Data Types And Integration")]
    [TestFixture]
    public class DatabaseIntegrationTest : BaseUnitTest
    {
        /// <summary>
        /// Every test opens this folder in "List" mode. The entities are created in it, and its
        /// report viewer is where each test looks for the new row.
        /// </summary>
        private const string DATABASE_INTEGRATION_FOLDER_ID = "d2f381f2-1348-11e9-9e96-902b34b80ee3";

        [Test]
        public void AddProcedure()
        {
            // RunTest supplies the Selenium driver. All page objects and assertions in this test
            // live inside the lambda and use only that driver.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, DATABASE_INTEGRATION_FOLDER_ID, "List");
                // Waits for the portal spinner first, because the notification box and action bar
                // used by the helper are not reliably present until the page has finished loading.
                homePage.WaitForPortalSpinner();

                // The template label "Add Procedure" must match the create dialog's template text
                // exactly. It decides which wizard the FormDialog below wraps.
                CreateDatabaseInetgrationEntity(driver, homePage, "Add Procedure");

                FormDialog formDialog = new FormDialog(homePage);
                // The first wizard page is the same in the procedure, table, view and query
                // wizards: a connection property grid plus a button with this ID that acts as NEXT
                // here. In AddTable and AddView the same ID is used again later as the SAVE button
                // on the last page.
                SilverPropertyGrid silverPropertyGrid = formDialog.GetComponentByID<SilverPropertyGrid>("49252c37-987f-4547-8aa7-e62343cf0a8e");
                SilverButton silverButton = formDialog.GetComponentByID<SilverButton>("62f92354-56e1-4a4b-a5fc-23baa75cac2f");
                FrameworkUnitTestAssertion.Assert(silverPropertyGrid.IsLoaded, "Fail: SilverPropertyGrid is not loaded on the Database Integration dialog");
                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "Fail: SilverButton as 'NEXT' is not loaded on the Database Integration dialog");

                ComboEditor connectionName = silverPropertyGrid.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "Connection", "ConnectionName" });
                // The test only reads the connection and never picks one. It relies on the wizard
                // opening with "LOCAL CONNECTION" already selected, and it fails here if that
                // default differs.
                FrameworkUnitTestAssertion.Assert(connectionName.GetCurrentValue() == "LOCAL CONNECTION", $"Fail: Combo editor selected value does not matched. Expected is 'LOCAL CONNECTION' and actual is '{ connectionName.GetCurrentValue()}'");
                silverButton.Click();
                // This test waits on the home page spinner after NEXT, while the other wizards
                // wait on the form dialog's own spinner.
                homePage.WaitUntilSpinnerGone();

                // The second page's grid is found by an ID that AddQuery also uses for its query
                // settings grid. Its IsLoaded check confirms that the NEXT click moved the wizard
                // forward.
                SilverPropertyGrid silverProcedurePropertyGrid = formDialog.GetComponentByID<SilverPropertyGrid>("11ef0636-c0c3-4940-8631-c3343f69324c");
                FrameworkUnitTestAssertion.Assert(silverProcedurePropertyGrid.IsLoaded, "Fail: After clicking on 'Next' button procedure definition property grid is not loaded.");

                ComboEditor procedureName = silverProcedurePropertyGrid.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "Procedure Definition", "ProcedureName" });
                StringEditor nameDefinition = silverProcedurePropertyGrid.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Procedure Definition", "NameDefinition" });
                BoolEditor returnsData = silverProcedurePropertyGrid.PropertyGrid.GetEditorByDataPath<BoolEditor>(new string[] { "Procedure Definition", "ReturnsData" });
                string procedureValue = "dbo.GetAllFoldersForAccount";

                // Picking a procedure from the drop-down fills NameDefinition with the same
                // string. MatchTextWithWait polls for that value with a limit of 10 before the
                // assertion gives up.
                procedureName.ClickOnDropDownButton().SelectItem(procedureValue);
                FrameworkUnitTestAssertion.Assert(nameDefinition.MatchTextWithWait(procedureValue, 10), $"Fail: Procedure definition name does not matched after selecting procedure. Expected is '{procedureValue}' and actual is '{nameDefinition.Text}'");

                // Clears the auto-filled procedure name before typing, so the stored name is
                // exactly "TestProcedure". That is the value the grid assertion and the cleanup
                // query both look for.
                nameDefinition.Clear();
                nameDefinition.Text = "TestProcedure";
                FrameworkUnitTestAssertion.Assert(nameDefinition.MatchTextWithWait("TestProcedure", 10), $"Fail: Procedure definition name does not matched after giving it a new name. Expected is 'TestProcedure' and actual is '{nameDefinition.Text}'");

                // Turns on ReturnsData before the parameters are edited and the wizard is closed.
                returnsData.Value = true;

                LinkArrayEditor allParameters = silverProcedurePropertyGrid.PropertyGrid.GetEditorByDataPath<LinkArrayEditor>(new string[] { "Procedure Definition", "AllParameters" });
                // The input parameters editor is a link array. Edit(0) opens the first parameter
                // in its own property grid dialog, so the procedure must take at least one
                // parameter.
                LinkArrayEditor inputParameters = silverProcedurePropertyGrid.PropertyGrid.GetEditorByDataPath<LinkArrayEditor>(new string[] { "Input Parameters", "Parameters" });

                inputParameters.Edit(0);
                string inputPropertyDialog = "Edit Define Values of Input Parameters to run the Stored Procedure and create the DataStructure";
                // The nested dialog is found by its full title text. It is marked as a column
                // property editor dialog so that its editors are looked up in that layout.
                PropertyGridDialog propertyGridDialog = new PropertyGridDialog(formDialog, inputPropertyDialog, true, true);
                propertyGridDialog.IsColumnPropertyEditorDialog = true;
                StringEditor defaultValue = propertyGridDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Configuration", "DefaultValue" });
                // Gives the first input parameter a default value. Going by the dialog title, the
                // wizard uses these values to run the stored procedure and build its data
                // structure.
                defaultValue.Text = "ADMINISTRATOR ACCOUNT";
                // Submits the nested grid, which returns control to the outer wizard before its
                // closing button is clicked.
                propertyGridDialog.SubmitValueOnPropertyGrid();

                // The button ID used for NEXT on later pages of the other wizards closes the
                // procedure wizard here. Waiting for the dialog to close makes sure the report
                // viewer underneath can be reached.
                SilverButton colsePropertyGridButton = formDialog.GetComponentByID<SilverButton>("61cd09b3-3774-4f06-b614-9ac257f24d94");
                colsePropertyGridButton.Click();
                formDialog.WaitForFormDialogClosed();

                // Only the checks are inside the try block. The finally clause then removes the
                // created definition even when an assertion throws.
                try
                {
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    // Switches the report viewer to Grid mode, because GridView assertions act on
                    // the grid layout.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Checks the "Name" column starting at row index 0 against a one-element
                    // array, so the new procedure is expected as the first listed row.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Name", 0, new string[] { "TestProcedure" }, "Fail: Table 'Test Procedure' does not created.");
                }
                finally
                {
                    DynamicORM dynamicORM = new DynamicORM();
                    // Deletes by entity_name from the procedure definition table. The literal must
                    // equal the name typed into NameDefinition, or the row survives and later runs
                    // find a leftover entry.
                    dynamicORM.RunQuery("Delete from database_procedure_definition where entity_name = 'TestProcedure'");
                }
            });
        }

        [Test]
        public void AddTable()
        {
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, DATABASE_INTEGRATION_FOLDER_ID, "List");
                homePage.WaitForPortalSpinner();
                // Asserts that the top bar header is visible before its notification icon is used.
                FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.IsDisplayed(), "Fail: Top bar header is not visible.");

                NotificationBox notificationBox = new NotificationBox(homePage);
                // Closes pending notifications with a limit of 2, then opens the notification
                // panel from the header icon. HasNotification(10) confirms the panel appeared.
                notificationBox.CheckAndCloseNotification(2);
                homePage.TopBar.Header.ClickOnNotificationIcon();
                FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.HasNotification(10), "Fail: Notification box is not displayed after clicking on the notification icon");
                NotificationBox notification = new NotificationBox(homePage);
                // A second NotificationBox wraps the panel now opened and switches it to "Current
                // Session" with a JavaScript click before the create flow starts.
                notification.NotificationSwitch().ExecuteJSClickOnAction("Current Session");
                // The helper closes notifications again (limit 20) and then opens the "Add Table"
                // template.
                CreateDatabaseInetgrationEntity(driver, homePage, "Add Table");

                FormDialog formDialog = new FormDialog(homePage);
                SilverPropertyGrid silverPropertyGrid = formDialog.GetComponentByID<SilverPropertyGrid>("49252c37-987f-4547-8aa7-e62343cf0a8e");
                SilverButton silverButton = formDialog.GetComponentByID<SilverButton>("62f92354-56e1-4a4b-a5fc-23baa75cac2f");
                FrameworkUnitTestAssertion.Assert(silverPropertyGrid.IsLoaded, "Fail: SilverPropertyGrid is not loaded on the Database Integration dialog");
                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "Fail: SilverButton as 'NEXT' is not loaded on the Database Integration dialog");

                ComboEditor connectionName = silverPropertyGrid.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "Connection", "ConnectionName" });
                FrameworkUnitTestAssertion.Assert(connectionName.GetCurrentValue() == "LOCAL CONNECTION", $"Fail: Combo editor selected value does not matched. Expected is 'LOCAL CONNECTION' and actual is '{ connectionName.GetCurrentValue()}'");
                silverButton.Click();
                // Waits on the dialog's own spinner so the second page's combo exists before it is
                // looked up.
                formDialog.WaitUntilSpinnerGone();

                // The combo ID is shared with AddView's second page, where it holds view names
                // instead of table names.
                SilverCombo silverCombo = formDialog.GetComponentByID<SilverCombo>("ad5a8d0c-fa00-48c8-8f29-6f407455c483");
                FrameworkUnitTestAssertion.Assert(silverCombo.IsLoaded, "Fail: SilverCombo as 'Table Name' is not loaded on the Database Integration dialog");
                // On pages after the first, NEXT has a different ID from the first-page button, so
                // the variable is re-bound to the new button.
                silverButton = formDialog.GetComponentByID<SilverButton>("61cd09b3-3774-4f06-b614-9ac257f24d94");
                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "Fail: SilverButton as 'NEXT' is not loaded on the Database Integration dialog");

                // Runs the helper's notification check with a waitable driver (limit 60) before
                // the combo is used.
                WebElementHelper.CheckNotification(WebTestsHelper.GetWaitableDriver(driver, 60), driver);
                // Selects the table whose definition is created. The same name is used by the grid
                // check, the slider title check and the cleanup query.
                silverCombo.SelectItem("dbo.email_address");
                FrameworkUnitTestAssertion.Assert(silverCombo.Text == "dbo.email_address", $"Fail: The table name does not select from the drop-down list, expected is 'dbo.entity_account',but getting '{ silverCombo.Text }'");
                silverButton.Click();
                formDialog.WaitUntilSpinnerGone();

                // The third page shows the table definition name text box. Its IsLoaded check
                // confirms the second NEXT was accepted.
                SilverTextBox tableName = formDialog.GetComponentByID<SilverTextBox>("1a35a771-b90d-42fe-871d-ce36c0e8a810");
                FrameworkUnitTestAssertion.Assert(tableName.IsLoaded, "Fail: SilverTextBox for 'Table Definition Name' is not displayed");

                // Looks NEXT up again on the new page instead of reusing the earlier reference. It
                // then advances to the final page.
                silverButton = formDialog.GetComponentByID<SilverButton>("61cd09b3-3774-4f06-b614-9ac257f24d94");
                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "Fail: SilverButton as 'NEXT' is not loaded on the Database Integration dialog");
                silverButton.Click();
                formDialog.WaitUntilSpinnerGone();

                try
                {
                    // On the final page, the first-page button ID acts as SAVE. Saving happens
                    // inside the try block, so cleanup runs even if the dialog-closed assertion
                    // fails.
                    SilverButton silverSaveButton = formDialog.GetComponentByID<SilverButton>("62f92354-56e1-4a4b-a5fc-23baa75cac2f");
                    silverSaveButton.Click();
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(formDialog.IsDialogClosed(), "Fail: Database Integration dialog is not closed after clicking on SAVE button.");

                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Waits for the report viewer's spinner after switching to Grid, so
                    // IsViewLoaded and IsRowPresent do not run against a grid that is still
                    // reloading.
                    reportViewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer with Grid view is not loaded on 'Designer Page Filter Test' designer folder.");
                    // IsRowPresent polls with a limit of 10 for a row named after the selected
                    // table.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("dbo.email_address", 10), "Fail: 'Table 'dbo.email_address' does not created.");

                    // Selecting the row opens the report slider with that entity's details. The
                    // title and "Connection String" property checks confirm it is a table
                    // definition entity.
                    reportViewerPart.ReportViewer.GridView.SelectEntity("dbo.email_address");
                    ReportSlider reportSlider = new ReportSlider(homePage);
                    reportSlider.AssertSliderDisplayed(true, "After clicking on the DatabaseTableDefinition entity Big Details Layer,");
                    reportSlider.EntityDetails.AssertEntityTitle("dbo.email_address");
                    FrameworkUnitTestAssertion.Assert(reportSlider.EntityDetails.PropertiesPanel.HasProperty("Connection String"), "Fail: 'Connection String' property is not shown on properties panel of DatabaseTableDefinition entity.");
                    // "Manage Additional Access" opens a new window. SwitchToNextWindow moves the
                    // driver to it, so the following homePage calls act on that window.
                    reportSlider.EntityDetails.ActionMenu.ClickOnAction("Manage Additional Access");
                    NewWindowPage pattern = homePage.SwitchToNextWindow();
                    homePage.WaitForPortalSpinner();
                    // The new window's URL must contain the base URL followed by
                    // "/Primary/StudioH". The failure message reports the URL read through the
                    // returned window object.
                    FrameworkUnitTestAssertion.Assert(homePage.IsURLContains(JaltaTec.UnitTests.Tests.Utilities.Helpers.GetBaseUrl() + "/Primary/StudioH"), $"URL does not matched when clicked on the 'Manage Additional Access' action. Expected URL should contain: '{JaltaTec.UnitTests.Tests.Utilities.Helpers.GetBaseUrl() + "/Primary/StudioH" }', Received URL - '{pattern.GetCurrentURL()}'");
                    PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);
                    // The action bar is looked up on the new window and given a limit of 5 to
                    // load. The test then checks its primary "Add Access Pattern" action and its
                    // secondary "All" action.
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionBarLoadedWithWait(5), "Fail: Portal action bar not loaded on the new window which is displayed when clicked on the 'Manage Additional Access' action");
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.HasActionByCategory(ActionCategory.Primary, "Add Access Pattern"), "Primary action as 'Add Access Pattern' is not displayed on the action bar");
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.HasActionByCategory(ActionCategory.Secondary, "All"), "Secondary action as 'All' is not displayed on the action bar");
                }
                finally
                {
                    DynamicORM dynamicORM = new DynamicORM();
                    // The finally clause removes the table definition row by the selected table
                    // name.
                    dynamicORM.RunQuery("Delete from database_table_definition where entity_name = 'dbo.email_address'");
                }
            });

        }

        [Test]
        public void AddView()
        {
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, DATABASE_INTEGRATION_FOLDER_ID, "List");
                homePage.WaitForPortalSpinner();

                NotificationBox notificationBox = new NotificationBox(homePage);
                // Waits until a notification is shown, so the helper's CheckAndCloseNotification
                // has something to close before the action bar is used.
                notificationBox.WaitUntillNotificationDisplayed();
                CreateDatabaseInetgrationEntity(driver, homePage, "Add View");

                FormDialog formDialog = new FormDialog(homePage);
                SilverPropertyGrid silverPropertyGrid = formDialog.GetComponentByID<SilverPropertyGrid>("49252c37-987f-4547-8aa7-e62343cf0a8e");
                SilverButton silverButton = formDialog.GetComponentByID<SilverButton>("62f92354-56e1-4a4b-a5fc-23baa75cac2f");
                FrameworkUnitTestAssertion.Assert(silverPropertyGrid.IsLoaded, "Fail: SilverPropertyGrid is not loaded on the Database Integration dialog");
                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "Fail: SilverButton as 'NEXT' is not loaded on the Database Integration dialog");

                ComboEditor connectionName = silverPropertyGrid.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "Connection", "ConnectionName" });
                FrameworkUnitTestAssertion.Assert(connectionName.GetCurrentValue() == "LOCAL CONNECTION", $"Fail: Combo editor selected value does not matched. Expected is 'LOCAL CONNECTION' and actual is '{ connectionName.GetCurrentValue()}'");
                silverButton.Click();
                formDialog.WaitUntilSpinnerGone();

                // The second page's combo here lists database views. The same component ID is used
                // for the table combo in AddTable.
                SilverCombo silverCombo = formDialog.GetComponentByID<SilverCombo>("ad5a8d0c-fa00-48c8-8f29-6f407455c483");
                FrameworkUnitTestAssertion.Assert(silverCombo.IsLoaded, "Fail: SilverCombo as 'View Name' is not loaded on the Database Integration dialog");
                silverButton = formDialog.GetComponentByID<SilverButton>("61cd09b3-3774-4f06-b614-9ac257f24d94");
                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "Fail: SilverButton as 'NEXT' is not loaded on the Database Integration dialog");
                WebElementHelper.CheckNotification(WebTestsHelper.GetWaitableDriver(driver, 60), driver);
                // Selects the view to import. Its name flows into the definition name box, the
                // grid check and the cleanup query.
                silverCombo.SelectItem("dbo.vwAllAccountPermsForFolder");
                FrameworkUnitTestAssertion.Assert(silverCombo.Text == "dbo.vwAllAccountPermsForFolder", $"Fail: The table name does not select from the drop-down list, expected is 'dbo.entity_account',but getting '{ silverCombo.Text }'");
                silverButton.Click();
                formDialog.WaitUntilSpinnerGone();

                SilverTextBox viewTextBox = formDialog.GetComponentByID<SilverTextBox>("1a35a771-b90d-42fe-871d-ce36c0e8a810");
                FrameworkUnitTestAssertion.Assert(viewTextBox.IsLoaded, "Fail: SilverTextBox for 'View Definition Name' is not displayed");

                silverButton = formDialog.GetComponentByID<SilverButton>("61cd09b3-3774-4f06-b614-9ac257f24d94");
                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "Fail: SilverButton as 'NEXT' is not loaded on the Database Integration dialog");
                // The definition name text box is pre-filled with the selected view name. This
                // asserts that value and does not type a new one.
                FrameworkUnitTestAssertion.Assert(viewTextBox.Text == "dbo.vwAllAccountPermsForFolder", $"Fail: View name does not matched. Expected is 'dbo.vwAllAccountPermsForFolder' and actual is '{viewTextBox.Text }'");
                silverButton.Click();

                formDialog.WaitUntilSpinnerGone();
                // The final page's SAVE uses the first-page button ID. In this test the save and
                // the wait for the dialog to close run before the try block.
                SilverButton silverSaveButton = formDialog.GetComponentByID<SilverButton>("62f92354-56e1-4a4b-a5fc-23baa75cac2f");
                FrameworkUnitTestAssertion.Assert(silverSaveButton.IsLoaded, "Fail: SilverButton as 'Save' is not loaded on the Database Integration dialog");
                silverSaveButton.Click();
                formDialog.WaitForFormDialogClosed();

                try
                {
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    // Switches to Grid and waits for the spinner before checking that the view
                    // name is the first row of the "Name" column.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewerPart.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Name", 0, new string[] { "dbo.vwAllAccountPermsForFolder" }, $"Fail: Table 'dbo.email_address' does not created.", 10, true);
                }
                finally
                {
                    DynamicORM dynamicORM = new DynamicORM();
                    // Deletes the view definition row by the selected view name.
                    dynamicORM.RunQuery("Delete from database_view_definition where entity_name = 'dbo.vwAllAccountPermsForFolder'");
                }
            });
        }

        [Test]
        public void AddQuery()
        {
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, DATABASE_INTEGRATION_FOLDER_ID, "List");
                homePage.WaitForPortalSpinner();

                NotificationBox notificationBox = new NotificationBox(homePage);
                notificationBox.WaitUntillNotificationDisplayed();
                CreateDatabaseInetgrationEntity(driver, homePage, "Add Query");

                FormDialog formDialog = new FormDialog(homePage);
                SilverPropertyGrid silverPropertyGrid = formDialog.GetComponentByID<SilverPropertyGrid>("49252c37-987f-4547-8aa7-e62343cf0a8e");
                SilverButton silverButton = formDialog.GetComponentByID<SilverButton>("62f92354-56e1-4a4b-a5fc-23baa75cac2f");
                FrameworkUnitTestAssertion.Assert(silverPropertyGrid.IsLoaded, "Fail: SilverPropertyGrid is not loaded on the Database Integration dialog");
                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "Fail: SilverButton as 'NEXT' is not loaded on the Database Integration dialog");

                ComboEditor connectionName = silverPropertyGrid.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "Connection", "ConnectionName" });
                FrameworkUnitTestAssertion.Assert(connectionName.GetCurrentValue() == "LOCAL CONNECTION", $"Fail: Combo editor selected value does not matched. Expected is 'LOCAL CONNECTION' and actual is '{ connectionName.GetCurrentValue()}'");
                silverButton.Click();
                formDialog.WaitUntilSpinnerGone();

                // The query wizard has two pages. Its second page is a property grid found by the
                // same ID as the procedure wizard's second page, and it holds the query settings.
                SilverPropertyGrid silverQueryPropertyGrid = formDialog.GetComponentByID<SilverPropertyGrid>("11ef0636-c0c3-4940-8631-c3343f69324c");
                FrameworkUnitTestAssertion.Assert(silverQueryPropertyGrid.IsLoaded, "Fail: SilverPropertyGrid as 'Query Settings' is not loaded on the Database Integration dialog");

                StringEditor silverTextBox = silverQueryPropertyGrid.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Query Settings", "Name" });
                BoolEditor returnData = silverQueryPropertyGrid.PropertyGrid.GetEditorByDataPath<BoolEditor>(new string[] { "Query Settings", "ReturnData" });
                LongTextEditor query = silverQueryPropertyGrid.PropertyGrid.GetEditorByDataPath<LongTextEditor>(new string[] { "Query Settings", "Query" });
                // On this page the later-page button ID acts as OK and closes the wizard directly,
                // with no further page.
                SilverButton okButton = formDialog.GetComponentByID<SilverButton>("61cd09b3-3774-4f06-b614-9ac257f24d94");
                FrameworkUnitTestAssertion.Assert(okButton.IsLoaded, "Fail: SilverButton as 'OK' is not loaded on the Database Integration dialog");

                silverTextBox.Text = "FetchPersonInfo";
                // The long text editor's Text takes an array of strings. Here the whole query is a
                // single element that reads non-deleted rows from a test table.
                string[] SQLQuery = { "Select * from UnitTests_UITesting_PageControls_ReportViewer_PersonInfo where deleted = 0" };
                query.Text = SQLQuery;
                okButton.Click();
                // The query's name is set to "FetchPersonInfo" before OK. The grid check and the
                // cleanup both depend on that exact name.
                formDialog.WaitForFormDialogClosed();

                try
                {
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Name", 0, new string[] { "FetchPersonInfo" }, $"Fail: Table 'dbo.email_address' does not created.");
                }
                finally
                {
                    DynamicORM dynamicORM = new DynamicORM();
                    // Deletes the query definition row by the name typed into the Name editor.
                    dynamicORM.RunQuery("Delete from database_query_definition where entity_name = 'FetchPersonInfo'");
                }
            });
        }

        [Test]
        public void AddRelationShip()
        {
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, DATABASE_INTEGRATION_FOLDER_ID, "List");
                homePage.WaitForPortalSpinner();

                NotificationBox notificationBox = new NotificationBox(homePage);
                notificationBox.WaitUntillNotificationDisplayed();
                CreateDatabaseInetgrationEntity(driver, homePage, "Add Relationship");

                // The relationship template opens a property grid dialog titled "Add Relationship"
                // instead of a multi-page FormDialog, so its editors are reached through that
                // dialog's PropertyGrid.
                PropertyGridDialog formDialog = new PropertyGridDialog(homePage, "Add Relationship", true, true);
                formDialog.IsColumnPropertyEditorDialog = true;
                StringEditor nameDefinition = formDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Relationship Information", "NameDefinition" });
                ComboEditor connectionName = formDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "Connection", "ConnectionName" });

                // Sets the relationship name first. The grid check and the cleanup query use
                // exactly this string.
                nameDefinition.Text = "ElementRegistrationAndFolderEntityRealtionship";
                // Choosing the connection makes the grid reload, which is shown by the spinner
                // wait after the assertion.
                connectionName.ClickOnDropDownButton().SelectItem("LOCAL CONNECTION");
                FrameworkUnitTestAssertion.Assert(connectionName.Text == "LOCAL CONNECTION", $"Fail: Selected option value does not matched. Expected is 'LOCAL CONNECTION' and actual is '{connectionName.Text}'.");
                formDialog.WaitUntilSpinnerGone();

                // The dialog object is rebuilt after each spinner wait, so its editors are looked
                // up again in the refreshed grid rather than through stale references.
                formDialog = new PropertyGridDialog(homePage, "Add Relationship", true, true);
                ComboEditor fromTable = formDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "From", "FromTable" });
                ComboEditor tofromTable = formDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "To", "ToTable" });
                // Picks the source table and then looks up FromField only after that choice, so
                // the field list comes from entity_folder.
                fromTable.ClickOnDropDownButton().SelectItem("entity_folder");
                ComboEditor fromField = formDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "From", "FromField" });
                // Chooses folder_id as the source field, then waits for the grid to refresh before
                // the target side is set.
                fromField.ClickOnDropDownButton().SelectItem("folder_id");
                formDialog.WaitUntilSpinnerGone();

                formDialog = new PropertyGridDialog(homePage, "Add Relationship", true, true);
                formDialog.IsColumnPropertyEditorDialog = true;
                tofromTable = formDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "To", "ToTable" });
                // The target side is set the same way: table element_registration and then field
                // entity_folder_id, the column that pairs with the source folder_id.
                tofromTable.ClickOnDropDownButton().SelectItem("element_registration");
                ComboEditor toField = formDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "To", "ToField" });
                toField.ClickOnDropDownButton().SelectItem("entity_folder_id");
                // Waits, with a limit of 5, for validation markers on the target field to clear
                // before the grid is submitted.
                toField.Validation.WaitUntilAllValidationsGone(5);
                formDialog.SubmitValueOnPropertyGrid();
                formDialog.PropertyGrid.IsPropertyGridClosed();

                try
                {
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // After submission, the new relationship must be the first row of the "Name"
                    // column in the report grid.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Name", 0, new string[] { "ElementRegistrationAndFolderEntityRealtionship" }, "Fail: Relationship 'ElementRegistrationAndFolderEntityRealtionship' does not created.");
                }
                finally
                {
                    DynamicORM dynamicORM = new DynamicORM();
                    // Removes the relationship definition row by the name typed into
                    // NameDefinition.
                    dynamicORM.RunQuery("Delete from table_relationship_definition where entity_name = 'ElementRegistrationAndFolderEntityRealtionship'");
                }
            });
        }

        /// <summary>
        /// Shared entry point for every test: closes notifications (limit 20), asserts that the
        /// action bar shows (limit 5), opens the secondary "All" menu, chooses "Create
        /// DataTypes/Integration", and in the create dialog picks the "Database Integration"
        /// category and the template named by databaseEntity. The home page must already be loaded.
        /// The caller wraps whichever dialog the template opens, after the final portal spinner
        /// wait here.
        /// </summary>
        private void CreateDatabaseInetgrationEntity(RemoteWebDriver driver, HomePage homePage, string databaseEntity)
        {
            NotificationBox notificationBox = new NotificationBox(homePage);
            notificationBox.CheckAndCloseNotification(20);

            PortalActionsBar actionBar = new PortalActionsBar(homePage);
            FrameworkUnitTestAssertion.Assert(actionBar.IsDisplayed(5), "Fail: Portal action bar is not displayed.");

            actionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
            ContextMenu contextMenu = new ContextMenu(driver);
            // The context menu is located through the driver, not the home page, and given a limit
            // of 10 to appear after the "All" click.
            FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(10), "Fail: Action menu is not opening after clicking on 'All' secondary action.");
            contextMenu.ClickOnAction("Create DataTypes/Integration");

            CreateEntityDialog createEntityDialog = homePage.GetCreateEntityDialog("Create DataTypes/Integration");
            createEntityDialog.SelectCategory("Database Integration");
            // Template selection is last because the category must be chosen first for the
            // template list to show; the spinner wait that follows lets the wizard dialog finish
            // opening.
            createEntityDialog.SelectTemplate(databaseEntity);
            homePage.WaitForPortalSpinner();
        }
    }
}
