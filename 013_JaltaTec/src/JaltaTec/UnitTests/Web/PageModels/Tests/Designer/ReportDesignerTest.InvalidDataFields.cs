using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Editors.Data_Structure_Editor;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    public partial class ReportDesignerTest : BaseUnitTest
    {
        /// <summary>
        /// Checksin Name : "DataStructure Cette_ReportEntity Is UsedIn Report Designer".
        /// Testing of creating entity data structure, adding on report designer, update its field name from data structure and
        /// then assert the expected column with its values.
        /// </summary>
        [Test]
        public void InvalidDataFieldsTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Declared outside the try so the finally block can revert the report. It stays
                // null if the test fails before the designer opens, and the null-conditional call
                // at cleanup then skips the revert.
                ReportDesigner reportDesigner = null;
                // Declared outside the try because the table cleanup in the finally block builds
                // the table name from it. It stays null if the test fails before the name is
                // assigned.
                string entityName = null;
                try
                {
                    // Step : Go to page by its navigation URL.
                    HomePage homePage = new HomePage(driver, REPORT_DESIGNER_FOLDER_ID, "List");
                    homePage.WaitForPortalSpinner();

                    // Step : Click to create 'Create DataTypes/Integration'.
                    PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);
                    portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create DataTypes/Integration");

                    // Step : Select Entity as template.
                    CreateEntityDialog createEntityDialog = homePage.GetCreateEntityDialog("Create DataTypes/Integration");
                    createEntityDialog.SelectTemplate("Entity");
                    homePage.WaitUntilSpinnerGone();

                    // Step : Enter data structure name.
                    DataStructure dataStructure = new DataStructure(driver, true);
                    // This name also determines the folder labels at lines 85 and 180, the type
                    // name removed at cleanup and the backing table name.
                    entityName = "InvalidDataFieldTesting";
                    dataStructure.DataStructureName = entityName;

                    // Step : Add data structure field and add invalid fields.
                    var members = new List<DataMemberInfo>() {
                        new DataMemberInfo(){ DataMemberName = "FullName" },
                        new DataMemberInfo(){ DataMemberName = "Age", DataMemberType = "Int32" }
                    };
                    // FullName is given no type, so it is created with the editor's default member
                    // type; only Age is set to Int32.
                    dataStructure.AddNewDataMembers(members.ToArray());

                    // Step : Wait for alert message display that 'fields not saved'.
                    dataStructure.WaitUntilAllGlobalIssuesIsGone();

                    // Step : Save data structure.
                    dataStructure.SaveDataStructure();
                    dataStructure.WaitForDialogToClose();
                    dataStructure.WaitUntilSpinnerGone();
                    // Step : Assert Notification pop up which displayed after creation of any entity data structure.
                    FrameworkUnitTestAssertion.Assert(homePage.IsNotificationPopupVisible(60),
                        "Fail: Notification pop - up is not displayed after adding user defined entity.");

                    // Step : Go to report page.
                    ReportViewerPart reportPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with Grid View");

                    // Step : Assert created entity data structure folder is present.
                    string dataStructureFolderName = entityName + " Configuration";
                    // A longer wait is used here because the new structure's folder may take time
                    // to appear in the grid after the first save.
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsRowPresent(dataStructureFolderName, 60),
                        "Fail: Created entity data structure is not present on 'Report Designer' " + "Designer Project".ToLower() + ".");

                    // Step : Add default entity.
                    reportPart.ReportViewer.GridView.ExecuteActionForRow(dataStructureFolderName, "Add Default Entity");
                    PropertyGridDialog propertyGridDialog = new PropertyGridDialog(homePage, "Add Default Entity");
                    StringEditor stringEditorField = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                    stringEditorField.Text = "First";
                    stringEditorField = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("FullName");
                    stringEditorField.Text = "Mike James";
                    var intEditorField = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Age");
                    // The member was declared Int32, so its editor is a digits editor and takes an
                    // integer value.
                    intEditorField.ValueAsInt = 23;
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    // Checking that the dialog closed confirms the record was accepted before the
                    // grid is queried again.
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogClosed(),
                        "Fail: 'Add Default Entity' property grid dialog does not gets closed after submitting its value.");

                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsRowPresent(dataStructureFolderName, 10),
                        "Fail: Created entity data structure is not present on 'Report Designer' " + "Designer Project".ToLower() + ".");

                    // Step : Add another default entity.
                    reportPart.ReportViewer.GridView.ExecuteActionForRow(dataStructureFolderName, "Add Default Entity");
                    propertyGridDialog = new PropertyGridDialog(homePage, "Add Default Entity");
                    stringEditorField = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                    stringEditorField.Text = "Second";
                    stringEditorField = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("FullName");
                    stringEditorField.Text = "Robert Williams";
                    intEditorField = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Age");
                    intEditorField.ValueAsInt = 30;
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogClosed(),
                        "Fail: 'Add Default Entity' property grid dialog does not gets closed after submitting its value.");

                    // Step : Assert Report is present, then go into report designer.
                    string reportName = "BlankReport";
                    // The report is expected to exist before the test starts. The checkpoint
                    // revert in the finally block restores it afterwards.
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsRowPresent(reportName, 10), "Fail: '" + reportName + "' report is not present on " + "Designer Project".ToLower() + ".");
                    reportPart.ReportViewer.GridView.ExecuteActionForRow(reportName, "Edit Report");

                    // Step : Wait until designer is loaded and get the designer.
                    reportDesigner = new ReportDesigner(driver);

                    // Step : Assert that the report designer report name is correct.
                    string expectedReportName = reportName;
                    string actualReportName = reportDesigner.Header.DesignerEntityName;
                    FrameworkUnitTestAssertion.Assert(actualReportName == expectedReportName,
                        $"Fail: Correct report name is not displayed on designer header after editing report, expected '{expectedReportName}' but getting '{actualReportName}'");

                    // Step : Add new data source.
                    reportDesigner.AddDataSource("Invalid Data Field Testing");

                    // Step : Assert added data source on the report designer.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataSourceAdded("Invalid Data Field Testing"),
                        "Fail: 'Invalid Data Field Testing' data source is not added on report designer.");

                    // Step : Add data fields.
                    string[] expectedColumnNames = new string[] { "Full Name", "Age" };
                    reportDesigner.AddDataFields(expectedColumnNames);

                    // Step : Assert the added data fields.
                    reportDesigner.AssertAddedDataFields(expectedColumnNames,
                        "Fail: Correct data fields are not added after adding it on report designer.");

                    // Step : Assert the displayed columns on the preview panel.
                    reportDesigner.GridView.AssertExpectedColumnNames(expectedColumnNames,
                        "Fail: Added data fields are not displayed under preview.");

                    // Step : Assert the column values in preview panel.
                    string[] columnValues1 = new string[] { "Mike James", "Robert Williams" };
                    // The second argument is the column's position in the preview grid and must
                    // match the order in which the fields were added, with Full Name first.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.ColumnHasExpectedValuesWithWait(expectedColumnNames[0], 0, columnValues1),
                        "Fail: 'Full Name' column does not has correct values under preview, Expected : " + string.Join(", ", columnValues1));

                    string[] columnValues2 = new string[] { "23", "30" };
                    // Ages are compared as the grid displays them, as text, in record creation
                    // order.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.ColumnHasExpectedValuesWithWait(expectedColumnNames[1], 1, columnValues2),
                        "Fail: 'Age' column does not has correct values under preview, Expected : " + string.Join(", ", columnValues2));

                    // Step : Close report designer.
                    reportDesigner.Header.Close();
                    // Closing the designer with unsaved changes raises a save dialog, which must
                    // be confirmed before the designer can close.
                    var registrationDialog = new ElementRegistrationDialog(reportDesigner, "Save Report");
                    registrationDialog.Save();
                    reportDesigner.Header.WaitForSaving();
                    reportDesigner.WaitUntilDesignerClosed();
                    homePage.WaitUntilSpinnerGone();
                    // Step : Reload/Referesh page.
                    homePage.TopBar.NavigationBar.ClickOnRefreshIcon();
                    homePage.WaitUntilSpinnerGone();
                    // Refreshing the page does not actually resolve whatever weird state we end up in.
                    homePage = new HomePage(driver);

                    // Step : Go to report page.
                    reportPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report is not loaded in grid view.");

                    // Step : Assert created entity data structure folder is present.
                    dataStructureFolderName = entityName + " [UnitTests.UITesting.DesignerTesting.ReportDesigner]";
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsRowPresent(dataStructureFolderName, 10),
                        "Fail: Created entity data structure folder is not present on 'Report Designer' " + "Designer Project".ToLower() + ".");

                    // Step : Go to data structure editor.
                    reportPart.ReportViewer.GridView.ExecuteActionForRow(dataStructureFolderName, "Edit Defined Data Structure");
                    // The editor is opened on the existing structure. Renaming goes through the
                    // relationship name, and the checks that follow confirm the member names
                    // changed.
                    dataStructure = new DataStructure(driver, true);
                    dataStructure.UpdateRelationshipNameForMember("FullName", "NewFullName");
                    dataStructure.UpdateRelationshipNameForMember("Age", "UpdatedAge");
                    FrameworkUnitTestAssertion.Assert(dataStructure.HasDataMemberWithName("NewFullName"),
                        "Fail : Data structure field name does not renamed, expected name as 'NewFullName'.");
                    FrameworkUnitTestAssertion.Assert(dataStructure.HasDataMemberWithName("UpdatedAge"),
                        "Fail : Data structure field name does not renamed, expected name as 'UpdatedAge'.");
                    dataStructure.SaveDataStructure();
                    dataStructure.WaitForDialogToClose();
                    homePage.WaitUntilSpinnerGone();

                    // Step : Assert Notification pop up which displayed after updation of entity data structure.
                    FrameworkUnitTestAssertion.Assert(homePage.IsNotificationPopupVisible(20),
                        "Fail: Notification pop-up is not displayed after updating user defined entity.");

                    // Step : Assert created entity data structure folder is present.
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsRowPresent(entityName + " Configuration", 10),
                        "Fail: Created entity data structure is not present on 'Report Designer' " + "Designer Project".ToLower() + ".");

                    // Step : Add another default entity.
                    reportPart.ReportViewer.GridView.ExecuteActionForRow(entityName + " Configuration", "Add Default Entity");
                    // The dialog now asks for the renamed members, so the editor labels must use
                    // the new names, not "FullName" and "Age".
                    propertyGridDialog = new PropertyGridDialog(homePage, "Add Default Entity");
                    stringEditorField = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                    stringEditorField.Text = "First";
                    stringEditorField = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("NewFullName");
                    stringEditorField.Text = "Bob Lee";
                    intEditorField = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("UpdatedAge");
                    intEditorField.ValueAsInt = 26;
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogClosed(),
                        "Fail: 'Add Default Entity' property grid dialog does not gets closed after submitting its value.");

                    // Step : Assert Report is present, then go into report designer.
                    reportPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsRowPresent(reportName, 10), "Fail: '" + reportName + "' report is not present on " + "Designer Project".ToLower() + ".");
                    reportPart.ReportViewer.GridView.ExecuteActionForRow(reportName, "Edit Report");

                    // Step : Wait until designer is loaded and get the designer.
                    reportDesigner = new ReportDesigner(driver);

                    // Step : Assert added data source on the report designer.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataSourceAdded("Invalid Data Field Testing"),
                        "Fail: 'Invalid Data Field Testing' data source is not added on report designer after editing it.");

                    // Step : Assert the added data fields.
                    reportDesigner.AssertAddedDataFields(expectedColumnNames,
                        "Fail: Correct data fields are not added on report designer after editing it.");

                    // Step : Assert that the renamed fields are displaying as invalid on report designer.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataFieldInvalid(expectedColumnNames[0]),
                        $"Fail: '{expectedColumnNames[0]}' data field is not displayed as invalid on report designer after renaming the field name of entity data structure.");
                    // Both original fields must be flagged, because a rename leaves the report
                    // pointing at member names that no longer exist.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataFieldInvalid(expectedColumnNames[1]),
                        $"Fail: '{expectedColumnNames[1]}' data field is not displayed as invalid on report designer after renaming the field name of entity data structure.");

                    // Step : Assert that the renamed data fields are present under quick add.
                    reportDesigner.OpenDataFieldQuickAddPanel();
                    var expectedNewFields = new string[] { "New Full Name", "Updated Age" };
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataFieldPresentUnderQuickAdd(expectedNewFields[0]),
                        $"Fail: '{expectedNewFields[0]}' data field is not present under data field quick add after renaming the field name of entity data structure.");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataFieldPresentUnderQuickAdd(expectedNewFields[1]),
                        $"Fail: '{expectedNewFields[1]}' data field is not present under data field quick add after renaming the field name of entity data structure.");

                    // Step : Add the renamed data fields, and assert the fields are added properly.
                    reportDesigner.AddDataFields(expectedNewFields);
                    // Adding the renamed fields does not remove the stale ones. The designer now
                    // lists four fields, old names first, in the order they were added.
                    var allExpectedColumnsNames = new string[] { expectedColumnNames[0], expectedColumnNames[1], expectedNewFields[0], expectedNewFields[1] };
                    reportDesigner.AssertAddedDataFields(allExpectedColumnsNames,
                        "Fail: Correct data fields are not added after adding the renamed data fields on report designer.");

                    // Step : Remove the invalid fields and assert fields are removed from the designer header.
                    reportDesigner.RemoveDataField(expectedColumnNames[0]);
                    reportDesigner.WaitUntilSpinnerGone();
                    reportDesigner.RemoveDataField(expectedColumnNames[1]);
                    reportDesigner.WaitUntilSpinnerGone();
                    // After both removals only the two renamed fields remain. The run output below
                    // is checked against exactly these.
                    reportDesigner.AssertAddedDataFields(expectedNewFields,
                        "Fail: Correct data fields are not displayed of report designer header when added renamed data field and removed invalid data fields.");

                    // Step : At runtime, assert the grid view has the renamed and other valid displaying columns.
                    var runReportDialog = RunReportAndAssertGridViewLoaded(reportDesigner, reportName);
                    runReportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(expectedNewFields,
                        "Fail: Correct column names are not displayed at runtime when added renamed data field and removed invalid data fields.");

                    // Step : Assert the column values in preview panel.
                    columnValues1 = new string[] { "", "", "Bob Lee" };
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(expectedNewFields[0], 0, columnValues1),
                        "Fail: 'New Full Name' column does not has correct values at runtime, Expected : " + string.Join(", ", columnValues1));

                    // Same three rows as the name column: two empty ages from the records created
                    // before the rename, then 26 from the record created after it.
                    columnValues2 = new string[] { "", "", "26" };
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(expectedNewFields[1], 1, columnValues2),
                        "Fail: 'Updated Age' column does not has correct values at runtime, Expected : " + string.Join(", ", columnValues2));

                    // Step : Close run report result dialog.
                    CloseRunReportDialog(runReportDialog);

                    // Step : Close report designer, assert it gets closed.
                    reportDesigner.Header.Close();
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDesignerGetsClosed(),
                        $"Fail: Designer expected to be closed after clicking on close icon.");
                    reportDesigner.WaitUntilSpinnerGone();

                    // Step : Reload/Referesh page.
                    homePage.TopBar.NavigationBar.RefreshPage();
                    homePage.WaitForPortalSpinner();
                    // As after the first refresh, the page object is rebuilt before any component
                    // is looked up.
                    homePage = new HomePage(driver);

                    // Step : Go to entity data structure folder.
                    reportPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Both checks are needed: the data must finish loading and the grid view must
                    // render before rows are searched.
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.IsDataLoaded(5), " report data not loaded on the page.");
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report is not loaded in the grid view.");

                    // Step : Assert created entity data structure folder is present.
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsRowPresent(dataStructureFolderName, 10),
                        "Fail: '" + dataStructureFolderName + "' data structure folder is not present on " + "Designer Project".ToLower() + ".");

                    // Step : Go to data structure editor, delete one field, assert it is deleted, and and save data structure.
                    reportPart.ReportViewer.GridView.ExecuteActionForRow(dataStructureFolderName, "Edit Defined Data Structure");
                    dataStructure = new DataStructure(driver, true);
                    // The deletion is confirmed in the editor before saving, so a failed save is
                    // not mistaken for a failed delete.
                    dataStructure.DeleteDataMembers(new string[] { "UpdatedAge" });
                    dataStructure.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(!dataStructure.HasDataMemberWithName("UpdatedAge"),
                        $"Fail: 'UpdatedAge' field does not gets deleted from data structure after deleting it .");
                    dataStructure.SaveDataStructure();
                    dataStructure.WaitForDialogToClose();
                    homePage.WaitUntilSpinnerGone();

                    // Step : Assert Notification pop up which displayed after creation of any entity data structure.
                    FrameworkUnitTestAssertion.Assert(homePage.IsNotificationPopupVisible(20),
                        "Fail: Notification pop-up is not displayed after updating user defined entity.");

                    // Step : Assert Report is present, then go into report designer.
                    reportPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsRowPresent(reportName, 10), "Fail: '" + reportName + "' report is not present on " + "Designer Project".ToLower() + ".");
                    reportPart.ReportViewer.GridView.ExecuteActionForRow(reportName, "Edit Report");

                    // Step : Wait until designer is loaded and get the designer.
                    reportDesigner = new ReportDesigner(driver);

                    // Step : Assert the added data fields.
                    reportDesigner.AssertAddedDataFields(expectedNewFields,
                        "Fail: Correct data fields are not added on report designer after editing it.");

                    // Step : Assert that the deleted field is displaying as invalid on report designer.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataFieldInvalid(expectedNewFields[1]),
                        $"Fail: '{expectedNewFields[1]}' data field is not displayed as invalid on report designer after deleting the field of entity data structure.");
                    // The negative check confirms that only the deleted member is flagged, and
                    // that the renamed field still bound to an existing member stays valid.
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.IsDataFieldInvalid(expectedNewFields[0]),
                        $"Fail: '{expectedNewFields[0]}' data field is displayed as invalid on report designer after deleting a field of entity data structure.");

                    // Step : Assert that data field is not present under quick add after deleting the field of data structure.
                    reportDesigner.OpenDataFieldQuickAddPanel();
                    // The deleted member must be gone from quick add, while the designer still
                    // lists it as an invalid field.
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.IsDataFieldPresentUnderQuickAdd(expectedNewFields[1]),
                        $"Fail: '{expectedNewFields[1]}' data field is present under data field quick add after deleting the field of entity data structure.");

                    // Step : At runtime, assert the grid view has the renamed and other valid displaying columns.
                    runReportDialog = RunReportAndAssertGridViewLoaded(reportDesigner, reportName);
                    // The run output omits the invalid field even though the designer still lists
                    // it, so only one column is expected.
                    runReportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(new string[] { expectedNewFields[0] },
                        "Fail: Correct column names are not displayed at runtime when deleted a added data field of entity data structure.");

                    // Step : Assert the column values in preview panel.
                    columnValues1 = new string[] { "", "", "Bob Lee" };
                    // Deleting the age field does not change the name column, so the same three
                    // values, two empty then "Bob Lee", are still expected.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(expectedNewFields[0], 0, columnValues1),
                        "Fail: 'New Full Name' column does not has correct values at runtime, Expected : " + string.Join(", ", columnValues1));

                    // Step : Close run report result dialog.
                    CloseRunReportDialog(runReportDialog);

                    reportDesigner.Header.Close();
                    reportDesigner.WaitUntilDesignerClosed();

                    // No refresh is done here; a new page object is built once the designer has
                    // closed.
                    homePage = new HomePage(driver);

                    // Step : Assert created entity data structure folder is present.
                    reportPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.IsDataLoaded(5), " report data not loaded on the page.");
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report is not loaded in the grid view.");

                    // Step : Assert created entity data structure folder is present.
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsRowPresent(dataStructureFolderName, 10),
                        "Fail: '" + dataStructureFolderName + "' data structure folder is not present on " + "Designer Project".ToLower() + ".");

                    // Step : Delete created entity data structure through 'Delete Defined Data Structure' option.
                    reportPart.ReportViewer.GridView.ExecuteActionForRow(dataStructureFolderName, "Delete Defined Data Structure");
                    var confirmationHandler = new ConfirmActionHandler(homePage, "Delete Defined Data Structure");
                    var expectedMessage = "Are you sure you want to delete this data structure ?";
                    // The message is compared exactly, including the space before the question
                    // mark. Any change in the dialog text fails this step.
                    var actualmessage = confirmationHandler.GetMessage();
                    FrameworkUnitTestAssertion.Assert(actualmessage == expectedMessage,
                       $"Fail: NOt getting correct message on the 'Delete Defined Data Structure' dialog, expected '{expectedMessage}' but getting '{actualmessage}'.");
                    confirmationHandler.ClickOnOkButton();
                    homePage.WaitUntilSpinnerGone();

                    // Step : Assert Notification pop up which displayed after deleting of entity data structure.
                    FrameworkUnitTestAssertion.Assert(homePage.IsNotificationPopupVisible(20), "Fail: Notification pop-up is not displayed after deleting user defined entity.");

                    // Step : Assert created entity data structure folder is not present.
                    FrameworkUnitTestAssertion.Assert(!reportPart.ReportViewer.GridView.IsRowPresent(dataStructureFolderName, 2),
                        "Fail: '" + dataStructureFolderName + "' data structure folder is still present on the " + "Designer Project".ToLower() + " after deleting it.");
                }
                finally
                {
                    // Only runs if the designer was reached. Restoring the named checkpoint undoes
                    // the data source and field edits saved to the shared report, so later runs
                    // open it in its starting state.
                    reportDesigner?.RevertToCheckPoint("Don't Delete This Checkpoint");
                    
                    // The full type name is the folder path followed by the entity name. It must
                    // stay in step with the value at line 58 and with the folder suffix used at
                    // line 180.
                    string typeDataStructureName = "UnitTests.UITesting.DesignerTesting.ReportDesigner.InvalidDataFieldTesting";
                    AbstractUserContext userContext = UserContextHolder.GetCurrent();
                    // Checked first so cleanup still succeeds when the test already deleted the
                    // structure at its last step, or never created it.
                    if (DataStructureService.Instance.GetDataStructureByName(userContext, typeDataStructureName) != null)
                        DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(userContext, "UnitTests.UITesting.DesignerTesting.ReportDesigner", entityName);

                    // The backing table is removed separately from the structure. Otherwise rows
                    // from an earlier run would remain and shift the expected column values, which
                    // assume exactly three records.
                    typeDataStructureName = ORMEntityAttribute.GetTableNameFromTypeName(entityName);
                    string connStr = TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString();
                    // Skipped when no table exists, for example after an early failure, so the
                    // finally block itself does not throw.
                    if (DynamicORM.DatabaseDriver.DoesTableExist(connStr, typeDataStructureName))
                        DynamicORM.DatabaseDriver.DeleteTable(connStr, typeDataStructureName);
                }
            });
        }
    }
}
