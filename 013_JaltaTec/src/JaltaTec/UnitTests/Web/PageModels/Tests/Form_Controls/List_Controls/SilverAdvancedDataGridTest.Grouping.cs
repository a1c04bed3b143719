/*
 * Drives a browser through a flow page to check how the advanced data grid groups rows, sorts its
 * groups and expands or collapses them. The test opens the flow, binds page models for six grids
 * by component ID, each set to a different grid mode, and sets their culture. It then groups each
 * grid on one column and checks the sort order and group rows, first ascending, then descending.
 * After the form is submitted, a seventh grid on the resulting page is used to check which columns
 * can be grouped and how group rows toggle.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
	public partial class SilverAdvancedDataGridTest : BaseUnitTest
	{
		/// <summary>
		/// Runs as a single NUnit test, and its steps depend on one another: the second half only
		/// works after the first page's submit succeeds.
		/// </summary>
		[Test()]
		public void BasicGroupingTest()
		{
			// All browser work happens inside this delegate, which receives the remote driver that
			// the runner supplies.
			WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
		   {
			   // Opens the flow with the test account credentials from the base class and waits
			   // for the portal spinner so the components below exist before they are looked up.
			   RunFlowPage page = new RunFlowPage(driver, "b0a005d1-ba4c-11e8-9c42-902b34b3f4ae", UserId, Password);
			   page.WaitForPortalSpinner();
			   // The submit button is looked up now but only clicked after all grouping checks on
			   // the first page have passed.
			   var submitButton = page.GetComponentByID<SilverButton>("9baec134-886e-4238-a49e-062eba02789c");

			   // SetDataGridMode's return value is used as the grid, so each lookup and mode
			   // assignment happen in one expression. Both the first and last grids use
			   // SingleSelect; only the last one is checked here under its default-sorting label.
			   var singleSelectDataGrid = page.GetComponentByID<SilverAdvancedDataGrid>("13d3298d-92c0-484c-b8ed-eadc3917879d").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
			   var outputAllDataGrid = page.GetComponentByID<SilverAdvancedDataGrid>("d41ed224-1d0a-49f8-b745-6df83fcddc0b").SetDataGridMode(AdvancedDataGridMode.OutputAll);
			   var multiSelectDataGrid = page.GetComponentByID<SilverAdvancedDataGrid>("b59b49d4-8e13-4cad-bb4c-ff6c31756818").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
			   var infoOnlyDataGrid = page.GetComponentByID<SilverAdvancedDataGrid>("a042d341-bb10-4627-bfab-2edebd6c85ef").SetDataGridMode(AdvancedDataGridMode.InfoOnly);
			   var inlineEditDataGrid = page.GetComponentByID<SilverAdvancedDataGrid>("49e52b51-5484-459e-a654-3dc1ff3ef1fe").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
			   var singleSelectWithDefaultSortingDataGrid = page.GetComponentByID<SilverAdvancedDataGrid>("cc3cbe91-f36b-40e3-835f-9a2f4479de71").SetDataGridMode(AdvancedDataGridMode.SingleSelect);

			   // Every grid gets the test culture before any view check or value comparison, so
			   // later checks on displayed values such as heights run under the same culture.
			   singleSelectDataGrid.Culture = Culture;
			   outputAllDataGrid.Culture = Culture;
			   multiSelectDataGrid.Culture = Culture;
			   infoOnlyDataGrid.Culture = Culture;
			   inlineEditDataGrid.Culture = Culture;
			   singleSelectWithDefaultSortingDataGrid.Culture = Culture;

			   // Each grid view must report loaded before grouping starts; a grid that fails here
			   // stops the test before any grouping clicks.
			   FrameworkUnitTestAssertion.Assert(singleSelectDataGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Single Select with does not loaded with grid view");
			   FrameworkUnitTestAssertion.Assert(outputAllDataGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll with does not loaded with grid view");
			   FrameworkUnitTestAssertion.Assert(multiSelectDataGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Multiple Select  does not loaded with grid view");
			   FrameworkUnitTestAssertion.Assert(infoOnlyDataGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InfoOnly  does not loaded with grid view");
			   FrameworkUnitTestAssertion.Assert(inlineEditDataGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InlineEdit  does not loaded with grid view");
			   FrameworkUnitTestAssertion.Assert(singleSelectWithDefaultSortingDataGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect with default sorting does not loaded with grid view");

			   // Grouping on a column is expected to also sort that column ascending. The next two
			   // checks confirm the sort indicator and then the level-0 group header values.
			   singleSelectDataGrid.AdvancedGridView.AddGrouping("First Name");

			   FrameworkUnitTestAssertion.Assert(singleSelectDataGrid.AdvancedGridView.CheckSortingOrder("First Name", 0, SortingOrder.Ascending), "Fail - Single Select Grid: Sorting order expected to be ascending on 'First Name' column after click on group icon, but it is not.");
			   // Waits up to four seconds for the group rows to appear, because grouping updates
			   // the grid asynchronously.
			   FrameworkUnitTestAssertion.Assert(singleSelectDataGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(0, new[] { "Abel", "Adele", "Mira", "Sven" }, TimeSpan.FromSeconds(4)), "Fail : After grouping on 'First Name' column, Grouping rows data not matching with expected values for Ascending sort order");

			   // A descending sort on the grouped column must reverse the group order, turning
			   // Abel, Adele, Mira, Sven into Sven, Mira, Adele, Abel.
			   singleSelectDataGrid.AdvancedGridView.DoSortingByColumn("First Name", SortingOrder.Descending);
			   FrameworkUnitTestAssertion.Assert(singleSelectDataGrid.AdvancedGridView.CheckSortingOrder("First Name", 0, SortingOrder.Descending), "Fail - Single Select Grid: Sorting order expected to be Descending on 'First Name' column after click on sorting icon, but it is not.");
			   FrameworkUnitTestAssertion.Assert(singleSelectDataGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(0, new[] { "Sven", "Mira", "Adele", "Abel"}, TimeSpan.FromSeconds(4)), "Fail : After grouping on 'First Name' column, Grouping rows data not matching with expected values for Descending sort order");

			   // Age groups are compared as displayed strings, so "22" through "30" are expected
			   // in numeric order ascending and reversed after the descending sort.
			   outputAllDataGrid.AdvancedGridView.AddGrouping("Age");

			   FrameworkUnitTestAssertion.Assert(outputAllDataGrid.AdvancedGridView.CheckSortingOrder("Age", 1, SortingOrder.Ascending), "Fail - OutputAll Grid: Sorting order expected to be ascending on 'Age' column after click on grouping icon, but it is not.");
			   FrameworkUnitTestAssertion.Assert(outputAllDataGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(0, new[] { "22", "25", "27", "30" }, TimeSpan.FromSeconds(4)), "Fail : After grouping on 'Age' column, Grouping rows data not matching with expected values for Ascending sort order");

			   outputAllDataGrid.AdvancedGridView.DoSortingByColumn("Age", SortingOrder.Descending);
			   FrameworkUnitTestAssertion.Assert(outputAllDataGrid.AdvancedGridView.CheckSortingOrder("Age", 1, SortingOrder.Descending), "Fail - OutputAll Grid: Sorting order expected to be Descending on 'Age' column after click on sorting icon, but it is not.");
			   FrameworkUnitTestAssertion.Assert(outputAllDataGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(0, new[] { "30", "27", "25", "22"}, TimeSpan.FromSeconds(4)), "Fail : After grouping on 'Age' column, Grouping rows data not matching with expected values for Descending sort order");

			   // A boolean column yields exactly two groups. Ascending puts "False" before "True",
			   // and the descending sort swaps them.
			   multiSelectDataGrid.AdvancedGridView.AddGrouping("Is Married");

			   FrameworkUnitTestAssertion.Assert(multiSelectDataGrid.AdvancedGridView.CheckSortingOrder("Is Married", 1, SortingOrder.Ascending), "Fail - MultiSelect Grid: Sorting order expected to be ascending on 'Is Married' column after click on Grouping icon, but it is not.");
			   FrameworkUnitTestAssertion.Assert(multiSelectDataGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(0, new[] { "False", "True" }, TimeSpan.FromSeconds(4)), "Fail : After grouping on 'Is Married' column, Grouping rows data not matching with expected values for Ascending sort order");

			   multiSelectDataGrid.AdvancedGridView.DoSortingByColumn("Is Married", SortingOrder.Descending);
			   FrameworkUnitTestAssertion.Assert(multiSelectDataGrid.AdvancedGridView.CheckSortingOrder("Is Married", 1, SortingOrder.Descending), "Fail - MultiSelect Grid: Sorting order expected to be Descending on 'Is Married' column after click on sorting icon, but it is not.");
			   FrameworkUnitTestAssertion.Assert(multiSelectDataGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(0, new[] { "True", "False" }, TimeSpan.FromSeconds(4)), "Fail : After grouping on 'Is Married' column, Grouping rows data not matching with expected values for Descending sort order");

			   // Heights are kept as decimals with nine-digit scale, so the expected strings carry
			   // the same trailing zeros, for example 5.100000000.
			   var infoOnlyDataGridDefaultData = new List<decimal>() { 5.100000000m, 5.800000000m, 6.000000000m, 5.500000000m, 6.200000000m };
			   var infoOnlySortingValues = new List<string>();
			   // Each expected value is formatted with cultureInfo, so the decimal separator
			   // depends on that culture rather than being fixed in the test.
			   infoOnlySortingValues.AddRange(infoOnlyDataGridDefaultData.Select(d => d.ToString(cultureInfo)));

			   infoOnlyDataGrid.AdvancedGridView.AddGrouping("Height");

			   FrameworkUnitTestAssertion.Assert(infoOnlyDataGrid.AdvancedGridView.CheckSortingOrder("Height", 1, SortingOrder.Ascending), "Fail - InfoOnly Grid: Sorting order expected to be ascending on 'Height' column after click on Grouping icon, but it is not.");
			   // The expected order comes from a string sort. This matches numeric order here
			   // because every value has one integer digit and the same scale: 5.1, 5.5, 5.8, 6.0,
			   // 6.2 ascending.
			   FrameworkUnitTestAssertion.Assert(infoOnlyDataGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(0, infoOnlySortingValues.OrderBy(x => x).ToArray(), TimeSpan.FromSeconds(4)), "Fail : After grouping on 'Height' column, Grouping rows data not matching with expected values for Ascending sort order");

			   infoOnlyDataGrid.AdvancedGridView.DoSortingByColumn("Height", SortingOrder.Descending);
			   FrameworkUnitTestAssertion.Assert(infoOnlyDataGrid.AdvancedGridView.CheckSortingOrder("Height", 1, SortingOrder.Descending), "Fail - InfoOnly Grid: Sorting order expected to be Descending on 'Height' column after click on sorting icon, but it is not.");
			   // Reversing the same string sort gives the descending expectation: 6.2, 6.0, 5.8,
			   // 5.5, 5.1.
			   FrameworkUnitTestAssertion.Assert(infoOnlyDataGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(0, infoOnlySortingValues.OrderByDescending(x => x).ToArray(), TimeSpan.FromSeconds(4)), "Fail : After grouping on 'Height' column, Grouping rows data not matching with expected values for Descending sort order");

			   // For the inline-edit grid the test does not check group headers. It checks the
			   // order of the First Name column, which follows the date order of the groups.
			   inlineEditDataGrid.AdvancedGridView.AddGrouping("Date of Birth");

			   FrameworkUnitTestAssertion.Assert(inlineEditDataGrid.AdvancedGridView.CheckSortingOrder("Date Of Birth", 1, SortingOrder.Ascending), "Fail - InLineEdit Grid: Sorting order expected to be ascending on 'Date Of Birth' column after click on Grouping icon, but it is not.");
			   // Five data rows are expected, with Adele on two of them, while the earlier First
			   // Name grouping showed only four distinct group values.
			   inlineEditDataGrid.AdvancedGridView.AssertColumnValues("First Name", 0, new[] { "Abel", "Mira", "Adele", "Sven", "Adele" }, "Fail : After grouping on 'Date Of Birth' column, 'First Name' column data values not matching with expected values for Ascending sort order", 4, true);
			   // After the descending sort, the expected First Name sequence is the exact reverse
			   // of the ascending one: Adele, Sven, Adele, Mira, Abel.
			   inlineEditDataGrid.AdvancedGridView.DoSortingByColumn("Date of Birth", SortingOrder.Descending);
			   FrameworkUnitTestAssertion.Assert(inlineEditDataGrid.AdvancedGridView.CheckSortingOrder("Date Of Birth", 1, SortingOrder.Descending), "Fail - InLineEdit Grid: Sorting order expected to be Descending on 'Date Of Birth' column after click on sorting icon, but it is not.");
			   inlineEditDataGrid.AdvancedGridView.AssertColumnValues("First Name", 0, new[] { "Adele", "Sven", "Adele", "Mira", "Abel" }, "Fail : After grouping on 'Date Of Birth' column, 'First Name' column data values not matching with expected values for Descending sort order", 4, true);

			   // Submitting moves the flow on; the next components are looked up only after the
			   // form submit wait completes.
			   submitButton.Click();
			   page.WaitForFormSubmit();

			   var singleSelectButton = page.GetComponentByID<SilverButton>("3cf7d568-b460-4860-b178-65078e18b39c");
			   var groupRowExpandCollapseTestDataGrid = page.GetComponentByID<SilverAdvancedDataGrid>("028375f7-dbf0-4ad0-b647-6d2ed650369a").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
			   groupRowExpandCollapseTestDataGrid.Culture = Culture;

			   FrameworkUnitTestAssertion.Assert(groupRowExpandCollapseTestDataGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Single Select with does not loaded with grid view");
			   // The next two checks assert both directions of the Can Group setting: Is Married
			   // must show a grouping icon, and First Name must not.
			   FrameworkUnitTestAssertion.Assert(groupRowExpandCollapseTestDataGrid.AdvancedGridView.IsColumnGroupable("Is Married"), "Fail : On single select grid 'Is Married' column does not show grouping icon, even when 'Can Group' option for 'Is Married' column is set to true");
			   FrameworkUnitTestAssertion.Assert(!groupRowExpandCollapseTestDataGrid.AdvancedGridView.IsColumnGroupable("First Name"), "Fail : On single select grid 'First Name' column shows grouping icon, even when 'Can Group' option for 'First Name' column is set to false");

			   // On this grid, grouping by Is Married puts "False" at group index 0 and "True" at
			   // index 1, which the index-based expand checks below rely on.
			   groupRowExpandCollapseTestDataGrid.AdvancedGridView.AddGrouping("Is Married");
			   FrameworkUnitTestAssertion.Assert(groupRowExpandCollapseTestDataGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(0, new[] { "False", "True" }, TimeSpan.FromSeconds(5)), "Fail : After grouping on 'Is Married' column, Grouping rows data not matching with expected values for Ascending sort order");
			   // Both group rows are expected to start expanded right after grouping.
			   FrameworkUnitTestAssertion.Assert(groupRowExpandCollapseTestDataGrid.AdvancedGridView.HasRowExpanded(0, true), "Fail : First row is displayed as collapsed when providing grouping on the Is Married column");
			   FrameworkUnitTestAssertion.Assert(groupRowExpandCollapseTestDataGrid.AdvancedGridView.HasRowExpanded(1, true), "Fail : Second row is displayed as collapsed when providing grouping on the Is Married column");

			   // Clicking the "False" group row collapses only that group, and index 1 must stay
			   // expanded.
			   groupRowExpandCollapseTestDataGrid.AdvancedGridView.ClickOnGropingRow(new GroupRow("False"));
			   FrameworkUnitTestAssertion.Assert(groupRowExpandCollapseTestDataGrid.AdvancedGridView.HasRowExpanded(0, false), "Fail : First grouped row is displayed as expanded even after collapsing it");
			   FrameworkUnitTestAssertion.Assert(groupRowExpandCollapseTestDataGrid.AdvancedGridView.HasRowExpanded(1, true), "Fail : Second grouped row gets collapsed when collapsing only the first row");

			   // A second click on the same group row toggles it back, so the order of these two
			   // clicks matters: the test expects collapse first, then expand.
			   groupRowExpandCollapseTestDataGrid.AdvancedGridView.ClickOnGropingRow(new GroupRow("False"));
			   FrameworkUnitTestAssertion.Assert(groupRowExpandCollapseTestDataGrid.AdvancedGridView.HasRowExpanded(0, true), "Fail : First grouped row is displayed as collapsed even after expanding it");
			   FrameworkUnitTestAssertion.Assert(groupRowExpandCollapseTestDataGrid.AdvancedGridView.HasRowExpanded(1, true), "Fail : Second grouped row es expected to be displayed as expanded when expanding the first grouped row but it is collapsed");

			}, null, false);
		}

	}


}
