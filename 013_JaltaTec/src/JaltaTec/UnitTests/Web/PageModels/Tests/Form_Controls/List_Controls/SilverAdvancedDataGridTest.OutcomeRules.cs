using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;



namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    /// <summary>
    /// Groups both tests under the form list controls category.
    /// </summary>
    [TestFixture]
    public partial class SilverAdvancedDataGridTest : BaseUnitTest
    {


        /// <summary>
        /// Runs one scenario per grid mode on the same form: load four rows, move the selection to
        /// the fourth row with no outcome, then pick the matching row and expect the outcome page.
        /// </summary>
        [Test]
        public void OutcomeRuleTest()
        {
         
                // The whole scenario runs in one browser session, so each region starts wherever
                // the previous region left the flow.
                WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
                {

                    RunFlowPage runFlowPage = new RunFlowPage(driver, "6433cd3b-b748-11e8-9c40-902b34b3f4ae", UserId, Password);
                    // Waits for the portal spinner so the form is ready before any component is
                    // looked up.
                    runFlowPage.WaitForPortalSpinner();
                    //Button | Submit Button
                    string buttonId = "21245d66-9ff4-44dc-bf29-0b35bfbd1bff";
                    //Last Page Outcome
                    string outcomePageId = "c6fd5ecf-9904-41da-ae6f-5cc0e2d80ccd";
                    //Expected Values
                    var expectedValues = new[] { "Ducati", "Honda", "Yamaha", "Kawasaki" };
                    #region "Test Show WHEN SpecificRow Matches Option With SingleSelect DataGrid Mode"
                    //Submit Action
                    SilverButton button = runFlowPage.GetComponentByID<SilverButton>(buttonId);
                    // Waits for any form load in progress to finish before the grid is looked up.
                    runFlowPage.WaitForFormSubmit();
                    //Adding SingleSelect Advance Data grid type
                    SilverAdvancedDataGrid advanceDataGridSelect = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("bf8634c6-b76e-4311-a861-5b6cbebcd0e5").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                    advanceDataGridSelect.Culture = this.Culture;

                    // The view must be loaded before rows are read. Every grid in this flow is
                    // expected to hold the same four bike names.
                    FrameworkUnitTestAssertion.Assert(advanceDataGridSelect.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Single Select mode with applied outcome rule on it does not loaded with grid view");
                    //1)Asserting pre-existing data values in the grid
                    advanceDataGridSelect.AdvancedGridView.AssertColumnValues("Bike Name", 0, expectedValues);
                    //2)Asserting data row count
                    FrameworkUnitTestAssertion.Assert(advanceDataGridSelect.AdvancedGridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match on Single Select grid which has outcome rule applied on it, Expected: '{4}' and Getting: '{advanceDataGridSelect.AdvancedGridView.GetDataRowsCount()}'");
                    //3)Asserting autoSelectFirstRow property
                    FrameworkUnitTestAssertion.Assert(advanceDataGridSelect.AdvancedGridView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(4)), "Fail : 'Auto Select FirstRow' property as True is not working, First row is not displayed as selected on form load");

                    //4)Asserting selecting fourth row in SingleSelect mode
                    advanceDataGridSelect.AdvancedGridView.SelectRowByText("Kawasaki");
                    // Row ids are zero-based strings in display order. Kawasaki is the fourth name
                    // in expectedValues, so its id is "3", and single selection must drop the
                    // auto-selected row "0".
                    FrameworkUnitTestAssertion.Assert(advanceDataGridSelect.AdvancedGridView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(4)) == false, "Fail : First row is still selected even after selecting fourth row");
                    FrameworkUnitTestAssertion.Assert(advanceDataGridSelect.AdvancedGridView.HasRowSelectedWithWait("3", TimeSpan.FromSeconds(4)), "Fail : Data grid fourth row is not selected when clicked on it");

                    //5)Asserting on seclecting a wrong row in selection mode, Submit outcome rule should not execute 
                    runFlowPage.WaitForFormSubmit(); //to let the wait on button to get clear of the last loading if above code takes too much time to finish execution
                    // The button is looked up again after the wait. If it is still loaded, the
                    // form stayed on this page, so selecting the fourth row did not fire the
                    // outcome rule.
                    button = runFlowPage.GetComponentByID<SilverButton>(buttonId);
                    FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Outcome rule gets executed when selecting wrong row on SingleSelect grid even when rule evaluates false");

                    //6) Asserting on seclecting a wrong row in selection mode, Submit outcome rule should execute on third
                    //row selection only
                    advanceDataGridSelect.AdvancedGridView.SelectRowByText("Yamaha");
                    // Yamaha is the third row. Selecting it is expected to satisfy the rule and
                    // move the flow to the outcome page, where the next lines look for the
                    // previous button.
                    runFlowPage.WaitForFormSubmit();
                    SilverPreviousButton previousPageButton = runFlowPage.GetComponentByID<SilverPreviousButton>(outcomePageId);
                    // The flow must return to the form before the next region runs, because the
                    // next grid lookup expects the form page with all four grids.
                    previousPageButton.Click();
                    // Waits for the form to load again after going back, so the next grid lookup
                    // does not run against the outcome page.
                    runFlowPage.WaitForFormSubmit(); //to let the wait on button to get clear of the last loading if above code takes too much time to finish execution
                    #endregion
                    #region "Test Show WHEN SpecificRow Matches Option With OUtputAll DataGrid Mode"
                    //Adding OutputAll Advance Data grid type
                    SilverAdvancedDataGrid advanceDataGridOutput = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("574c6098-d1c0-4c7e-9d9f-ec304e71067a").SetDataGridMode(AdvancedDataGridMode.OutputAll);
                    advanceDataGridOutput.Culture = this.Culture;

                    FrameworkUnitTestAssertion.Assert(advanceDataGridOutput.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll mode with applied outcome rule on it does not loaded with grid view");
                    //1)Asserting data row count
                    FrameworkUnitTestAssertion.Assert(advanceDataGridOutput.AdvancedGridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match on OutputAll grid which has outcome rule applied on it, Expected: '{4}' and Getting: '{advanceDataGridOutput.AdvancedGridView.GetDataRowsCount()}'");
                    //2)Asserting pre-existing data values in the grid
                    advanceDataGridOutput.AdvancedGridView.AssertColumnValues("Bike Name", 0, expectedValues);
                    // OutputAll is also expected to select row "0" on load.
                    FrameworkUnitTestAssertion.Assert(advanceDataGridOutput.AdvancedGridView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(4)), "Fail : First row is not by default selected");
                    //3)Asserting selecting fourth row in OutputAll mode

                    advanceDataGridOutput.AdvancedGridView.SelectRowByText("Kawasaki");
                    FrameworkUnitTestAssertion.Assert(advanceDataGridOutput.AdvancedGridView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(4)) == false, "Fail : First row is still selected even after selecting fourth row");
                    FrameworkUnitTestAssertion.Assert(advanceDataGridOutput.AdvancedGridView.HasRowSelectedWithWait("3", TimeSpan.FromSeconds(4)), "Fail : Data grid fourth row is not selected when clicked on it");


                    //4)Asserting on seclecting a wrong row in selection mode, Submit outcome rule should not execute 
                    runFlowPage.WaitForFormSubmit(); //to let the wait on button to get clear of the last loading if above code takes too much time to finish execution
                    button = runFlowPage.GetComponentByID<SilverButton>(buttonId);
                    // This is the same check as in Single Select: a still-loaded button means
                    // selecting the fourth row did not fire the rule.
                    FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Outcome rule gets executed when selecting wrong row on OutputAll grid even when rule evaluates false");
                    //5) Asserting on seclecting a wrong row in selection mode, Submit outcome rule should execute on third
                    //row selection only
                    advanceDataGridOutput.AdvancedGridView.SelectRowByText("Yamaha");
                    runFlowPage.WaitForFormSubmit();
                    previousPageButton = runFlowPage.GetComponentByID<SilverPreviousButton>(outcomePageId);
                    previousPageButton.Click();
                    // The flow is back on the form before the InlineEdit grid is looked up.
                    runFlowPage.WaitForFormSubmit(); //to let the wait on button to get clear of the last loading if above code takes too much time to finish execution
                    #endregion
                    #region "Test Show WHEN SpecificRow Matches Option With InlineEdit DataGrid Mode"
                    //Adding InlineEdit Advance Data grid type
                    SilverAdvancedDataGrid advanceDataGridInlineEdit = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("4ddd0c65-b7f1-4fc5-8025-b017f8e5c3fa").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
                    advanceDataGridInlineEdit.Culture = this.Culture;
                    FrameworkUnitTestAssertion.Assert(advanceDataGridInlineEdit.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InLineEdit mode with applied outcome rule on it does not loaded with grid view");
                    //1)Asserting data row count
                    FrameworkUnitTestAssertion.Assert(advanceDataGridInlineEdit.AdvancedGridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match on InLineEdit grid which has outcome rule applied on it, Expected: '{4}' and Getting: '{advanceDataGridInlineEdit.AdvancedGridView.GetDataRowsCount()}'");
                    //2)Asserting pre-existing data values in the grid
                    advanceDataGridInlineEdit.AdvancedGridView.AssertColumnValues("Bike Name", 0, expectedValues);
                    // InlineEdit is also expected to select row "0" on load.
                    FrameworkUnitTestAssertion.Assert(advanceDataGridInlineEdit.AdvancedGridView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(4)), "Fail : First row is not selected as inline edit mode has first row as bydefault selected");

                    //3)Asserting inline edit mode fourth row selection
                    advanceDataGridInlineEdit.AdvancedGridView.SelectRowByText("Kawasaki");
                    FrameworkUnitTestAssertion.Assert(advanceDataGridInlineEdit.AdvancedGridView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(4)) == false, "Fail : First row is still selected even after selecting fourth row");
                    FrameworkUnitTestAssertion.Assert(advanceDataGridInlineEdit.AdvancedGridView.HasRowSelectedWithWait("3", TimeSpan.FromSeconds(4)), "Fail : Data grid fourth row is not selected when clicked on it");



                    #region "Deletion inside InlineEdit mode "


                    ContextMenu contextMenu = new ContextMenu(driver);
                    // The action menu is expected once a row is selected, so it is looked for only
                    // after Kawasaki is selected.
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Action menu with Delete action is not visible after selecting row");
                    //Asserting the context menu of the inline edit grid
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Delete", 5), "Action menu displayed on Inline Edit grid not contain Delete action ");

                    // Kawasaki, the fourth row, is the selected one, so Delete leaves Ducati,
                    // Honda and Yamaha and the count drops from 4 to 3. Yamaha stays the third row
                    // for the steps below.
                    contextMenu.ClickOnAction("Delete");
                    //Asserting data row count after deleting the last row (when last row is selected)
                    FrameworkUnitTestAssertion.Assert(advanceDataGridInlineEdit.AdvancedGridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match on InLineEdit grid after deleting the row, Expected: '{3}' and Getting: '{advanceDataGridInlineEdit.AdvancedGridView.GetDataRowsCount()}'");





                    //5)Asserting on seclecting a wrong row in selection mode, Submit outcome rule should not execute 
                    runFlowPage.WaitForFormSubmit(); //to let the wait on button to get clear of the last loading if above code takes too much time to finish execution
                    // With Kawasaki deleted, the remaining rows must still not fire the rule, so
                    // the submit button has to be on the page.
                    button = runFlowPage.GetComponentByID<SilverButton>(buttonId);
                    FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Outcome rule gets executed when selecting wrong row on OutputAll grid even when rule evaluates false");
                    //6) Asserting on seclecting a wrong row in selection mode, Submit outcome rule should execute on third
                    //row selection only
                    advanceDataGridInlineEdit.AdvancedGridView.SelectRowByText("Yamaha");
                    // A new ContextMenu is built for the Yamaha selection, and its visibility is
                    // awaited again before Delete is clicked.
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Action menu with Delete action is not visible after selecting row");
                    //Asserting the context menu of the inline edit grid
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Delete", 5), "Action menu displayed on Inline Edit grid not contain Delete action ");
                    // In this mode Yamaha is selected and then deleted before the outcome page is
                    // expected, which leaves two rows in the grid.
                    contextMenu.ClickOnAction("Delete");
                    runFlowPage.WaitForFormSubmit();
                    previousPageButton = runFlowPage.GetComponentByID<SilverPreviousButton>(outcomePageId);
                    previousPageButton.Click();
                    // The flow is back on the form before the MultiSelect grid is looked up.
                    runFlowPage.WaitForFormSubmit(); //to let the wait on button to get clear of the last loading if above code takes too much time to finish execution
                    #endregion
                    #endregion 
                    #region "Test Hide WHEN SpecificRow Matches Option With MultiSelect DataGrid Mode"
                    //Adding MultipleSelect Advance Data grid type
                    SilverAdvancedDataGrid advanceDataGridMultipleSelect = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("252fcf75-e34f-407f-8c50-ba23f9333d15").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                    advanceDataGridMultipleSelect.Culture = this.Culture;
                    FrameworkUnitTestAssertion.Assert(advanceDataGridMultipleSelect.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as MultipleSelect mode with applied outcome rule on it does not loaded with grid view");
                    //1)Asserting data row count
                    FrameworkUnitTestAssertion.Assert(advanceDataGridMultipleSelect.AdvancedGridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match on MultiSelect grid which has outcome rule applied on it, Expected: '{4}' and Getting: '{advanceDataGridMultipleSelect.AdvancedGridView.GetDataRowsCount()}'");
                    //2)Asserting pre-existing data values in the grid
                    advanceDataGridMultipleSelect.AdvancedGridView.AssertColumnValues("Bike Name", 0, expectedValues);
                    //3)Asserting multiselect mode third row row selection
                    advanceDataGridMultipleSelect.AdvancedGridView.ClickOnMultiSelectIconFromRow(2);
                    // Multi-select works through each row's check icon by index, and 2 is Yamaha,
                    // the third row. The second argument is the expected checked state.
                    FrameworkUnitTestAssertion.Assert(advanceDataGridMultipleSelect.AdvancedGridView.HasRowSelectIconChecked(2, true, 2), "Fail : Data grid third row is not selected when clicked on it");

                    //5)Asserting on seclecting a wrong row in selection mode, Submit outcome rule should not execute 
                    runFlowPage.WaitForFormSubmit(); //to let the wait on button to get clear of the last loading if above code takes too much time to finish execution
                    button = runFlowPage.GetComponentByID<SilverButton>(buttonId);
                    // In this grid, checking Yamaha alone must not fire the rule, unlike the three
                    // modes above where selecting Yamaha does.
                    FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Outcome rule gets executed when selecting wrong row on OutputAll grid even when rule evaluates false");

                    //"use case" : #1 second selection is removed (status :false)
                    advanceDataGridMultipleSelect.AdvancedGridView.ClickOnMultiSelectIconFromRow(2);
                    // Clicking the same icon again unchecks row 2, so it is cleared before row 0
                    // is checked.
                    FrameworkUnitTestAssertion.Assert(advanceDataGridMultipleSelect.AdvancedGridView.HasRowSelectIconChecked(2, false, 2), "Fail : Data grid third row is not get unselected when clicked on it");


                    //"use case" : #2 first row selection (status: true)
                    advanceDataGridMultipleSelect.AdvancedGridView.ClickOnMultiSelectIconFromRow(0);
                    // Checking Ducati, row 0, is the choice expected to fire the rule in this
                    // mode.
                    runFlowPage.WaitForFormSubmit();
                    //This is the unit of test which is experimental, after the triggering the selection the rule should get executed, once the the rule gets satified it navigates to the next page, so asserting that we reach 
                    // to the next page
                    previousPageButton = runFlowPage.GetComponentByID<SilverPreviousButton>(outcomePageId);
                    // This last region only asserts that the outcome page appears and does not go
                    // back, since no steps follow.
                    FrameworkUnitTestAssertion.Assert(previousPageButton.IsVisibleWithWait(TimeSpan.FromSeconds(4)), "Outcome rule does not execute when after selecting correct row on multiSelect mode.");

                    #endregion

                });
          
        }

        [Test]
        public void CustomValidationStyleTestOnAllMode()
        {

                WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
                {

                    // This flow shows all four grids on one page, each loading with a broken
                    // validation rule. Each grid's rule is met in turn and its message is checked
                    // to clear separately.
                    RunFlowPage runFlowPage = new RunFlowPage(driver, "94260892-b7ec-11e8-9c42-902b34b3f4ae", UserId, Password);


                    SilverButton button = runFlowPage.GetComponentByID<SilverButton>("e9a8f72c-9ff7-4e01-ac5b-277f9c3c4a08");
                    SilverAdvancedDataGrid advanceDataGridSelect = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("2eab50f3-5f84-4151-8188-1133280443ff").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                    SilverAdvancedDataGrid advanceDataGridOutput = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b710b510-72f3-450e-92e8-3f609728de63").SetDataGridMode(AdvancedDataGridMode.OutputAll);
                    SilverAdvancedDataGrid advanceDataGridMultipleSelect = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("efc12deb-4d05-4043-8619-401298ba00d4").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                    SilverAdvancedDataGrid advanceDataGridInlineEdit = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("a0df1323-6549-4872-87f3-9905110ae229").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
                    advanceDataGridSelect.Culture = this.Culture;
                    advanceDataGridOutput.Culture = this.Culture;
                    advanceDataGridMultipleSelect.Culture = this.Culture;
                    advanceDataGridInlineEdit.Culture = this.Culture;
                    FrameworkUnitTestAssertion.Assert(advanceDataGridSelect.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Single Select with custom form validation style does not loaded with grid view");
                    FrameworkUnitTestAssertion.Assert(advanceDataGridOutput.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll with custom form validation style does not loaded with grid view");
                    FrameworkUnitTestAssertion.Assert(advanceDataGridMultipleSelect.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Multiple Select with custom form validation style does not loaded with grid view");
                    FrameworkUnitTestAssertion.Assert(advanceDataGridInlineEdit.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InlineEdit with custom form validation style does not loaded with grid view");
                    //-------------------------------------------------------------------------------------------------------------------------
                    //1)User can see a fatal error messsage applied "At DataGrid Level" temporary once the page is loaded on SingleSelect data grid
                    FrameworkUnitTestAssertion.Assert(advanceDataGridSelect.HasValidationWithMessage("Validation Rule Broken"), "Single Select: On form load, Fatal validation applied on data grid is not displayed");
                    //2)User can see pre validation is gone after he/she selected a second row onto the selection
                    advanceDataGridSelect.AdvancedGridView.SelectRowById("2");
                    // Selecting the row with id "2", the third row, meets the Single Select rule.
                    // The wait then has to see every validation gone from this grid.
                    FrameworkUnitTestAssertion.Assert(advanceDataGridSelect.WaitUntilAllValidationsGone(), "Single Select: Even after statisfying the rule, fatal validation still present on data grid when custom validation style is given at form level");

                    //-------------------------------------------------------------------------------------------------------------------------
                    //1)User can see a fatal error messsage applied "At DataGrid Level" temporary once the page is loaded on OutputAll data grid
                    FrameworkUnitTestAssertion.Assert(advanceDataGridOutput.HasValidationWithMessage("Validation Rule Broken"), "Output All: On form load, Fatal validation applied on data grid is not displayed");
                    //2)User can see pre validation is gone after he/she selected a second row onto the selection
                    advanceDataGridOutput.AdvancedGridView.SelectRowById("2");
                    FrameworkUnitTestAssertion.Assert(advanceDataGridOutput.WaitUntilAllValidationsGone(), "Output All: Even after statisfying the rule, fatal validation still present on data grid when custom validation style is given at form level");
                    //-------------------------------------------------------------------------------------------------------------------------
                    //1)User can see a fatal error messsage applied "At DataGrid Level" temporary once the page is loaded on MultiSelect data grid
                    FrameworkUnitTestAssertion.Assert(advanceDataGridMultipleSelect.HasValidationWithMessage("Validation Rule Broken"), "Multiple Select: On form load, Warning validation applied on data grid is not displayed");
                    // MultiSelect and InlineEdit must also show their validation as a warning,
                    // while the first two grids are checked only by message text.
                    FrameworkUnitTestAssertion.Assert(advanceDataGridMultipleSelect.HasWarningValidations(), "Multiple Select: On form load, Warning validation applied on data grid is not displayed");

                    //2)User can see pre validation is gone after he/she selected a second row onto the selection
                    advanceDataGridMultipleSelect.AdvancedGridView.ClickOnMultiSelectIconFromRow(0);
                    // Checking row 0 is what meets the rule in MultiSelect.
                    FrameworkUnitTestAssertion.Assert(advanceDataGridMultipleSelect.WaitUntilAllValidationsGone(), "Multiple Select: Even after statisfying the rule, warning validation still present on data grid when custom validation style is given at form level");




                    //-------------------------------------------------------------------------------------------------------------------------
                    //1)User can see a fatal error messsage applied "At DataGrid Level" temporary once the page is loaded on InlineEdit  data grid
                    FrameworkUnitTestAssertion.Assert(advanceDataGridInlineEdit.HasValidationWithMessage("Validation Rule Broken"), "InlineEdit: On form load, Warning validation applied on data grid is not displayed");
                    FrameworkUnitTestAssertion.Assert(advanceDataGridInlineEdit.HasWarningValidations(), "InlineEdit: On form load, Warning validation applied on data grid is not displayed");
                    //2)User can see pre validation is gone after he/she selected a second row onto the selection
                    advanceDataGridInlineEdit.AdvancedGridView.SelectRowByText("Yamaha");
                    // Yamaha has id "2" here, since it is the third row.
                    FrameworkUnitTestAssertion.Assert(advanceDataGridInlineEdit.AdvancedGridView.HasRowSelectedWithWait("2", TimeSpan.FromSeconds(4)), "Fail : Data grid third row is not selected when clicked on it");


                    ContextMenu contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Action menu with Delete action is not visible after selecting row");
                    //Asserting the context menu of the inline edit grid
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Delete", 5), "Action menu displayed on Inline Edit grid not contain Delete action ");

                    contextMenu.ClickOnAction("Delete");
            //Asserting data row count after deleting the last row (when last row is selected)
            FrameworkUnitTestAssertion.Assert(advanceDataGridInlineEdit.AdvancedGridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match on InLineEdit grid after deleting the row, Expected: '{3}' and Getting: '{advanceDataGridInlineEdit.AdvancedGridView.GetDataRowsCount()}'");
            // For InlineEdit, selecting the row is not checked to clear the validation. It is
            // expected gone only after the delete leaves 3 rows.
            FrameworkUnitTestAssertion.Assert(advanceDataGridInlineEdit.WaitUntilAllValidationsGone(), "InlineEdit: Even after statisfying the rule, warning validation still present on data grid when custom validation style is given at form level");

        });

        }


    }
}
