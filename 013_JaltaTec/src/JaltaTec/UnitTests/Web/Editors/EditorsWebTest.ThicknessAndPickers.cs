/*
 * Browser-driven tests that exercise property-grid editors through page models: the thickness
 * editor, the image picker, the chart source and chart series pickers, and the form data picker.
 * Each test runs inside WebTestRunner.RunTest with a driver. It opens a dialog or designer, sets
 * values through nested dialogs, and submits. It then reopens the saved entity to check that the
 * values persisted. After each nested dialog closes, the code fetches the editor again instead of
 * reusing the earlier object. Cleanup sits in finally blocks: two tests delete the entity by name,
 * and the form test writes the control's original data name back to the stored form surface.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.ComponentData;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NorbeTix.UI.Forms;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using Welnotec.Components;
using EntityAction = JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.EntityAction;

namespace JaltaTec.UnitTests.Web.Editors
{
    public partial class EditorsWebTest : BaseUnitTest
    {
        #region Tests

        /// <summary>
        /// Creates an entity whose thickness is first set uniformly, checks the combined
        /// "Left/Top/Right/Bottom" text, and reopens the entity from the report viewer. It then
        /// clears the value, sets the four sides separately, and checks that the normalized numbers
        /// persist.
        /// </summary>
        [Test]
		public void ThickNessEditorTest()
        {
            WebTestRunner.RunTest(driver =>
			{
				// One string serves as the Name typed into the dialog, the data label of the
				// thickness editor, the report row key and the argument to DeleteCreatedEntity, so
				// all four must stay in step.
				string createdEntityName = "ThicknessEditor";
                // The finally block deletes the entity whether the steps complete or an exception
                // ends them early, so a failed run does not leave the row behind.
                try
                {
                    #region Open/Assert Editors Test Dialog and ThickNessEditor's behavior

					HomePage homePage = new HomePage(driver, "EDITORS-TEST-FOLDER", "Folder View");

					// Waits up to 20 seconds for the portal spinner before building the action
					// bar, so the action lookup runs against a loaded page.
					homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(20));
					PortalActionsBar PortalActionBar = new PortalActionsBar(homePage);
					PortalActionBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Editor Test");

					PropertyGridDialog editorTestDialog = new PropertyGridDialog(homePage, "Editors Test", true, true);
					// Every PropertyGridDialog in this file gets this flag set right after
					// construction and before any editor lookup; keep that order when adding
					// dialogs.
					editorTestDialog.IsColumnPropertyEditorDialog = true;
					StringEditor nameEditor = editorTestDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
					// A new dialog must show the required-Name validation at once, and typing a
					// name must clear every validation within the wait of 5 passed to
					// WaitUntilAllValidationsGone.
					FrameworkUnitTestAssertion.Assert(nameEditor.Validation.HasValidationWithMessage("Name is Required"), "Fail: 'Name is Required' Validation is not displayed on 'Name' property when opening 'Editors Test' dialog.");
					nameEditor.Text = createdEntityName;
					FrameworkUnitTestAssertion.Assert(nameEditor.Validation.WaitUntilAllValidationsGone(5), $"Fail: 'Name' property has value then also validation is displayed on it.");

					GridPopupEditor thickNessEditorForCreate = editorTestDialog.PropertyGrid.GetEditorByDataLabel<GridPopupEditor>(createdEntityName);
                    // PickValue opens a nested "Edit" dialog for the thickness value; the 10
                    // second spinner wait comes before its page model is constructed.
                    thickNessEditorForCreate.PickValue();
					editorTestDialog.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

					PropertyGridDialog editEditorDialog = new PropertyGridDialog(homePage, "Edit", true, true);
					editEditorDialog.IsColumnPropertyEditorDialog = true;
					BoolEditor uniformEditor = editEditorDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Uniform");
					// Uniform is expected to start as true, so the single "Value" field sets all
					// four sides at once.
					FrameworkUnitTestAssertion.Assert(uniformEditor.Value, "Fail: 'Uniform' editors value is not set to true when opening 'Edit' dialog of thickNessEditor.");
					DigitsEditor valueEditor = editEditorDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Value");
					// The entered text is read back to confirm the integer digits editor kept "40"
					// before the dialog is submitted.
					valueEditor.Text = "40";
					string actualValue = valueEditor.Text;
					FrameworkUnitTestAssertion.Assert(actualValue == "40", $"Fail: Int type digit editor does not has entered value, expected value as '40' but getting '{actualValue}'.");
					editEditorDialog.SubmitValueOnPropertyGrid();
					editEditorDialog.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(editEditorDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Edit' dialog of thickNessEditor does not get closed after clicking on 'OK' button");

					// The editor is fetched again after the nested dialog closes.
					// actualThickNessValue is read before MatchValueWithWait polls, so the failure
					// message can show an earlier value than the one last compared. Worked
					// example: Uniform with Value 40 expands to
					// "Left:40,Top:40,Right:40,Bottom:40".
					thickNessEditorForCreate = editorTestDialog.PropertyGrid.GetEditorByDataLabel<GridPopupEditor>(createdEntityName);
					string actualThickNessValue = thickNessEditorForCreate.Value;
					string expectedThickNessValue = "Left:40,Top:40,Right:40,Bottom:40";
					FrameworkUnitTestAssertion.Assert(thickNessEditorForCreate.MatchValueWithWait(expectedThickNessValue, 10), $"Fail: Not getting expected value on thickNessEditor when giving it 'Uniform' value, expected value as '{expectedThickNessValue}' but getting '{actualThickNessValue}'");
					
                    // Submitting the outer dialog is the step that saves the entity; the report
                    // viewer checks below depend on it.
                    editorTestDialog.SubmitValueOnPropertyGrid();
					editorTestDialog.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(editorTestDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Editors Test' dialog does not get closed after clicking on 'OK' button");

					#endregion

					#region Open/Assert Report Viewer Part on TestingEditor Folder

					homePage = new HomePage(driver);
					// A fresh HomePage is built, the report viewer part is located by its
					// component ID and switched to Grid view, so rows can be looked up by entity
					// name.
					ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Report viewer of 'Testing Editor' folder is not loaded.");
					// The row must appear within the wait of 10 to prove the save worked; its
					// "Edit Editor" row action opens the "Edit Form Editors" dialog.
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(createdEntityName, 10), $"Fail: '{createdEntityName}' is not displayed on report viewer of 'Testing Editor' folder, editor's data doesn't save.");
					reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(createdEntityName, "Edit Editor");
					reportViewerPart.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

					#endregion

					#region Assert ThickNessEditor have value on Edit dialog

					editEditorDialog = new PropertyGridDialog(homePage, "Edit Form Editors", true, true);
					editEditorDialog.IsColumnPropertyEditorDialog = true;
					thickNessEditorForCreate = editEditorDialog.PropertyGrid.GetEditorByDataLabel<GridPopupEditor>(createdEntityName);
					actualThickNessValue = thickNessEditorForCreate.Value;
					expectedThickNessValue = "Left:40,Top:40,Right:40,Bottom:40";
					// Here the check is a direct string comparison rather than MatchValueWithWait,
					// so the value must already be loaded when it is read.
					FrameworkUnitTestAssertion.Assert(actualThickNessValue == expectedThickNessValue, $"Fail: Not getting expected value on thickNessEditor given via 'Uniform' value after editing created entity, expected value as '{expectedThickNessValue}' but getting '{actualThickNessValue}'");
					#endregion

					#region Assert thickness editor behavior after clear operation

					// Clearing through the cross icon resets the thickness to zeros on all sides,
					// "Left:0,Top:0,Right:0,Bottom:0", not to an empty string.
					thickNessEditorForCreate.Clear();
					editEditorDialog.WaitUntilSpinnerGone();
					thickNessEditorForCreate = editEditorDialog.PropertyGrid.GetEditorByDataLabel<GridPopupEditor>(createdEntityName);
					actualThickNessValue = thickNessEditorForCreate.Value;
					expectedThickNessValue = "Left:0,Top:0,Right:0,Bottom:0";
					FrameworkUnitTestAssertion.Assert(thickNessEditorForCreate.MatchValueWithWait(expectedThickNessValue, 10), $"Fail: Value on thickNessEditor does not get clear when clicked on cross icon of thickness editor, expected value as '{expectedThickNessValue}' but getting '{actualThickNessValue}'");
					#endregion

					#region Give individual values to thickNessEditor and assert it's behavior on report part when Uniform value is false

					thickNessEditorForCreate.PickValue();
					editEditorDialog.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
					// From here the names swap roles: editorTestDialog now holds the nested "Edit"
					// thickness dialog, while editEditorDialog holds the outer "Edit Form Editors"
					// dialog.
					editorTestDialog = new PropertyGridDialog(homePage, "Edit", true, true);
					editorTestDialog.IsColumnPropertyEditorDialog = true;
					BoolEditor uniformEditorForCreate = editorTestDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Uniform");
					// Turning Uniform off makes the dialog use the four separate side editors
					// looked up next.
					uniformEditorForCreate.Value = false;
					DigitsEditor leftThicknessValueEditor = editorTestDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Left");
					DigitsEditor topThicknessValueEditor = editorTestDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Top");
					DigitsEditor rightThicknessValueEditor = editorTestDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Right");
					DigitsEditor bottomThicknessValueEditor = editorTestDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Bottom");
					// The inputs test number normalization: ".30" becomes 0.3, "03.26" becomes
					// 3.26, "10" stays 10 and "12.00" becomes 12, which gives the expected
					// "Left:0.3,Top:3.26,Right:10,Bottom:12".
					leftThicknessValueEditor.Text = ".30";
					topThicknessValueEditor.Text = "03.26";
					rightThicknessValueEditor.Text = "10";
					bottomThicknessValueEditor.Text = "12.00";
					// Waits for the spinner after the last entry so the submit does not run while
					// edits are still being processed.
					editorTestDialog.WaitUntilSpinnerGone();
					editorTestDialog.SubmitValueOnPropertyGrid();
					editorTestDialog.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(editorTestDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Edit' dialog of thickNessEditor does not get closed after clicking on 'OK' button");
					// The editor is read from the outer dialog, because the nested dialog has just
					// closed.
					thickNessEditorForCreate = editEditorDialog.PropertyGrid.GetEditorByDataLabel<GridPopupEditor>(createdEntityName);
					actualThickNessValue = thickNessEditorForCreate.Value;
					expectedThickNessValue = "Left:0.3,Top:3.26,Right:10,Bottom:12";
					FrameworkUnitTestAssertion.Assert(thickNessEditorForCreate.MatchValueWithWait(expectedThickNessValue, 10), $"Fail: Not getting expected value on thickNessEditor when giving values to Left,Top,Right and Bottom, expected value as '{expectedThickNessValue}' but getting '{actualThickNessValue}'");
					// Submitting the outer dialog saves the individual side values.
					editEditorDialog.SubmitValueOnPropertyGrid();
					editEditorDialog.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(editEditorDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Editors Test' dialog does not get closed after clicking on 'OK' button");
					// Repeats the report viewer round trip so the normalized values are read from
					// the saved entity, not from the dialog state.
					homePage = new HomePage(driver);
					reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Report viewer of 'Testing Editor' folder is not loaded.");
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(createdEntityName, 10), $"Fail: '{createdEntityName}' is not displayed on report viewer of 'Testing Editor' folder, editor's data doesn't save.");
					reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(createdEntityName, "Edit Editor");
					reportViewerPart.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
					editEditorDialog = new PropertyGridDialog(homePage, "Edit Form Editors", true, true);
					editEditorDialog.IsColumnPropertyEditorDialog = true;
					thickNessEditorForCreate = editEditorDialog.PropertyGrid.GetEditorByDataLabel<GridPopupEditor>(createdEntityName);
					actualThickNessValue = thickNessEditorForCreate.Value;
					expectedThickNessValue = "Left:0.3,Top:3.26,Right:10,Bottom:12";
					FrameworkUnitTestAssertion.Assert(thickNessEditorForCreate.MatchValueWithWait(expectedThickNessValue, 10), $"Fail: Not getting expected value on thickNessEditor when given values to Left,Top,Right and Bottom after editing created entity, expected value as '{expectedThickNessValue}' but getting '{actualThickNessValue}'");
					#endregion
				}
				finally
				{
					// Deletes by the same name used as the editor label and report row key.
					DeleteCreatedEntity(createdEntityName);
				}
			}, null, false);
        }


		/// <summary>
		/// Picks a library image, saves and reopens the entity to check the title, then clears it
		/// and picks an image by URL. A second save and reopen confirms that the URL persisted.
		/// </summary>
		[Test]
		public void ImagePickerEditorTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				// The label is also the entity name passed to the helpers and to
				// DeleteCreatedEntity in the finally block.
				string editorLabel = "ImageInfoEditor";
                try
                {
					#region Open/Assert Editors Test Dialog and Image Picker behavior when image is NOT AVAILABLE and LISTED ON DIALOG
					// OpenEditorTestDialog returns the editors dialog and, through its out
					// parameter, the home page that the nested Pick Image dialogs are built on.
					PropertyGridDialog editEditorsFormDialog = OpenEditorTestDialog(driver, out HomePage homePage, editorLabel);
					ImagePickerEditor imagePickerEditor = editEditorsFormDialog.PropertyGrid.GetEditorByDataLabel<ImagePickerEditor>(editorLabel);
					imagePickerEditor.PickValue();
					editEditorsFormDialog.WaitForPortalSpinner();
					ImagePickerDialog editEditorDialog = new ImagePickerDialog(homePage, "Pick Image");
					// The library source is searched by icon name. The editor's title afterwards
					// is that name with a "_100_100.png" suffix, which is the exact string
					// asserted below.
					editEditorDialog.SelectSource(ImageSource.Library);
					editEditorDialog.SearchAndselectIcon("youtube-logo");
					editEditorDialog.ClickOnPickButton();
					FrameworkUnitTestAssertion.Assert(editEditorDialog.IsDialogClosed(), "Fail: 'Pick Image' dialog does not get closed after clicking on 'Pick' button.");
					imagePickerEditor = editEditorsFormDialog.PropertyGrid.GetEditorByDataLabel<ImagePickerEditor>(editorLabel);
					imagePickerEditor.AssertSelectedImageTitle("youtube-logo_100_100.png", "Fail: Selected image title is not matching on image picker editor.");
					#endregion

					#region Edit Editors Test dialog and Assert that Image is Selected for Created Entity for editor which has Image Library

					// SaveAndEditCreatedEntity returns the dialog reopened for the saved entity;
					// editors must be fetched from that returned dialog, not the earlier one.
					PropertyGridDialog editorsTestDialog = SaveAndEditCreatedEntity(driver, editEditorsFormDialog, homePage, editorLabel);
					imagePickerEditor = editorsTestDialog.PropertyGrid.GetEditorByDataLabel<ImagePickerEditor>(editorLabel);
					imagePickerEditor.AssertSelectedImageTitle("youtube-logo_100_100.png", "Fail: Selected image title is not matching on image picker editor when editing created entity.");
					#endregion

					#region Assert back previously selected Value on Image Picker Editor on Edit Editors Test Dialog when image is NOT AVAILABLE and ALSO NOT LISTED on "Pick Image Dialog".
					// Clearing leaves the title "n/a", which is checked before a new image is
					// picked.
					imagePickerEditor.Clear();
					imagePickerEditor.AssertSelectedImageTitle("n/a", "Fail: Image title is not matching on image picker editor when removing the selected image.");
					imagePickerEditor.PickValue();
					editEditorsFormDialog.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
					editEditorDialog = new ImagePickerDialog(homePage, "Pick Image");
					// With the URL source, the typed URL is read back before Pick, and afterwards
					// the editor's title is the full URL itself.
					editEditorDialog.SelectSource(ImageSource.URL);
					string imageUrl = "https://portal.example/wp-content/uploads/2019/04/banner-1200x600.png";
					editEditorDialog.URL = imageUrl;
					editEditorDialog.AssertUrl(imageUrl, "Fail: Not getting entered URL under 'URL' input of 'Pick Image' dialog.");
					editEditorDialog.ClickOnPickButton();
					FrameworkUnitTestAssertion.Assert(editEditorDialog.IsDialogClosed(), "Fail: 'Pick Image' dialog does not get closed after clicking on 'Pick' button.");
					imagePickerEditor = editorsTestDialog.PropertyGrid.GetEditorByDataLabel<ImagePickerEditor>(editorLabel);
					imagePickerEditor.AssertSelectedImageTitle(imageUrl, "Fail: Image is not selected by URL on image Picker editor.");
					#endregion

					#region Edit Editors Test Dialog again and Assert that same image picked using URL should be selected on Image Picker Editor

					// A second save and reopen checks that an image chosen by URL persists the
					// same way as a library image.
					editorsTestDialog = SaveAndEditCreatedEntity(driver, editorsTestDialog, homePage, editorLabel);
					imagePickerEditor = editorsTestDialog.PropertyGrid.GetEditorByDataLabel<ImagePickerEditor>(editorLabel);
					imagePickerEditor.AssertSelectedImageTitle(imageUrl, "Fail: Image is not selected by URL on image Picker editor after editing created entity.");
					#endregion
				}
                finally
                {
					// Removes the entity created under the editor label, whether the test passed
					// or failed.
					DeleteCreatedEntity(editorLabel);
				}
			}, null, false);
		}

		/// <summary>
		/// In the page designer, selects a chart part in the Explorer and picks a chart source
		/// through the entity dialog. It then checks the first series' field, the field list count
		/// and the color picker state in the Chart Series editor.
		/// </summary>
		[Test]
		public void ChartSeriesAndChartSourcePickerEditorTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				#region Open TestingChartSource Page and Assert that source has value on chartSourcePickerEditor and entity is selected in explorer tab when clicked on control
				PageDesigner testingReportPageDesigner = new PageDesigner(driver, "d97880f6-7f36-11e6-89d2-a9a21ea24109", "2f87bf3a-1cdd-408c-a0f9-b2c162fdbf59", "admin@portal.example", "admin");
				testingReportPageDesigner.WaitForPortalSpinner();
				// The header name confirms that the designer opened the expected page before any
				// control is selected.
				FrameworkUnitTestAssertion.Assert(testingReportPageDesigner.Header.DesignerEntityName == "EditorTestPage", $"Fail: Correct page name is not displayed on designer header, expected 'EditorTestPage' but getting '{testingReportPageDesigner.Header.DesignerEntityName}'");
				testingReportPageDesigner.LeftSideBar.Toggle(LeftSideToggler.Explorer);
				// Explorer nodes are labelled "Name [Type]". The click must leave that exact node
				// selected, and the right sidebar must finish loading before property editors are
				// looked up.
				testingReportPageDesigner.LeftSideBar.Explorer.NodeTree.Click("Areas Chart [AreasChartPart]");
				string actualSelectedNode = testingReportPageDesigner.LeftSideBar.Explorer.NodeTree.SelectedNode;
				FrameworkUnitTestAssertion.Assert(actualSelectedNode == "Areas Chart [AreasChartPart]", $"Fail: 'Areas Chart [AreasChartPart]' control is not selected on explorer tab after clicking on it, getting selected control as '{actualSelectedNode}'");
				testingReportPageDesigner.RightSideBar.WaitForLoading();
				// The editor is located by its category path, "Chart Data" then "ChartSource",
				// rather than by label.
				ChartSourcePickerEditor chartSourceEditor = testingReportPageDesigner.RightSideBar.Properties.GetEditorByDataPath<ChartSourcePickerEditor>("Chart Data", "ChartSource");
				chartSourceEditor.ClickOnEntityAction(EntityAction.Pick);
				testingReportPageDesigner.WaitForPortalSpinner();
				#endregion

				#region Pick MultipleSeriesTestReport on Chart Source dialog and Assert that chart source editor have same value as selected on dialog
				PickEntityDialog pickChartSourcedialog = new PickEntityDialog(testingReportPageDesigner, "Pick Chart Source");
				// Any existing search text is removed before typing, and the node must be visible
				// in the filtered tree before it is clicked.
				pickChartSourcedialog.Searchbox.Remove();
				string multipleSeriesTestReport = "MultipleSeriesTestReport";
				pickChartSourcedialog.Searchbox.Text = multipleSeriesTestReport;
				pickChartSourcedialog.Searchbox.Submit();
				FrameworkUnitTestAssertion.Assert(pickChartSourcedialog.TreeView.IsNodeVisible(multipleSeriesTestReport), $"Fail: '{multipleSeriesTestReport}' source is not displayed after searching for '{multipleSeriesTestReport}' on 'Pick Chart Source' dialog of chartSourcePickerEditor.");
				pickChartSourcedialog.TreeView.Click(multipleSeriesTestReport);
				pickChartSourcedialog.WaitUntilSpinnerGone();
				pickChartSourcedialog.ClickOnPickButton();
				FrameworkUnitTestAssertion.Assert(pickChartSourcedialog.IsDialogClosed(), "Fail: 'Pick Chart Source' dialog does not get closed when clicked on its 'Pick' button.");
				testingReportPageDesigner.WaitUntilSpinnerGone();
				chartSourceEditor = testingReportPageDesigner.RightSideBar.Properties.GetEditorByDataPath<ChartSourcePickerEditor>("Chart Data", "ChartSource");
				// Arguments are evaluated left to right, so the failure message reads
				// SelectedEntity after MatchSelectedEntityWithWait has already waited up to 5.
				FrameworkUnitTestAssertion.Assert(chartSourceEditor.MatchSelectedEntityWithWait(multipleSeriesTestReport, 5), $"Fail: Not getting expected source as selected on chartSourcePickerEditor, expected selected source as '{multipleSeriesTestReport}' but getting '{chartSourceEditor.SelectedEntity}'.");
				#endregion

				#region Assert Chart Series Editor behavior for Multiple Series report as chart source.
				ChartSeriesEditor chartSeriesEditor = testingReportPageDesigner.RightSideBar.Properties.GetEditorByDataLabel<ChartSeriesEditor>("Chart Series");
				// Series(0) is the first series panel. With this source its field must be
				// "Count(first_name)", and the list opened by the arrow must hold exactly 3 items.
				SeriesPanel firstSeries = chartSeriesEditor.Series(0);
				FrameworkUnitTestAssertion.Assert(firstSeries.Field.Value == "Count(first_name)", $"Fail: 'Count(first_name)' is not selected under fields of chartSeriesEditor, getting selected item as '{firstSeries.Field.Value}'");
				firstSeries.Field.ClickOnArrowIcon();
				int countOfFieldsAfterAddingSeries = firstSeries.Field.ItemCount;
				FrameworkUnitTestAssertion.Assert(countOfFieldsAfterAddingSeries == 3, $"Fail: Not getting expected item count under field list of chartSeriesEditor, expected item count as '3' but getting '{countOfFieldsAfterAddingSeries}'.");
				// IsColorPickerDisplayed(2) must return false while the list is open; the arrow is
				// clicked a second time after the checks.
				FrameworkUnitTestAssertion.Assert(!firstSeries.IsColorPickerDisplayed(2), "Fail: Color picker is displayed for single series also.");
				firstSeries.Field.ClickOnArrowIcon();
				#endregion
			}, null, false);
		}


		/// <summary>
		/// Changes a textbox's data name in the form designer through the Pick Data dialog and
		/// saves the form. It then reopens the designer to check the new name, and in finally
		/// restores the original name to the stored form surface.
		/// </summary>
		[Test]
		public void FormDataPickerEditorTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				// The same metadata ID opens the designer and fetches the stored configuration
				// blob, so both refer to one form.
				string metaDataId = "d6ae6cd2-c050-44eb-ba98-a5db8cb68d69";
				FormDesigner formDesigner = new FormDesigner(driver, "d97880f6-7f36-11e6-89d2-a9a21ea24109", metaDataId, "formId", "admin@portal.example", "admin");
				formDesigner.WaitUntilSpinnerGone();
				FrameworkUnitTestAssertion.Assert(formDesigner.Header.DesignerEntityName == "Testing Form For Editors", $"Fail: Correct form name is not displayed on designer header, expected 'Testing Form For Editors' but getting '{formDesigner.Header.DesignerEntityName}'");
				// The surface is read from configuration storage before any UI change, so
				// initialDataName holds the pre-test value for the restore in finally.
				byte[] formDataBlob = ConfigurationStorageService.Instance.GetConfigurationData(UserContextHolder.GetCurrent(), metaDataId);
				FormSurface surface = FormSurfaceHelpers.ReadSurface(formDataBlob, metaDataId);
				// If no child has this component ID, or the match is not a SilverTextBox, the as
				// cast gives null and reading DataName throws before the try block, so no restore
				// runs.
				SilverTextBox textBoxFormControl = formDesigner.GetAllChildren(surface).FirstOrDefault(c => c.ComponentId == "b0b9fd35-6ab2-4ac3-afb8-bacbcf665074") as SilverTextBox;
				string initialDataName = textBoxFormControl.DataName;
				formDesigner.LeftSideBar.Toggle(LeftSideToggler.Explorer);
				formDesigner.LeftSideBar.Explorer.NodeTree.Click("VisibilityTextboxTxt [TextBox]");
				string actualSelectedNode = formDesigner.LeftSideBar.Explorer.NodeTree.SelectedNode;
				FrameworkUnitTestAssertion.Assert(actualSelectedNode == "VisibilityTextboxTxt [TextBox]", $"Fail: 'VisibilityTextboxTxt [TextBox]' control is not selected on explorer tab after clicking on it, getting selected control as '{actualSelectedNode}'");
				formDesigner.RightSideBar.WaitForLoading();
				FormDataPickerEditor formDataPickerEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<FormDataPickerEditor>("Data Name");
				try
				{
					#region Add new data name from pick data dialog and register form and save
					// Pick From Data opens the Pick Data dialog, where "Form Input Data" must be
					// visible. Picking it sets the data name to "FormInputData", with the spaces
					// removed.
					formDataPickerEditor.ClickOnPickFromData();
					PickFromDataDialog pickFromDataDialog = new PickFromDataDialog(formDesigner);
					FrameworkUnitTestAssertion.Assert(pickFromDataDialog.TreeView.IsNodeVisible("Form Input Data"), "Fail: Added item in form 'Input Data' is not displayed on 'Pick Data' Dialog of FormDataPickerEditor.");
					pickFromDataDialog.TreeView.Click("Form Input Data");
					pickFromDataDialog.Pick();
					FrameworkUnitTestAssertion.Assert(pickFromDataDialog.IsDialogClosed(), "Fail: 'Pick Data' dialog does not get closed when clicked on its 'Pick' button.");
					formDesigner.RightSideBar.WaitForLoading();
					formDataPickerEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<FormDataPickerEditor>("Data Name");
					// Closing the designer brings up the "Save Form" registration dialog, and its
					// Save persists the new data name.
					formDesigner.Header.ClickOnCloseIcon();
					ElementRegistrationDialog createRegistrationDialog = new ElementRegistrationDialog(formDesigner, "Save Form");
					createRegistrationDialog.Save();
					#endregion

					#region Open Form Designer again, select same control and assert that data name is updated on Form Data Picker Editor
					// A new designer instance reloads the saved form. The Explorer node label now
					// comes from the new data name, "FormInputData [TextBox]".
					formDesigner = new FormDesigner(driver, "d97880f6-7f36-11e6-89d2-a9a21ea24109", metaDataId, "formId", "admin@portal.example", "admin");
					formDesigner.WaitUntilSpinnerGone();
					formDesigner.LeftSideBar.Toggle(LeftSideToggler.Explorer);
					FrameworkUnitTestAssertion.Assert(formDesigner.LeftSideBar.Explorer.NodeTree.IsNodeVisible("FormInputData [TextBox]"), $"Fail: TextBox control is not displayed with new data name on explorer tab.");
					formDesigner.LeftSideBar.Explorer.NodeTree.Click("FormInputData [TextBox]");
					formDesigner.RightSideBar.WaitForLoading();
					formDataPickerEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<FormDataPickerEditor>("Data Name");
					FrameworkUnitTestAssertion.Assert(formDataPickerEditor.Text == "FormInputData", $"Fail: Selected value on 'Pick Data' dialog is not displayed inside input of FormDataPickerEditor after editing the created entity, expected data name as 'FormInputData' but getting '{formDataPickerEditor.Text}'.");
					#endregion
				}
				finally
				{
					// Reassigns the original name on the surface read at the start and saves it
					// with the registration fetched by its RegistrationId, so the change made
					// through the UI is overwritten.
					textBoxFormControl.DataName = initialDataName;
					FormSurfaceHelpers.SaveSurface(surface, new ORM<ElementRegistration>().Fetch(surface.RegistrationId));
				}
			}, null, false);
		}

        #endregion
    }
}
