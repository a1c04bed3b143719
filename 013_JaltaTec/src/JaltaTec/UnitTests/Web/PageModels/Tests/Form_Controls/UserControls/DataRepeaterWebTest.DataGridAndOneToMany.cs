/*
 * Browser-driven NUnit checks, run through WebTestRunner, of data repeater behaviour on two
 * run-flow pages. One test finds five repeaters that each hold a data grid in a different mode,
 * confirms their counts and buttons, then removes a row from every grid and adds one back in the
 * inline-edit grid. The other walks a parent-and-children flow forward and back, checking the
 * children listed for a chosen parent. Every step pairs a page-model call with
 * FrameworkUnitTestAssertion, so a failed check carries a message naming the component and, for
 * counts, the value seen. Components are found by identifier, first on the page and then inside a
 * repeater item, and references are reused or looked up again depending on whether the form has
 * changed in between.
 */
using System;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.UserControls
{
    [TestFixture]
    public partial class DataRepeaterWebTest : BaseUnitTest
    {
        /// <summary>
        /// Works in two phases: the first five regions only locate and verify each repeater, its
        /// grid and the grid's Add and Remove buttons, keeping the references in locals; the last
        /// region then uses those locals to change rows. Each grid is expected to start with 3
        /// rows, so after one removal it should show 2, and the inline-edit grid returns to 3 after
        /// one add.
        /// </summary>
        [Test]
        public void DataGridRowAddRemoveTest()
        {
            // All page work happens inside the delegate handed to RunTest, using the driver it
            // supplies; every object the test touches is created within this lambda.
            WebTestRunner.RunTest(driver =>
            {
                // The string picks which flow the page opens; every identifier and count asserted
                // below assumes the form that flow shows.
                RunFlowPage page = new RunFlowPage(driver, "95590b9e-0e4c-11eb-9cf0-902b34b3f4ae");

                #region DataRepeater with 'DataGrid' as SingleSelect Mode
                // Lookups start only after this wait returns, so the first IsLoaded checks run
                // against a page whose spinner has finished.
                page.WaitForPortalSpinner();

                //Check the data repeater and data grid components with single select mode
                DataRepeater dataRepeaterSingleSelect = page.GetComponentByID<DataRepeater>("28541969-4162-4ba3-aa5a-79377df9dc6e");
                // IsLoaded is checked before the repeater is queried further, so a missing
                // repeater fails here with a clear message instead of at a later lookup.
                FrameworkUnitTestAssertion.Assert(dataRepeaterSingleSelect.IsLoaded, $"Fail: Data repeater with DataGrid as SingleSelect mode is not loaded on form");

                // Expects exactly one repeater item, waiting up to 5 seconds. The interpolated
                // count in the message is built before Assert runs, after the wait has returned,
                // so it shows the count at that moment rather than one taken during the wait.
                FrameworkUnitTestAssertion.Assert(dataRepeaterSingleSelect.MatchRowCountWithWait(1, TimeSpan.FromSeconds(5)), $"Row items count does not match. Expected: '1' but getting: '{dataRepeaterSingleSelect.GetAllItems().Count()}'");

                // The second argument picks the repeater item, 0 being the only one here; the
                // one-to-many test below uses 0 and 1 for its first and second rows. The grid
                // identifier is the same in all five regions, and the lookup is scoped to each
                // repeater, which is what lets one identifier yield five different grids.
                SilverDynamicDataGrid dataGridSingleSelect = dataRepeaterSingleSelect.GetComponentByID<SilverDynamicDataGrid>("83c96a01-268c-40d6-8449-17b57968557d", 0);
                // The mode is set on the model right after lookup and before any row count or
                // selection, so later calls on this grid run with SingleSelect in place.
                dataGridSingleSelect.SetDataGridMode(DataGridMode.SingleSelect);
                FrameworkUnitTestAssertion.Assert(dataGridSingleSelect.IsLoaded, $"Fail: DataGrid as SingleSelect mode within the data repeater is not loaded on form");

                // The grid gets a 10-second wait against the repeater's 5 seconds; the start of 3
                // rows is the baseline that the removal step later reduces to 2.
                FrameworkUnitTestAssertion.Assert(dataGridSingleSelect.TotalRowCountWithWait(3, TimeSpan.FromSeconds(10)), $"Row count within the data grid does not match. Expected: '3' and Actual: '{dataGridSingleSelect.TotalRowCount()}'.");

                // Add and Remove buttons are looked up on the repeater item, not on the grid, with
                // identifiers that repeat in every region; this Add button is verified but never
                // clicked.
                SilverDynamicDataGridAddButton singleSelectAddButton =
                    dataRepeaterSingleSelect.GetComponentByID<SilverDynamicDataGridAddButton>("664f9aaa-b950-4bdd-8d70-b1176cc1125f", 0);
                FrameworkUnitTestAssertion.Assert(singleSelectAddButton.IsLoaded, $"Fail: DataGrid Add button for DataGrid SingleSelect mode within the data repeater is not loaded on form");

                // This Remove button is clicked in the last region after row index 2 of this grid
                // is selected.
                SilverDynamicDataGridRemoveButton singleSelectRemoveButton =
                    dataRepeaterSingleSelect.GetComponentByID<SilverDynamicDataGridRemoveButton>("8ed1c17d-9d23-4a56-91df-f852f9567dd5", 0);
                FrameworkUnitTestAssertion.Assert(singleSelectRemoveButton.IsLoaded, $"Fail: DataGrid Remove button for DataGrid SingleSelect mode within the data repeater is not loaded on form");
                //-----------------------------------------------------------------------------------------------------------------------
                #endregion


                #region DataRepeater with 'DataGrid' as MultiSelect Mode
                //Check the data repeater and data grid components with multi select mode
                DataRepeater dataRepeaterMultiSelect = page.GetComponentByID<DataRepeater>("922ba2cb-c8e3-4df8-a29e-7e715fc8c8cd");
                // Same sequence as the single-select region, against a second repeater; only the
                // repeater identifier and the mode differ.
                FrameworkUnitTestAssertion.Assert(dataRepeaterMultiSelect.IsLoaded, $"Fail: Data repeater with DataGrid as MultiSelect mode is not loaded on form");

                FrameworkUnitTestAssertion.Assert(dataRepeaterMultiSelect.MatchRowCountWithWait(1, TimeSpan.FromSeconds(5)), $"Row items count does not match. Expected: '1' but getting: '{dataRepeaterMultiSelect.GetAllItems().Count()}'");

                // Same grid identifier as before, but resolved inside this repeater's item 0, so
                // it is a different grid from the single-select one.
                SilverDynamicDataGrid dataGridMultiSelect = dataRepeaterMultiSelect.GetComponentByID<SilverDynamicDataGrid>("83c96a01-268c-40d6-8449-17b57968557d", 0);
                // MultipleSelect is the enum member used here, while the region text and variable
                // names say MultiSelect.
                dataGridMultiSelect.SetDataGridMode(DataGridMode.MultipleSelect);
                FrameworkUnitTestAssertion.Assert(dataGridMultiSelect.IsLoaded, $"Fail: DataGrid as MultiSelect mode within the data repeater is not loaded on form");

                // Baseline of 3 rows; the removal step expects 2 afterward.
                FrameworkUnitTestAssertion.Assert(dataGridMultiSelect.TotalRowCountWithWait(3, TimeSpan.FromSeconds(10)), $"Row count within the data grid does not match. Expected: '3' and Actual: '{dataGridMultiSelect.TotalRowCount()}'.");

                SilverDynamicDataGridAddButton multiSelectAddButton =
                    dataRepeaterMultiSelect.GetComponentByID<SilverDynamicDataGridAddButton>("664f9aaa-b950-4bdd-8d70-b1176cc1125f", 0);
                FrameworkUnitTestAssertion.Assert(multiSelectAddButton.IsLoaded, $"Fail: DataGrid Add button for DataGrid MultiSelect mode within the data repeater is not loaded on form");

                SilverDynamicDataGridRemoveButton multiSelectRemoveButton =
                    dataRepeaterMultiSelect.GetComponentByID<SilverDynamicDataGridRemoveButton>("8ed1c17d-9d23-4a56-91df-f852f9567dd5", 0);
                FrameworkUnitTestAssertion.Assert(multiSelectRemoveButton.IsLoaded, $"Fail: DataGrid Remove button for DataGrid MultiSelect mode within the data repeater is not loaded on form");
                //-----------------------------------------------------------------------------------------------------------------------
                #endregion


                #region DataRepeater with 'DataGrid' as PropertyGridEdit Mode
                //Check the data repeater and data grid components with PropertyGridEdit mode
                DataRepeater dataRepeaterPropertyGridEdit = page.GetComponentByID<DataRepeater>("d25a2ae5-47c8-4355-b4f5-dff38180dfa2");
                // Third repeater; same checks, with the grid switched to PropertyGridEdit.
                FrameworkUnitTestAssertion.Assert(dataRepeaterPropertyGridEdit.IsLoaded, $"Fail: Data repeater with DataGrid as PropertyGridEdit mode is not loaded on form");

                FrameworkUnitTestAssertion.Assert(dataRepeaterPropertyGridEdit.MatchRowCountWithWait(1, TimeSpan.FromSeconds(5)), $"Row items count does not match. Expected: '1' but getting: '{dataRepeaterPropertyGridEdit.GetAllItems().Count()}'");

                SilverDynamicDataGrid dataGridPropertyGridEdit = dataRepeaterPropertyGridEdit.GetComponentByID<SilverDynamicDataGrid>("83c96a01-268c-40d6-8449-17b57968557d", 0);
                // Set before the row count below, so every later call on this grid runs with
                // PropertyGridEdit in place.
                dataGridPropertyGridEdit.SetDataGridMode(DataGridMode.PropertyGridEdit);
                FrameworkUnitTestAssertion.Assert(dataGridPropertyGridEdit.IsLoaded, $"Fail: DataGrid as PropertyGridEdit mode within the data repeater is not loaded on form");

                FrameworkUnitTestAssertion.Assert(dataGridPropertyGridEdit.TotalRowCountWithWait(3, TimeSpan.FromSeconds(10)), $"Row count within the data grid does not match. Expected: '3' and Actual: '{dataGridPropertyGridEdit.TotalRowCount()}'.");

                SilverDynamicDataGridAddButton propertyGridEditAddButton =
                    dataRepeaterPropertyGridEdit.GetComponentByID<SilverDynamicDataGridAddButton>("664f9aaa-b950-4bdd-8d70-b1176cc1125f", 0);
                FrameworkUnitTestAssertion.Assert(propertyGridEditAddButton.IsLoaded, $"Fail: DataGrid Add button for DataGrid PropertyGridEdit mode within the data repeater is not loaded on form");

                SilverDynamicDataGridRemoveButton propertyGridEditRemoveButton =
                    dataRepeaterPropertyGridEdit.GetComponentByID<SilverDynamicDataGridRemoveButton>("8ed1c17d-9d23-4a56-91df-f852f9567dd5", 0);
                FrameworkUnitTestAssertion.Assert(propertyGridEditRemoveButton.IsLoaded, $"Fail: DataGrid Remove button for DataGrid PropertyGridEdit mode within the data repeater is not loaded on form");
                //-----------------------------------------------------------------------------------------------------------------------
                #endregion

                #region DataRepeater with 'DataGrid' as OutputAll Mode
                //Check the data repeater and data grid components with OutputAll mode
                DataRepeater outputOnly = page.GetComponentByID<DataRepeater>("30756a8a-475b-49b2-8c61-eeb28714ba42");
                // The variable is named outputOnly while the mode set below is OutputAll; both
                // refer to this fourth repeater.
                FrameworkUnitTestAssertion.Assert(outputOnly.IsLoaded, $"Fail: Data repeater with DataGrid as OutputAll mode is not loaded on form");

                FrameworkUnitTestAssertion.Assert(outputOnly.MatchRowCountWithWait(1, TimeSpan.FromSeconds(5)), $"Row items count does not match. Expected: '1' but getting: '{outputOnly.GetAllItems().Count()}'");

                SilverDynamicDataGrid dataGridOutputOnly = outputOnly.GetComponentByID<SilverDynamicDataGrid>("83c96a01-268c-40d6-8449-17b57968557d", 0);
                // Add and Remove buttons are still located and checked for loading in this mode,
                // and the Remove button is clicked later like the others.
                dataGridOutputOnly.SetDataGridMode(DataGridMode.OutputAll);
                FrameworkUnitTestAssertion.Assert(dataGridOutputOnly.IsLoaded, $"Fail: DataGrid as OutputAll mode within the data repeater is not loaded on form");

                FrameworkUnitTestAssertion.Assert(dataGridOutputOnly.TotalRowCountWithWait(3, TimeSpan.FromSeconds(10)), $"Row count within the data grid does not match. Expected: '3' and Actual: '{dataGridOutputOnly.TotalRowCount()}'.");

                SilverDynamicDataGridAddButton outputOnlyAddButton =
                    outputOnly.GetComponentByID<SilverDynamicDataGridAddButton>("664f9aaa-b950-4bdd-8d70-b1176cc1125f", 0);
                FrameworkUnitTestAssertion.Assert(outputOnlyAddButton.IsLoaded, $"Fail: DataGrid Add button for DataGrid OutputAll mode within the data repeater is not loaded on form");

                SilverDynamicDataGridRemoveButton outputOnlyRemoveButton =
                    outputOnly.GetComponentByID<SilverDynamicDataGridRemoveButton>("8ed1c17d-9d23-4a56-91df-f852f9567dd5", 0);
                FrameworkUnitTestAssertion.Assert(outputOnlyRemoveButton.IsLoaded, $"Fail: DataGrid Remove button for DataGrid OutputAll mode within the data repeater is not loaded on form");
                //-----------------------------------------------------------------------------------------------------------------------
                #endregion

                #region DataRepeater with 'DataGrid' as InLineEdit Mode
                //Check the data repeater and data grid components with InLineEdit mode
                DataRepeater dataRepeaterInLineEdit = page.GetComponentByID<DataRepeater>("f645e593-91b7-4c51-8a70-ec19848b42f9");
                // Fifth repeater; its grid is the only one whose Add button is clicked later.
                FrameworkUnitTestAssertion.Assert(dataRepeaterInLineEdit.IsLoaded, $"Fail: Data repeater with DataGrid as InLineEdit mode is not loaded on form");

                FrameworkUnitTestAssertion.Assert(dataRepeaterInLineEdit.MatchRowCountWithWait(1, TimeSpan.FromSeconds(5)), $"Row items count does not match. Expected: '1' but getting: '{dataRepeaterInLineEdit.GetAllItems().Count()}'");

                SilverDynamicDataGrid dataGridInLineEdit = dataRepeaterInLineEdit.GetComponentByID<SilverDynamicDataGrid>("83c96a01-268c-40d6-8449-17b57968557d", 0);
                // InlineEdit is the enum spelling; variable names use InLineEdit.
                dataGridInLineEdit.SetDataGridMode(DataGridMode.InlineEdit);
                FrameworkUnitTestAssertion.Assert(dataGridInLineEdit.IsLoaded, $"Fail: DataGrid as InLineEdit mode within the data repeater is not loaded on form");

                // Baseline of 3 rows; after one removal and one add the final region expects 3
                // again.
                FrameworkUnitTestAssertion.Assert(dataGridInLineEdit.TotalRowCountWithWait(3, TimeSpan.FromSeconds(10)), $"Row count within the data grid does not match. Expected: '3' and Actual: '{dataGridInLineEdit.TotalRowCount()}'.");

                SilverDynamicDataGridAddButton inLineEditAddButton =
                    dataRepeaterInLineEdit.GetComponentByID<SilverDynamicDataGridAddButton>("664f9aaa-b950-4bdd-8d70-b1176cc1125f", 0);
                FrameworkUnitTestAssertion.Assert(inLineEditAddButton.IsLoaded, $"Fail: DataGrid Add button for DataGrid InLineEdit mode within the data repeater is not loaded on form");

                SilverDynamicDataGridRemoveButton inLineEditRemoveButton =
                    dataRepeaterInLineEdit.GetComponentByID<SilverDynamicDataGridRemoveButton>("8ed1c17d-9d23-4a56-91df-f852f9567dd5", 0);
                FrameworkUnitTestAssertion.Assert(inLineEditRemoveButton.IsLoaded, $"Fail: DataGrid Remove button for DataGrid InLineEdit mode within the data repeater is not loaded on form");
                //-----------------------------------------------------------------------------------------------------------------------
                #endregion

                #region Test Remove and Add button
                //Select row at index 2 as selected index then click remove button. Re-assert the row counts of data grid.
                dataGridSingleSelect.SelectRow(2);
                // The click follows the SelectRow call above, so it acts with row index 2
                // selected; the count must then go from the 3 asserted earlier to 2 within 10
                // seconds.
                singleSelectRemoveButton.Click();
                // Each grid is checked right after its own removal, so a failure names the grid
                // whose count did not change.
                FrameworkUnitTestAssertion.Assert(dataGridSingleSelect.TotalRowCountWithWait(2, TimeSpan.FromSeconds(10)), $"Row count within the single select data grid does not match after removing one row via data grid remove button. Expected: '2' and Actual: '{dataGridSingleSelect.TotalRowCount()}'.");

                //Select row at index 2 as selected index then click remove button. Re-assert the row counts of data grid.
                dataGridMultiSelect.SelectRow(2);
                // Same select-then-remove step for the multi-select grid; one row is selected, so
                // one removal is expected and 3 becomes 2.
                multiSelectRemoveButton.Click();
                FrameworkUnitTestAssertion.Assert(dataGridMultiSelect.TotalRowCountWithWait(2, TimeSpan.FromSeconds(10)), $"Row count within the multi-select data grid does not match after removing one row via data grid remove button. Expected: '2' and Actual: '{dataGridMultiSelect.TotalRowCount()}'.");

                //Select row at index 2 as selected index then click remove button. Re-assert the row counts of data grid.
                dataGridPropertyGridEdit.SelectRow(2);
                // PropertyGridEdit grid: select index 2, remove, expect 2.
                propertyGridEditRemoveButton.Click();
                FrameworkUnitTestAssertion.Assert(dataGridPropertyGridEdit.TotalRowCountWithWait(2, TimeSpan.FromSeconds(10)), $"Row count within the PropertyGridEdit data grid does not match after removing one row via data grid remove button. Expected: '2' and Actual: '{dataGridPropertyGridEdit.TotalRowCount()}'.");

                //Select row at index 2 as selected index then click remove button. Re-assert the row counts of data grid.
                dataGridOutputOnly.SelectRow(2);
                // The OutputAll grid is also expected to lose a row through its Remove button, so
                // 3 becomes 2.
                outputOnlyRemoveButton.Click();
                FrameworkUnitTestAssertion.Assert(dataGridOutputOnly.TotalRowCountWithWait(2, TimeSpan.FromSeconds(10)), $"Row count within the OutputAll data grid does not match after removing one row via data grid remove button. Expected: '2' and Actual: '{dataGridOutputOnly.TotalRowCount()}'.");

                //Select row at index 2 as selected index then click remove button. Re-assert the row counts of data grid.
                dataGridInLineEdit.SelectRow(2);
                // Last removal; this grid's count must reach 2 before the Add click below.
                inLineEditRemoveButton.Click();
                FrameworkUnitTestAssertion.Assert(dataGridInLineEdit.TotalRowCountWithWait(2, TimeSpan.FromSeconds(10)), $"Row count within the InLineEdit data grid does not match after removing one row via data grid remove button. Expected: '2' and Actual: '{dataGridInLineEdit.TotalRowCount()}'.");

                //Click add button then re-assert the row counts of InLineEdit data grid.
                inLineEditAddButton.Click();
                // Add is applied to a grid already at 2, so the expected count is 3: the 2 left
                // after removal plus 1 added.
                FrameworkUnitTestAssertion.Assert(dataGridInLineEdit.TotalRowCountWithWait(3, TimeSpan.FromSeconds(10)), $"Row count within the InLineEdit data grid does not match after adding one row via data grid add button. Expected: '3' and Actual: '{dataGridInLineEdit.TotalRowCount()}'.");
                //-----------------------------------------------------------------------------------------------------------------------
                #endregion
            });
        }

        /// <summary>
        /// Goes forward and back through a two-form flow: first with parent Gamma, which should
        /// list two children with set names and ages, then with Beta, which should list none and
        /// raise no error dialog. Because the form changes on each submit, the combo, Next button,
        /// label and repeater are looked up again after returning to a form.
        /// </summary>
        [Test]
        public void OneToManyRelationshipBasicTest()
        {
            // Same runner pattern as the grid test; all references live in the delegate.
            WebTestRunner.RunTest(driver =>
            {
                // A different flow from the grid test; the identifiers below belong to its forms.
                RunFlowPage page = new RunFlowPage(driver, "79050318-51e1-11eb-9d06-902b34b3f4ae");
                page.WaitForPortalSpinner();


                //Select Parent 'Gamma' from the combo box
                SilverCombo combo = page.GetComponentByID<SilverCombo>("aa80c6af-5598-4d48-b9a2-785d05c50eff");
                // The combo and the Next button are both found and verified before either is used,
                // so a missing Next button fails before any selection is made.
                FrameworkUnitTestAssertion.Assert(combo.IsLoaded, $"Fail: Combo Box showing parent first name is not loaded on the first form.");

                //On the first page, click 'Next', and go to the second page
                SilverButton nextButton = page.GetComponentByID<SilverButton>("9a1d313f-1e32-4c4f-bd6f-c9b12629cbb9");
                FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded, $"Fail: Silver button as 'Next' is not loaded on the first form.");

                // The item is selected before Next is clicked, so the chosen parent is on the form
                // when it is submitted.
                combo.SelectItem("Gamma");
                nextButton.Click();
                // Waiting for the submit keeps the second-form lookups from running against the
                // first form.
                page.WaitForFormSubmit();

                //On the second page, from data repeater, we should see parent Gamma with 2 Junior children.
                SilverPreviousButton previousButton = page.GetComponentByID<SilverPreviousButton>("1393b6ee-93b9-42ef-93e8-99f3a7b5f214");
                // The Previous button reference is kept for the return trip after the child
                // checks.
                FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded, $"Fail: SilverPreviousButton as 'Previous' is not loaded on the second form.");

                SilverLabel parentNameLabel = page.GetComponentByID<SilverLabel>("2bc49da4-6c36-4412-a437-443c0b0618f5");
                FrameworkUnitTestAssertion.Assert(parentNameLabel.IsLoaded, $"Fail: SilverLabel displaying selected parent name is not loaded on the second form.");
                // The label is polled until it reads Gamma, confirming the second form carries the
                // combo selection before the children are checked; later calls pass the expected
                // text positionally instead of by the expectedValue name.
                parentNameLabel.AssertUntilTextMatch(expectedValue: "Gamma", "Fail: Label does not show the correct selected parent name");

                DataRepeater repeater = page.GetComponentByID<DataRepeater>("2775d3b4-835f-4319-978a-01d2b42c8734");
                FrameworkUnitTestAssertion.Assert(repeater.IsLoaded, $"Fail: Data repeater with showing child details is not loaded on the second form");

                // Gamma is expected to have exactly 2 children, waiting up to 10 seconds; the item
                // indexes 0 and 1 below rely on this count.
                FrameworkUnitTestAssertion.Assert(repeater.MatchRowCountWithWait(2, TimeSpan.FromSeconds(10)), $"Row items count does not match. Expected: '2' but getting: '{repeater.GetAllItems().Count()}'");

                // Item index 0 is the first child row; the same label identifier is reused with
                // index 1 for the second row.
                SilverLabel childNameLabel1 = repeater.GetComponentByID<SilverLabel>("02934a67-e970-4c0c-868a-2e3b0b24a45d", 0);
                FrameworkUnitTestAssertion.Assert(childNameLabel1.IsLoaded, $"Fail: First data row label which display Child Name is not loaded on the data repeater");
                // Text is polled until it matches, so a row that fills in late does not fail at
                // once.
                childNameLabel1.AssertUntilTextMatch("Gamma Junior 1", "Fail: Child Name displayed on the first data row does not match");


                // The number box is read without a polling call, but only after the name label on
                // the same row has matched.
                SilverNumberBox childAgeNumber1 = repeater.GetComponentByID<SilverNumberBox>("34a38e6b-1200-443a-969b-b05d5651c13c", 0);
                FrameworkUnitTestAssertion.Assert(childAgeNumber1.IsLoaded, $"Fail: First data row number box which display Child Age is not loaded on the data repeater");
                // IsIntValueMatched compares with 10; the message shows ValueAsDecimal, so a
                // differing or non-integer value is visible when it fails.
                FrameworkUnitTestAssertion.Assert(childAgeNumber1.IsIntValueMatched(10), $"Fail: Child Age displayed on the first data row does not match. Expected:'10' and Actual:'{childAgeNumber1.ValueAsDecimal}'");

                SilverLabel childNameLabel2 = repeater.GetComponentByID<SilverLabel>("02934a67-e970-4c0c-868a-2e3b0b24a45d", 1);
                FrameworkUnitTestAssertion.Assert(childNameLabel2.IsLoaded, $"Fail: Second data row label which display Child Name is not loaded on the data repeater");
                childNameLabel2.AssertUntilTextMatch("Gamma Junior 2", "Fail: Child Name displayed on the second data row does not match");

                // Same identifier as the first age box, resolved in item 1.
                SilverNumberBox childAgeNumber2 = repeater.GetComponentByID<SilverNumberBox>("34a38e6b-1200-443a-969b-b05d5651c13c", 1);
                FrameworkUnitTestAssertion.Assert(childAgeNumber2.IsLoaded, $"Fail: Second data row number box which display Child Age is not loaded on the data repeater");
                // The second child expects age 2.
                FrameworkUnitTestAssertion.Assert(childAgeNumber2.IsIntValueMatched(2), $"Fail: Child Age displayed on the second data row does not match. Expected:'2' and Actual:'{childAgeNumber2.ValueAsDecimal}'");

                //On the second page, click 'Previous', and go to the first page.
                previousButton.Click();
                // Waiting after Previous keeps the combo lookup below from finding the second
                // form's elements.
                page.WaitForFormSubmit();

                //On the first page, select parent second time. We should see no error about 'Null Data Reference' sub process and empty data repeater display
                combo = page.GetComponentByID<SilverCombo>("aa80c6af-5598-4d48-b9a2-785d05c50eff");
                // Looked up again rather than reusing the earlier reference, since the first form
                // was left and shown anew.
                FrameworkUnitTestAssertion.Assert(combo.IsLoaded, $"Fail: Combo Box showing parent first name is not loaded on the first form.");

                nextButton = page.GetComponentByID<SilverButton>("9a1d313f-1e32-4c4f-bd6f-c9b12629cbb9");
                FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded, $"Fail: Silver button as 'Next' is not loaded on the first form.");

                // Beta is the case under test for a null child set: the next form should load with
                // no children rather than an error.
                combo.SelectItem("Beta");
                nextButton.Click();
                // The error-dialog check follows this wait, so it looks at what this submit
                // produced.
                page.WaitForFormSubmit();

                // GetErrorDialog is given 5 seconds; the assertion below passes only when it
                // returns null.
                ErrorDialog errorDialog = page.GetErrorDialog(TimeSpan.FromSeconds(5));
                FrameworkUnitTestAssertion.AssertIsNull(errorDialog, $"Error dialog displayed when data repeater gets value as null");

                // Looked up again after the second submit, for the same reason as the combo above.
                parentNameLabel = page.GetComponentByID<SilverLabel>("2bc49da4-6c36-4412-a437-443c0b0618f5");
                FrameworkUnitTestAssertion.Assert(parentNameLabel.IsLoaded, $"Fail: SilverLabel displaying selected parent name is not loaded on the second form.");
                // Checking that the label reads Beta shows the form has moved on, so the empty
                // repeater below is the Beta result and not the earlier Gamma rows.
                parentNameLabel.AssertUntilTextMatch("Beta", "Fail: Label does not show the correct selected parent name");

                repeater = page.GetComponentByID<DataRepeater>("2775d3b4-835f-4319-978a-01d2b42c8734");
                FrameworkUnitTestAssertion.Assert(repeater.IsLoaded, $"Fail: Data repeater with showing child details is not loaded on the second form");
                // Zero is a valid target here: Beta should give an empty repeater, and the message
                // shows any count that remains after the 10-second wait.
                FrameworkUnitTestAssertion.Assert(repeater.MatchRowCountWithWait(0, TimeSpan.FromSeconds(10)), $"Row items count does not match. Expected: '0' but getting: '{repeater.GetAllItems().Count()}'");

            });
        }
    }
}
