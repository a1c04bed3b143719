/*
 * UI tests for the advanced data grid control on run-flow pages, split between preview panel modes
 * in single-select mode and behaviour in multiple-select mode. Each test runs inside RunTest with
 * a browser driver, opens a RunFlowPage by flow id with the shared credentials, and looks up grids
 * and buttons by component id. Before use, every grid gets its mode from SetDataGridMode and its
 * Culture set. Moving between forms is a click followed by WaitForFormSubmit, and components on
 * the new form are looked up only after that wait. Each check is a FrameworkUnitTestAssertion with
 * a message, and most checks poll through the WithWait helpers rather than reading state once.
 */
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using static JaltaTec.UnitTests.WebTestRunner;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
	public partial class SilverAdvancedDataGridTest : BaseUnitTest
	{
		/// <summary>
		/// Walks through one flow covering the Outside, RightSide, InLine, ToolTip and None preview
		/// panel modes, plus the context menu with Show Action on and off. Every grid here is
		/// driven in SingleSelect mode.
		/// </summary>
		[NUnit.Framework.Test]
		private void PreviewPanelTest()
		{
			// RunTest supplies the driver, and every page model below is built on it.
			RunTest(driver =>
			{
				// Opens the flow by its id and signs in with UserId and Password, so the first
				// form's components can be looked up.
				var page = new RunFlowPage(driver, "b0b8762d-b806-11e8-9c42-902b34b3f4ae", UserId, Password);

				// SetDataGridMode returns the grid, so the lookup, the mode and the assignment
				// happen in one expression. The mode decides how the grid view is interpreted by
				// the checks that follow.
				var previewPanelLeftSide = page.GetComponentByID<SilverAdvancedDataGrid>("0e86f7ff-b03a-4021-ad2c-8a17fd744a0b").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
				// Culture is set before any view query, so text-based lookups such as
				// SelectRowByText run against this grid with the test's culture.
				previewPanelLeftSide.Culture = Culture;
				// Checks that the grid view has loaded before any row check. Otherwise the
				// selection asserts below could fail for a reason unrelated to selection.
				FrameworkUnitTestAssertion.Assert(previewPanelLeftSide.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as single select mode does not loaded with grid view when preview panel is kept as outside");

				// Grid view is loaded as single-select mode 
				FrameworkUnitTestAssertion.Assert(!previewPanelLeftSide.AdvancedGridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(4)), 
					"Fail : Second row is displayed as selected instead of first row");
				// Selecting by text relies on "DESIGNER ACCOUNT" sitting on the row with id "1".
				// The assert that follows checks exactly that id.
				previewPanelLeftSide.AdvancedGridView.SelectRowByText("DESIGNER ACCOUNT");
				// This is the same id that was checked as unselected just above. The
				// before-and-after pair proves the click caused the selection and that no default
				// selection did.
				FrameworkUnitTestAssertion.Assert(previewPanelLeftSide.AdvancedGridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(4)), 
					"Fail : Second row is not displayed as selected even after clicking on the row");
				// The preview panel is checked only after the row is selected, because selection
				// is what should reveal it. Here the grid is expected to show it outside.
				FrameworkUnitTestAssertion.Assert(previewPanelLeftSide.AdvancedGridView.HasPreviewPanelDisplayed(PreviewPanelMode.OutSide), 
					"Fail : Preview panel as OutSide is not visible even after selecting the second row");



				// This is the second grid on the same form, with the same selection sequence. The
				// only difference is that the panel is expected on the right side.
				var previewPanelRightSide = page.GetComponentByID<SilverAdvancedDataGrid>("2254bcba-703f-4294-9306-3ab2a589c992").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
				previewPanelRightSide.Culture = Culture;
				FrameworkUnitTestAssertion.Assert(previewPanelRightSide.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as single select mode does not loaded with grid view when preview panel is kept as rightside");

				// Grid view is loaded as single-select mode 
				FrameworkUnitTestAssertion.Assert(!previewPanelRightSide.AdvancedGridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(4)), 
					"Fail : Second row is displayed as selected instead of first row");
				previewPanelRightSide.AdvancedGridView.SelectRowByText("DESIGNER ACCOUNT");
				FrameworkUnitTestAssertion.Assert(previewPanelRightSide.AdvancedGridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(4)),
					"Fail : Second row is not displayed as selected even after clicking on the row");
				// The mode passed here, RightSide, is the only difference from the checks on the
				// first grid.
				FrameworkUnitTestAssertion.Assert(previewPanelRightSide.AdvancedGridView.HasPreviewPanelDisplayed(PreviewPanelMode.RightSide),
					"Fail : Preview panel as RightSide is not visible even after selecting the second row");


				// Turn on context menu and open it 
				previewPanelRightSide.AdvancedGridView.ContextClickOnRow("1");
				// A fresh ContextMenu model is created after the right-click so that it looks for
				// the menu raised by that click.
				var contextMenu = new ContextMenu(driver);
				// A positive check: this grid's Show Action setting is on, so the menu must appear
				// within the wait.
				FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail : Action menu is not displayed when Show Action is kept as True");



				// Navigate to the next form
				var submitButton = page.GetComponentByID<SilverButton>("bde813e4-ba4c-4877-ba32-1e9e394ed778");
				// The click and the wait share a line so that no lookup can run before the next
				// form has replaced this one.
				submitButton.Click(); page.WaitForFormSubmit();

				// On this form the grid preselects row "1" on load, unlike the earlier grids. That
				// is why its first check is positive rather than negated.
				var selectDefaultRowTest = page.GetComponentByID<SilverAdvancedDataGrid>("ee016a1a-9842-494b-b900-bf3b4b337b01").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
				selectDefaultRowTest.Culture = Culture;
				FrameworkUnitTestAssertion.Assert(selectDefaultRowTest.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as single select mode does not loaded with grid view when preview panel is kept as inline");

				// Grid view is loaded as single-select mode 
				FrameworkUnitTestAssertion.Assert(selectDefaultRowTest.AdvancedGridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(4)),
					"Fail : Select Default Item property is not working, Second row is not displayed");
				// Clicking the row with "ADMINISTRATOR ACCOUNT", expected to be id "0", must move
				// the single selection away from the default row "1".
				selectDefaultRowTest.AdvancedGridView.SelectRowByText("ADMINISTRATOR ACCOUNT");
				// Single-select is tested in two steps: the new row becomes selected here, and the
				// previous default must be cleared in the next assert.
				FrameworkUnitTestAssertion.Assert(selectDefaultRowTest.AdvancedGridView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(4)),
					"Fail : First row is not displayed as selected even after clicking on the row");
				// If both rows stayed selected, the grid would be behaving like multi-select. This
				// negated check catches that case.
				FrameworkUnitTestAssertion.Assert(!selectDefaultRowTest.AdvancedGridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(4)),
					"Fail : Second row does not get unselected after selecting first row");
				// The InLine panel is expected once the first row is selected, which confirms the
				// panel follows the new selection.
				FrameworkUnitTestAssertion.Assert(selectDefaultRowTest.AdvancedGridView.HasPreviewPanelDisplayed(PreviewPanelMode.InLine),
					"Fail : Preview panel as InLine is not visible even after selecting the first row");



				// The tooltip grid is on the same form as the default-row grid. It returns to the
				// plain pattern: nothing preselected, then the row with "DESIGNER ACCOUNT" is
				// selected.
				var previewPanelTooltipTest = page.GetComponentByID<SilverAdvancedDataGrid>("c093f4a5-b362-45a3-9bb8-46a3c2726539").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
				previewPanelTooltipTest.Culture = Culture;
				FrameworkUnitTestAssertion.Assert(previewPanelTooltipTest.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as single select mode does not loaded with grid view when preview panel is kept as tooltip");

				// Grid view is loaded as single-select mode 
				FrameworkUnitTestAssertion.Assert(!previewPanelTooltipTest.AdvancedGridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(4)),
					"Fail : Second row is displayed as selected instead of first row");
				previewPanelTooltipTest.AdvancedGridView.SelectRowByText("DESIGNER ACCOUNT");
				FrameworkUnitTestAssertion.Assert(previewPanelTooltipTest.AdvancedGridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(4)),
					"Fail : Second row is not displayed as selected even after clicking on the row");
				// In ToolTip mode, HasPreviewPanelDisplayed is still the check used. Only the
				// expected mode changes.
				FrameworkUnitTestAssertion.Assert(previewPanelTooltipTest.AdvancedGridView.HasPreviewPanelDisplayed(PreviewPanelMode.ToolTip),
					"Fail : After selecting Second row it is expected that preview panel is visible as a too-tip");


				// Navigate to the next form
				submitButton = page.GetComponentByID<SilverButton>("bde813e4-ba4c-4877-ba32-1e9e394ed778");
				// Moves to the third form, which holds the Outside-with-actions-off grid and the
				// None-mode grid.
				submitButton.Click(); page.WaitForFormSubmit();

				// The panel mode is the same as the first grid's, but Show Action is configured
				// differently. The context menu check below depends on that difference.
				var previewPanelOutsideTest = page.GetComponentByID<SilverAdvancedDataGrid>("bbc0010f-7183-4508-9fb0-5de815d2fd64").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
				previewPanelOutsideTest.Culture = Culture;
				FrameworkUnitTestAssertion.Assert(previewPanelOutsideTest.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as single select mode does not loaded with grid view when preview panel is kept as outside");

				// Grid view is loaded as single-select mode 
				FrameworkUnitTestAssertion.Assert(!previewPanelOutsideTest.AdvancedGridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(4)),
					"Fail : Second row is displayed as selected instead of first row"); 
				// The row is selected before the right-click so the context menu is requested on a
				// selected row, as it was in the RightSide case.
				previewPanelOutsideTest.AdvancedGridView.SelectRowByText("DESIGNER ACCOUNT");
				FrameworkUnitTestAssertion.Assert(previewPanelOutsideTest.AdvancedGridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(4)),
					"Fail : Second row is not displayed as selected even after clicking on the row");
				FrameworkUnitTestAssertion.Assert(previewPanelOutsideTest.AdvancedGridView.HasPreviewPanelDisplayed(PreviewPanelMode.OutSide),
					"Fail : Preview panel as OutSide is not visible even after selecting the second row");


				// Turn on context menu and open it 
				previewPanelOutsideTest.AdvancedGridView.ContextClickOnRow("1");
				// The menu model is rebuilt after the new right-click rather than reusing the
				// earlier instance.
				contextMenu = new ContextMenu(driver);
				// A negated check: with Show Action off, the menu must stay hidden for the whole
				// wait. The assert therefore fails if it appears at any point.
				FrameworkUnitTestAssertion.Assert(!contextMenu.IsVisibleWithWait(5), "Fail : Action menu is displayed when Show Action is kept as False");



				// Set Preview Panel Mode to None
				var previewPanelModeNone = page.GetComponentByID<SilverAdvancedDataGrid>("5049e9cf-5101-40cb-94bf-0b96e4005a33").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
				// None-mode grid: selection must still work even though no panel is expected.
				previewPanelModeNone.Culture = Culture;
				FrameworkUnitTestAssertion.Assert(previewPanelModeNone.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as single select mode does not loaded with grid view when preview panel is kept as none");


				// Grid view is loaded as single-select mode 
				FrameworkUnitTestAssertion.Assert(!previewPanelModeNone.AdvancedGridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(4)),
					"Fail : Second row is displayed as selected instead of first row");
				// The selection is made first so that the missing panel can't be explained by a
				// missing selection.
				previewPanelModeNone.AdvancedGridView.SelectRowByText("DESIGNER ACCOUNT");
				FrameworkUnitTestAssertion.Assert(previewPanelModeNone.AdvancedGridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(4)), 
					"Fail : Second row is not displayed as selected even after clicking on the row");
				// Negated with PreviewPanelMode.None: the test passes only if no panel is reported
				// after a real selection.
				FrameworkUnitTestAssertion.Assert(!previewPanelModeNone.AdvancedGridView.HasPreviewPanelDisplayed(PreviewPanelMode.None), 
					"Fail : Preview panel is displayed when Preview panel is set to none");

			});
		}

		/// <summary>
		/// Covers multiple-select across four forms: select-all defaults, carrying selections to
		/// the next form, adding and removing rows in a dynamic grid, header select-all toggling
		/// and shift-click range selection.
		/// </summary>
		[NUnit.Framework.Test]
		public void MultipleSelectModeBasicTest()
		{
			RunTest(driver =>
			{
				// Opens a different flow from the preview panel test, with the same credentials.
				var page = new RunFlowPage(driver, "c24c0abf-c196-11e8-9c44-902b34b3f4ae", UserId, Password);
				// Waits for the portal spinner before the first lookup, so components are queried
				// only after the page has finished loading.
				page.WaitForPortalSpinner();

				// This reference is reused for the first submit. It is looked up again after
				// returning to this form.
				var submitButton = page.GetComponentByID<SilverButton>("d6f437ed-96e4-474f-aab3-46dd31ef94e1");

				// This grid starts with every row selected, which the SelectAllChecked assert
				// relies on.
				var allRowSelectedTest = page.GetComponentByID<SilverAdvancedDataGrid>("7331062f-a883-494d-9f05-f2cb181327ab").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
				allRowSelectedTest.Culture = Culture;
				FrameworkUnitTestAssertion.Assert(allRowSelectedTest.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Multiple select mode with all rows as selected does not loaded with grid view");

				// SelectAllChecked reflects the header checkbox. It is true on load because all
				// rows start selected.
				FrameworkUnitTestAssertion.Assert(allRowSelectedTest.AdvancedGridView.SelectAllChecked, "Fail: Select all check-box should be checked by default");
				// In multi-select, clicking the row with "Yamaha" removes it from the full
				// selection. One row fewer than all means the header checkbox must clear.
				allRowSelectedTest.AdvancedGridView.SelectRowByText("Yamaha");
				FrameworkUnitTestAssertion.Assert(!allRowSelectedTest.AdvancedGridView.SelectAllChecked, "Fail: Select all check-box should be un-checked now");


				// Submitting now carries the three rows still selected to the next form.
				submitButton.Click(); page.WaitForFormSubmit();

				// The previous button is looked up on the second form. It is used to return after
				// the carried values are checked.
				var previousButton = page.GetComponentByID<SilverPreviousButton>("33de5489-8b10-4794-8979-bdce6a498f8d");
				var defaultSingleRowSelected = page.GetComponentByID<SilverAdvancedDataGrid>("1961c2cc-49ac-4d31-959d-cc3e8f5b14d5").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
				defaultSingleRowSelected.Culture = Culture;
				FrameworkUnitTestAssertion.Assert(defaultSingleRowSelected.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as multiple select mode does not loaded with grid view");
				// Worked example: the four rows are Ducati, Honda, Yamaha and Kawasaki, and Yamaha
				// was deselected. That leaves Ducati, Honda and Kawasaki, in their original order.
				defaultSingleRowSelected.AdvancedGridView.AssertColumnValues("Bike Name", 0, new[] { "Ducati", "Honda", "Kawasaki" }, 
					"Fail: Output of Advanced Data-grid from first form does not match", 5, true);
				// Goes back to the first form. The checks that follow expect all four rows of the
				// select-all grid selected again, not the three left before submitting.
				previousButton.Click(); page.WaitForFormSubmit();



				// The button is looked up again after returning, because the earlier reference was
				// taken before the form changed.
				submitButton = page.GetComponentByID<SilverButton>("d6f437ed-96e4-474f-aab3-46dd31ef94e1");
				var dynamicGridBrowse = page.GetComponentByID<SilverAdvancedDataGrid>("81b62856-95eb-47dc-81ad-180fa26a771d").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
				// This is the same component id as the grid at the start. It is looked up again on
				// the reloaded form.
				var allRowSelected = page.GetComponentByID<SilverAdvancedDataGrid>("7331062f-a883-494d-9f05-f2cb181327ab").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
				var defaultRowSelected = page.GetComponentByID<SilverAdvancedDataGrid>("77766b3c-6828-4a0a-accc-e2581f3a15e5").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
				// The add and remove buttons act on the dynamic grid. Row counts are checked on
				// that grid after each click.
				var addButton = page.GetComponentByID<SilverDynamicDataGridAddButton>("1d5b4a6b-af7b-4fa8-bbf4-804ba0a43c1a");
				var deleteButton = page.GetComponentByID<SilverDynamicDataGridRemoveButton>("45243f6f-75b9-46c1-9768-7bf5054398c2");

				dynamicGridBrowse.Culture = Culture;
				allRowSelected.Culture = Culture;
				defaultRowSelected.Culture = Culture;
				FrameworkUnitTestAssertion.Assert(dynamicGridBrowse.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Multiple select mode does not loaded with grid view");
				FrameworkUnitTestAssertion.Assert(allRowSelected.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Multiple select mode with all rows as selected does not loaded with grid view");
				FrameworkUnitTestAssertion.Assert(defaultRowSelected.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Multiple select mode with default row as selected does not loaded with grid view");

				// Expects 4 selected rows, the full data set. The message reads the actual count
				// again when it is built.
				FrameworkUnitTestAssertion.Assert(allRowSelected.AdvancedGridView.MatchSelectedRowCountWithWait(4, 5), "Fail: Select All Row property not working. All row on the grid was expected to be selected " +
					$"but it's not. Expected selected row count: '4' and Actual selected row count: {allRowSelected.AdvancedGridView.GetSelectedRowsCount()}");
				FrameworkUnitTestAssertion.Assert(defaultRowSelected.AdvancedGridView.MatchSelectedRowCountWithWait(1, 5), "Fail: Default Selected Row property not working. Single row on the grid was expected to be selected " +
					$"but it's not. Expected selected row count: '1' and Actual selected row count: {defaultRowSelected.AdvancedGridView.GetSelectedRowsCount()}");
				// With one row selected by default, this also checks which one: index 2, the third
				// row, must show its select icon checked.
				FrameworkUnitTestAssertion.Assert(defaultRowSelected.AdvancedGridView.HasRowSelectIconChecked(2, true, 2), "Fail : 'Default Selected Row' property is not working correctly, Third row is not displayed as selected" );

				// Column names are checked in this order before any row data is compared.
				var expectedColumnNames = new[] { "Bike Name", "Bike Model", "Bike Price" };
				dynamicGridBrowse.AdvancedGridView.AssertExpectedColumnNames(expectedColumnNames, "Fail : Column names on the advanced data grid is not matching with expected values", 5);
				// These four values are the starting rows. The add and remove steps below are
				// counted against them.
				var expectedColumnValues = new[] { "Ducati", "Honda", "Yamaha", "Kawasaki" };
				dynamicGridBrowse.AdvancedGridView.AssertColumnValues("Bike Name", 0, expectedColumnValues, "Fail : 'Bike Name' column data values not matching with expected values", 4, true);




				// Clicking Add opens a property grid dialog. The dialog model is built after the
				// click.
				addButton.Click();
				var propertyGridDialog = new PropertyGridDialog(page, "Add", true, true);
				// Each editor is found by its data label and given text. The two numeric fields
				// use DigitsEditor.
				var nameStringEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
				nameStringEditor.Text = "DummyValue";
				var bikeModelStringEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("BikeModel");
				bikeModelStringEditor.Text = "BMW ZSeries";
				var bikeNameStringEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("BikeName");
				bikeNameStringEditor.Text = "BMW";
				var bikePriceStringEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("BikePrice");
				bikePriceStringEditor.Text = "5555";
				var mfgYearStringEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("MfgYear");
				mfgYearStringEditor.Text = "2018";
				// Submitting the dialog should append one row. The wait below checks the grid, not
				// the dialog.
				propertyGridDialog.SubmitValueOnPropertyGrid();
				propertyGridDialog.PropertyGrid.IsPropertyGridClosed();
				// Worked count: 4 starting rows plus 1 added row gives 5.
				FrameworkUnitTestAssertion.Assert(dynamicGridBrowse.AdvancedGridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after adding new row via Data Grid Add button, " +
					$"Expected: '5' and Getting: '{dynamicGridBrowse.AdvancedGridView.GetDataRowsCount()}'");

				// Selects the row with id "1" so the remove button has a target.
				dynamicGridBrowse.AdvancedGridView.SelectRowById("1");
				deleteButton.Click();
				// Worked count: 5 rows minus the removed one gives 4 again.
				FrameworkUnitTestAssertion.Assert(dynamicGridBrowse.AdvancedGridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after removing row via Data Grid Remove button, " +
					$"Expected: '4' and Getting: '{dynamicGridBrowse.AdvancedGridView.GetDataRowsCount()}'");

				// Row selection here uses the checkbox icon of index 0 rather than a row click,
				// and the next assert checks that same icon.
				dynamicGridBrowse.AdvancedGridView.ClickOnMultiSelectIconFromRow(0);
				FrameworkUnitTestAssertion.Assert(dynamicGridBrowse.AdvancedGridView.HasRowSelectIconChecked(0, true, 2), "Fail: First row is not selected, after selecting it");
				


				// Submits, so the selections made on this form are mapped to the next one.
				submitButton.Click(); page.WaitForFormSubmit();

				// The next button is used as a marker that the second form is showing, before its
				// grids are trusted.
				var nextButton = page.GetComponentByID<SilverButton>("6556607c-dc70-45e6-bdd3-5ac251b818bf");
				var firstGrid = page.GetComponentByID<SilverAdvancedDataGrid>("1961c2cc-49ac-4d31-959d-cc3e8f5b14d5").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
				var secondGrid = page.GetComponentByID<SilverAdvancedDataGrid>("678b3a50-3f2a-4133-922e-75d2245a4ef7").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
				nextButton = page.GetComponentByID<SilverButton>("6556607c-dc70-45e6-bdd3-5ac251b818bf");
				FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded, "Button is not on the second form");

				firstGrid.Culture = Culture;
				secondGrid.Culture = Culture;
				FrameworkUnitTestAssertion.Assert(firstGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as multiple select mode does not loaded with grid view");
				FrameworkUnitTestAssertion.Assert(secondGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as multiple select mode does not loaded with grid view");

				// The first grid receives the select-all grid's rows. None were deselected on this
				// pass, so all 4 are expected.
				FrameworkUnitTestAssertion.Assert(firstGrid.AdvancedGridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(4)), $"Fail: Unable to map All rows as selected to the next " +
					$"form, Row count does not match Expected: '4' and Getting: '{firstGrid.AdvancedGridView.GetDataRowsCount()}'");
				// This count is read once, without a wait. The grid must already hold exactly one
				// mapped row when the assert runs.
				FrameworkUnitTestAssertion.Assert(secondGrid.AdvancedGridView.GetDataRowsCount() == 1, $"Fail: Unable to map values selected row of advanced data grid with " +
					$"multiple select mode to the next form, Row count does not match Expected: '1' and Getting: '{secondGrid.AdvancedGridView.GetDataRowsCount()}'");
				// The single mapped row must have "Ducati" in Bike Name.
				secondGrid.AdvancedGridView.AssertColumnValues("Bike Name", 0, new[] { "Ducati" }, "Fail : Unable to map values selected row of advanced data grid to the next form", 4, true);

				// Advances to the last form, which starts with three unselected rows.
				nextButton.Click(); page.WaitForFormSubmit();



				var browseDefaultGrid = page.GetComponentByID<SilverAdvancedDataGrid>("e154ca1b-56ed-439a-a53f-448674719f2d").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
				browseDefaultGrid.Culture = Culture;
				secondGrid.Culture = Culture;
				FrameworkUnitTestAssertion.Assert(browseDefaultGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as multiple select mode does not loaded with grid view");
				// Three data rows are expected on load. This wait is longer than the earlier
				// row-count waits.
				FrameworkUnitTestAssertion.Assert(browseDefaultGrid.AdvancedGridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(10)), $"Fail: Data row count on the form load does not match. " +
					$"Expected: '3' and Actual: '{browseDefaultGrid.AdvancedGridView.GetDataRowsCount()}'");

				// The first header click should select every row, so 3 of 3.
				browseDefaultGrid.AdvancedGridView.SelectAllRows();
				FrameworkUnitTestAssertion.Assert(browseDefaultGrid.AdvancedGridView.MatchSelectedRowCountWithWait(3, 5), $"Fail: Selected row count does not match. It is expected that all rows are " +
					$"selected when clicked on the CheckBox present on header. Expected selected row count: '3' but actual selected row count: '{browseDefaultGrid.AdvancedGridView.GetSelectedRowsCount()}'");
				// Checks that the header stays visible after the header checkbox is used.
				FrameworkUnitTestAssertion.Assert(browseDefaultGrid.AdvancedGridView.HasColumnHeaderDisplayed(), "Fail: Column header gets hide when selecting all rows from the column header");

				// A second header click toggles the selection off, so the expected count drops
				// from 3 to 0.
				browseDefaultGrid.AdvancedGridView.SelectAllRows();
				FrameworkUnitTestAssertion.Assert(browseDefaultGrid.AdvancedGridView.MatchSelectedRowCountWithWait(0, 5), $"Fail: Selected row count does not match. It is expected that all rows get " +
					$"unselected when clicked on the CheckBox present on header. Expected selected row count: '0' but actual selected row count: '{browseDefaultGrid.AdvancedGridView.GetSelectedRowsCount()}'");



				// Worked example: selecting index 0, then shift-selecting index 2, covers indexes
				// 0, 1 and 2. That is 3 rows, which is every row in this grid.
				browseDefaultGrid.AdvancedGridView.MultiSelectRowByIndexingUsingShift(0, 2);
				// The expected count matches the header select-all result above, so the same total
				// is reached through a range selection.
				FrameworkUnitTestAssertion.Assert(browseDefaultGrid.AdvancedGridView.MatchSelectedRowCountWithWait(3, 5), $"Fail: Selected row count does not match. It is expected that all rows are selected when " +
					$"selecting first row and pressing shift and then selecting third row. Expected selected row count: '3' but actual selected row count: '{browseDefaultGrid.AdvancedGridView.GetSelectedRowsCount()}'");
				FrameworkUnitTestAssertion.Assert(browseDefaultGrid.AdvancedGridView.HasColumnHeaderDisplayed(), "Fail: Column header gets hide when selecting all rows from the column header");
			});
		}
	}
}
