/*
 * Two NUnit browser tests check how the advanced data grids on one run-flow page behave under
 * different portal designer settings. Each test reads the current user's DesignerSettings,
 * remembers the value under test, and then steps through several values. For each value it saves
 * the setting with ModuleSettingsAccessor, then reaches the page, first by opening the flow and
 * later by clicking a button and waiting for the form submit, so the grids render under that
 * value. After every load both grids are switched to SingleSelect, waited on and asserted loaded
 * before any row is inspected. A finally block writes the remembered value back and saves it
 * again, so the saved setting does not outlive the test.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor;
using TorveNor.Design;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using Welnotec.Components.Page.ReportViewer;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
	[TestFixture]
	public partial class SilverAdvancedDataGridTest : BaseUnitTest
	{
		/// <summary>
		/// Steps SelectedRowsStyle through INDICATORS, ROF, ROF_AND_INDICATORS and NONE. After each
		/// change it checks on the first grid that the selected rows carry the matching indicator
		/// type.
		/// </summary>
		[Test]
		public void SelectedRowStyleSettingOnDesignerStudio()
		{
			// The whole body runs inside WebTestRunner.RunTest, which hands in the driver used to
			// open the flow page.
			WebTestRunner.RunTest((driver) =>
			{
				// Settings are read for the current user context; this same object is changed and
				// saved in every phase and again in the finally block.
				DesignerSettings designerSettings = PortalSettingsService.Instance.GetDesignerSettings(UserContextHolder.GetCurrent());
				// Captured before the try so the finally block can restore exactly the value the
				// test found, even if an assertion throws midway.
				SelectedRowsStyle originalStyle = designerSettings.SelectedRowsStyle;
				// Arrange
				try
				{
					// The first style has to be saved before the page is opened, otherwise the
					// first render would use whatever style was already stored.
					designerSettings.SelectedRowsStyle = SelectedRowsStyle.INDICATORS;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();

					// Opens the flow by its id and signs in with the fixture's credentials; every
					// later component lookup goes through this page object.
					RunFlowPage runFlowPage = new RunFlowPage(driver,"b2c8f459-198b-11e9-9c6c-902b34b3f4ae",UserId, Password);
					SilverLabel designerLabel = runFlowPage.GetComponentByID<SilverLabel>("5bb1c6e8-d7c4-4015-a7e3-8bb25692c8af");
					// SetDataGridMode returns the grid, so the lookup and the mode switch chain
					// into one assignment.
					SilverAdvancedDataGrid advancedDataGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b1d01d6a-0827-4d7b-88fb-e1e18c8aa021")
				.SetDataGridMode(AdvancedDataGridMode.SingleSelect);

					// Waiting for the report viewer's spinner first keeps IsViewLoaded from being
					// checked while the grid is still loading.
					advancedDataGrid.ReportViewer.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(advancedDataGrid.AdvancedGridView.IsViewLoaded(),
						"Advanced Data Grid as SingleSelect mode not loaded with grid view");
					// The second grid gets the same load check, but the row-style assertions below
					// target only the first grid.
					SilverAdvancedDataGrid ADGWithDifferntSetting = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b5db2fc1-8bf4-4e3c-950b-79d60eb2184f")
				.SetDataGridMode(AdvancedDataGridMode.SingleSelect);

					ADGWithDifferntSetting.ReportViewer.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(ADGWithDifferntSetting.AdvancedGridView.IsViewLoaded(),
						"Advanced Data Grid as SingleSelect mode not loaded with grid view");
					// Clicking this button after the next setting is saved is what moves the page
					// to the next phase.
					SilverButton button = runFlowPage.GetComponentByID<SilverButton>("4ec3f558-59b4-4a4c-a8f8-15cc4f8cb652");

				//set the culture for both grids
				advancedDataGrid.Culture = this.Culture;
					// Both grids get the fixture's Culture before any column values are read; the
					// check that follows expects the five names in this exact order, with Olivia
					// appearing twice.
					ADGWithDifferntSetting.Culture = this.Culture;

				//verify where the first column should contain these names in order
				advancedDataGrid.AdvancedGridView.AssertColumnValues("First Name", 0, new String[] { "Emma", "Lucas", "Olivia", "Noah", "Olivia" },
						"First Name column values does not match with expected values");
					// Row ids are passed as strings while HasSelectedRowIndicatorType takes a row
					// index, so id "1" pairs with index 1 here.
					advancedDataGrid.AdvancedGridView.SelectRowById("1");
					advancedDataGrid.AdvancedGridView.HasSelectedRowIndicatorType(1, SelectedRowsStyle.INDICATORS);

					// In SingleSelect mode, selecting id "0" moves the selection, and row 0 is
					// then checked for the same style.
					advancedDataGrid.AdvancedGridView.SelectRowById("0");
					advancedDataGrid.AdvancedGridView.HasSelectedRowIndicatorType(0, SelectedRowsStyle.INDICATORS);

					// ROF is saved before the click so that the page rendered after the submit
					// already uses it.
					designerSettings.SelectedRowsStyle = SelectedRowsStyle.ROF;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					button.Click();
					// Waiting for the submit to finish before any lookup keeps the calls that
					// follow from reaching the old page.
					runFlowPage.WaitForFormSubmit();
					SilverLabel userIdLabel = runFlowPage.GetComponentByID<SilverLabel>("08269207-e606-4bd0-a571-bc9205ffc667");

					// Grid models are looked up again after each submit, so every check runs
					// against the grid rendered under the newly saved style.
					advancedDataGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b1d01d6a-0827-4d7b-88fb-e1e18c8aa021")
				.SetDataGridMode(AdvancedDataGridMode.SingleSelect);

					// Same spinner wait and load assertion as the first phase, repeated for the
					// freshly rendered grid.
					advancedDataGrid.ReportViewer.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(advancedDataGrid.AdvancedGridView.IsViewLoaded(),
						"Advanced Data Grid as SingleSelect mode not loaded with grid view");
					ADGWithDifferntSetting = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b5db2fc1-8bf4-4e3c-950b-79d60eb2184f")
				.SetDataGridMode(AdvancedDataGridMode.SingleSelect);

					ADGWithDifferntSetting.ReportViewer.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(ADGWithDifferntSetting.AdvancedGridView.IsViewLoaded(),
						"Advanced Data Grid as SingleSelect mode not loaded with grid view");
					// A different button id from the first phase; across the phases the test
					// alternates between the two buttons.
					button = runFlowPage.GetComponentByID<SilverButton>("7a2bff2d-f8cf-4cee-872a-f5e379734997");

					//set the culture for both grids
					advancedDataGrid.Culture = this.Culture;
					// Culture is set again because these are new grid objects from the new lookup.
					ADGWithDifferntSetting.Culture = this.Culture;

					//verify where the first column should contain these names in order
					advancedDataGrid.AdvancedGridView.AssertColumnValues("First Name", 0, new String[] { "Emma", "Lucas", "Olivia", "Noah", "Olivia" },
						"First Name column values does not match with expected values");
					// This phase selects row 0 before row 1, the reverse of the first phase.
					advancedDataGrid.AdvancedGridView.SelectRowById("0");
					advancedDataGrid.AdvancedGridView.HasSelectedRowIndicatorType(0, SelectedRowsStyle.ROF);

					advancedDataGrid.AdvancedGridView.SelectRowById("1");
					advancedDataGrid.AdvancedGridView.HasSelectedRowIndicatorType(1, SelectedRowsStyle.ROF);

					// ROF_AND_INDICATORS is the third value, with the same save, click and submit
					// order as before.
					designerSettings.SelectedRowsStyle = SelectedRowsStyle.ROF_AND_INDICATORS;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					button.Click();
					runFlowPage.WaitForFormSubmit();
					SilverLabel providerLabel = runFlowPage.GetComponentByID<SilverLabel>("a6e84782-7e85-43e2-b2b2-2069adf63bed");

					advancedDataGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b1d01d6a-0827-4d7b-88fb-e1e18c8aa021")
				.SetDataGridMode(AdvancedDataGridMode.SingleSelect);

					advancedDataGrid.ReportViewer.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(advancedDataGrid.AdvancedGridView.IsViewLoaded(),
						"Advanced Data Grid as SingleSelect mode not loaded with grid view");
					ADGWithDifferntSetting = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b5db2fc1-8bf4-4e3c-950b-79d60eb2184f")
				.SetDataGridMode(AdvancedDataGridMode.SingleSelect);

					ADGWithDifferntSetting.ReportViewer.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(ADGWithDifferntSetting.AdvancedGridView.IsViewLoaded(),
						"Advanced Data Grid as SingleSelect mode not loaded with grid view");
					button = runFlowPage.GetComponentByID<SilverButton>("4ec3f558-59b4-4a4c-a8f8-15cc4f8cb652");

					//set the culture for both grids
					advancedDataGrid.Culture = this.Culture;
					ADGWithDifferntSetting.Culture = this.Culture;

					//verify where the first column should contain these names in order
					advancedDataGrid.AdvancedGridView.AssertColumnValues("First Name", 0, new String[] { "Emma", "Lucas", "Olivia", "Noah", "Olivia" },
						"First Name column values does not match with expected values");
					// Row 0 is not selected again in this phase before its style is checked; only
					// row 1 gets a SelectRowById call.
					advancedDataGrid.AdvancedGridView.HasSelectedRowIndicatorType(0, SelectedRowsStyle.ROF_AND_INDICATORS);

					advancedDataGrid.AdvancedGridView.SelectRowById("1");
					advancedDataGrid.AdvancedGridView.HasSelectedRowIndicatorType(1, SelectedRowsStyle.ROF_AND_INDICATORS);

					// NONE is the last value tried before the finally block restores the original.
					designerSettings.SelectedRowsStyle = SelectedRowsStyle.NONE;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					button.Click();
					runFlowPage.WaitForFormSubmit();
					SilverLabel labelLabel = runFlowPage.GetComponentByID<SilverLabel>("b8c084e4-e638-4669-b3af-06d2924e2c04");

					advancedDataGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b1d01d6a-0827-4d7b-88fb-e1e18c8aa021")
				.SetDataGridMode(AdvancedDataGridMode.SingleSelect);

					advancedDataGrid.ReportViewer.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(advancedDataGrid.AdvancedGridView.IsViewLoaded(),
						"Advanced Data Grid as SingleSelect mode not loaded with grid view");
					ADGWithDifferntSetting = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b5db2fc1-8bf4-4e3c-950b-79d60eb2184f")
				.SetDataGridMode(AdvancedDataGridMode.SingleSelect);

					ADGWithDifferntSetting.ReportViewer.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(ADGWithDifferntSetting.AdvancedGridView.IsViewLoaded(),
						"Advanced Data Grid as SingleSelect mode not loaded with grid view");
					button = runFlowPage.GetComponentByID<SilverButton>("7a2bff2d-f8cf-4cee-872a-f5e379734997");

					//set the culture for both grids
					advancedDataGrid.Culture = this.Culture;
					ADGWithDifferntSetting.Culture = this.Culture;

					//verify where the first column should contain these names in order
					advancedDataGrid.AdvancedGridView.AssertColumnValues("First Name", 0, new String[] { "Emma", "Lucas", "Olivia", "Noah", "Olivia" },
						"First Name column values does not match with expected values");
					// As in the previous phase, row 0 is checked without a new selection, and row
					// 1 is selected before its check.
					advancedDataGrid.AdvancedGridView.HasSelectedRowIndicatorType(0, SelectedRowsStyle.NONE);

					advancedDataGrid.AdvancedGridView.SelectRowById("1");
					advancedDataGrid.AdvancedGridView.HasSelectedRowIndicatorType(1, SelectedRowsStyle.NONE);
				}
				finally
				{
					// Runs whether the phases pass or throw. It puts back the style captured at
					// the start and saves it, so other tests see the stored value unchanged.
					designerSettings.SelectedRowsStyle = originalStyle;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
				}
			});
		}

		/// <summary>
		/// Steps NewGridActionType through INDICATORS, MODAL, MODAL_RESIZEABLE and NONE using the
		/// same save, click, submit and reload sequence. Each phase checks only that both grids
		/// reload and that the first column keeps its five expected names.
		/// </summary>
		[Test]
		public void GridActionTypeFromDesignerSetting()
		{
			WebTestRunner.RunTest((driver) =>
			{
				DesignerSettings designerSettings = PortalSettingsService.Instance.GetDesignerSettings(UserContextHolder.GetCurrent());
				// Holds a NewGridActionType despite its name; the finally block writes it back.
				NewGridActionType originalStyle = designerSettings.NewGridActionType;
				// Arrange
				try
				{
					// INDICATORS is saved before the flow is opened so the first render uses it.
					designerSettings.NewGridActionType = NewGridActionType.INDICATORS;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();

					RunFlowPage runFlowPage = new RunFlowPage(driver,"b2c8f459-198b-11e9-9c6c-902b34b3f4ae",UserId, Password);
					SilverLabel designerLabel = runFlowPage.GetComponentByID<SilverLabel>("5bb1c6e8-d7c4-4015-a7e3-8bb25692c8af");
					SilverAdvancedDataGrid advancedDataGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b1d01d6a-0827-4d7b-88fb-e1e18c8aa021")
				.SetDataGridMode(AdvancedDataGridMode.SingleSelect);

					// Grid load is confirmed before the column check so that a slow render does
					// not show up as a value mismatch.
					advancedDataGrid.ReportViewer.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(advancedDataGrid.AdvancedGridView.IsViewLoaded(),
						"Advanced Data Grid as SingleSelect mode not loaded with grid view");
					SilverAdvancedDataGrid ADGWithDifferntSetting = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b5db2fc1-8bf4-4e3c-950b-79d60eb2184f")
				.SetDataGridMode(AdvancedDataGridMode.SingleSelect);

					ADGWithDifferntSetting.ReportViewer.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(ADGWithDifferntSetting.AdvancedGridView.IsViewLoaded(),
						"Advanced Data Grid as SingleSelect mode not loaded with grid view");
					SilverButton button = runFlowPage.GetComponentByID<SilverButton>("4ec3f558-59b4-4a4c-a8f8-15cc4f8cb652");

				//set the culture for both grids
				advancedDataGrid.Culture = this.Culture;
					ADGWithDifferntSetting.Culture = this.Culture;

				//verify where the first column should contain these names in order
				advancedDataGrid.AdvancedGridView.AssertColumnValues("First Name", 0, new String[] { "Emma", "Lucas", "Olivia", "Noah", "Olivia" },
						"First Name column values does not match with expected values");

					// MODAL takes effect on the page reached by the click below, not on the grids
					// already checked.
					designerSettings.NewGridActionType = NewGridActionType.MODAL;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					button.Click();
					// The form submit must finish before the grids are looked up again, or the
					// lookups could reach the page from before the click.
					runFlowPage.WaitForFormSubmit();
					SilverLabel userIdLabel = runFlowPage.GetComponentByID<SilverLabel>("08269207-e606-4bd0-a571-bc9205ffc667");

					// A fresh lookup ties the following checks to the grid rendered under MODAL.
					advancedDataGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b1d01d6a-0827-4d7b-88fb-e1e18c8aa021")
				.SetDataGridMode(AdvancedDataGridMode.SingleSelect);

					advancedDataGrid.ReportViewer.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(advancedDataGrid.AdvancedGridView.IsViewLoaded(),
						"Advanced Data Grid as SingleSelect mode not loaded with grid view");
					ADGWithDifferntSetting = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b5db2fc1-8bf4-4e3c-950b-79d60eb2184f")
				.SetDataGridMode(AdvancedDataGridMode.SingleSelect);

					ADGWithDifferntSetting.ReportViewer.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(ADGWithDifferntSetting.AdvancedGridView.IsViewLoaded(),
						"Advanced Data Grid as SingleSelect mode not loaded with grid view");
					// Alternates with the other button id, as in the row-style test.
					button = runFlowPage.GetComponentByID<SilverButton>("7a2bff2d-f8cf-4cee-872a-f5e379734997");

					//set the culture for both grids
					advancedDataGrid.Culture = this.Culture;
					// The same five names in the same order are expected after every action-type
					// change.
					ADGWithDifferntSetting.Culture = this.Culture;

					//verify where the first column should contain these names in order
					advancedDataGrid.AdvancedGridView.AssertColumnValues("First Name", 0, new String[] { "Emma", "Lucas", "Olivia", "Noah", "Olivia" },
						"First Name column values does not match with expected values");

					// MODAL_RESIZEABLE is saved, then the page is submitted and the grids are
					// reloaded and checked as before.
					designerSettings.NewGridActionType = NewGridActionType.MODAL_RESIZEABLE;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					button.Click();
					runFlowPage.WaitForFormSubmit();
					SilverLabel providerLabel = runFlowPage.GetComponentByID<SilverLabel>("a6e84782-7e85-43e2-b2b2-2069adf63bed");

					advancedDataGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b1d01d6a-0827-4d7b-88fb-e1e18c8aa021")
				.SetDataGridMode(AdvancedDataGridMode.SingleSelect);

					// Same wait-then-assert order as the earlier phases, applied to the grid
					// rendered under MODAL_RESIZEABLE.
					advancedDataGrid.ReportViewer.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(advancedDataGrid.AdvancedGridView.IsViewLoaded(),
						"Advanced Data Grid as SingleSelect mode not loaded with grid view");
					ADGWithDifferntSetting = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b5db2fc1-8bf4-4e3c-950b-79d60eb2184f")
				.SetDataGridMode(AdvancedDataGridMode.SingleSelect);

					ADGWithDifferntSetting.ReportViewer.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(ADGWithDifferntSetting.AdvancedGridView.IsViewLoaded(),
						"Advanced Data Grid as SingleSelect mode not loaded with grid view");
					button = runFlowPage.GetComponentByID<SilverButton>("4ec3f558-59b4-4a4c-a8f8-15cc4f8cb652");

					//set the culture for both grids
					advancedDataGrid.Culture = this.Culture;
					ADGWithDifferntSetting.Culture = this.Culture;

					//verify where the first column should contain these names in order
					advancedDataGrid.AdvancedGridView.AssertColumnValues("First Name", 0, new String[] { "Emma", "Lucas", "Olivia", "Noah", "Olivia" },
						"First Name column values does not match with expected values");

					// NONE is the last value applied before the finally block restores the
					// original.
					designerSettings.NewGridActionType = NewGridActionType.NONE;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					button.Click();
					runFlowPage.WaitForFormSubmit();
					SilverLabel labelLabel = runFlowPage.GetComponentByID<SilverLabel>("b8c084e4-e638-4669-b3af-06d2924e2c04");

					advancedDataGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b1d01d6a-0827-4d7b-88fb-e1e18c8aa021")
				.SetDataGridMode(AdvancedDataGridMode.SingleSelect);

					// Final load check, under NONE, before the last column comparison.
					advancedDataGrid.ReportViewer.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(advancedDataGrid.AdvancedGridView.IsViewLoaded(),
						"Advanced Data Grid as SingleSelect mode not loaded with grid view");
					ADGWithDifferntSetting = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b5db2fc1-8bf4-4e3c-950b-79d60eb2184f")
				.SetDataGridMode(AdvancedDataGridMode.SingleSelect);

					ADGWithDifferntSetting.ReportViewer.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(ADGWithDifferntSetting.AdvancedGridView.IsViewLoaded(),
						"Advanced Data Grid as SingleSelect mode not loaded with grid view");
					button = runFlowPage.GetComponentByID<SilverButton>("7a2bff2d-f8cf-4cee-872a-f5e379734997");

					//set the culture for both grids
					advancedDataGrid.Culture = this.Culture;
					ADGWithDifferntSetting.Culture = this.Culture;

					//verify where the first column should contain these names in order
					advancedDataGrid.AdvancedGridView.AssertColumnValues("First Name", 0, new String[] { "Emma", "Lucas", "Olivia", "Noah", "Olivia" },
						"First Name column values does not match with expected values");
				}
				finally
				{
					// Restores and saves the original action type whether or not an assertion
					// failed.
					designerSettings.NewGridActionType = originalStyle;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
				}
			});
		}

	}
}
