/*
 * Browser-driven tests of multi-select behaviour in advanced data grids. They cover the select-all
 * checkbox state, toggling single rows across pagination, filter reset, and keyboard selection
 * with the space-bar and shift key. Each test opens a flow page through a remote web driver and
 * looks up page-model components by ID. It acts on producer grids, then submits the form or fires
 * an event button, and checks what the consumer grids or output list received. Components are
 * fetched again after every screen change rather than reused. The expected counts depend on the
 * flow's data: three rows per page and eighteen rows when everything is selected.
 */
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    [TestFixture]
    public partial class SilverAdvancedDataGridTest : BaseUnitTest
    {
        /// <summary>
        /// Moves back and forth between a producer screen and a consumer screen. It checks that
        /// selections made on different pages all reach the consumer grids, and that filter reset
        /// treats a grid with select-all on by default differently from one without it.
        /// </summary>
        [Test]
        public void MultiSelectionOnPaginationTest()
        {
            // All steps run inside the callback, which receives the driver from the test runner.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "d68de976-746a-11eb-972a-1c1b0d5450bd", UserId, Password);
                // Waits for the portal spinner so that component lookups do not run against a page
                // that is still loading.
                runFlowPage.WaitForPortalSpinner();

                // These handles are declared up front so the two local loaders below can reassign
                // them each time the screen changes, and later steps always read the latest ones.
                SilverAdvancedDataGrid producerDataGridOne = null;
                SilverAdvancedDataGrid producerDataGridTwo = null;
                SilverAdvancedDataGrid consumerDataGridOne = null;
                SilverAdvancedDataGrid consumerDataGridTwo = null;
                SilverButton submitButton = null;
                SilverButton silverPrevious = null;

                // Fetches both producer grids, switches them to multiple-select mode, and looks up
                // the submit button. It is called at the start and again after each return to the
                // producer screen.
                void LoadProducerComponents()
                {
                    producerDataGridOne = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("aa1fc229-d09f-4464-9945-8cedb77cbd98")
                                                  .SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                    producerDataGridTwo = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("644eab14-4077-43dd-b379-fafb9a04bca4")
                                                .SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                    producerDataGridTwo.WaitUntilSpinnerGone();
                    submitButton = runFlowPage.GetComponentByID<SilverButton>(Guids.DataGrid.buttonSubmit);
                }

                // Consumer components are only looked up after a submit has finished, because the
                // code reaches that screen only through the submit button.
                void LoadConsumerComponents()
                {
                    consumerDataGridOne = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>(Guids.DataGrid.advanceDataGridOneFromProducerOne);
                    consumerDataGridTwo = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>(Guids.DataGrid.advanceDataGridTwoFromProducerTwo);
                    silverPrevious = runFlowPage.GetComponentByID<SilverButton>(Guids.Grid.lnkPreviousScreen);
                }

                LoadProducerComponents();

                // Testing select all main check-box clicked by mouse
                FrameworkUnitTestAssertion.Assert(producerDataGridOne.AdvancedGridView.SelectAllChecked, "Fail: Select all check-box should be checked by default");
                // The two producer grids start differently: grid one has select-all checked and
                // grid two does not. Every later expectation builds on this starting state.
                FrameworkUnitTestAssertion.Assert(!producerDataGridTwo.AdvancedGridView.SelectAllChecked, "Fail: Select all check-box should not be checked by default");
                // A count of three is expected on the first, next and last pages. Select-all must
                // therefore mark rows on pages that have not been shown yet, not only the visible
                // ones.
                FrameworkUnitTestAssertion.Assert(producerDataGridOne.AdvancedGridView.MatchSelectedRowCountWithWait(3), "Fail: All rows must be selected from 1st page");
                producerDataGridOne.Pagination.ClickOnNavigationButton(NavigationButton.Next);
                // Waiting for the spinner after each page change keeps the count from being read
                // from the previous page's rows.
                producerDataGridOne.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(producerDataGridOne.AdvancedGridView.MatchSelectedRowCountWithWait(3), "Fail: All rows must be selected from 2nd page");
                producerDataGridOne.Pagination.ClickOnNavigationButton(NavigationButton.Last);
                producerDataGridOne.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(producerDataGridOne.AdvancedGridView.MatchSelectedRowCountWithWait(3), "Fail: All rows must be selected from last page");

                // Selects one row on each of three pages in grid two and confirms each click right
                // away. This checks that selecting on one page does not block selecting on
                // another.
                producerDataGridTwo.AdvancedGridView.SelectRowByText("Discover X1");
                producerDataGridTwo.AdvancedGridView.AssertSelectedRowsByText(new[] { "Discover X1" });
                producerDataGridTwo.Pagination.ClickOnNavigationButton(NavigationButton.Next);
                producerDataGridTwo.AdvancedGridView.SelectRowByText("Eliminator 175");
                producerDataGridTwo.AdvancedGridView.AssertSelectedRowsByText(new[] { "Eliminator 175" });
                producerDataGridTwo.Pagination.ClickOnNavigationButton(NavigationButton.Last);
                producerDataGridTwo.AdvancedGridView.SelectRowByText("Pulsar XS400");
                producerDataGridTwo.AdvancedGridView.AssertSelectedRowsByText(new[] { "Pulsar XS400" });

                submitButton.Click();
                // The form must finish submitting before the consumer components are fetched.
                runFlowPage.WaitForFormSubmit();
                LoadConsumerComponents();
                // Expecting 18 rather than three shows that grid one's select-all sent every row,
                // including rows on pages that were never visited.
                FrameworkUnitTestAssertion.Assert(consumerDataGridOne.AdvancedGridView.MatchDataRowsCountWithWait(18, TimeSpan.FromSeconds(5)), "Fail: data row count not matching when data mapped from producer from Adv. Data-grid by selecting all rows");
                // Consumer grid two should hold exactly the three rows picked on separate producer
                // pages.
                consumerDataGridTwo.AdvancedGridView.AssertColumnValues("Bike Name", 0, new string[] { "Discover X1", "Eliminator 175", "Pulsar XS400" });

                // Now testing in-active rows selection
                silverPrevious.Click();
                // After going back, the producer components are fetched again before use.
                runFlowPage.WaitForFormSubmit();
                LoadProducerComponents();

                // Testing select all main check-box clicked by mouse with in-active rows
                FrameworkUnitTestAssertion.Assert(producerDataGridOne.AdvancedGridView.SelectAllChecked, "Fail: Select all check-box should be checked by default");
                // With select-all on, clicking a row deselects it. The false argument expects the
                // row to be unselected, and the count on the page falls from 3 to 2.
                producerDataGridOne.AdvancedGridView.SelectRowByText("Discover X1");
                producerDataGridOne.AdvancedGridView.AssertSelectedRowsByText(new[] { "Discover X1" }, false);
                FrameworkUnitTestAssertion.Assert(producerDataGridOne.AdvancedGridView.MatchSelectedRowCountWithWait(2), "Fail: Selected row count is not matching after de-selecting one row from current page");
                FrameworkUnitTestAssertion.Assert(!producerDataGridOne.AdvancedGridView.SelectAllChecked, "Fail: Select all check-box should not be checked now as one of the row is de-selected");
                // The same deselection is repeated on the next and last pages. Each page then
                // shows 2 of its 3 rows selected, and select-all stays unchecked.
                producerDataGridOne.Pagination.ClickOnNavigationButton(NavigationButton.Next);
                producerDataGridOne.AdvancedGridView.SelectRowByText("Eliminator 175");
                producerDataGridOne.AdvancedGridView.AssertSelectedRowsByText(new[] { "Eliminator 175" }, false);
                FrameworkUnitTestAssertion.Assert(producerDataGridOne.AdvancedGridView.MatchSelectedRowCountWithWait(2), "Fail: Selected row count is not matching after de-selecting one row from current page");
                producerDataGridOne.Pagination.ClickOnNavigationButton(NavigationButton.Last);
                producerDataGridOne.AdvancedGridView.SelectRowByText("Pulsar XS400");
                producerDataGridOne.AdvancedGridView.AssertSelectedRowsByText(new[] { "Pulsar XS400" }, false);
                FrameworkUnitTestAssertion.Assert(producerDataGridOne.AdvancedGridView.MatchSelectedRowCountWithWait(2), "Fail: Selected row count is not matching after de-selecting one row from current page");
                FrameworkUnitTestAssertion.Assert(!producerDataGridOne.AdvancedGridView.SelectAllChecked, "Fail: Select all check-box should not be checked now as one of the row is de-selected");

                // Testing select all header check-box clicked by mouse with in-active rows
                producerDataGridTwo.Pagination.ClickOnNavigationButton(NavigationButton.Last);
                // Grid two is moved to its last page. Rows chosen one at a time earlier do not
                // turn select-all on.
                FrameworkUnitTestAssertion.Assert(!producerDataGridTwo.AdvancedGridView.SelectAllChecked, "Fail: Select all check-box should not be checked by default");
                // Clicking the header checkbox should check it and mark all three rows on the
                // current page.
                producerDataGridTwo.AdvancedGridView.SelectAllRows();
                FrameworkUnitTestAssertion.Assert(producerDataGridTwo.AdvancedGridView.SelectAllChecked, "Fail: Select all check-box should not be checked after selecting all");
                FrameworkUnitTestAssertion.Assert(producerDataGridTwo.AdvancedGridView.MatchSelectedRowCountWithWait(3), "Fail: All rows must be selected from last page, after selecting all");
                // Going back to the first page checks that the header select-all also covered
                // pages other than the one it was clicked on.
                producerDataGridTwo.Pagination.ClickOnNavigationButton(NavigationButton.First);
                producerDataGridOne.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(producerDataGridTwo.AdvancedGridView.MatchSelectedRowCountWithWait(3), "Fail: All rows must be selected from last page, after selecting all");

                submitButton.Click();
                runFlowPage.WaitForFormSubmit();
                LoadConsumerComponents();
                // Worked count: 18 rows minus the three rows deselected in grid one (one on each
                // visited page) gives 15. Consumer grid two gets all 18 from its header
                // select-all.
                FrameworkUnitTestAssertion.Assert(consumerDataGridOne.AdvancedGridView.MatchDataRowsCountWithWait(15, TimeSpan.FromSeconds(5)), "Fail: data row count not matching when data mapped from producer from Adv. Data-grid by de-selecting some rows");
                FrameworkUnitTestAssertion.Assert(consumerDataGridTwo.AdvancedGridView.MatchDataRowsCountWithWait(18, TimeSpan.FromSeconds(5)), "Fail: data row count not matching when data mapped from producer from Adv. Data-grid by selecting all rows");

                //Test case to check just List refresh, test case ticket #8305
                //select few rows, assert and refresh list again by hitting event button
                //then assert again after refresh list
                var silverList_outputListComponent = runFlowPage.GetComponentByID<SilverList>("a6fc1af5-510a-4a9a-9528-c9f80d82ef92");
                // The event button refreshes the output list from the consumer grid's selection.
                // The add button opens a dialog for adding a row to that grid.
                var silverEventButton_refeshListComponent = runFlowPage.GetComponentByID<SilverEventButton>("40d1261a-5493-4495-9e71-3906a1e1c62b");
                var silverDataGridAddButtonComponent = runFlowPage.GetComponentByID<SilverDynamicDataGridAddButton>("27e2b6cc-6f86-4f1d-a041-fef201941d3b");

                // The "2019" filter narrows consumer grid one to five rows. Two of them are then
                // selected.
                consumerDataGridOne.AdvancedGridView.OpenFilter().Search(filter: "2019");
                consumerDataGridOne.AdvancedGridView.SelectRowByText("Diversion F");
                consumerDataGridOne.AdvancedGridView.SelectRowByText("Diversion x");
                consumerDataGridOne.AdvancedGridView.AssertColumnValues("Bike Name", 0, new string[] { "Discover 135", "Diversion F", "Diversion x", "Gladiator 150", "GZ150" });
                // The dialog is opened with the title "Add". The fields are filled by their data
                // labels.
                silverDataGridAddButtonComponent.Click();
                var propertyGridDialog = new PropertyGridDialog(runFlowPage, "Add", true, true);
                propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name").Text = "New Bike";
                propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("BikeModel").Text = "Sport";
                propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("BikeName").Text = "Diversion R";
                propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("BikePrice").Text = "5555";
                // MfgYear is set to 2019 so the new row passes the active filter. It then appears
                // as "Diversion R", sorted between "Diversion F" and "Diversion x".
                propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("MfgYear").Text = "2019";
                propertyGridDialog.SubmitValueOnPropertyGrid();
                propertyGridDialog.PropertyGrid.IsPropertyGridClosed();
                consumerDataGridOne.AdvancedGridView.AssertColumnValues("Bike Name", 0, new string[] { "Discover 135", "Diversion F", "Diversion R", "Diversion x", "Gladiator 150", "GZ150" });
                // The refreshed list should show only the two selected rows. Adding a row must not
                // have added to or cleared the grid's selection.
                silverEventButton_refeshListComponent.Click();
                runFlowPage.WaitForFormSubmit();
                silverList_outputListComponent.AssertItemsInList(new string[] { "Diversion F", "Diversion x" });
                consumerDataGridOne.AdvancedGridView.AssertSelectedRowCount(2);
                // On this grid, which does not start with select-all checked, a filter reset drops
                // the selection to zero.
                consumerDataGridOne.AdvancedGridView.OpenFilter().Reset();
                consumerDataGridOne.AdvancedGridView.AssertSelectedRowCount(0);

                //Reset Grid and Validate the List selected row
                consumerDataGridOne.AdvancedGridView.SelectRowByText("Diversion F");
                consumerDataGridOne.AdvancedGridView.SelectRowByText("Diversion x");
                consumerDataGridOne.AdvancedGridView.SelectRowByText("Discover 135");
                consumerDataGridOne.AdvancedGridView.AssertSelectedRowCount(3);
                consumerDataGridOne.AdvancedGridView.OpenFilter().Reset();
                consumerDataGridOne.AdvancedGridView.AssertSelectedRowCount(0);

                //Now validate manually hit EventButton without resetting Grid
                consumerDataGridOne.AdvancedGridView.SelectRowByText("Diversion F");
                consumerDataGridOne.AdvancedGridView.SelectRowByText("Discover 135");
                consumerDataGridOne.AdvancedGridView.SelectRowByText("Diversion x");
                consumerDataGridOne.AdvancedGridView.AssertSelectedRowCount(3);
                // Clicking an already selected row toggles it off, so the count goes from 3 to 2
                // before the reset clears the rest.
                consumerDataGridOne.AdvancedGridView.SelectRowByText("Diversion F");
                consumerDataGridOne.AdvancedGridView.AssertSelectedRowCount(2);
                consumerDataGridOne.AdvancedGridView.OpenFilter().Reset();
                consumerDataGridOne.AdvancedGridView.AssertSelectedRowCount(0);

                //Validate test parameters of Select All & multi-selection
                consumerDataGridOne.AdvancedGridView.SelectAllRows();
                FrameworkUnitTestAssertion.Assert(consumerDataGridOne.AdvancedGridView.SelectAllChecked, "Fail: Select all check-box should be checked");
                consumerDataGridOne.AdvancedGridView.AssertSelectedRowCount(16);
                consumerDataGridOne.AdvancedGridView.OpenFilter().Reset();
                consumerDataGridOne.AdvancedGridView.AssertSelectedRowCount(0);
                // A reset also unchecks the select-all box, not just the rows.
                FrameworkUnitTestAssertion.Assert(!consumerDataGridOne.AdvancedGridView.SelectAllChecked, "Fail: Select all check-box should be Un-checked");

                silverPrevious.Click();
                // Back on the producer screen, the grids are fetched again. Grid one is expected
                // to be back in its select-all default.
                LoadProducerComponents();

                // Testing select all main check-box clicked by mouse
                FrameworkUnitTestAssertion.Assert(producerDataGridOne.AdvancedGridView.SelectAllChecked, "Fail: Select all check-box should be checked by default");
                FrameworkUnitTestAssertion.Assert(producerDataGridOne.AdvancedGridView.MatchSelectedRowCountWithWait(3), "Fail: All rows must be selected from current page");

                // Deselecting one row gives 2 selected and an unchecked header.
                producerDataGridOne.AdvancedGridView.SelectRowByText("Discover X1");
                FrameworkUnitTestAssertion.Assert(producerDataGridOne.AdvancedGridView.MatchSelectedRowCountWithWait(2), "Fail: Selected row count is not matching after de-selecting one row from current page");
                FrameworkUnitTestAssertion.Assert(!producerDataGridOne.AdvancedGridView.SelectAllChecked, "Fail: Select all check-box should not be checked now as one of the row is de-selected");
                // Unlike the consumer grid, this grid has select-all checked by default. A reset
                // here restores it, giving the header checked and three rows selected.
                producerDataGridOne.AdvancedGridView.OpenFilter().Reset();

                FrameworkUnitTestAssertion.Assert(producerDataGridOne.AdvancedGridView.SelectAllChecked, "Fail: Select all check-box should be checked by default");
                FrameworkUnitTestAssertion.Assert(producerDataGridOne.AdvancedGridView.MatchSelectedRowCountWithWait(3), "Fail: All rows must be selected from current page after reset");

                // These three names are the rows on the current page. Clicking each one deselects
                // it, leaving zero.
                producerDataGridOne.AdvancedGridView.SelectRowByText("Discover 135");
                producerDataGridOne.AdvancedGridView.SelectRowByText("Discover X1");
                producerDataGridOne.AdvancedGridView.SelectRowByText("Diversion F");
                FrameworkUnitTestAssertion.Assert(producerDataGridOne.AdvancedGridView.MatchSelectedRowCountWithWait(0), "Fail: No row should be selected after de-selecting all rows from current page");

                //to clear list
                producerDataGridOne.AdvancedGridView.SelectRowByText("Discover X1");
                // From zero, clicking one row selects only that row.
                FrameworkUnitTestAssertion.Assert(producerDataGridOne.AdvancedGridView.MatchSelectedRowCountWithWait(1), "Fail: Selected row count is not matching after selecting one row from current page");

                // The reset again restores the default, whatever the selection was before.
                producerDataGridOne.AdvancedGridView.OpenFilter().Reset();
                FrameworkUnitTestAssertion.Assert(producerDataGridOne.AdvancedGridView.SelectAllChecked, "Fail: Select all check-box should be checked by default");
                FrameworkUnitTestAssertion.Assert(producerDataGridOne.AdvancedGridView.MatchSelectedRowCountWithWait(3), "Fail: All rows must be selected from current page after reset");

                // Clicking the header while it is checked clears every row and unchecks it.
                producerDataGridOne.AdvancedGridView.SelectAllRows();
                FrameworkUnitTestAssertion.Assert(!producerDataGridOne.AdvancedGridView.SelectAllChecked, "Fail: Select all check-box should be Un-checked");
                FrameworkUnitTestAssertion.Assert(producerDataGridOne.AdvancedGridView.MatchSelectedRowCountWithWait(0), "Fail: No row should be selected after un-checking select all check-box");

                // Resetting after the header was cleared still brings back the default of all
                // selected.
                producerDataGridOne.AdvancedGridView.OpenFilter().Reset();
                FrameworkUnitTestAssertion.Assert(producerDataGridOne.AdvancedGridView.MatchSelectedRowCountWithWait(3), "Fail: All rows must be selected from current page after reset");
                FrameworkUnitTestAssertion.Assert(producerDataGridOne.AdvancedGridView.SelectAllChecked, "Fail: Select all check-box should be checked");
            });
        }

        /// <summary>
        /// Checks keyboard selection. The space-bar toggles the header and single rows on the first
        /// screen. Shift-key range selection is tested on a second screen reached through a button.
        /// </summary>
        [Test]
        public void MultiSelectionByKeyCombosTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "d68de976-746a-11eb-972a-1c1b0d5450bd", UserId, Password);
                runFlowPage.WaitForPortalSpinner();

                // Clicking this button later moves to the screen with the grids used for the
                // shift-key range tests.
                var silverButtonClearResolverRule = runFlowPage.GetComponentByID<SilverButton>("c69555ba-4bea-4801-a36b-c18e0c4d9f45");
                var producerDataGridOne = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("aa1fc229-d09f-4464-9945-8cedb77cbd98")
                                              .SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                var producerDataGridTwo = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("644eab14-4077-43dd-b379-fafb9a04bca4")
                                            .SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                producerDataGridTwo.WaitUntilSpinnerGone();

                // The counts below show this output list reflecting grid two's selection whenever
                // the event button is fired.
                var silverList_outputListComponent = runFlowPage.GetComponentByID<SilverList>("782dd61c-f3d4-4bd4-8bf2-696557db80c2");
                var silverEventButtonSubmit = runFlowPage.GetComponentByID<SilverEventButton>("a11d40fe-bb68-45ca-a518-47f12088d248");

                // validate init value of select all checkbox
                FrameworkUnitTestAssertion.Assert(!producerDataGridTwo.AdvancedGridView.SelectAllChecked, "Fail: Select all check-box should not be checked by default");

                // Test if space-bar doing similar job as of mouse
                producerDataGridTwo.AdvancedGridView.ToggleSelectAllBySpacebar();
                // A space-bar press on the header selects all rows, so three are marked on the
                // page. After submit the list holds all 18.
                FrameworkUnitTestAssertion.Assert(producerDataGridTwo.AdvancedGridView.MatchSelectedRowCountWithWait(3), $"Fail: All rows not selected after checking select all check-box by Space-bar key");
                FrameworkUnitTestAssertion.Assert(producerDataGridTwo.AdvancedGridView.SelectAllChecked, "Fail:  Select All check-box not checked after sending Space-bar key in it");
                silverEventButtonSubmit.Click();
                // The list's spinner is awaited so the count is read after the list has been
                // refreshed.
                silverList_outputListComponent.WaitUntilSpinnerGone();
                silverList_outputListComponent.AssertItemsCountInList(18);

                // Test if space-bar doing similar job as of mouse
                producerDataGridTwo.AdvancedGridView.ToggleSelectAllBySpacebar();
                // A second space-bar press clears the header and every row, and the list then
                // holds zero items.
                FrameworkUnitTestAssertion.Assert(!producerDataGridTwo.AdvancedGridView.SelectAllChecked, "Fail:  Select All check-box not un-checked after sending Space-bar key in it as it was already checked");
                FrameworkUnitTestAssertion.Assert(producerDataGridTwo.AdvancedGridView.MatchSelectedRowCountWithWait(0), $"Fail: No row should be selected after un-checking Select All check-box by Space-bar key");
                silverEventButtonSubmit.Click();
                silverList_outputListComponent.WaitUntilSpinnerGone();
                silverList_outputListComponent.AssertItemsCountInList(0);

                // Check/Un-check select all check-box after multiple page select by Space-bar key
                producerDataGridTwo.AdvancedGridView.ToggleSelectAllBySpacebar();
                // After select-all is turned back on, a space-bar press on one row per page
                // deselects it. The list then holds 18 − 3 = 15.
                producerDataGridTwo.AdvancedGridView.CheckRowCheckBoxBySpacebar("Discover X1");  // 1st page
                producerDataGridTwo.Pagination.ClickOnNavigationButton(NavigationButton.Next);
                producerDataGridTwo.AdvancedGridView.CheckRowCheckBoxBySpacebar("Eliminator ZX"); // 2nd page
                producerDataGridTwo.Pagination.ClickOnNavigationButton(NavigationButton.Last);
                producerDataGridTwo.AdvancedGridView.CheckRowCheckBoxBySpacebar("Pulsar XS400"); //3rd page
                silverEventButtonSubmit.Click();
                silverList_outputListComponent.WaitUntilSpinnerGone();
                silverList_outputListComponent.AssertItemsCountInList(15);


                // Clear existing filter order select operation
                producerDataGridTwo.AdvancedGridView.OpenFilter().Reset();
                // The reset clears grid two's selection, since its default has select-all off.
                // Returning to the first page puts the next row operations on known rows.
                producerDataGridTwo.Pagination.ClickOnNavigationButton(NavigationButton.First);

                // verify single row only operation by pressing spacebar key
                producerDataGridTwo.AdvancedGridView.CheckRowCheckBoxBySpacebar("Discover 135")
                                                    .CheckNextRowCheckBoxBySpacebar()
                                                    .CheckNextRowCheckBoxBySpacebar();
                // The space-bar on "Discover 135" followed by two next-row presses selects three
                // rows in a row, in page order. Only those three reach the list.
                silverEventButtonSubmit.Click();
                silverList_outputListComponent.WaitUntilSpinnerGone();
                silverList_outputListComponent.AssertItemsInList(new string[] { "Discover 135", "Discover X1", "Diversion F" });

                // now test multi selection normal operation continuing from above selection
                silverButtonClearResolverRule.Click();

                // Waiting for the form to finish before the grids of the new screen are looked up.
                runFlowPage.WaitForFormSubmit();

                // Two grids are fetched here, but only producerDataGrid_selectAll is used in the
                // steps below.
                var producerDataGrid_selectAll = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("4bc32f44-e8ab-4954-807b-b8deb65ad83f").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                var producerDataGrid_selectCurrentPage = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("f426c4f5-2371-47dc-acaf-415ba8cd4d73").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                producerDataGrid_selectAll.WaitUntilSpinnerGone();
                // The list and event button variables are reassigned to components on the new
                // screen. Later asserts therefore read the new list, not the earlier one.
                silverList_outputListComponent = runFlowPage.GetComponentByID<SilverList>("a6fc1af5-510a-4a9a-9528-c9f80d82ef92");
                silverEventButtonSubmit = runFlowPage.GetComponentByID<SilverEventButton>("40d1261a-5493-4495-9e71-3906a1e1c62b");

                // Row 1 is clicked as the anchor, then shift-clicks go to rows 4 and 6. The list
                // gets six names, rows 1 through 6, so the second shift-click extends the range
                // from the anchor instead of starting a new one.
                producerDataGrid_selectAll.AdvancedGridView.ClickOnMultiSelectIconFromRow(1);
                producerDataGrid_selectAll.AdvancedGridView.DoMultipleSelectionByShiftKey(4);
                producerDataGrid_selectAll.AdvancedGridView.DoMultipleSelectionByShiftKey(6);
                silverEventButtonSubmit.Click();
                runFlowPage.WaitForFormSubmit();
                silverList_outputListComponent.AssertItemsInList(new string[] { "Discover X1", "Diversion F", "Diversion x", "Eliminator 175", "Eliminator ZX", "Enticer 125" });

                // Toggling select-all on and then off clears the earlier range before the next
                // range is made.
                producerDataGrid_selectAll.AdvancedGridView.ToggleSelectAllBySpacebar().ToggleSelectAllBySpacebar(); //to reset select all check-box
                // This range runs backwards, with the anchor at row 14 and shift-clicks to 12 then
                // 9. That gives rows 9 through 14, which are the six names asserted.
                producerDataGrid_selectAll.AdvancedGridView.ClickOnMultiSelectIconFromRow(14);
                producerDataGrid_selectAll.AdvancedGridView.DoMultipleSelectionByShiftKey(12);
                producerDataGrid_selectAll.AdvancedGridView.DoMultipleSelectionByShiftKey(9);
                silverEventButtonSubmit.Click();
                runFlowPage.WaitForFormSubmit();
                silverList_outputListComponent.AssertItemsInList(new string[] { "Hayate", "Hayate XL", "Pulsar SS400", "Gladiator 150", "GZ150", "GZ200" });
            });
        }
    }
}
