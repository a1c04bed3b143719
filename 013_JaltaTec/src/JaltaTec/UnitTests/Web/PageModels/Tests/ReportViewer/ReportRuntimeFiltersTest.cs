/*
 * Browser tests, run through WebTestRunner, that check how runtime filters on report viewer parts
 * change the rows shown in the grid, matrix, drill-down, blurb, text and cells views. Each test
 * opens a page in the runtime filter folder through HomePage, looks up ReportViewerPart components
 * by fixed IDs, and sets the view mode on the page object. It then drives the filter editors and
 * asserts row counts and column values. The first test uses the grid filter layer, and the second
 * uses the runtime filter edit dialog on parts whose default views differ. Both tests wrap their
 * steps in try/finally so every report header they touch is reset afterwards.
 */
using System;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.PageModels.Tests.Report;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [TestFixture]
	public partial class ReportRuntimeFiltersTest : BaseUnitTest
	{

        /// <summary>
        /// Filters one report with Contains, then Equals, then neither, checking each view mode
        /// against the filtered rows. It then checks a second report whose design-time filter
        /// defaults give one row, which Clear widens to five and Reset brings back to one.
        /// </summary>
        [Test]
		public void TextContainsAndEqualsFiltresTest()
		{
			const string pageName = "TextFieldFilterPage";
			// The page name constant is passed to HomePage together with the shared runtime filter
			// folder ID, so the test opens that one page inside the folder.
			WebTestRunner.RunTest(driver => 
			{
				var filterExpPage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);
				// Waits for the portal spinner before the first component lookup.
				filterExpPage.WaitForPortalSpinner();
				
				var reportViewerPart = filterExpPage.GetComponentByID<ReportViewerPart>("746c5c03-8c47-4904-9e51-0999b6d582d8");
				// Setting ReportViewMode on the page object decides which child view (GridView,
				// MatrixView and so on) the later calls read. Throughout this test it is set again
				// right after each LoadView call, so the page object matches the view shown in the
				// browser.
				reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				
				// A second report on the same page carries design-time filter defaults and is
				// checked near the end of the try block.
				var reportViewerPartForDesignTimeFilter = filterExpPage.GetComponentByID<ReportViewerPart>("3f9c7ef6-fb1c-45ab-940b-4f20f8f077a2");
				reportViewerPartForDesignTimeFilter.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				try
				{
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
						"Fail: reportViewerPart is not loaded with default grid view.");
					// These are the five unfiltered first names in row order, and one name appears
					// twice. The array is reused near the end to show that clearing both filters
					// restores the original grid.
					var columnValues = new[]
						{"Maria", "Samuel", "Adam", "Aaron", "Adam",};
					reportViewerPart.ReportViewer.GridView.AssertColumnValues("First Name", 0, columnValues,
						"Fail : First Name Column values are not matching when no runtime filter is applied", 5);

					
					// ClickOnGridFilter returns the filter layer object. It is kept in
					// reportFilter and reused for later Apply, Clear and Reset calls.
					var reportFilter = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
					var textContains = reportFilter.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Contains");
					// Picking one name in the Contains combo and applying it should shrink the
					// grid from five rows to one.
					textContains.ClickOnDropDownButton().SelectItem("Samuel");
					reportFilter.Apply();

					reportViewerPart.ReportViewer.GridView.AssertColumnValues("First Name", 0, new []{"Samuel"},
						"First Name Column values are not matching when runtime filter set to : Text Contains set to : 'Samuel'.", 5);

					// The helper switches this part to the matrix view. With one row left after
					// filtering, the All Dimension cell at (0,0) must read the string "1".
					CommonReportViewTest.SwitchViewMode(ReportViewMode.Matrix,reportViewerPart);
					
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.IsViewLoaded(),
						"Fail: report as MatrixView is not loaded , after Changing mode at runtime. ");
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.GetCellValue(0, 0) == "1",
						"Fail: Expected All Dimension for 'Samuel' is 1 , but getting: " + reportViewerPart.ReportViewer.MatrixView.GetCellValue(0, 0) );
					
					// Clicking the data cell opens a drill dialog, found by its title text. The
					// dialog is put in grid mode so its First Name column can be compared, and it
					// is closed before the report header is used again.
					reportViewerPart.ReportViewer.MatrixView.ClickOnDataCell(0, 0);
					var drillDetail = new DrillReportDialog((BasePage)filterExpPage, "All Dimension x All Dimension data");
					drillDetail.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
					
					drillDetail.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new[] { "Samuel" },
						"First Name Column values are not matching when runtime filter set to : Text Contains set to : 'Samuel'.", 5);
					drillDetail.Close();
					
					// The configuration icon is clicked before LoadView and again after it. Only
					// then is ReportViewMode updated, so that BlurbView is the view queried below.
					reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Blurb);
					reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.BlurbView.IsViewLoaded(), 
						"Fail: report as BlurbView is not loaded , after Changing mode at runtime. ");
					// The runtime filter strip must be loaded and shown in blurb view as well,
					// because this report has runtime filters attached.
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.RuntimeFilter.IsLoaded(),"Runtime editable filters not loaded when there are runtime filters attached to report");
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.RuntimeFilter.IsDisplayed(),"Runtime editable filters not Displayed when there are runtime filters attached to report");
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.BlurbView.NumberOfColumn == 1,
						$"Fail : Expected Number of Column as 1, but getting {reportViewerPart.ReportViewer.BlurbView.NumberOfColumn} ");
					// Each expected blurb row is a single string: the row's field texts run
					// together with no separator, from first name through to the decimal value.
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.BlurbView.HasExpectedRowsValue(new[] { "SamuelKent22False11/11/1995 5:42:52 PM6.20" }), "Fail : Data inside blurb View Does not Match, when swirching into blurb view.");
					
					reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Text);
					reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Text;
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.IsViewLoaded(), 
						"Fail: report as TextView is not loaded , after Changing mode at runtime. ");
					// Text view must also show only the one filtered row.
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.IsNumberOfRowsMatched(1),
						$"Fail: Searching for the value which is  present in the report, expected row count as : '1', but Getting : '{reportViewerPart.ReportViewer.TextView.NumberOfRows}'");
						
					reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Cells);
					reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Cells;
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.IsViewLoaded(), 
						"Fail: report as CellView is not loaded , after Changing mode at runtime. ");
					// NumberOfRowsWithWait waits for the cells view to reach one row before the
					// row values are compared.
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.NumberOfRowsWithWait(1),
						"Fail: Searching for the value which is  present in the report, expected row count as : '1', but " +
						$"Getting : '{reportViewerPart.ReportViewer.CellView.NumberOfRows}'");
					var names = new[] {"Samuel"};
					reportViewerPart.ReportViewer.CellView.AssertExpectedRowValues(names,"Fail : Cells view don't have expected row values ",2);
					
					// The view is switched back to grid so the grid filter layer can be opened
					// again for the Equals case.
					reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Grid);
					reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), 
						"Fail: report as GridView is not loaded , after Changing mode at runtime. ");
					
					// Contains is cleared first, so only the Equals filter holds a value when
					// Apply runs.
					reportFilter = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
					textContains = reportFilter.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Contains").Clear();
					var textEquals = reportFilter.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Equals");
					textEquals.ClickOnDropDownButton().SelectItem("Adam");
					reportFilter.Apply();

					// The unfiltered list holds the selected name at the third and fifth
					// positions, so Equals gives exactly two rows with that name.
					reportViewerPart.ReportViewer.GridView.AssertColumnValues("First Name", 0,
						new[] {"Adam", "Adam"},
						"First Name Column values are not matching when runtime filter set to : Text Equals set to : 'Adam'.",5);
					
					reportFilter = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
					textContains = reportFilter.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Contains");
					// Equals is cleared and Contains is left empty, so Apply runs with no runtime
					// filter value. The grid must then match the original five-row columnValues.
					textEquals = reportFilter.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Equals").Clear();
					reportFilter.Apply();

					reportViewerPart.ReportViewer.GridView.AssertColumnValues("First Name", 0,columnValues, 
						"Fail :First Name Column values are not matching when all runtime filters are removed.",5);
					
					// The design-time report must show one row within 10 seconds, which comes from
					// the default filter values named in the message.
					FrameworkUnitTestAssertion.Assert(reportViewerPartForDesignTimeFilter.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), 
						$"Fail: Data row count does not match on report viewer which shows report with default filter values. Expected: '1' and Actual: '{reportViewerPartForDesignTimeFilter.ReportViewer.GridView.GetDataRowsCount()}'");
					
					reportViewerPartForDesignTimeFilter.ReportViewer.GridView.AssertColumnValues("First Name", 0, new[] {"Aaron"},
						"First Name Column values are not matching when design filter set to : Last Name Equals to : 'Hart' and First Name Equals to 'Aaron'.", 5);
					
					reportViewerPartForDesignTimeFilter.ReportViewer.ReportHeader.ClickOnGridFilter();
					FrameworkUnitTestAssertion.Assert(reportFilter.IsFilterLayerDisplayed(), 
						"Fail: Filter layer is not displayed when clicked on the filter icon.");
					// Clear removes the runtime filter values, defaults included. After the
					// spinner is gone, the row count should rise from 1 to 5.
					reportFilter.ClearRunTimeFilters();
					reportViewerPartForDesignTimeFilter.WaitUntilSpinnerGone();
					
					FrameworkUnitTestAssertion.Assert(reportViewerPartForDesignTimeFilter.ReportViewer.GridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(10)), 
						$"Fail: Data row count does not match after clicking on the 'Clear' on the runtime filter. Expected: '5' and Actual: '{reportViewerPartForDesignTimeFilter.ReportViewer.GridView.GetDataRowsCount()}'");
					
                    // The filter layer is reopened to read back the editor state that Clear left
                    // behind.
                    reportViewerPartForDesignTimeFilter.ReportViewer.ReportHeader.ClickOnGridFilter();
					FrameworkUnitTestAssertion.Assert(reportFilter.IsFilterLayerDisplayed(), 
						"Fail: Filter layer is not displayed when clicked on the filter icon.");
					
					// After Clear, the Last Name Equals text editor is expected to become empty
					// within the wait that MatchTextWithWait is given.
					var lastNameEquals = reportFilter.PropertyGrid.GetEditorByDataLabel<StringEditor>("Last Name Equals");
					FrameworkUnitTestAssertion.Assert(lastNameEquals.MatchTextWithWait(string.Empty,10),
						"Fail: Text on the 'Last Name Equals' filter does not get match after clicking on the Clear. Expected empty value but getting '" + lastNameEquals.Text + "'");
					
					// Reset, unlike Clear, restores the design-time defaults, so the count should
					// return from 5 to 1.
					reportFilter.ResetRunTimeFilters();
					reportViewerPartForDesignTimeFilter.WaitUntilSpinnerGone();
					
					FrameworkUnitTestAssertion.Assert(reportViewerPartForDesignTimeFilter.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), 
						$"Fail: Data row count does not match on report viewer after clicking on the Reset runtime filter. Expected: '1' and Actual: '{reportViewerPartForDesignTimeFilter.ReportViewer.GridView.GetDataRowsCount()}'");

					// The flow is started synchronously with isAddingData set to true, and the
					// page is refreshed. After that the filtered part is looked up again by the
					// same ID and its mode set anew, rather than reusing the earlier object.
					FlowEngine.StartSyncFlow("f2ccb94f-eb37-11e9-9c48-e0d55e923878", new DataPair("isAddingData", true));
					filterExpPage.TopBar.NavigationBar.ClickOnRefreshIcon();
					filterExpPage.WaitUntilSpinnerGone();

					reportViewerPart = filterExpPage.GetComponentByID<ReportViewerPart>("746c5c03-8c47-4904-9e51-0999b6d582d8");
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					reportViewerPart.WaitUntilSpinnerGone();
					// This time a typed value goes into the Last Name Equals text editor instead
					// of a combo pick. The value is entered verbatim, and the grid must then show
					// the single row that the assertion expects.
					reportFilter = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
					lastNameEquals = reportFilter.PropertyGrid.GetEditorByDataLabel<StringEditor>("Last Name Equals");
					lastNameEquals.Text = "11.10.09";
					reportFilter.Apply();
					reportViewerPart.ReportViewer.GridView.AssertColumnValues("First Name", 0, new[] { "Version" }, 
						"Fail: First Name Column values are not matching when runtime filter set to : Text Equals set to : '11.10.09'.",5);
				}
				finally
				{
					// This finally block runs even when an assertion above fails. It starts the
					// same flow with isAddingData set to false, whether or not the true call was
					// reached, and then resets the first part's header.
					FlowEngine.StartSyncFlow("f2ccb94f-eb37-11e9-9c48-e0d55e923878", new DataPair("isAddingData", false));
					reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
					filterExpPage.WaitUntilSpinnerGone();
					
					// The design-time part is looked up again after the page work above, and then
					// its header is reset too.
					reportViewerPartForDesignTimeFilter = filterExpPage.GetComponentByID<ReportViewerPart>("3f9c7ef6-fb1c-45ab-940b-4f20f8f077a2");
					reportViewerPartForDesignTimeFilter.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
				}
			});
		}
		
		/// <summary>
		/// Four parts on one page each open in a different default view. Each one is narrowed from
		/// five rows to one through its own runtime filter edit dialog, and this checks that
		/// filters on one part leave the others unchanged.
		/// </summary>
		[Test]
		public void RuntimeFilterWithDefaultViewsTest()
		{
			WebTestRunner.RunTest(driver => 
			{
				var  runtimeFilterWithDefaultViewsPage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, "RuntimeFilterWithDefaultViews");
                // The spinner wait is bounded to five seconds here.
                runtimeFilterWithDefaultViewsPage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                
				// All four parts are fetched before the try block so the finally block can reset
				// every one of them. If a lookup here throws, there is nothing to reset.
				var reportViewerPartDefaultViewAsMatrix = runtimeFilterWithDefaultViewsPage.GetComponentByID<ReportViewerPart>("ea6fc448-0c3f-4a3f-b60a-f968c879c321");
                var reportViewerPartDefaultViewAsLayoutBased = runtimeFilterWithDefaultViewsPage.GetComponentByID<ReportViewerPart>("89feeb6e-48a4-4c8f-bcb1-81aba278abe6");
                var reportViewerPartDefaultViewAsTextList = runtimeFilterWithDefaultViewsPage.GetComponentByID<ReportViewerPart>("e406cd17-d4bb-4991-972f-b7760b1d8fec");
                var reportViewerPartDefaultViewAsRichText = runtimeFilterWithDefaultViewsPage.GetComponentByID<ReportViewerPart>("9fae11f0-0057-4496-aa1d-436b606b714d");

                try
                {
					// The modes are set to each part's default view without any LoadView call,
					// because the assertions below expect these views to be loaded already.
					reportViewerPartDefaultViewAsMatrix.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
					reportViewerPartDefaultViewAsLayoutBased.ReportViewer.ReportViewMode = ReportViewMode.Cells;
					reportViewerPartDefaultViewAsTextList.ReportViewer.ReportViewMode = ReportViewMode.Text;
					reportViewerPartDefaultViewAsRichText.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
					FrameworkUnitTestAssertion.Assert(reportViewerPartDefaultViewAsMatrix.ReportViewer.MatrixView.IsViewLoaded(),
									"Fail: defaultViewAsMatrix does not loaded on the page. ");
					FrameworkUnitTestAssertion.Assert(reportViewerPartDefaultViewAsLayoutBased.ReportViewer.CellView.IsViewLoaded(),
						"Fail: defaultViewAsLayoutBased does not loaded on the page. ");
					FrameworkUnitTestAssertion.Assert(reportViewerPartDefaultViewAsTextList.ReportViewer.TextView.IsViewLoaded(),
						"Fail: defaultViewAsTextList does not loaded on the page. ");
					FrameworkUnitTestAssertion.Assert(reportViewerPartDefaultViewAsRichText.ReportViewer.BlurbView.IsViewLoaded(),
						"Fail: defaultViewAsRichText does not loaded on the page. ");

					// Only the matrix part's filter strip is checked at this point. The other
					// three parts are checked just before each of them is filtered.
					FrameworkUnitTestAssertion.Assert(reportViewerPartDefaultViewAsMatrix.ReportViewer.RuntimeFilter.IsLoaded(),"Runtime editable filters not loaded when there are runtime filters attached to report");
					FrameworkUnitTestAssertion.Assert(reportViewerPartDefaultViewAsMatrix.ReportViewer.RuntimeFilter.IsDisplayed(),"Runtime editable filters not Displayed when there are runtime filters attached to report");
					
					// Before any filter, the matrix total at (0,0) is "5", and the drill-down grid
					// lists all five first names in order.
					FrameworkUnitTestAssertion.Assert(reportViewerPartDefaultViewAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0) == "5",
						"Fail: Expected All Dimension 5 but getting : " + reportViewerPartDefaultViewAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0));
					
					reportViewerPartDefaultViewAsMatrix.ReportViewer.MatrixView.ClickOnDataCell(0, 0);
					var drillDetail = new DrillReportDialog((BasePage)runtimeFilterWithDefaultViewsPage, "All Dimension x All Dimension data");
					drillDetail.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
					drillDetail.ReportViewerPart.GridView.AssertColumnValues("First Name", 0,
						new[] { "Maria","Samuel","Adam","Aaron", "Adam"},"First Name Column values are not matching", 5);
					drillDetail.Close();
					
					// The edit link opens a dialog titled "Runtime Editable Filters", which is
					// found by that title. SubmitValueOnPropertyGrid commits the chosen value, and
					// IsPropertyGridClosed is called before the matrix is read again.
					reportViewerPartDefaultViewAsMatrix.ReportViewer.RuntimeFilter.ClickOnEditLink();
					var editFilterValues = reportViewerPartDefaultViewAsMatrix.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
					var textContains = editFilterValues.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Contains");
					textContains.ClickOnDropDownButton().SelectItem("Samuel");
					editFilterValues.SubmitValueOnPropertyGrid();
					editFilterValues.PropertyGrid.IsPropertyGridClosed();

					// The same cell must drop from "5" to "1" once the Contains filter is
					// submitted.
					FrameworkUnitTestAssertion.Assert(reportViewerPartDefaultViewAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0) == "1",
						"Fail: Expected All Dimension 1 but getting : " + reportViewerPartDefaultViewAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0));

					// The drill-down is opened again to confirm that only the filtered row sits
					// behind the new total.
					reportViewerPartDefaultViewAsMatrix.ReportViewer.MatrixView.ClickOnDataCell(0, 0);
					drillDetail = new DrillReportDialog((BasePage)runtimeFilterWithDefaultViewsPage, "All Dimension x All Dimension data");
					drillDetail.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
					drillDetail.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new[] { "Samuel"},
						"First Name Column values are not matching when runtime filter set to : Text Contains set to : 'Samuel'.",5);
					drillDetail.Close();
					
					FrameworkUnitTestAssertion.Assert(reportViewerPartDefaultViewAsLayoutBased.ReportViewer.RuntimeFilter.IsLoaded(),"Runtime editable filters not loaded when there are runtime filters attached to report");
					FrameworkUnitTestAssertion.Assert(reportViewerPartDefaultViewAsLayoutBased.ReportViewer.RuntimeFilter.IsDisplayed(),"Runtime editable filters not Displayed when there are runtime filters attached to report");

					// The layout-based part still shows five rows even though the matrix part was
					// filtered, so each part keeps its own filter values.
					FrameworkUnitTestAssertion.Assert(reportViewerPartDefaultViewAsLayoutBased.ReportViewer.CellView.NumberOfRowsWithWait(5),
							"Fail: Rows count does not matched in the defaultViewAsLayoutBased report, expected row count as : '5', but " +
							$"Getting : '{reportViewerPartDefaultViewAsLayoutBased.ReportViewer.CellView.NumberOfRows}'");
					// The cells view is checked against the same five names, in the same order as
					// the matrix drill-down.
					var names = new[] {"Maria", "Samuel", "Adam", "Aaron","Adam" };
					FrameworkUnitTestAssertion.Assert(reportViewerPartDefaultViewAsLayoutBased.ReportViewer.CellView.HasExpectedRowsValue(names),"Fail : Cells view don't have expected row values");
					
					// The same edit-dialog steps are repeated for this part: open the link, pick
					// one name, submit, then call IsPropertyGridClosed.
					reportViewerPartDefaultViewAsLayoutBased.ReportViewer.RuntimeFilter.ClickOnEditLink();
					editFilterValues = reportViewerPartDefaultViewAsLayoutBased.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
					textContains = editFilterValues.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Contains");
					textContains.ClickOnDropDownButton().SelectItem("Samuel");
					editFilterValues.SubmitValueOnPropertyGrid();
					editFilterValues.PropertyGrid.IsPropertyGridClosed();
					
					// After the filter is submitted, the cells view must wait down to one row
					// holding only the selected name.
					FrameworkUnitTestAssertion.Assert(reportViewerPartDefaultViewAsLayoutBased.ReportViewer.CellView.NumberOfRowsWithWait(1),
						"Fail: Searching for the value which is  present in the report, expected row count as : '1', but " +
						$"Getting : '{reportViewerPartDefaultViewAsLayoutBased.ReportViewer.CellView.NumberOfRows}'");
					var nameWithFilter = new[] {"Samuel"};
					FrameworkUnitTestAssertion.Assert(reportViewerPartDefaultViewAsLayoutBased.ReportViewer.CellView.HasExpectedRowsValue(nameWithFilter),
							"Fail : Cells view don't have expected row values after run time filer applied");
					
					FrameworkUnitTestAssertion.Assert(reportViewerPartDefaultViewAsTextList.ReportViewer.RuntimeFilter.IsLoaded(),"Runtime editable filters not loaded when there are runtime filters attached to report");
					FrameworkUnitTestAssertion.Assert(reportViewerPartDefaultViewAsTextList.ReportViewer.RuntimeFilter.IsDisplayed(),"Runtime editable filters not Displayed when there are runtime filters attached to report");

					// The text list part also still reports five rows before its own filter is
					// set.
					FrameworkUnitTestAssertion.Assert(reportViewerPartDefaultViewAsTextList.ReportViewer.TextView.IsNumberOfRowsMatched(5),
						$"Fail: Rows count does not matched in the defaultViewAsTextList report, expected row count as : '5', but " +
						$"Getting : '{reportViewerPartDefaultViewAsTextList.ReportViewer.TextView.NumberOfRows}'");
					reportViewerPartDefaultViewAsTextList.ReportViewer.RuntimeFilter.ClickOnEditLink();
					editFilterValues = reportViewerPartDefaultViewAsTextList.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
					textContains = editFilterValues.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Contains");
					textContains.ClickOnDropDownButton().SelectItem("Samuel");
					editFilterValues.SubmitValueOnPropertyGrid();
					editFilterValues.PropertyGrid.IsPropertyGridClosed();
					// One row must remain in the text list once its filter is submitted.
					FrameworkUnitTestAssertion.Assert(reportViewerPartDefaultViewAsTextList.ReportViewer.TextView.IsNumberOfRowsMatched(1),
						$"Fail: Searching for the value which is  present in the report, expected row count as : '1', but " +
						$"Getting : '{reportViewerPartDefaultViewAsTextList.ReportViewer.TextView.NumberOfRows}'");
					
					FrameworkUnitTestAssertion.Assert(reportViewerPartDefaultViewAsRichText.ReportViewer.RuntimeFilter.IsLoaded(),"Runtime editable filters not loaded when there are runtime filters attached to report");
					FrameworkUnitTestAssertion.Assert(reportViewerPartDefaultViewAsRichText.ReportViewer.RuntimeFilter.IsDisplayed(),"Runtime editable filters not Displayed when there are runtime filters attached to report");

					// The rich text part must reach five blurb rows within four seconds.
					FrameworkUnitTestAssertion.Assert(reportViewerPartDefaultViewAsRichText.ReportViewer.BlurbView.NumberOfRowsWithWait(5, TimeSpan.FromSeconds(4)),
						$"Fail : Expected Number of Column as 5, but getting {reportViewerPartDefaultViewAsRichText.ReportViewer.BlurbView.NumberOfColumn} ");
					// These are the five blurb strings, one per record in the grid's name order,
					// each with its field texts joined together without a separator.
					var blurbValues = new[]
					{
						"MariaMoss25False1/1/1992 5:34:08 PM5.50", "SamuelKent22False11/11/1995 5:42:52 PM6.20",
						"AdamReed30True12/26/2017 5:37:05 PM5.80", "AaronHart30True3/17/1987 5:29:24 PM5.10",
						"AdamHart27False1/1/1992 5:40:19 PM6.00"
					}; 
					FrameworkUnitTestAssertion.Assert(reportViewerPartDefaultViewAsRichText.ReportViewer.BlurbView.HasExpectedRowsValue(blurbValues), "Fail : Data inside blurb View Does not Match");
					
					// The last part is filtered the same way, and its blurb view should then hold
					// only the single matching record string.
					reportViewerPartDefaultViewAsRichText.ReportViewer.RuntimeFilter.ClickOnEditLink();
					editFilterValues = reportViewerPartDefaultViewAsRichText.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
					textContains = editFilterValues.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Contains");
					textContains.ClickOnDropDownButton().SelectItem("Samuel");
					editFilterValues.SubmitValueOnPropertyGrid();
					editFilterValues.PropertyGrid.IsPropertyGridClosed();

					FrameworkUnitTestAssertion.Assert(reportViewerPartDefaultViewAsRichText.ReportViewer.BlurbView.NumberOfRowsWithWait(1, TimeSpan.FromSeconds(4)),
						$"Fail : Expected Number of Column as 1, but getting {reportViewerPartDefaultViewAsRichText.ReportViewer.BlurbView.NumberOfColumn} ");
					FrameworkUnitTestAssertion.Assert(reportViewerPartDefaultViewAsRichText.ReportViewer.BlurbView.HasExpectedRowsValue(new[] { "SamuelKent22False11/11/1995 5:42:52 PM6.20" }), "Fail : Data inside blurb View Does not Match, when runtime filter applied.");

					// Switching this part from blurb to grid with LoadView keeps the submitted
					// runtime filter, so the grid shows just the one filtered name.
					reportViewerPartDefaultViewAsRichText.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					reportViewerPartDefaultViewAsRichText.ReportViewer.ReportHeader.LoadView(ReportViewMode.Grid);
					reportViewerPartDefaultViewAsRichText.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					reportViewerPartDefaultViewAsRichText.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					FrameworkUnitTestAssertion.Assert(reportViewerPartDefaultViewAsRichText.ReportViewer.GridView.IsViewLoaded(), "Fail: report as GridView is not loaded , after Changing mode at runtime. ");
					reportViewerPartDefaultViewAsRichText.ReportViewer.GridView.AssertColumnValues("First Name", 0,new[]{"Samuel"},"Fail : First Name Column values are not matching when no runtime filter is applied",5);
				}
				finally
				{
					// The finally block resets all four report headers, even when an earlier
					// assertion has failed.
					reportViewerPartDefaultViewAsMatrix.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
					reportViewerPartDefaultViewAsLayoutBased.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
					reportViewerPartDefaultViewAsTextList.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
					reportViewerPartDefaultViewAsRichText.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
				}
			});
		}
	}
}
