/*
 * Browser tests for how an advanced data grid on a report shows row styles, row actions, row
 * numbering and column settings. Each test runs inside WebTestRunner.RunTest, which supplies the
 * Selenium driver. It opens a RunFlowPage for a flow id using the fixture's UserId and Password,
 * then finds each grid by its component id. Each grid is put into an AdvancedDataGridMode and, in
 * most cases, given the fixture's Culture. The test first asserts that the grid view loaded and
 * then checks one rendered setting. Clicking a button and then calling WaitForFormSubmit moves the
 * flow to its next page, and grids on that page can only be found after the wait.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium.Remote;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views;
using System.Collections.Generic;
using Welnotec.Components;
using Welnotec.Components.Page.ReportViewer;
using TorveNor.Design.Properties;
using AdvancedDataGridMode = JaltaTec.UnitTests.Web.PageModels.Controls.AdvancedDataGridMode;
using SilverAdvancedDataGrid = JaltaTec.UnitTests.Web.PageModels.Controls.SilverAdvancedDataGrid;
using SilverButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverButton;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
	[TestFixture]
	public partial class SilverAdvancedDataGridTest : BaseUnitTest
	{
		#region Culture
		#endregion
		/// <summary>
		/// Covers two pages. The first page holds grids with alternate row style switched on and
		/// off. The button leads to the second page, whose four grids each use a different
		/// SelectedRowsStyle.
		/// </summary>
		[Test]
		public void AlternateRowAndSelectedRowStyleTest()
		{
			// All page and grid calls must run inside this lambda, because the driver exists only
			// there.
			WebTestRunner.RunTest(driver =>
			{
				// Opens the flow by id and signs in with the fixture's credentials, so every
				// component lookup below runs against this signed-in page.
				RunFlowPage page = new RunFlowPage(driver,"fd14903f-1588-11e9-9c69-902b34b3f4ae", UserId, Password);

				SilverButton btn = page.GetComponentByID<SilverButton>("4ec3f558-59b4-4a4c-a8f8-15cc4f8cb652");
				// SetDataGridMode is chained onto the lookup. The cast puts SilverAdvancedDataGrid
				// back as the static type for the Culture and ReportViewer members used next.
				SilverAdvancedDataGrid grid = (SilverAdvancedDataGrid)page.GetComponentByID
					<SilverAdvancedDataGrid>("5590ebd7-3d5d-4dce-847f-76fe5eb1131d").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
				grid.Culture = Culture;
				// Waits for the report viewer's spinner before checking the view, so IsViewLoaded
				// sees the report after it has rendered.
				grid.ReportViewer.WaitUntilSpinnerGone();

				FrameworkUnitTestAssertion.Assert(grid.AdvancedGridView.IsViewLoaded(),
					"Advanced Data Grid as SingleSelect mode with alternate row style set to true on report not loaded with grid view");

				SilverAdvancedDataGrid grid2 = (SilverAdvancedDataGrid)page.GetComponentByID
					<SilverAdvancedDataGrid>("fe0dce69-2cff-4e0b-bfa8-ccf54df7b74f").SetDataGridMode(AdvancedDataGridMode.InfoOnly);
				grid2.Culture = Culture;
				
				FrameworkUnitTestAssertion.Assert(grid2.AdvancedGridView.IsViewLoaded(),
					"Advanced Data Grid as InfoOnly mode with alternate row style set to false on report not loaded with grid view");

				// This click submits the form. Grids from the next page are only looked up after
				// WaitForFormSubmit returns, since they are not on the current page.
				btn.Click();
				page.WaitForFormSubmit();

				SilverAdvancedDataGrid grid1 = (SilverAdvancedDataGrid)page.GetComponentByID
					<SilverAdvancedDataGrid>("dc3b9e0c-6d6c-48ac-bccb-ec893ac01d24").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
				grid1.Culture = Culture;
				grid1.ReportViewer.WaitUntilSpinnerGone();

				FrameworkUnitTestAssertion.Assert(grid1.AdvancedGridView.IsViewLoaded(),
					"Advanced Data Grid as SingleSelect mode with selected row style set as 'Row Background' not loaded with grid view");

				// Checks the indicator on row index 0 before any selection. It then selects the
				// row with id "1" and checks row index 1, so the style is seen on both the default
				// row and a newly selected row.
				grid1.AdvancedGridView.HasSelectedRowIndicatorType(0, SelectedRowsStyle.RowBackground);
				grid1.AdvancedGridView.SelectRowById("1");
				grid1.AdvancedGridView.HasSelectedRowIndicatorType(1, SelectedRowsStyle.RowBackground);

				// Same check-select-check sequence as grid1, here with the LeftSideIndicator
				// style.
				SilverAdvancedDataGrid grid3 = (SilverAdvancedDataGrid)page.GetComponentByID
					<SilverAdvancedDataGrid>("b9bc0953-7bba-4a2f-b026-39239828c1f3").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
				grid3.Culture = Culture;

				FrameworkUnitTestAssertion.Assert(grid3.AdvancedGridView.IsViewLoaded(),
					"Advanced Data Grid as SingleSelect mode with selected row style set as 'Left Side Indicator' on report not loaded with grid view");

				grid3.AdvancedGridView.HasSelectedRowIndicatorType(0, SelectedRowsStyle.LeftSideIndicator);
				grid3.AdvancedGridView.SelectRowById("1");
				grid3.AdvancedGridView.HasSelectedRowIndicatorType(1, SelectedRowsStyle.LeftSideIndicator);

				// Same sequence again, for the style that combines a row background with a right
				// side indicator.
				SilverAdvancedDataGrid grid4 = (SilverAdvancedDataGrid)page.GetComponentByID
					<SilverAdvancedDataGrid>("576cf76e-29ee-4420-843d-2b1ee07c6467").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
				grid4.Culture = Culture;

				FrameworkUnitTestAssertion.Assert(grid4.AdvancedGridView.IsViewLoaded(),
					"Advanced Data Grid as SingleSelect mode with selected row style set as 'Row Background And Right Side Indicator' on report not loaded with grid view");

				grid4.AdvancedGridView.HasSelectedRowIndicatorType(0, SelectedRowsStyle.RowBackgroundRightSideIndicator);
				grid4.AdvancedGridView.SelectRowById("1");
				grid4.AdvancedGridView.HasSelectedRowIndicatorType(1, SelectedRowsStyle.RowBackgroundRightSideIndicator);

				// Last style on this page: indicators on both the left and the right side.
				SilverAdvancedDataGrid grid5 = (SilverAdvancedDataGrid) page.GetComponentByID
						<SilverAdvancedDataGrid>("fa80fd77-2e33-40b2-bfb0-e4e2e14ab12d").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
				grid5.Culture = Culture;

				FrameworkUnitTestAssertion.Assert(grid5.AdvancedGridView.IsViewLoaded(),
					"Advanced Data Grid as SingleSelect mode with selected row style set as 'Left And Right Side Indicator' on report not loaded with grid view");

				grid5.AdvancedGridView.HasSelectedRowIndicatorType(0, SelectedRowsStyle.LeftRightSideIndicator);
				grid5.AdvancedGridView.SelectRowById("1");
				grid5.AdvancedGridView.HasSelectedRowIndicatorType(1, SelectedRowsStyle.LeftRightSideIndicator);

			});
		}

		/// <summary>
		/// Checks only that four grids load, each set up with a different row action type: left
		/// side, right side text, button, or click anywhere. No row is clicked.
		/// </summary>
		[Test]
		private void RowActionTypeTest()
		{
			// Like the other tests, this one opens its own flow page, so no test depends on the
			// page state left by another.
			WebTestRunner.RunTest(driver =>
			{
				RunFlowPage page = new RunFlowPage(driver,"9e8bec2c-15a1-11e9-9c69-902b34b3f4ae", UserId, Password);

				SilverAdvancedDataGrid grid = (SilverAdvancedDataGrid)page.GetComponentByID
					<SilverAdvancedDataGrid>("c6a03ab6-df0a-45ea-8c71-3f4394b8651a").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
				grid.Culture = Culture;

				FrameworkUnitTestAssertion.Assert(grid.AdvancedGridView.IsViewLoaded(), 
					"Advanced Data Grid as SingleSelect mode with action type as left side set on report not loaded with grid view");

				SilverAdvancedDataGrid grid1 = (SilverAdvancedDataGrid)page.GetComponentByID
					<SilverAdvancedDataGrid>("4b895cd6-db5a-4f89-85eb-40d03e3fe5dd").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
				grid1.Culture = Culture;

				FrameworkUnitTestAssertion.Assert(grid1.AdvancedGridView.IsViewLoaded(),
					"Advanced Data Grid as SingleSelect mode with action type as right side text set on report not loaded with grid view");

				SilverAdvancedDataGrid grid2 = (SilverAdvancedDataGrid)page.GetComponentByID
					<SilverAdvancedDataGrid>("70504c5e-28ac-4393-84ef-00d229984e48").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
				grid2.Culture = Culture;

				FrameworkUnitTestAssertion.Assert(grid2.AdvancedGridView.IsViewLoaded(),
					"Advanced Data Grid as SingleSelect mode with action type as button set on report not loaded with grid view");

				SilverAdvancedDataGrid grid3 = (SilverAdvancedDataGrid)page.GetComponentByID
					<SilverAdvancedDataGrid>("67d7bfab-02ac-4d0c-988c-a04b4f12bcd7").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
				grid3.Culture = Culture;

				FrameworkUnitTestAssertion.Assert(grid3.AdvancedGridView.IsViewLoaded(),
					"Advanced Data Grid as SingleSelect mode with action type as click anywhere else on report not loaded with grid view");
			});
		}

		/// <summary>
		/// Compares a grid with row numbering switched on against one with it switched off. Both
		/// grids are in InfoOnly mode.
		/// </summary>
		[Test]
		public void RowNumberingTest()
		{
			WebTestRunner.RunTest(driver =>
				{
					RunFlowPage page = new RunFlowPage(driver,"61d54efb-17f0-11e9-9c69-902b34b3f4ae", UserId, Password);

					SilverAdvancedDataGrid grid1 = (SilverAdvancedDataGrid) page.GetComponentByID
							<SilverAdvancedDataGrid>("6ee79a7e-8003-4b10-ba51-1ea8d8d2177e")
						.SetDataGridMode(AdvancedDataGridMode.InfoOnly);
					grid1.Culture = Culture;

					FrameworkUnitTestAssertion.Assert(grid1.AdvancedGridView.IsViewLoaded(),
						"Advanced Data Grid as InfoOnly mode with enable row numbering as true set on the " +
						"report not loaded with grid view");

					// The numbering column must be present before its values are compared below.
					FrameworkUnitTestAssertion.Assert(grid1.AdvancedGridView.HasNumberingColumn(),
						"Fail: Row numbering is not displayed on the advanced data grid even after setting " +
						"Enable Row Numbering as true");

					// columnName only appears in the failure message that follows.
					string columnName = "No";
					// Row numbers are one-based and follow display order. Five rows are expected,
					// so the column should read 1 through 5.
					string[] expectedIds = {"1", "2", "3", "4", "5"};

					grid1.AdvancedGridView.AssertRowNumbers(expectedIds,
						"Fail: Row numeration not working, column : " + columnName + " values does not match" +
						" with expected values.");

					SilverAdvancedDataGrid grid2 = (SilverAdvancedDataGrid) page.GetComponentByID
							<SilverAdvancedDataGrid>("4aecb3d7-2a9d-4420-8b3a-bd52a943f289")
						.SetDataGridMode(AdvancedDataGridMode.InfoOnly);
					grid2.Culture = Culture;

					FrameworkUnitTestAssertion.Assert(grid2.AdvancedGridView.IsViewLoaded(),
						"Advanced Data Grid as InfoOnly mode with enable row numbering as false set on the" +
						" report not loaded with grid view");

					// The check is negated: the assertion passes only when the second grid has no
					// numbering column.
					FrameworkUnitTestAssertion.Assert(!grid2.AdvancedGridView.HasNumberingColumn(),
						"Fail: Row numbering is displayed on the advanced data grid even after setting " +
						"Enable Row Numbering as false");
				}
			);
		}

		/// <summary>
		/// Checks grouping, sorting and a column link on the first page. The button then leads to a
		/// page whose grid4 tests column title, width, visibility, wrapping and alignment.
		/// </summary>
		[Test]
		public void ColumnSettingsTest()
		{
			WebTestRunner.RunTest(driver =>
				{
					RunFlowPage page = new RunFlowPage(driver,"2a640c4b-17ee-11e9-9c69-902b34b3f4ae", UserId, Password);
					// Waits for the portal spinner before any grid is looked up on the freshly
					// opened page.
					page.WaitForPortalSpinner();

					SilverAdvancedDataGrid grid1 = (SilverAdvancedDataGrid) page.GetComponentByID
							<SilverAdvancedDataGrid>("535070be-88e6-4310-b54c-4200d36723a0")
						.SetDataGridMode(AdvancedDataGridMode.SingleSelect);

					SilverAdvancedDataGrid grid2 = (SilverAdvancedDataGrid) page.GetComponentByID
							<SilverAdvancedDataGrid>("66d328ad-b782-4b23-9c3b-bf9f68fecdfd")
						.SetDataGridMode(AdvancedDataGridMode.SingleSelect);

					SilverAdvancedDataGrid grid3 = (SilverAdvancedDataGrid) page.GetComponentByID
							<SilverAdvancedDataGrid>("ce793d78-6a21-4dd1-a1f1-bbea042feb87")
						.SetDataGridMode(AdvancedDataGridMode.SingleSelect);

					SilverButton btn = page.GetComponentByID<SilverButton>("4ec3f558-59b4-4a4c-a8f8-15cc4f8cb652");

					grid1.Culture = Culture;
					grid2.Culture = Culture;

					FrameworkUnitTestAssertion.Assert(grid1.AdvancedGridView.IsViewLoaded(),
						"Advanced Data Grid as SingleSelect mode with grid setting as enabled grouping" +
						" and sorting as true set on report not loaded with grid view");

					FrameworkUnitTestAssertion.Assert(grid2.AdvancedGridView.IsViewLoaded(),
						"Advanced Data Grid as SingleSelect mode with grid setting as enabled grouping" +
						" and sorting as false set on report not loaded with grid view");

					// Groupability and sortability are checked column by column, by display name,
					// on grid1. On grid2 the check covers the whole grid through
					// HasGroupingEnabled.
					FrameworkUnitTestAssertion.Assert(grid1.AdvancedGridView.IsColumnGroupable("First Name"),
						"Fail : On single select grid 'First Name' column does not shows grouping icon," +
						" even when 'Enable Grouping' setting for grid mode is set to True");

					FrameworkUnitTestAssertion.Assert(grid1.AdvancedGridView.IsColumnGroupable("Last Name"),
						"Fail : On single select grid 'Last Name' column does not shows grouping icon," +
						" even when 'Enable Grouping' setting for grid mode is set to True");

					FrameworkUnitTestAssertion.Assert(!grid2.AdvancedGridView.HasGroupingEnabled(),
						"Fail : On single select grid, Grouping for all columns expected to be disabled");

					FrameworkUnitTestAssertion.Assert(grid1.AdvancedGridView.IsColumnSortable("First Name"),
						"Fail : On single select grid 'First Name' column does not shows sorting icon," +
						" even when 'Enable Sorting' setting for grid mode is set to True");

					FrameworkUnitTestAssertion.Assert(grid1.AdvancedGridView.IsColumnSortable("Last Name"),
						"Fail : On single select grid 'Last Name' column does not shows sorting icon," +
						" even when 'Enable Sorting' setting for grid mode is set to True");

					FrameworkUnitTestAssertion.Assert(!grid2.AdvancedGridView.HasGroupingEnabled(),
						"Fail : On single select grid, Grouping for all columns expected to be disabled");

					// The link check runs on grid3's view. Close and then SwitchBack follow it
					// directly, so the driver is on a page where btn can be clicked.
					GridViewTest.CheckColumnLinkOnGirdView(page, grid3.AdvancedGridView);
					page.Close();
					page.SwitchBack();

					// Goes on to the second page of the flow. grid4 is looked up only after the
					// submit has finished.
					btn.Click();
					page.WaitForFormSubmit();

					SilverAdvancedDataGrid grid4 = (SilverAdvancedDataGrid) page.GetComponentByID
							<SilverAdvancedDataGrid>("3fe5aaee-3f8a-4533-8aec-1ae9631ec5d2")
						.SetDataGridMode(AdvancedDataGridMode.SingleSelect);
					grid4.Culture = Culture;

					btn = page.GetComponentByID<SilverButton>("e5097abd-939b-4385-aafe-29ab5f555f21");

					FrameworkUnitTestAssertion.Assert(grid4.AdvancedGridView.IsViewLoaded(),
						"Advanced Data Grid as SingleSelect mode not loaded with grid view");

					// Columns are given by name and by zero-based position. The positions used are
					// First Name 0, Last Name 1, Age 2, Is Married 3, Height 4 and Date Of Birth
					// 5. Here Last Name must show the custom title "Last Name Of Person".
					FrameworkUnitTestAssertion.Assert(grid4.AdvancedGridView.AssertColumnTitle("Last Name", 1,
						"Last Name Of Person", 2, true),
						"Fail: 'Last Name' column does not display the custom provided title.");

					// The expected title is an empty string, so the Age header must show no text.
					FrameworkUnitTestAssertion.Assert(grid4.AdvancedGridView.AssertColumnTitle("Age", 2,
						"", 2, true),
						"Fail: 'Age' column display title even after keeping it empty.");

					// Last Name, at position 1, is expected to render 250 wide.
					grid4.AdvancedGridView.AssertColumnWidth("Last Name", 1, 250, true);

					// The result is negated: the assertion passes only when Date Of Birth, at
					// position 5, is not found as a visible column.
					FrameworkUnitTestAssertion.Assert(!grid4.AdvancedGridView
						.HasColumnVisibleWithWait("Date Of Birth", 5, 10, true),
						"Fail : 'Date of Birth' column is visible even when it was made hidden at" +
						" design time on the report");

					// The expected values are CSS white-space values. "normal" means the text
					// wraps, and "nowrap" in the next call means it does not. Is Married is
					// checked in row "1" at position 3.
					grid4.AdvancedGridView.AssertColumnTextWrapping("1", "Is Married", 3, "normal",
						"Fail : 'Is Married' column text is not Wrapped, even when it is set to wrap" +
						" at design time on the report",
						true);

					// First Name is checked in row "0" at position 0 and must not wrap.
					grid4.AdvancedGridView.AssertColumnTextWrapping("0", "First Name", 0, "nowrap",
						"Fail : 'First Name' column text is Wrapped, even when it is set to no-wrap" +
						" at design time on the report",
						true);

					// Each column's text alignment is compared with a LabelAlignment value, using
					// the same name and position pairs as the title checks. Last Name should be
					// Left, Height Center and First Name Right.
					grid4.AdvancedGridView.AssertColumnTextAllignment("Last Name", 1, LabelAlignment.Left,
						"Fail : RVSP : 'Last Name' column text is not aligned to LEFT, even when it is formatted" +
						" to align left at design time", true);

					grid4.AdvancedGridView.AssertColumnTextAllignment("Height", 4, LabelAlignment.Center,
						"Fail : RVSP : 'Height' column text is not aligned to CENTER, even when it is formatted" +
						" to align center at design time", true);

					grid4.AdvancedGridView.AssertColumnTextAllignment("First Name", 0, LabelAlignment.Right,
						"Fail : RVSP : 'First Name' column text is not aligned to RIGHT, even when it is formatted" +
						" to align center at design time", true);
				}
			);
		}

		/// <summary>
		/// Selects a row and then checks column colors on the single-select grid.
		/// </summary>
		[Test]
		public void ColumnColorTest()
		{
			WebTestRunner.RunTest(driver =>
				{
					RunFlowPage page = new RunFlowPage(driver,"3f5fa5a1-17dc-11e9-9c69-902b34b3f4ae", UserId, Password);
					page.WaitForPortalSpinner();

					SilverAdvancedDataGrid grid = (SilverAdvancedDataGrid) page.GetComponentByID
							<SilverAdvancedDataGrid>("619d88d5-3601-47fb-84a4-e6ccbeef5265")
						.SetDataGridMode(AdvancedDataGridMode.SingleSelect);

					// Here the spinner wait is called on the grid itself, after the portal spinner
					// wait, and before Culture is set and the view is checked.
					grid.WaitUntilSpinnerGone();
					grid.Culture = Culture;

					FrameworkUnitTestAssertion.Assert(grid.AdvancedGridView.IsViewLoaded(),
						"Advanced Data Grid as SingleSelect mode with action type as left side set" +
						" on report not loaded with grid view");

					// Selects the row with id "0". The next assertion waits up to four seconds for
					// the selection to show before the colors are checked.
					grid.AdvancedGridView.SelectRowById("0");

					FrameworkUnitTestAssertion.Assert(grid.AdvancedGridView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(4)),
						"Fail : Row does not get selected after clicking on first row");
					
					// Colors are checked only after the selection is confirmed, so the check sees
					// the grid with a selected row.
					GridViewTest.TestColumnColor(grid.AdvancedGridView, true);
				}
			);
		}
	}
}
