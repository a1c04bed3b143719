/*
 * Selenium browser tests check how a report viewer part on portal pages behaves and how it works
 * with flow run parts on the same page. Each test passes a lambda to WebTestRunner.RunTest, which
 * supplies the driver. The lambda opens a HomePage by folder id and page name and waits for the
 * portal spinner. It then looks up parts by component id and switches view modes, and asserts on
 * what each view shows. The tests share no state, but within each one the order matters: a part
 * must be fetched and its spinner waited out before it is read, and parts are fetched again after
 * any reload or refresh.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Flows;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Tests.Report;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
	[TestFixture]
	public partial class ReportViewerTest : BaseUnitTest
	{
		/// <summary>
		/// Forces the viewer into Grid mode first, then steps through the Blurb, Cells, Calendar,
		/// Matrix, Tiles and Columns views. After each switch it asserts that the report header has
		/// no search icon, so a pass means the icon is absent in every one of those views.
		/// </summary>
		[Test]
		public void SearchOptionHideShowTest()
		{
			WebTestRunner.RunTest((driver) =>
			{
				// All tests in this file use the same folder id; the page name picks the page,
				// here one whose report header is set up without a search box.
				var allDataHomePage = new HomePage(driver, "a2f90638-e183-11e7-b04a-902b34bb47a3", "HideSearchBoxOnTopReportHeader");
				allDataHomePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
				// The report viewer part is found by its component id on the page, so changing the
				// page layout means changing this id.
				ReportViewerPart allDataReportViewerPart = allDataHomePage.GetComponentByID<ReportViewerPart>("c6d3d00c-7d6e-4e71-bd59-57f69511662e");
				allDataReportViewerPart.ReportViewer.WaitUntilSpinnerGone();

				// Grid is set and checked as loaded before any switch, so every later
				// SwitchViewMode call starts from a known view.
				allDataReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				FrameworkUnitTestAssertion.Assert(allDataReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");

				// Verify search box panel is not visible on the header in rich text view
				CommonReportViewTest.SwitchViewMode(ReportViewMode.Blurb,allDataReportViewerPart);
				// The condition is negated, so this passes only when HasSearchIconPresent returns
				// false for the rich text (Blurb) view.
				FrameworkUnitTestAssertion.Assert(!allDataReportViewerPart.ReportViewer.ReportHeader.HasSearchIconPresent(), "Fail : Search Box panel is not displayed on the Rich Text View");

				// Switching to Layout View
     			CommonReportViewTest.SwitchViewMode(ReportViewMode.Cells, allDataReportViewerPart);
				FrameworkUnitTestAssertion.Assert(!allDataReportViewerPart.ReportViewer.ReportHeader.HasSearchIconPresent(), "Fail : Search Box panel is not displayed on the Layout Based View");

				// Switching to Calendar View
				CommonReportViewTest.SwitchViewMode(ReportViewMode.Calendar, allDataReportViewerPart);
				FrameworkUnitTestAssertion.Assert(!allDataReportViewerPart.ReportViewer.ReportHeader.HasSearchIconPresent(), "Fail : Search Box panel is not displayed on the Calendar View");

				// Switching to Matrix View
				CommonReportViewTest.SwitchViewMode(ReportViewMode.Matrix, allDataReportViewerPart);
                // Same absence check as the views above, run after the switch to Matrix.
                FrameworkUnitTestAssertion.Assert(!allDataReportViewerPart.ReportViewer.ReportHeader.HasSearchIconPresent(), "Fail : Search Box panel is not displayed on the Matrix View");

				// Switching to Tiles View
				CommonReportViewTest.SwitchViewMode(ReportViewMode.Tiles, allDataReportViewerPart);
				FrameworkUnitTestAssertion.Assert(!allDataReportViewerPart.ReportViewer.ReportHeader.HasSearchIconPresent(), "Fail : Search Box panel is not displayed on the Tiles View");

				// Switching to Columns View
				CommonReportViewTest.SwitchViewMode(ReportViewMode.Columns, allDataReportViewerPart);
				// Columns is the last view checked; nothing switches the viewer back to Grid
				// afterwards.
				FrameworkUnitTestAssertion.Assert(!allDataReportViewerPart.ReportViewer.ReportHeader.HasSearchIconPresent(), "Fail : Search Box panel is not displayed on the Columns View");
			});

		}

		/// <summary>
		/// Checks that selecting a row in the report grid feeds the flow run part, whose email text
		/// box must show that row's account email. The expected emails come from AccountService
		/// rather than from the page. The test assumes grid row id N lines up with index N of the
		/// sorted email list.
		/// </summary>
		[Test]
		public void ReportRowChangeListener()
		{
			// The folder id matches the other tests; the page name selects the page that wires the
			// report to the flow listener.
			string folderID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
			string pageName = "ReportRowChangedListener";

			WebTestRunner.RunTest((driver) =>
			{
				var homePage = new HomePage(driver, folderID, pageName);
				homePage.WaitForPortalSpinner();

				// SetMode returns the part, which lets Grid mode be set in the same statement as
				// the lookup.
				ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("6b799e5a-ebf3-4389-b6e1-6e74d85973ed").SetMode(ReportViewMode.Grid);
				reportViewerPart.ReportViewer.WaitUntilSpinnerGone();


				// The flow run part is waited on separately because it loads on its own after the
				// report.
				FlowRunSilverPart flowRunSilverPart = homePage.GetComponentByID<FlowRunSilverPart>("b9f7eb30-ebdb-4d3f-82ea-63d4bf83f820");
				flowRunSilverPart.WaitUntilSpinnerGone();

				// The finally block selects row "0" even when an assertion throws. This matters
				// because the refresh check below shows that the selection survives a page reload,
				// so a failed run would otherwise leave a later row selected.
				try
				{
					// Verify email address on the flow run part
					Account[] accounts = AccountService.Instance.GetAll(UserContextHolder.GetCurrent());
					// Builds the expected values: every account's email, sorted by the default
					// string comparer. With four or more accounts sorted as [a, b, c, d, ...], the
					// first check expects a, row "3" expects d and row "2" expects c. Fewer than
					// four accounts makes emails[3] throw, and none makes First() throw.
					string[] emails = accounts.Select(t => t.EmailAddress).ToArray();
					emails = emails.OrderBy(t => t).ToArray();
					// The text box is looked up inside the flow run part, not on the page.
					SilverTextBox textBox = flowRunSilverPart.GetComponentByID<SilverTextBox>("88e128f6-24ca-4fce-92d8-493a2e731aed");
					// The failure message is built before the call runs, so its 'Getting' part
					// holds the box text read at that moment.
					textBox.AssertUntilTextMatch(emails.First(), "Fail: RVSP: Text in email address text box on flow run part not matching with email of selected account row on report viewer, Expected : '" + emails.First() + "', Getting : '" + textBox.Text + "'");

					// Verify email address on the flow run part after selecting different row in report viewer
					// Note : we have to wait for the flow to run and set text box value in flow run part
					// - Reload is async
					// - Flow execution also take some time
					reportViewerPart.ReportViewer.GridView.SelectRowById("3");
					// Selecting a row makes the flow run again, so its spinner must be gone before
					// the text box is read.
					flowRunSilverPart.WaitUntilSpinnerGone();

					// The text box is fetched again after the flow has run, instead of reusing the
					// earlier lookup.
					textBox = flowRunSilverPart.GetComponentByID<SilverTextBox>("88e128f6-24ca-4fce-92d8-493a2e731aed");
					textBox.AssertUntilTextMatch(emails[3], "Fail: RVSP: Text in email address text box on flow run part not matching with email of selected account row on report viewer, Expected : '" + emails[3] + "', Getting : '" + textBox.Text + "'");

					// Selecting row "2" after row "3" shows that the part follows each new
					// selection, not just the first change.
					reportViewerPart.ReportViewer.GridView.SelectRowById("2");
					flowRunSilverPart.WaitUntilSpinnerGone();

					textBox = flowRunSilverPart.GetComponentByID<SilverTextBox>("88e128f6-24ca-4fce-92d8-493a2e731aed");
					textBox.AssertUntilTextMatch(emails[2], "Fail :RVSP: Text in email address text box on flow run part not matching with email of selected account row on report viewer when row selection was made by clicking on the row text, Expected : '" + emails[2] + "', Getting : '" + textBox.Text + "'");

					// Refresh the page and verify that flow run part got initialized with data of selected row
					homePage.RefreshBrowser();
					homePage.WaitForPortalSpinner();

					reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("6b799e5a-ebf3-4389-b6e1-6e74d85973ed").SetMode(ReportViewMode.Grid);
					reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
					flowRunSilverPart = homePage.GetComponentByID<FlowRunSilverPart>("b9f7eb30-ebdb-4d3f-82ea-63d4bf83f820");
					flowRunSilverPart.WaitUntilSpinnerGone();

					textBox = flowRunSilverPart.GetComponentByID<SilverTextBox>("88e128f6-24ca-4fce-92d8-493a2e731aed");
					// Expects emails[2] because row "2" was the last selection before the refresh.
					textBox.AssertUntilTextMatch(emails[2], "Fail: RVSP: Text in email address text box on flow run part not matching with email of selected account row on report viewer, Expected : '" + emails[2] + "', Getting : '" + textBox.Text + "'");
				}
				finally
				{
					// Reset
					reportViewerPart.ReportViewer.GridView.SelectRowById("0");
				}
			});
		}

		/// <summary>
		/// Checks that a filter chosen in a flow run part reaches the report. Picking an account in
		/// the flow's combo and clicking its reload button must leave the report's "Account Id"
		/// column holding exactly that account. The pass is run twice, first with "SYSTEM ACCOUNT"
		/// and then with "DESIGNER ACCOUNT".
		/// </summary>
		[Test]
		public void FlowListenerReportTest()
		{
			//Set parameters to uniquely identify page
			string folderID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
			string pageName = "ReportFilterFlowTestPage";

			WebTestRunner.RunTest((driver) =>
			{
				var homePage = new HomePage(driver, folderID, pageName);
				homePage.WaitForPortalSpinner();

				//Get the SilverReport component
				ReportViewerPart viewerPart = homePage.GetComponentByID<ReportViewerPart>("429da884-8319-42e1-9efa-52d2a1238840");
				viewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

				// The flow run part holds both the combo and the reload button, and both are
				// addressed by id within it.
				FlowRunSilverPart flowPart = homePage.GetComponentByID<FlowRunSilverPart>("2f27e51d-3cc3-424b-ad64-2526223b6da2");

				try
				{
					//Set column header name
					string columnHeader = "Account Id";

					//Action
					SilverCombo combo = new SilverCombo(flowPart, "eaf345a8-8a37-4e9d-9f19-06dddb56306d");
					// The combo item is picked by its display text, which must match the combo's
					// listed value exactly.
					combo.SelectItem("SYSTEM ACCOUNT");
					SilverButton btnReload = new SilverButton(flowPart, "413852cf-9e01-4967-8083-a7aa612ca735");
					// Clicking reload is what pushes the selected value to the report; selecting
					// in the combo alone is not relied on.
					btnReload.Click();
					homePage.WaitForPortalSpinner();

					//Get report filtered value
					viewerPart = homePage.GetComponentByID<ReportViewerPart>("429da884-8319-42e1-9efa-52d2a1238840");
					viewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

					//Get flow component part
					flowPart = homePage.GetComponentByID<FlowRunSilverPart>("2f27e51d-3cc3-424b-ad64-2526223b6da2");

					//Wait until all updated
					homePage.WaitUntilSpinnerGone();

					//Assert 
					string[] expectedData = { "SYSTEM ACCOUNT" };
					// The expected array holds one value, so a pass needs the filtered column to
					// match that single account.
					viewerPart.ReportViewer.GridView.AssertColumnValues(columnHeader, 0, expectedData, "Fail : RVSP : After selecting filter value from flow run part, report viewer not getting " +
																				   "refreshed and column data for '" + columnHeader + "' column is not matching with expected data");

					//Action
					combo = new SilverCombo(flowPart, "eaf345a8-8a37-4e9d-9f19-06dddb56306d");
					// The second pass reuses the same combo and button ids on a freshly fetched
					// flow part.
					combo.SelectItem("DESIGNER ACCOUNT");
					btnReload = new SilverButton(flowPart, "413852cf-9e01-4967-8083-a7aa612ca735");
					btnReload.Click();
					homePage.WaitForPortalSpinner();

					//Get result
					viewerPart = homePage.GetComponentByID<ReportViewerPart>("429da884-8319-42e1-9efa-52d2a1238840");
					viewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

					flowPart = homePage.GetComponentByID<FlowRunSilverPart>("2f27e51d-3cc3-424b-ad64-2526223b6da2");

					//Assert
					expectedData[0] = "DESIGNER ACCOUNT";
					// expectedData is the same array, with its only element overwritten for the
					// second account.
					viewerPart.ReportViewer.GridView.AssertColumnValues(columnHeader, 0, expectedData, "Fail : RVSP : After selecting filter value from flow run part, report viewer not getting " +
																				   "refreshed and column data for '" + columnHeader + "' column is not matching with expected data");

				}
				finally
				{
				}
			});
		}

		/// <summary>
		/// Checks that data a flow supplies to the report appears in each view. It asserts five
		/// grid rows, the same five names in the Text, Blurb and Cells views, and five rows in the
		/// drill grid opened from the matrix cell where both dimensions are "All Dimension".
		/// </summary>
		[Test]
		public void ShowUserDefinedDataFromFlowTest()
		{
			//Set parameters to uniquely identify page
			string folderID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
			string pageName = "DataFromFlowToReportPage";

			WebTestRunner.RunTest((driver) =>
			{
				var homePage = new HomePage(driver, folderID, pageName);
				// This page waits with a two-second span, shorter than the first test's
				// five-second span.
				homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

				//Get the SilverReport component
				ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("aeb674ab-5ec2-4bfc-9f56-3048e490217a");
				reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

				try
				{
					// Check that grid has data from flow or not
					int dataRowCount = reportViewerPart.ReportViewer.GridView.GetDataRowsCount();
					// The flow on this page is expected to produce exactly five rows.
					FrameworkUnitTestAssertion.Assert(dataRowCount == 5, $"Fail : RVSP : Expected number of data rows : 5, getting : {dataRowCount}");

					// Check data showing correctly for the other views
					reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					// Each switch calls LoadView on the header and also sets ReportViewMode, then
					// waits before reading the view.
					reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Text);
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Text;
					reportViewerPart.WaitUntilSpinnerGone();
					// The expected names are in row order and include "Moe" twice, so a duplicate
					// row is expected. The same array is checked against three views.
					string[] expectedText = { "Doe", "Roe", "Poe", "Moe", "Moe" };
					reportViewerPart.ReportViewer.TextView.AssertExpectedRowValues(expectedText, "Fail :RVSP: Text view does not show expected data when report data is loaded from flow", 2);

					reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Blurb);
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
					reportViewerPart.WaitUntilSpinnerGone();
					reportViewerPart.ReportViewer.BlurbView.AssertExpectedRowValues(expectedText, "Fail :RVSP: Rich Text view does not show expected data when report data is loaded from flow", 2);

					reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Cells);
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Cells;
					reportViewerPart.WaitUntilSpinnerGone();
					reportViewerPart.ReportViewer.CellView.AssertExpectedRowValues(expectedText, "Fail :RVSP: Layout view does not show expected data when report data is loaded from flow", 2);

					reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Matrix);
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
					reportViewerPart.WaitUntilSpinnerGone();
					// Clicking the cell where both the row and the column are "All Dimension"
					// opens a drill dialog, which is found by its title text.
					reportViewerPart.ReportViewer.MatrixView.ClickCellByRowAndColumnName("All Dimension", "All Dimension");
					PageModels.Dialogs.DrillReportDialog drillDialog = new PageModels.Dialogs.DrillReportDialog(homePage, "All Dimension x All Dimension data");
					drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
					dataRowCount = drillDialog.ReportViewerPart.GridView.GetDataRowsCount();
					// The drill covers the whole of both dimensions, so it must show the same five
					// rows as the main grid.
					FrameworkUnitTestAssertion.Assert(dataRowCount == 5, $"Fail : RVSP : Expected number of data rows in drill down grid : 5, getting : {dataRowCount}");
				}
				finally
				{
				}
			});
		}

		/// <summary>
		/// Checks that every view fills the space the viewer part gives it. Each view's height must
		/// equal the part height minus the header height, and its width must equal the part width.
		/// For example, a 600 by 800 part with a 40 pixel header requires each view to be 560 tall
		/// and 800 wide.
		/// </summary>
		[Test]
		public void ReportViewerAndViewsSize()
		{
			string folderID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
			string pageName = "FixedSizeReportPage";

			WebTestRunner.RunTest((driver) =>
			{
				var homePage = new HomePage(driver, folderID, pageName);
				homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

				//Get the SilverReport component
				ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("f4162222-5caa-441d-af4e-4fb23855760d");
				reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

				try
				{
					// The expected size is read once, in Grid mode, and reused for every view
					// below. This assumes neither the part nor the header changes size when the
					// view changes.
					int reportViewerPartHeight = reportViewerPart.GetSize().Height;
					int reportViewerPartWidth = reportViewerPart.GetSize().Width;
					int headerHeight = reportViewerPart.ReportViewer.ReportHeader.GetSize().Height;
					int expectedHeight = reportViewerPartHeight - headerHeight; 
					int expectedWidth = reportViewerPartWidth; 

					// TEST 1 : Grid View

					int gridViewHeight = reportViewerPart.ReportViewer.GridView.GetSize(1).Height;
					int gridViewWidth = reportViewerPart.ReportViewer.GridView.GetSize(1).Width;
					FrameworkUnitTestAssertion.Assert(gridViewHeight == expectedHeight, $"Fail :RVSP: Grid View Height not correct, Expected : {expectedHeight}px, Getting : {gridViewHeight}");
					FrameworkUnitTestAssertion.Assert(gridViewWidth == expectedWidth, $"Fail :RVSP: Grid View Width not correct, Expected : {expectedWidth}, Getting : {gridViewWidth}");

					// TEST 2 : Rich Data View

					// Change view to rich text
					reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Blurb);
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
					reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

					int blurbViewHeight = reportViewerPart.ReportViewer.BlurbView.GetSize(1).Height;
					int blurbViewWidth = reportViewerPart.ReportViewer.BlurbView.GetSize(1).Width;
					FrameworkUnitTestAssertion.Assert(blurbViewHeight == expectedHeight, $"Fail :RVSP: Rich Text View Height not correct, Expected : {expectedHeight}px, Getting : {blurbViewHeight}");
					FrameworkUnitTestAssertion.Assert(blurbViewWidth == expectedWidth, $"Fail :RVSP: Rich Text View Width not correct, Expected : {expectedWidth}, Getting : {blurbViewWidth}");

					// TEST 3 : Text View

					// Change view to text
					reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Text);
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Text;
					reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

					int textViewHeight = reportViewerPart.ReportViewer.TextView.GetSize(1).Height;
					int textViewWidth = reportViewerPart.ReportViewer.TextView.GetSize(1).Width;
					FrameworkUnitTestAssertion.Assert(textViewHeight == expectedHeight, $"Fail :RVSP: Text View Height not correct, Expected : {expectedHeight}px, Getting : {textViewHeight}");
					FrameworkUnitTestAssertion.Assert(textViewWidth == expectedWidth, $"Fail :RVSP: Text View Width not correct, Expected : {expectedWidth}, Getting : {textViewWidth}");

					// TEST 4 : Layout View

					// Change view to layout
					reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Cells);
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Cells;
					reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

					int cellViewHeight = reportViewerPart.ReportViewer.CellView.GetSize(1).Height;
					int cellViewWidth = reportViewerPart.ReportViewer.CellView.GetSize(1).Width;
					FrameworkUnitTestAssertion.Assert(cellViewHeight == expectedHeight, $"Fail :RVSP: Layout Based View Height not correct, Expected : {expectedHeight}px, Getting : {cellViewHeight}");
					FrameworkUnitTestAssertion.Assert(cellViewWidth == expectedWidth, $"Fail :RVSP: Layout Based View Width not correct, Expected : {expectedWidth}, Getting : {cellViewWidth}");

					// TEST 5 : Matrix View

					// Change view to matrix
					reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Matrix);
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
					reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

					int matrixViewHeight = reportViewerPart.ReportViewer.MatrixView.GetSize(1).Height;
					int matrixViewWidth = reportViewerPart.ReportViewer.MatrixView.GetSize(1).Width;
					FrameworkUnitTestAssertion.Assert(matrixViewHeight == expectedHeight, $"Fail :RVSP: Matrix View Height not correct, Expected : {expectedHeight}px, Getting : {matrixViewHeight}");
					FrameworkUnitTestAssertion.Assert(matrixViewWidth == expectedWidth, $"Fail :RVSP: Matrix View Width not correct, Expected : {expectedWidth}, Getting : {matrixViewWidth}");

					// TEST 6 : Chart View

					// Change view to chart
					reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Charts);
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Charts;
					reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

					int chartViewHeight = reportViewerPart.ReportViewer.ChartView.GetSize(1).Height;
					int chartViewWidth = reportViewerPart.ReportViewer.ChartView.GetSize(1).Width;
					FrameworkUnitTestAssertion.Assert(chartViewHeight == expectedHeight, $"Fail :RVSP: Chart View Height not correct, Expected : {expectedHeight}px, Getting : {chartViewHeight}");
					FrameworkUnitTestAssertion.Assert(chartViewWidth == expectedWidth, $"Fail :RVSP: Chart View Width not correct, Expected : {expectedWidth}, Getting : {chartViewWidth}");

					// TEST 7 : Calendar View

					// Change view to calendar
					reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Calendar);
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
					reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

					// Calendar is the last view checked; the empty finally block does not restore
					// the viewer's mode.
					int calenderViewHeight = reportViewerPart.ReportViewer.CalendarView.GetSize(1).Height;
					int calenderViewWidth = reportViewerPart.ReportViewer.CalendarView.GetSize(1).Width;
					FrameworkUnitTestAssertion.Assert(calenderViewHeight == expectedHeight, $"Fail :RVSP: Calendar View Height not correct, Expected : {expectedHeight}px, Getting : {calenderViewHeight}");
					FrameworkUnitTestAssertion.Assert(calenderViewWidth == expectedWidth, $"Fail :RVSP: Calendar View Width not correct, Expected : {expectedWidth}, Getting : {calenderViewWidth}");
				}
				finally
				{
				}
			});
		}
	}
}
