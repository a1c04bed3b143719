/*
 * Browser tests that open a flow by ID, wait for the portal spinner, and then drive data repeater
 * controls through selection changes, outcome rules and visibility rules. Each test pair runs the
 * same private helper against two flow IDs, so one sequence of steps checks both flows. The
 * helpers find every control by its component ID on a RunFlowPage, and inside a repeater by that
 * ID plus a zero-based row index. Each assertion checks the state left by the click, focus or
 * submit before it, so the steps cannot be reordered or skipped without changing what the next
 * assertion sees.
 */
using System;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium.Remote;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.UserControls
{
    public partial class DataRepeaterWebTest : BaseUnitTest
    {
        /// <summary>
        /// Runs the shared selection sequence on the first flow ID. The spinner wait comes first
        /// because the helper looks up its controls at once and would find nothing while the portal
        /// is still loading.
        /// </summary>
        [Test]
        public void DataRepeaterSelectionDataflowTestWithLegacyFormRules() 
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "f224f413-46b5-11ea-b800-00505681e1e1");
                runFlowPage.WaitForPortalSpinner();
                DataRepeaterSelectionUsingDataflowTest(runFlowPage);
            });
        }

        /// <summary>
        /// Runs the same shared selection sequence on a second flow ID, then submits the first form
        /// and checks the row colours on the form that follows.
        /// </summary>
        [Test]
        public void DataRepeaterSelectionDataflowTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "5de8f16c-babf-11ea-9cda-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();
                DataRepeaterSelectionUsingDataflowTest(runFlowPage);

                // After the helper returns, the page is still on the first form, and this button
                // is what moves it on.
                var button = runFlowPage.GetComponentByID<SilverButton>("ca0d668d-148c-42ff-b90e-dfbcf7d5bce2");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, $"Fail: Unable to find silver button on the first form");
                button.Click();
                // Waiting for the submit before the lookup makes the repeater search run against
                // the new form and not the one being replaced.
                runFlowPage.WaitForFormSubmit();

                var dataRepeater = runFlowPage.GetComponentByID<DataRepeater>("405a4ad9-0dd7-4cf6-8a78-fe5dd1ca4688");
                FrameworkUnitTestAssertion.Assert(dataRepeater.IsLoaded, $"Fail: Data repeater does not loaded on the second form");

                // On this form the selected row is expected in red and the other rows in yellow,
                // so IsRowSelected is used with both colours. Index 2 is the third row and must
                // carry red; indices 0, 1, 3 and 4 must carry yellow.
                FrameworkUnitTestAssertion.Assert(dataRepeater.IsRowSelected("rgba(255, 0, 0, 1)", 2), 
                    "Fail: Data Repeater third row is expected to be selected on form load not it is not");
                FrameworkUnitTestAssertion.Assert(dataRepeater.IsRowSelected("rgba(255, 255, 0, 1)", 0), 
                    "Fail: Data Repeater first row i.e. non-selected row color does not match");
                FrameworkUnitTestAssertion.Assert(dataRepeater.IsRowSelected("rgba(255, 255, 0, 1)", 1), 
                    "Fail: Data Repeater second row i.e. non-selected row color does not match");
                FrameworkUnitTestAssertion.Assert(dataRepeater.IsRowSelected("rgba(255, 255, 0, 1)", 3), 
                    "Fail: Data Repeater fourth row i.e. non-selected row color does not match");
                FrameworkUnitTestAssertion.Assert(dataRepeater.IsRowSelected("rgba(255, 255, 0, 1)", 4), 
                    "Fail: Data Repeater fifth row i.e. non-selected row color does not match");

            });
        }

        /// <summary>
        /// Moves one repeater's selection by user focus, by data flow buttons, by row additions and
        /// by a null line number, and asserts after each step which row index carries the selection
        /// colour. A step that fails stops the sequence there.
        /// </summary>
        private void DataRepeaterSelectionUsingDataflowTest(RunFlowPage runFlowPage)
        {
                DataRepeater dataRepeater = runFlowPage.GetComponentByID<DataRepeater>("46730ced-9306-4dae-aace-eb5e22e476ec");
                SilverEventButton defaultSelectButton = runFlowPage.GetComponentByID<SilverEventButton>("25e9b959-b55a-4555-954f-e58044301fea");
                SilverEventButton fireEventButton = runFlowPage.GetComponentByID<SilverEventButton>("317e54c1-2ab3-4ae9-b066-2f23bc113509");
                SilverEventButton addNewRowAndSelectedLineNumberButton = runFlowPage.GetComponentByID<SilverEventButton>("5e3f0bb5-2f03-4a95-8b2f-de5a3b10a9b6");
                SilverEventButton sendSelectedLineNumberAsNullButton = runFlowPage.GetComponentByID<SilverEventButton>("04ab9792-3483-4bfe-9d0c-f601f313eaa6");

            FrameworkUnitTestAssertion.Assert(dataRepeater.IsLoaded, $"Fail: Data repeater does not loaded on form");

            // The same control ID with row indices 0 to 4 picks the textbox in each row, so the
            // repeater is expected to hold at least five rows when the form loads.
            var textBox1 = dataRepeater.GetComponentByID<SilverTextBox>("2ebead24-1f6b-4f3a-bed8-293e9f21e7b4", 0);
            var textBox2 = dataRepeater.GetComponentByID<SilverTextBox>("2ebead24-1f6b-4f3a-bed8-293e9f21e7b4", 1);
            var textBox3 = dataRepeater.GetComponentByID<SilverTextBox>("2ebead24-1f6b-4f3a-bed8-293e9f21e7b4", 2);
            var textBox4 = dataRepeater.GetComponentByID<SilverTextBox>("2ebead24-1f6b-4f3a-bed8-293e9f21e7b4", 3);
            var textBox5 = dataRepeater.GetComponentByID<SilverTextBox>("2ebead24-1f6b-4f3a-bed8-293e9f21e7b4", 4);

            // rgba(219, 241, 255, 1) is the colour every later check treats as selected. On load,
            // index 2 (the third row) should carry it.
            FrameworkUnitTestAssertion.Assert(dataRepeater.IsRowSelected("rgba(219, 241, 255, 1)", 2), 
                "Fail: Data Repeater third row should be selected on form load");
            // Focusing a textbox inside a row moves the selection to that row, here index 4.
            textBox5.SetFocus();
            FrameworkUnitTestAssertion.Assert(dataRepeater.IsRowSelected("rgba(219, 241, 255, 1)", 4), 
                "Fail: Data Repeater fifth row should be selected after focus on textbox in fifth row");

            // The button sets the selection through a data flow to index 0. Clicking it again
            // after focus has moved to index 1 shows that the data flow also overrides a selection
            // the user made.
            defaultSelectButton.Click();
            FrameworkUnitTestAssertion.Assert(dataRepeater.IsRowSelected("rgba(219, 241, 255, 1)", 0), 
                "Fail: Data Repeater first row should be selected via data flow after click on 'SelectFirstRow' event button");
            textBox2.SetFocus();
            FrameworkUnitTestAssertion.Assert(dataRepeater.IsRowSelected("rgba(219, 241, 255, 1)", 1), 
                "Fail: Data Repeater second row should be selected after focus on textbox in second row");
            defaultSelectButton.Click();
            FrameworkUnitTestAssertion.Assert(dataRepeater.IsRowSelected("rgba(219, 241, 255, 1)", 0), 
                "Fail: Data Repeater first row should be selected via data flow after click on 'SelectFirstRow' event button");
            // The raise event button repaints the repeater. The textbox references are fetched
            // again only after the spinner is gone, because the ones fetched earlier belong to
            // rows that were re-rendered.
            fireEventButton.Click();
            dataRepeater.WaitUntilSpinnerGone();
            textBox1 = dataRepeater.GetComponentByID<SilverTextBox>("2ebead24-1f6b-4f3a-bed8-293e9f21e7b4", 0);
            textBox2 = dataRepeater.GetComponentByID<SilverTextBox>("2ebead24-1f6b-4f3a-bed8-293e9f21e7b4", 1);
            // AssertUntilTextMatch polls until row 1 shows "decisions", which confirms the repaint
            // has finished before the selection is checked. After the repaint, the selection is
            // expected on index 1.
            textBox2.AssertUntilTextMatch("decisions",
                "Textbox value does not matched when repaint data repeater");
            FrameworkUnitTestAssertion.Assert(dataRepeater.IsRowSelected("rgba(219, 241, 255, 1)", 1), 
                "Fail: Data Repeater second row should be selected via data flow after click on 'Raise Event' event button");

            // Repeats select-first-row followed by raise event, so a second firing must again
            // leave the selection on index 1 and not keep the index 0 selection.
            defaultSelectButton.Click();
            FrameworkUnitTestAssertion.Assert(dataRepeater.IsRowSelected("rgba(219, 241, 255, 1)", 0), 
                "Fail: Data Repeater first row should be selected via data flow after click on 'SelectFirstRow' event button");
            fireEventButton.Click();
            dataRepeater.WaitUntilSpinnerGone();

            FrameworkUnitTestAssertion.Assert(dataRepeater.IsRowSelected("rgba(219, 241, 255, 1)", 1), 
                "Fail: Data Repeater second row should be selected via data flow after click on 'Raise Event' event button");
            // Over three clicks of this button the expected row count goes 3, 4, 5, and after each
            // click no row may carry the selection colour. The textbox at the newest index is
            // fetched again once the spinner is gone.
            addNewRowAndSelectedLineNumberButton.Click();
            dataRepeater.WaitUntilSpinnerGone();
            textBox3 = dataRepeater.GetComponentByID<SilverTextBox>("2ebead24-1f6b-4f3a-bed8-293e9f21e7b4", 2);

            // MatchRowCountWithWait polls for the count, and the failure message reads the count
            // at that moment through GetUserControlItemsCount.
            FrameworkUnitTestAssertion.Assert(dataRepeater.MatchRowCountWithWait(3), 
                $"Data Repeater does not have expected rows Expected: 3 and Getting {dataRepeater.GetUserControlItemsCount()}");
            // The negated IsAnyRowSelected check passes only when no row carries the selection
            // colour.
            FrameworkUnitTestAssertion.Assert(!dataRepeater.IsAnyRowSelected("rgba(219, 241, 255, 1)"), 
                    "Fail: No row should be selected on the data repeater when passing seleted line number as null on Eventbutton (addNewRowAndSelectedLineNumberAsNull) click");

            // A data flow selection is restored first, so the next add shows that a selection set
            // by the data flow is cleared as well.
            defaultSelectButton.Click();
            FrameworkUnitTestAssertion.Assert(dataRepeater.IsRowSelected("rgba(219, 241, 255, 1)", 0),
                "Fail: Data Repeater first row should be selected via data flow after click on 'SelectFirstRow' event button");
            addNewRowAndSelectedLineNumberButton.Click();
            dataRepeater.WaitUntilSpinnerGone();
            textBox4 = dataRepeater.GetComponentByID<SilverTextBox>("2ebead24-1f6b-4f3a-bed8-293e9f21e7b4", 3);
            FrameworkUnitTestAssertion.Assert(dataRepeater.MatchRowCountWithWait(4), 
                $"Data Repeater does not have expected rows Expected: 4 and Getting {dataRepeater.GetUserControlItemsCount()}");
            FrameworkUnitTestAssertion.Assert(!dataRepeater.IsAnyRowSelected("rgba(219, 241, 255, 1)"), 
                "Fail: No row should be selected on the data repeater when passing seleted line number as null on Eventbutton (addNewRowAndSelectedLineNumberAsNull) click");
            // SelectRow(3) clicks index 3, the fourth row, so the next add starts from a selection
            // the user made.
            dataRepeater.SelectRow(3);
            FrameworkUnitTestAssertion.Assert(dataRepeater.IsRowSelected("rgba(219, 241, 255, 1)", 3),
                "Fail: Data Repeater third row should be selected after click on it");
            addNewRowAndSelectedLineNumberButton.Click();
            dataRepeater.WaitUntilSpinnerGone();
            textBox5 = dataRepeater.GetComponentByID<SilverTextBox>("2ebead24-1f6b-4f3a-bed8-293e9f21e7b4", 4);
            FrameworkUnitTestAssertion.Assert(dataRepeater.MatchRowCountWithWait(5), 
                $"Data Repeater does not have expected rows Expected: 5 and Getting {dataRepeater.GetUserControlItemsCount()}");
            FrameworkUnitTestAssertion.Assert(!dataRepeater.IsAnyRowSelected("rgba(219, 241, 255, 1)"), 
                "Fail: No row should be selected on the data repeater when passing seleted line number as null on Eventbutton (addNewRowAndSelectedLineNumberAsNull) click");
            dataRepeater.SelectRow(3);
            FrameworkUnitTestAssertion.Assert(dataRepeater.IsRowSelected("rgba(219, 241, 255, 1)", 3),
                "Fail: Data Repeater third row should be selected after click on it");
            // This button clears the selection, which is checked twice: here after a user
            // selection, and below after a data flow selection. The wait uses the page-level
            // spinner and not the repeater's.
            sendSelectedLineNumberAsNullButton.Click();
            runFlowPage.WaitUntilSpinnerGone();
            FrameworkUnitTestAssertion.Assert(!dataRepeater.IsAnyRowSelected("rgba(219, 241, 255, 1)"), 
                    "Fail: No row should be selected on the data repeater when passing seleted line number as null on Eventbutton (sendSelectedLineNumberAsNull) click");
            // Index 0 is selected again through the data flow, so the second clearing starts from
            // a selection the data flow made.
            defaultSelectButton.Click();
            FrameworkUnitTestAssertion.Assert(dataRepeater.IsRowSelected("rgba(219, 241, 255, 1)", 0),
                "Fail: Data Repeater first row should be selected via data flow after click on 'SelectFirstRow' event button");
            sendSelectedLineNumberAsNullButton.Click();
            runFlowPage.WaitUntilSpinnerGone();
            FrameworkUnitTestAssertion.Assert(!dataRepeater.IsAnyRowSelected("rgba(219, 241, 255, 1)"), 
                    "Fail: No row should be selected on the data repeater when passing seleted line number as null on Eventbutton (sendSelectedLineNumberAsNull) click");
        }

        /// <summary>
        /// Runs the outcome rule sequence on the first flow ID.
        /// </summary>
        [Test]
        public void OutcomeRuleTestWithLegacyFormRules() 
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "81380e42-ffa2-11e8-9c65-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();
                OutcomeRule(runFlowPage);
            });
        }

        /// <summary>
        /// Runs the same outcome rule sequence on a second flow ID.
        /// </summary>
        [Test]
        public void OutcomeRuleTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "a45f0215-9f54-11ea-9cca-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();
                OutcomeRule(runFlowPage);
            });
        }

        /// <summary>
        /// Triggers, in turn, outcome rules wired to a repeater's value change, selection change,
        /// row added and row removed events, and finally a selection change rule that reads the
        /// selected line number. After each triggering step the form is submitted, and button
        /// 27c3da9a is clicked to reach the repeater for the next step. The last step passes when
        /// button 7c8d5bd9, looked up at the start, becomes visible again.
        /// </summary>
        private void OutcomeRule(RunFlowPage runFlowPage)
        {
            var fireEventButton = runFlowPage.GetComponentByID<SilverButton>("7c8d5bd9-31f4-4a07-be3b-8c2b85e3d6e9");
            var dataRepeaterValueChange = runFlowPage.GetComponentByID<DataRepeater>("e8372956-091d-45b9-9bdf-d58bce3cfe50");
            FrameworkUnitTestAssertion.Assert(dataRepeaterValueChange.IsLoaded, 
                "Data repeater which triggers outcome rule on value change event is not loaded");
            // Allows up to five seconds for the repeater to reach its default single row. The
            // message counts the rows through GetAllItems.
            FrameworkUnitTestAssertion.Assert(dataRepeaterValueChange.MatchRowCountWithWait(1,TimeSpan.FromSeconds(5)),
                $"Deafult row count does not match on the data repeater which has triggers rule outcome rule on data repeater value change event, Expected: '1' but Getting: '{dataRepeaterValueChange.GetAllItems().Count()}'");
            var textBox = dataRepeaterValueChange.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 0);
            FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Textbox inside data repeater 'first item' in not loaded");
            // Setting the text fires the value change event, and the outcome rule submits the
            // form, hence the submit wait.
            textBox.Text = "admin";
            runFlowPage.WaitForFormSubmit();

            //First Form, first data repeater works now second form
            fireEventButton = runFlowPage.GetComponentByID<SilverButton>("27c3da9a-a3ab-40e5-8034-7d3bdf66fdfd");
            // The button is looked up again after the submit, because the earlier reference
            // belongs to the form that was replaced.
            FrameworkUnitTestAssertion.Assert(fireEventButton.IsLoaded, "Button control not loaded on the second form");
            fireEventButton.Click();
            runFlowPage.WaitForFormSubmit();

            var dataRepeaterSelection = runFlowPage.GetComponentByID<DataRepeater>("dfc7943a-e1d5-4d7c-8334-d135b3ade022");
            FrameworkUnitTestAssertion.Assert(dataRepeaterSelection.IsLoaded,
                "Data repeater which triggers outcome rule on selection change event is not loaded");
            FrameworkUnitTestAssertion.Assert(dataRepeaterSelection.MatchRowCountWithWait(2, TimeSpan.FromSeconds(5)),
                $"Deafult row count does not match on the data repeater which has triggers rule outcome rule on data repeater selection change event, Expected: '2' but Getting: '{dataRepeaterSelection.GetAllItems().Count()}'");
            // Focusing the textbox at index 1 moves the selection away from its starting row, and
            // that change fires the selection-change rule.
            textBox = dataRepeaterSelection.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 1);
            FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Textbox inside data repeater 'first item' in not loaded");
            textBox.SetFocus();
            runFlowPage.WaitForFormSubmit();
            
            //First Form, Second data repeater works now second form
            fireEventButton = runFlowPage.GetComponentByID<SilverButton>("27c3da9a-a3ab-40e5-8034-7d3bdf66fdfd");
            FrameworkUnitTestAssertion.Assert(fireEventButton.IsLoaded, "Button control not loaded on the second form");
            fireEventButton.Click();
            runFlowPage.WaitForFormSubmit();

            var dataRepeaterRowAdded = runFlowPage.GetComponentByID<DataRepeater>("fbdd760f-d16c-4246-b26a-1d8c0ab4ed1d");
            FrameworkUnitTestAssertion.Assert(dataRepeaterRowAdded.IsLoaded,
                "Data repeater which triggers outcome rule on row added event is not loaded");
            // The repeater starts with one row. Clicking the add button fires the row-added rule,
            // which submits the form.
            var addRowButton = runFlowPage.GetComponentByID<DataRepeaterAddButton>("1f26582a-e0c2-4cbd-9a15-1d9bbe1619a0");
            FrameworkUnitTestAssertion.Assert(dataRepeaterRowAdded.MatchRowCountWithWait(1,TimeSpan.FromSeconds(5)), 
                $"Default row count does not match on the data repeater which has triggers rule outcome rule on row addition event, Expected: '1' but Getting: '{dataRepeaterRowAdded.GetAllItems().Count()}'");
            addRowButton.Click();
            runFlowPage.WaitForFormSubmit();
            
            //First Form, Third data repeater works now second form
            fireEventButton = runFlowPage.GetComponentByID<SilverButton>("27c3da9a-a3ab-40e5-8034-7d3bdf66fdfd");
            FrameworkUnitTestAssertion.Assert(fireEventButton.IsLoaded, "Button control not loaded on the second form");
            fireEventButton.Click();
            runFlowPage.WaitForFormSubmit();

            var dataRepeaterRowRemoved = runFlowPage.GetComponentByID<DataRepeater>("03c25112-9db6-46bc-8d32-f3d2afa497af");
            FrameworkUnitTestAssertion.Assert(dataRepeaterRowRemoved.IsLoaded,
                "Data repeater which triggers outcome rule on row removed event is not loaded");
            var removeRowButton = runFlowPage.GetComponentByID<DataRepeaterRemoveButton>("ff414206-64fc-4357-b6af-fbd8c2a9cae6");
            // The repeater must start with three rows before one is removed.
            FrameworkUnitTestAssertion.Assert(dataRepeaterRowRemoved.MatchRowCountWithWait(3, TimeSpan.FromSeconds(5)), 
                $"Deafult row count does not match on the data repeater which has triggers rule outcome rule on row removed, Expected: '3' but Getting: '{dataRepeaterRowRemoved.GetAllItems().Count()}'");
            textBox = dataRepeaterRowRemoved.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 0);
            FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Textbox inside data repeater 'first item' in not loaded");
            textBox.SetFocus();
            // The remove click waits until the textbox at row 0 reports active within two seconds,
            // so it follows a focus that has actually landed.
            FrameworkUnitTestAssertion.Assert(textBox.IsActiveWithWait(TimeSpan.FromSeconds(2)),
                "First row First Name textbox does not get active after focusing on it");
            removeRowButton.Click();
            runFlowPage.WaitForFormSubmit();    

            var dataRepeaterInputRule = runFlowPage.GetComponentByID<DataRepeater>("b17ed71f-0078-4b9d-9422-ff27eaa0f16b");
            // The spinner wait comes before IsLoaded, so the check does not run against a repeater
            // that is still loading.
            dataRepeaterInputRule.WaitUntilSpinnerGone();
            FrameworkUnitTestAssertion.Assert(dataRepeaterInputRule.IsLoaded, 
                "Data repeater which triggers outcome rule on selection change event is not loaded when rule gets input from data repeater selected line number");
            FrameworkUnitTestAssertion.Assert(dataRepeaterInputRule.MatchRowCountWithWait(3, TimeSpan.FromSeconds(5)),
                $"Deafult row count does not match on the data repeater which has triggers rule outcome rule on data repeater selection change event when rule item is as per the repeater selected line number, Expected: '3' but Getting: '{dataRepeaterInputRule.GetAllItems().Count()}'");
            textBox = dataRepeaterInputRule.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 0);
            var textBox1 = dataRepeaterInputRule.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 1);
            var fireEventButton1 = runFlowPage.GetComponentByID<SilverButton>("13dbe416-2078-4325-959c-4eb7de719db7");
            FrameworkUnitTestAssertion.Assert(textBox.IsLoaded,
                "FirstName textbox on the first row of data repeater is not loaded");
            FrameworkUnitTestAssertion.Assert(textBox1.IsLoaded,
                "FirstName textbox on the second row of data repeater is not loaded");
            // Focusing row 1 changes the selected line number, which is the rule's input, and the
            // rule then submits the form.
            textBox1.SetFocus();
            runFlowPage.WaitForFormSubmit(); 
            
            fireEventButton = runFlowPage.GetComponentByID<SilverButton>("7c8d5bd9-31f4-4a07-be3b-8c2b85e3d6e9");
            // A visible button 7c8d5bd9 within five seconds is the only evidence checked that the
            // line-number rule ran its outcome.
            FrameworkUnitTestAssertion.Assert(fireEventButton.IsVisibleWithWait(TimeSpan.FromSeconds(5)), 
                "Outcome rule does not execute when rule gets input from data repeater selected line number and rule trigger event is set to selection change.");            
        }

        /// <summary>
        /// Runs the visibility rule sequence on the first flow ID, after the portal spinner clears.
        /// </summary>
        [Test]
        public void VisibilityRuleTestWithLegacyFormRules() 
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "ff781374-08df-11e9-9c67-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();
                VisibilityRules(runFlowPage);
            });
        }

        /// <summary>
        /// Runs the same visibility rule sequence on a second flow ID.
        /// </summary>
        [Test]
        public void VisibilityRuleTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "96be5ebc-9f71-11ea-9cca-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();
                VisibilityRules(runFlowPage);
            });
        }
    }
}
