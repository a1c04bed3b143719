/*
 * Drives the report designer in a browser through Selenium to check its behaviour from start to
 * finish. Each test runs inside WebTestRunner.RunTest, which supplies a RemoteWebDriver. The test
 * opens the home page on the report designer folder, creates a report through CreateReport,
 * changes it and runs it in a dialog. It then closes the designer and reopens the report from the
 * folder's report list to check what persisted. Each new designer session needs a fresh
 * ReportDesigner built on the same driver. The element registration id from CreateReport is shared
 * between the test body and its finally block, which deletes the report afterwards; the second
 * test also creates a user account beforehand and deletes it there.
 */
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    [TestFixture]
    public partial class ReportDesignerTest : BaseUnitTest
    {


        /// <summary>
        /// Checks a new report's defaults: one "Data" view, no data source, filters or fields, and
        /// an empty preview. It then adds the Faculty source and two fields and runs the report.
        /// After closing and reopening, it confirms that the source and both fields remain, and
        /// that removing the source also clears its fields.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // The delegate receives the driver for this run, and all UI work and cleanup happen
            // inside it.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // Declared before the try so the finally block can reach it; it stays null until
                // CreateReport assigns it through its out parameter.
                string elementRegID = null;
                try
                {
                    // Opens the folder identified by REPORT_DESIGNER_FOLDER_ID in "List" mode;
                    // waiting for the spinner keeps later lookups from running before the portal
                    // has loaded.
                    HomePage homePage = new HomePage(driver, REPORT_DESIGNER_FOLDER_ID, "List");
                    homePage.WaitForPortalSpinner();
                    string reportName;

                    // CreateReport returns the open designer, the registration id used for cleanup
                    // and the report name used later to find the report's row in the list.
                    ReportDesigner reportDesigner = CreateReport(driver, out elementRegID, homePage, out reportName);

                    // With no source added, the designer must hold exactly the default "Data"
                    // view, which also appears under quick add.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.AddedViewsCount == 1, $"Fail: Not getting expected added view count after creating a report, expected count as '1' but getting '{reportDesigner.AddedViewsCount}'.");
                    reportDesigner.AssertAddedViews(new string[] { "Data" }, "Fail: By default 'Data' view is not added on report designer.");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.HasViewUnderDesignerQuickAdd("Data"), "Fail: By default 'Data' view is not added under quick add designer on report designer.");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.AddedDataSourceCount == 0, $"Fail: Not getting expected added data source count after creating a report, expected count as '0' but getting '{reportDesigner.AddedDataSourceCount}'.");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.AddedFiltersCount == 0, $"Fail: Not getting expected added filter count after creating a report, expected count as '0' but getting '{reportDesigner.AddedFiltersCount}'.");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.AddedDataFieldsCount == 0, $"Fail: Not getting expected added data field count after creating a report, expected count as '0' but getting '{reportDesigner.AddedDataFieldsCount}'.");
                    // Neither View SQL nor the filter action may be enabled while nothing is
                    // added; they turn on in stages, View SQL after a source and the filter action
                    // after fields.
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.IsViewSQLButtonEnabled(), "Fail: 'View SQL' button is disabled by default after creating a report when no data source is added.");
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.IsFilterActionEnabled(), "Fail: Filter action button is disabled by default after creating a report when no data source is added.");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.IsViewLoaded(), "Fail: Grid view is not loaded under preview when data view is selected on report designer.");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.HasNoDataWithWait(), "Fail: No data to display message is not displayed under preview when no view is selected on report designer.");

                    // Adding a source alone enables View SQL but not the filter action, which
                    // needs at least one data field.
                    reportDesigner.AddDataSource("Faculty");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataSourceAdded("Faculty"), "Fail: 'Faculty' data source is not added on report designer.");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsViewSQLButtonEnabled(), "Fail: 'View SQL' button does not gets enabled after adding a data source on report designer.");
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.IsFilterActionEnabled(), "Fail: Filter action button gets enabled after adding a data source when no data field is selected on report designer.");

                    reportDesigner.AddDataFields(new string[] { "First Name", "Last Name" });
                    reportDesigner.AssertAddedDataFields(new string[] { "First Name", "Last Name" }, "Fail: Correct data fields are not added after adding it on report designer.");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsFilterActionEnabled(), "Fail: Filter action button does not gets enabled after adding a data fields on report designer.");
                    // Adding fields must enable the filter action without showing a filter count,
                    // and the preview must stop showing its no-data message.
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.IsFilterCountDisplayed(2), "Fail: Filter action count is displayed after adding a data fields on report designer.");
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.GridView.HasNoDataWithWait(), "Fail: No data to display message is still displayed on under preview when added data fields on report designer.");

                    // RunReportAndAssertGridViewLoaded opens the run dialog for reportName; the
                    // row check then waits up to 10 seconds for the grid to hold exactly four data
                    // rows.
                    RunReportDialog runReportDialog = RunReportAndAssertGridViewLoaded(reportDesigner, reportName);
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(10)), $"Fail: Not getting expected number of rows on report after running it, expected number of rows as '4' but getting '{runReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'.");
                    CloseRunReportDialog(runReportDialog);

                    // The test waits for the designer to close before it touches the home page, so
                    // the next lookup does not hit designer elements.
                    reportDesigner.Header.Close();
                    reportDesigner.WaitUntilDesignerClosed();

                    // The list part is found by a fixed component id and switched to grid mode,
                    // because the row lookup and the row action below go through its grid view.
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(reportName), $"Fail: '{reportName}' report is not present on 'Report Designer' designer project.");
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(reportName, "Edit Report");
                    // The earlier page object belongs to the closed designer, so a new one is
                    // built for the session that "Edit Report" opened.
                    reportDesigner = new ReportDesigner(driver);
                    string designerEntityName = reportDesigner.Header.DesignerEntityName;
                    FrameworkUnitTestAssertion.Assert(designerEntityName == reportName, "Fail: Correct report name is not displayed on designer header after editing report, expected '" + reportName + "' but getting '" + designerEntityName + "'");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataSourceAdded("Faculty"), "Fail: 'Faculty' data source is not added on report designer after editing report.");

                    // The count is read once for the failure message, and the assertion reads the
                    // property again.
                    int addedDataFieldsCount = reportDesigner.AddedDataFieldsCount;
                    FrameworkUnitTestAssertion.Assert(reportDesigner.AddedDataFieldsCount == 2, $"Fail: Not getting expected data fields count after editing report, expected count as '2' but getting '{addedDataFieldsCount}'.");

                    // Removing the source must also drop the two fields that came from it, which
                    // leaves the preview empty again.
                    reportDesigner.RemoveDataSource("Faculty");
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.IsDataSourceAdded("Faculty", 2), "Fail: 'Faculty' data source doesn't get removed after removing it on report designer.");

                    addedDataFieldsCount = reportDesigner.AddedDataFieldsCount;
                    FrameworkUnitTestAssertion.Assert(reportDesigner.AddedDataFieldsCount == 0, $"Fail: Added data fields does not gets removed after removing data source, expected added data field count as '0' but getting '{addedDataFieldsCount}'.");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.HasNoDataWithWait(), "Fail: No data to display message is not displayed under preview after removing data source.");
                }
                finally
                {
                    // Runs whether the test passed or failed, and deletes the report's element
                    // registration by the id that CreateReport produced.
                    new ORM<ElementRegistration>().Delete(elementRegID);
                }
            });
        }

        /// <summary>
        /// Repeats the create, run and reopen flow as a newly made designer user and builds a
        /// grouped report. It checks the grouping in the preview and at run time, then removes the
        /// grouped field and saves. It also checks that a rename dismissed with Don't Save is lost.
        /// </summary>
        [Test]
        public void CreatingReportUsingDesignerAccountTest()
        {
            // Setup runs under the current user context before any browser starts, so the account
            // already has its DESIGNERS group membership and full folder permission when it logs
            // in.
            AbstractUserContext activeUserContext = UserContextHolder.GetCurrent();
            Account account = WebElementHelper.CreateNewAccount(true);
            AccountService.Instance.AddAccountToGroups(activeUserContext, account.AccountID, new string[]
                {GroupService.Instance.GetByGroupName(activeUserContext, "DESIGNERS").GroupId});
            FolderService.Instance.AddAccountPermission(activeUserContext, REPORT_DESIGNER_FOLDER_ID, account.AccountID,
                FolderPermission.All);
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                string elementRegID = null;
                try
                {
                    // Passing the account's email and password makes the home page log in as that
                    // account; the header user name check confirms the login.
                    HomePage homePage = new HomePage(driver, REPORT_DESIGNER_FOLDER_ID, "List",
                        account.EmailAddress, account.GetPassword(account));
                    homePage.WaitForPortalSpinner();
                    string userName = homePage.TopBar.Header.UserName;
                    FrameworkUnitTestAssertion.Assert(userName == account.EmailAddress, "Fail: User name on portal header is not matching when logged in with new user, Expected '" + account.EmailAddress + "'but Getting '" + userName + "'.");

                    // The report name comes back through an inline out variable and is used later
                    // to find and reopen the report.
                    ReportDesigner reportDesigner = CreateReport(driver, out elementRegID, homePage, out string reportName);

                    reportDesigner.AddDataSource("Faculty");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataSourceAdded("Faculty"), "Fail: 'Faculty' data source is not added on report designer.");

                    reportDesigner.AddDataFields(new string[] { "First Name", "Is Married" });
                    reportDesigner.AssertAddedDataFields(new string[] { "First Name", "Is Married" }, "Fail: Correct data fields are not added after adding it on report designer.");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.IsViewLoaded(), "Fail: Grid view is not loaded under preview when data view is selected on report designer.");
                    reportDesigner.GridView.AssertExpectedColumnNames(new string[] { "First Name", "Is Married" }, "Fail: Added data fields are not displayed under preview.");
                    // The preview must list these four values in this order under First Name; the
                    // same list is checked again in the run dialog.
                    reportDesigner.GridView.AssertColumnValues("First Name", 0, new string[] { "Steve", "Martina", "Shane", "Mike" }, "Fail: Added data fields are not displayed With correct values under preview.");

                    // The filter layer opens from the filter action. Applying a grouping on "Is
                    // Married" reloads the preview, so the spinner wait comes before the group
                    // headers are read: "False" then "True", one for each boolean value.
                    reportDesigner.ClickOnFilterAction();
                    GridViewFilterLayer gridViewFilterLayer = new GridViewFilterLayer(driver);
                    gridViewFilterLayer.AddGrouping("Is Married").Apply();
                    reportDesigner.WaitUntilSpinnerGone();
                    reportDesigner.GridView.AssertGroupingRowHeader(new string[] { "False", "True" }, "Fail: Not getting expected group header under preview after applying grouping on 'Is Married' column.");

                    // The grouping applied in the designer must carry over to the run dialog,
                    // which shows the same group headers and names.
                    RunReportDialog runReportDialog = RunReportAndAssertGridViewLoaded(reportDesigner, reportName);
                    runReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "False", "True" }, "Fail: Not getting expected group header at run time when grouping is applied on 'Is Married' column.");
                    runReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new string[] { "Steve", "Martina", "Shane", "Mike" }, "Fail: Not getting correct values under 'First Name' column on run report dialog.");
                    CloseRunReportDialog(runReportDialog);

                    reportDesigner.Header.Close();
                    reportDesigner.WaitUntilDesignerClosed();

                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded on the grid view.");
                    // Waiting for the part's spinner after the grid loads lets the new report's
                    // row appear before the test looks for it.
                    reportViewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(reportName), $"Fail: '{reportName}' report is not present on 'Report Designer' designer project.");

                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(reportName, "Edit Report");
                    reportDesigner = new ReportDesigner(driver);
                    string designerEntityName = reportDesigner.Header.DesignerEntityName;
                    FrameworkUnitTestAssertion.Assert(designerEntityName == reportName, "Fail: Correct report name is not displayed on designer header after editing report, expected '" + reportName + "' but getting '" + designerEntityName + "'");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataSourceAdded("Faculty"), "Fail: 'Faculty' data source is not added on report designer after editing report.");

                    // After reopening, both fields and the grouping must still be present.
                    int addedDataFieldsCount = reportDesigner.AddedDataFieldsCount;
                    FrameworkUnitTestAssertion.Assert(reportDesigner.AddedDataFieldsCount == 2, $"Fail: Not getting expected data fields count after editing report, expected count as '2' but getting '{addedDataFieldsCount}'.");
                    reportDesigner.GridView.AssertGroupingRowHeader(new string[] { "False", "True" }, "Fail: Not getting expected group header under preview after editing the report.");

                    // Removing the field that carries the grouping must leave only First Name in
                    // both the field list and the preview columns.
                    reportDesigner.RemoveDataField("Is Married");
                    reportDesigner.AssertAddedDataFields(new string[] { "First Name" }, "Fail: Correct data fields are not displayed when removing grouped data field.");
                    reportDesigner.GridView.AssertExpectedColumnNames(new string[] { "First Name" }, "Fail: Correct data field is not displayed under preview when removing grouped data field.");

                    // Save on the header opens the "Save Report" dialog, and the test confirms
                    // there through that dialog's Save.
                    reportDesigner.Header.Save();
                    ElementRegistrationDialog elementRegistrationDialog = new ElementRegistrationDialog(reportDesigner, "Save Report");
                    elementRegistrationDialog.Save();

                    // The rename goes through the filter layer's column editor. The Title in the
                    // column's property grid dialog is cleared and set to "Edited", and applying
                    // the layer shows the new name in the field list.
                    reportDesigner.ClickOnFilterAction();
                    gridViewFilterLayer = new GridViewFilterLayer(driver);
                    gridViewFilterLayer.ClickOnEditColumn("First Name");
                    PropertyGridDialog propertyGridDialog = new PropertyGridDialog(reportDesigner, "Edit First Name", true, true);
                    StringEditor stringEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Title");
                    stringEditor.Clear();
                    stringEditor.Text = "Edited";
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    gridViewFilterLayer.Apply();
                    reportDesigner.WaitUntilSpinnerGone();
                    reportDesigner.AssertAddedDataFields(new string[] { "Edited" }, "Fail: Correct data fields are not displayed when renaming a data field.");
                    // Closing after the unsaved rename brings up the "Save Report" dialog, and
                    // choosing Don't Save discards the rename.
                    reportDesigner.Header.ClickOnCloseIcon();
                    elementRegistrationDialog = new ElementRegistrationDialog(reportDesigner, "Save Report");
                    elementRegistrationDialog.DontSave();
                    reportDesigner.WaitUntilDesignerClosed();

                    // The reopened report must show "First Name" rather than "Edited", which shows
                    // that the earlier save was kept and the later rename was not.
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(reportName, "Edit Report");
                    reportDesigner = new ReportDesigner(driver);
                    reportDesigner.AssertAddedDataFields(new string[] { "First Name" }, "Fail: Correct data fields are not displayed when editing report after clicking on Don't Save.");
                    reportDesigner.GridView.AssertExpectedColumnNames(new string[] { "First Name" }, "Fail: Correct data field is not displayed under preview when editing report after clicking on Don't Save.");
                }
                finally
                {
                    // Deletes the report registration first and then the test account, whether or
                    // not the test passed.
                    new ORM<ElementRegistration>().Delete(elementRegID);
                    new ORM<Account>().Delete(account, true);
                }
            });
        }
    }
}
