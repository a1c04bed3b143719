/*
 * Browser tests for the advanced data grid that drive a running flow through the driver that
 * WebTestRunner.RunTest hands to each lambda. The first test checks group-row subtotals and the
 * grid-wide subtotal summary for sum, median, average, min/max and count aggregations. Each is
 * checked on first load, after adding a row, and after removing the selected row at index 1; each
 * expected array is edited in place only at the group the change touched. The second test checks
 * row background colors and row icons over several flow steps, moving to each step by clicking a
 * submit button and waiting for the form submit before looking up that step's grids. Components
 * are found by fixed IDs, and each grid gets the test's Culture before its view is read.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverAdvancedDataGridTest : BaseUnitTest
    {
        /// <summary>
        /// Walks four grids on the first flow step and a count grid on the next, using the same
        /// load, add, remove sequence on each.
        /// </summary>
        [Test]
        public void GroupSubtotalAndSubTotalSummary()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Opening the flow signs in with the test's UserId and Password; every component
                // below is looked up on this page object.
                var runFlowPage = new RunFlowPage(driver, "dfc181a6-a17f-11ea-94d3-1c1b0d5450bd", UserId, Password);
                // SetDataGridMode returns the grid, so the chained call both sets OutputAll mode
                // and yields the reference kept in sumGrid.
                var sumGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("647bc6e2-5a83-41bc-a6ec-64bbee2212cc")
                    .SetDataGridMode(AdvancedDataGridMode.OutputAll);
                // Culture is set on each grid as soon as it is fetched, before any of its view
                // text is compared with the formatted expectations below.
                sumGrid.Culture = Culture;
                var medianGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("dd896ac6-494d-4ca1-88a2-21e8def8d1f3")
                    .SetDataGridMode(AdvancedDataGridMode.OutputAll);
                medianGrid.Culture = Culture;
                var averageGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("aa75f19b-64f7-4aeb-92f4-51a79c90008d")
                    .SetDataGridMode(AdvancedDataGridMode.OutputAll);
                averageGrid.Culture = Culture;
                var minMaxGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("74b7f9dd-b6af-454c-b23e-92e279e9ba82")
                    .SetDataGridMode(AdvancedDataGridMode.OutputAll);
                minMaxGrid.Culture = Culture;
                SilverButton btn = runFlowPage.GetComponentByID<SilverButton>("4ff91681-aaa9-4960-a01d-300347247eb0");

                // gridView is reused for every aggregation; only the sum grid waits for the
                // spinner here, since it is read first after the page opens.
                AdvancedGridView gridView = sumGrid.AdvancedGridView;
                gridView.WaitUntilSpinnerGone();
                SilverDynamicDataGridAddButton addRow = runFlowPage.GetComponentByID<SilverDynamicDataGridAddButton>("f78b7f9b-f194-48d6-bfe2-36fe03d835d0");
                SilverDynamicDataGridRemoveButton removeRow = runFlowPage.GetComponentByID<SilverDynamicDataGridRemoveButton>("00472d92-2184-4f6d-9036-e0f8b903af77");
                // Group-row text uses a space after each colon and a comma before the round-off
                // part, while the summary strings below use no space after the colon and a space
                // separator, so the two formats must be kept apart when editing. Only the decimals
                // go through FormatDecimal; the round-off integers are written literally.
                string[] expectedSumSubtotal = { $"Sum(Height): {FormatDecimal(17.70m)},round off: 18Ft", $"Sum(Height): {FormatDecimal(10.90m)},round off: 11Ft" };
                // The sum grid is asserted without calling AddGrouping, so its first view already
                // shows the two groups these strings are matched against.
                gridView.AssertGroupingRowsSubTotal(expectedSumSubtotal, "Fail: Subtotal on group rows not matched for 'Sum' type");
                // The summary is the sum of the two group totals: 17.70 + 10.90 = 28.60, which
                // rounds to 29. The second argument, 10, is passed unchanged to SummaryOfSubTotal.
                FrameworkUnitTestAssertion.Assert(gridView.SummaryOfSubTotal($"Sum(Height):{FormatDecimal(28.60m)} round off:29Ft", 10), "Fail: Subtotal summary not matched for 'Sum' type");
                addRow.Click();
                // Waiting for the refresh after the add keeps the next assertions from reading the
                // subtotals from before the new row appeared.
                WaitTillGridViewRefreshed(runFlowPage);
                // Only the second group changes after the add: 10.90 becomes 16.80, so the new row
                // carries 5.90 and the summary becomes 17.70 + 16.80 = 34.50, rounded to 35.
                expectedSumSubtotal[1] = $"Sum(Height): {FormatDecimal(16.80m)},round off: 17Ft";
                gridView.AssertGroupingRowsSubTotal(expectedSumSubtotal, "Fail: Subtotal on group rows not matched for 'Sum' type after adding data");
                FrameworkUnitTestAssertion.Assert(gridView.SummaryOfSubTotal($"Sum(Height):{FormatDecimal(34.50m)} round off:35Ft", 10), "Fail: Subtotal summary not matched for 'Sum' type after adding data");
                // Selecting index 1 before the click decides which row the remove button deletes;
                // the expected values below depend on that row being in the first group.
                gridView.SelectRowByIndex(1);
                removeRow.Click();
                // Removing that row takes the first group from 17.70 to 11.50, a drop of 6.20, so
                // the summary becomes 11.50 + 16.80 = 28.30, which rounds down to 28.
                expectedSumSubtotal[0] = $"Sum(Height): {FormatDecimal(11.50m)},round off: 12Ft";
                gridView.AssertGroupingRowsSubTotal(expectedSumSubtotal, "Fail: Subtotal on group rows not matched for 'Sum' type after removing data");
                FrameworkUnitTestAssertion.Assert(gridView.SummaryOfSubTotal($"Sum(Height):{FormatDecimal(28.30m)} round off:28Ft", 10), "Fail: Subtotal summary not matched for 'Sum' type after removing data");

                // Each grid has its own add and remove buttons, so both references are fetched
                // again whenever gridView switches to a new grid.
                gridView = medianGrid.AdvancedGridView;
                addRow = runFlowPage.GetComponentByID<SilverDynamicDataGridAddButton>("96832e55-cf34-4004-85d1-7ba6670c836f");
                removeRow = runFlowPage.GetComponentByID<SilverDynamicDataGridRemoveButton>("50a1a7ce-5716-4c1d-b57f-5cb860227e81");
                // The median grid's summary is checked before any grouping exists, giving the
                // median over all rows.
                FrameworkUnitTestAssertion.Assert(gridView.SummaryOfSubTotal($"Median(Height):{FormatDecimal(5.80m)} round off:6Ft", 10), "Fail: Subtotal summary not matched for 'Median' type");
                // Grouping by the "Is Married" column creates the two group rows that the next
                // array matches in order.
                gridView.AddGrouping("Is Married");
                // 5.45 rounds to 5Ft while 6.00 rounds to 6Ft, so the round-off text checks the
                // rounding as well as the median.
                string[] expectedMedianSubtotal = { $"Median(Height): {FormatDecimal(6.00m)},round off: 6Ft", $"Median(Height): {FormatDecimal(5.45m)},round off: 5Ft" };
                gridView.AssertGroupingRowsSubTotal(expectedMedianSubtotal, "Fail: Subtotal on group rows not matched for 'Median' type");
                addRow.Click();
                WaitTillGridViewRefreshed(runFlowPage);
                // After the add only the second group's median moves, from 5.45 to 5.80, and the
                // overall median becomes 5.85.
                expectedMedianSubtotal[1] = $"Median(Height): {FormatDecimal(5.80m)},round off: 6Ft";
                gridView.AssertGroupingRowsSubTotal(expectedMedianSubtotal, "Fail: Subtotal on group rows not matched for 'Median' type after adding data");
                FrameworkUnitTestAssertion.Assert(gridView.SummaryOfSubTotal($"Median(Height):{FormatDecimal(5.85m)} round off:6Ft", 10), "Fail: Subtotal summary not matched for 'Median' type after adding data");
                gridView.SelectRowByIndex(1);
                removeRow.Click();
                // The removed row is in the first group, whose median drops from 6.00 to 5.75, and
                // the overall median returns to 5.80.
                expectedMedianSubtotal[0] = $"Median(Height): {FormatDecimal(5.75m)},round off: 6Ft";
                gridView.AssertGroupingRowsSubTotal(expectedMedianSubtotal, "Fail: Subtotal on group rows not matched for 'Median' type after removing data");
                FrameworkUnitTestAssertion.Assert(gridView.SummaryOfSubTotal($"Median(Height):{FormatDecimal(5.80m)} round off:6Ft", 10), "Fail: Subtotal summary not matched for 'Median' type after removing data");

                gridView = averageGrid.AdvancedGridView;
                addRow = runFlowPage.GetComponentByID<SilverDynamicDataGridAddButton>("f98745bd-6271-4ea4-926e-9dd8bf5ab9e5");
                removeRow = runFlowPage.GetComponentByID<SilverDynamicDataGridRemoveButton>("3bf0950b-dd73-4907-bd0c-af1762406cec");
                // Average subtotals carry no round-off part, so the expected text ends right after
                // the formatted value.
                FrameworkUnitTestAssertion.Assert(gridView.SummaryOfSubTotal($"Average(Height):{FormatDecimal(5.72m)}", 10), "Fail: Subtotal summary not matched for 'Average' type");
                gridView.AddGrouping("Is Married");
                string[] expectedAverageSubtotal = { $"Average(Height): {FormatDecimal(5.90m)}", $"Average(Height): {FormatDecimal(5.45m)}" };
                gridView.AssertGroupingRowsSubTotal(expectedAverageSubtotal, "Fail: Subtotal on group rows not matched for 'Average' type");
                addRow.Click();
                WaitTillGridViewRefreshed(runFlowPage);
                // After the add, the second group's average drops from 5.45 to 5.60's replacement
                // value; only index 1 is rewritten and the overall average becomes 5.75.
                expectedAverageSubtotal[1] = $"Average(Height): {FormatDecimal(5.60m)}";
                gridView.AssertGroupingRowsSubTotal(expectedAverageSubtotal, "Fail: Subtotal on group rows not matched for 'Average' type after adding data");
                FrameworkUnitTestAssertion.Assert(gridView.SummaryOfSubTotal($"Average(Height):{FormatDecimal(5.75m)}", 10), "Fail: Subtotal summary not matched for 'Average' type after adding data");
                gridView.SelectRowByIndex(1);
                removeRow.Click();
                // After the remove, the first group's average goes from 5.90 to 5.75 and the
                // overall average to 5.66.
                expectedAverageSubtotal[0] = $"Average(Height): {FormatDecimal(5.75m)}";
                gridView.AssertGroupingRowsSubTotal(expectedAverageSubtotal, "Fail: Subtotal on group rows not matched for 'Average' type after removing data");
                FrameworkUnitTestAssertion.Assert(gridView.SummaryOfSubTotal($"Average(Height):{FormatDecimal(5.66m)}", 10), "Fail: Subtotal summary not matched for 'Average' type after removing data");

                gridView = minMaxGrid.AdvancedGridView;
                addRow = runFlowPage.GetComponentByID<SilverDynamicDataGridAddButton>("689a8bd1-41f2-494a-a7c6-4974b52d3e8a");
                removeRow = runFlowPage.GetComponentByID<SilverDynamicDataGridRemoveButton>("40d97329-6f2c-447e-b2b5-af3f9338b1d7");
                // The min/max format puts the column name first and reports both bounds in one
                // string, with no aggregation name in front.
                FrameworkUnitTestAssertion.Assert(gridView.SummaryOfSubTotal($"Height Min:{FormatDecimal(5.10m)} Max:{FormatDecimal(6.20m)}", 10), "Fail: Subtotal summary not matched for 'Max/Min' type");
                gridView.AddGrouping("Is Married");
                string[] expectedMinMaxSubtotal = { $"Height Min: {FormatDecimal(5.50m)},Max: {FormatDecimal(6.20m)}", $"Height Min: {FormatDecimal(5.10m)},Max: {FormatDecimal(5.80m)}" };
                gridView.AssertGroupingRowsSubTotal(expectedMinMaxSubtotal, "Fail: Subtotal on group rows not matched for 'Max/Min' type");
                addRow.Click();
                WaitTillGridViewRefreshed(runFlowPage);
                // The added row raises the second group's maximum from 5.80 to 5.90; the overall
                // bounds stay 5.10 and 6.20 because neither extreme is in that group.
                expectedMinMaxSubtotal[1] = $"Height Min: {FormatDecimal(5.10m)},Max: {FormatDecimal(5.90m)}";
                gridView.AssertGroupingRowsSubTotal(expectedMinMaxSubtotal, "Fail: Subtotal on group rows not matched for 'Max/Min' type after adding data");
                FrameworkUnitTestAssertion.Assert(gridView.SummaryOfSubTotal($"Height Min:{FormatDecimal(5.10m)} Max:{FormatDecimal(6.20m)}", 10), "Fail: Subtotal summary not matched for 'Max/Min' type after adding data");
                gridView.SelectRowByIndex(1);
                removeRow.Click();
                // Removing the selected row drops the first group's maximum from 6.20 to 6.00, so
                // the overall maximum also falls to 6.00 while the minimum stays 5.10.
                expectedMinMaxSubtotal[0] = $"Height Min: {FormatDecimal(5.50m)},Max: {FormatDecimal(6.00m)}";
                gridView.AssertGroupingRowsSubTotal(expectedMinMaxSubtotal, "Fail: Subtotal on group rows not matched for 'Max/Min' type after removing data");
                FrameworkUnitTestAssertion.Assert(gridView.SummaryOfSubTotal($"Height Min:{FormatDecimal(5.10m)} Max:{FormatDecimal(6.00m)}", 10), "Fail: Subtotal summary not matched for 'Max/Min' type after removing data");

                // Clicking the button and waiting for the submit moves the flow to the step
                // holding the count grid, which is looked up only after the wait.
                btn.Click();
                runFlowPage.WaitForFormSubmit();
                // The count grid is read in SingleSelect mode, unlike the four OutputAll grids on
                // the previous step.
                var countGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("e4c7cd3b-036e-4a58-8b4a-f06f423c3ba3")
                    .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                countGrid.Culture = Culture;
                gridView = countGrid.AdvancedGridView;
                gridView.WaitUntilSpinnerGone();
                // These add and remove IDs are the ones used for the sum grid; they are looked up
                // again on the new step.
                addRow = runFlowPage.GetComponentByID<SilverDynamicDataGridAddButton>("f78b7f9b-f194-48d6-bfe2-36fe03d835d0");
                removeRow = runFlowPage.GetComponentByID<SilverDynamicDataGridRemoveButton>("00472d92-2184-4f6d-9036-e0f8b903af77");
                // Counts are plain integers, so they skip FormatDecimal and have no round-off
                // part.
                string[] expectedCountSubtotal = { "Count(Age): 3", "Count(Age): 2" };
                gridView.AssertGroupingRowsSubTotal(expectedCountSubtotal, "Fail: Subtotal on group rows not matched for 'Count' type");
                // The summary count is the sum of the group counts: 3 + 2 = 5.
                FrameworkUnitTestAssertion.Assert(gridView.SummaryOfSubTotal("Count(Age):5", 10), "Fail: Subtotal summary not matched for 'Count' type");
                addRow.Click();
                WaitTillGridViewRefreshed(runFlowPage);
                // The added row joins the second group, taking it from 2 to 3 and the summary from
                // 5 to 6.
                expectedCountSubtotal[1] = "Count(Age): 3";
                gridView.AssertGroupingRowsSubTotal(expectedCountSubtotal, "Fail: Subtotal on group rows not matched for 'Count' type after adding data");
                FrameworkUnitTestAssertion.Assert(gridView.SummaryOfSubTotal("Count(Age):6", 10), "Fail: Subtotal summary not matched for 'Count' type after adding data");
                gridView.SelectRowByIndex(1);
                removeRow.Click();
                // The removed row at index 1 leaves the first group, taking it from 3 to 2 and the
                // summary back to 5.
                expectedCountSubtotal[0] = "Count(Age): 2";
                gridView.AssertGroupingRowsSubTotal(expectedCountSubtotal, "Fail: Subtotal on group rows not matched for 'Count' type after removing data");
                FrameworkUnitTestAssertion.Assert(gridView.SummaryOfSubTotal("Count(Age):5", 10), "Fail: Subtotal summary not matched for 'Count' type after removing data");
            });
        }

        /// <summary>
        /// Runs over four flow steps, each checked after the previous submit has finished.
        /// </summary>
        [Test]
        public void RowColorAndIconTypeTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The flow opened here is separate from the subtotal test's flow; the first step
                // holds four grids that differ in row icon type.
                var runFlowPage = new RunFlowPage(driver, "5fcae137-14c6-11e9-9c69-902b34b3f4ae", UserId, Password);
                var submitBtn = runFlowPage.GetComponentByID<SilverButton>("4ec3f558-59b4-4a4c-a8f8-15cc4f8cb652");
                var rowColorWithGhostCircle = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("01a48ab8-f25b-447a-8881-aa9ce7c5df74")
                    .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                var rowColorWithCircle = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("c4776093-f9f8-4fd6-a458-f4191e088810")
                    .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                var rowColorWithNone = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("58af99a9-bd29-4b3a-b485-7b39fba7d341")
                    .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                var rowColorWithImage = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("8d42c9bc-4437-4190-9a29-7eb9d8b85197")
                    .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                rowColorWithGhostCircle.Culture = Culture;
                rowColorWithCircle.Culture = Culture;
                rowColorWithNone.Culture = Culture;
                rowColorWithImage.Culture = Culture;
                // Every grid's view must report loaded before the GridViewTest helpers check its
                // colors and icons, so a failed load is reported by itself rather than as a color
                // mismatch.
                FrameworkUnitTestAssertion.Assert(rowColorWithGhostCircle.AdvancedGridView.IsViewLoaded(), $"Advanced Data Grid as SingleSelect mode with row color and icon type as ghost circle not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(rowColorWithCircle.AdvancedGridView.IsViewLoaded(), $"Advanced Data Grid as SingleSelect mode with row color and icon type as circle not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(rowColorWithNone.AdvancedGridView.IsViewLoaded(), $"Advanced Data Grid as SingleSelect mode with row color and icon type as none not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(rowColorWithImage.AdvancedGridView.IsViewLoaded(), $"Advanced Data Grid as SingleSelect mode with row color and icon type as icon not loaded with grid view");
                // Each helper receives the view of the grid whose icon type matches its name:
                // ghost circle, circle, none, and image.
                GridViewTest.RowColorWithGhostCircle(rowColorWithGhostCircle.AdvancedGridView);
                GridViewTest.RowColorWithCircle(rowColorWithCircle.AdvancedGridView);
                GridViewTest.RowColorWithNoIcon(rowColorWithNone.AdvancedGridView);
                GridViewTest.RowColorWithImageIcon(rowColorWithImage.AdvancedGridView);
                // Waiting for the submit makes the next lookup find the grid that uses two color
                // rules on the following step.
                submitBtn.Click();
                runFlowPage.WaitForFormSubmit();

                var rowColorUsingTwoColorRules = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("cb61a847-151c-4215-96c3-6a768f553b27")
                    .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                rowColorUsingTwoColorRules.Culture = Culture;
                // The submit button is fetched again on each new step; this step uses the same ID
                // as the first step, while the later steps use a different one.
                submitBtn = runFlowPage.GetComponentByID<SilverButton>("4ec3f558-59b4-4a4c-a8f8-15cc4f8cb652");
                FrameworkUnitTestAssertion.Assert(rowColorUsingTwoColorRules.AdvancedGridView.IsViewLoaded(), $"Advanced Data Grid as SingleSelect mode with row color using two color rules not loaded with grid view");
                // This step checks background and foreground colors as separate results of the two
                // color rules.
                GridViewTest.TestingBackgroundColorAndForegroundColorSeperately(rowColorUsingTwoColorRules.AdvancedGridView);
                submitBtn.Click();
                runFlowPage.WaitForFormSubmit();

                // This step's colors come from a color flow; the expected values are asserted
                // literally per row ID.
                var rowColorUsingColorFlow = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("08cddf60-3998-4b04-b2ff-7f043a6f4938")
                    .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                rowColorUsingColorFlow.Culture = Culture;
                submitBtn = runFlowPage.GetComponentByID<SilverButton>("aea9ddcb-f1fb-46b5-bdfe-f56f52872dba");
                FrameworkUnitTestAssertion.Assert(rowColorUsingColorFlow.AdvancedGridView.IsViewLoaded(), $"Advanced Data Grid as SingleSelect mode with row color using color flow not loaded with grid view");
                // Row 4's background and circle icon color are checked before selection, then
                // again after SelectRowById, because selection changes both.
                rowColorUsingColorFlow.AdvancedGridView.AssertRowBackgroundColor("4", "rgba(255, 64, 64, 1)", "Fail : Row with Color Flow applied & rowID: 4 does not have expected background-color ");
                rowColorUsingColorFlow.AdvancedGridView.CheckIconByIconType("4", RowIconType.Circle, "Fail : Row With ID 4 does not have Circle icon.", "rgba(255, 255, 0, 1)");
                rowColorUsingColorFlow.AdvancedGridView.SelectRowById("4");
                // Once selected, row 4's background changes from rgba(255, 64, 64, 1) to rgba(255,
                // 192, 0, 1) and its icon from yellow to rgba(146, 208, 80, 1).
                rowColorUsingColorFlow.AdvancedGridView.AssertRowBackgroundColor("4", "rgba(255, 192, 0, 1)", "Fail : Row with Rule applied & rowID: 4 does not have expected background-color when row is selected");
                rowColorUsingColorFlow.AdvancedGridView.CheckIconByIconType("4", RowIconType.Circle, "Fail : Row With ID 4 does not have Circle icon.", "rgba(146, 208, 80, 1)");
                // Row 3 goes through the same unselected-then-selected check with its own pair of
                // background and icon colors.
                rowColorUsingColorFlow.AdvancedGridView.AssertRowBackgroundColor("3", "rgba(146, 208, 80, 1)", "Fail : Row with Color Flow applied & rowID: 3 does not have expected background-color");
                rowColorUsingColorFlow.AdvancedGridView.CheckIconByIconType("3", RowIconType.Circle, "Fail : Row With ID 3 does not have Circle icon.", "rgba(0, 176, 240, 1)");
                // Selecting row 3 is done while row 4 was selected before, since the grid is in
                // SingleSelect mode.
                rowColorUsingColorFlow.AdvancedGridView.SelectRowById("3");
                rowColorUsingColorFlow.AdvancedGridView.AssertRowBackgroundColor("3", "rgba(0, 112, 192, 1)", "Fail : Row with Rule applied & rowID: 3 does not have expected background-color when row is selected");
                rowColorUsingColorFlow.AdvancedGridView.CheckIconByIconType("3", RowIconType.Circle, "Fail : Row With ID 3 does not have Circle icon.", "rgba(0, 176, 80, 1)");

                // The icon-flow grid is on the same step as the color-flow grid, as no submit
                // happens between the two lookups.
                var rowIconFlow = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("2b5f3657-1cb5-4cfb-9a14-c5627e8092bd").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                rowIconFlow.Culture = Culture;
                submitBtn = runFlowPage.GetComponentByID<SilverButton>("aea9ddcb-f1fb-46b5-bdfe-f56f52872dba");
                FrameworkUnitTestAssertion.Assert(rowIconFlow.AdvancedGridView.IsViewLoaded(), $"Advanced Data Grid as SingleSelect mode with icon flow not loaded with grid view");
                // The icon checks for rows whose icon comes from an icon flow are done by this
                // helper against the view.
                GridViewTest.TestRowIconWithRuleSourceAsIconFlow(rowIconFlow.AdvancedGridView);
            });
        }
    }
}
