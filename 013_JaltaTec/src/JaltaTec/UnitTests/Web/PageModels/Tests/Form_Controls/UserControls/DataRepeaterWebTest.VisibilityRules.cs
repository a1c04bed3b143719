/*
 * Walks one web flow page through six forms in a row, checking that rules driven by data repeater
 * events change the visibility and enabled state of other controls. A single method does all of
 * it. It finds each control through the RunFlowPage by its ID, acts on it by clicking, focusing,
 * typing or tabbing out, and then checks the state it expects. Most checks use the WithWait
 * variants, which give the page up to a set time to reach that state. Each form is reached by
 * clicking the previous form's next or submit button and waiting on the page, so every section
 * relies on the one before it having finished. Many checks go through one ExceptionHolder whose
 * Assert call ends the method, while most load checks call FrameworkUnitTestAssertion.Assert
 * directly.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using SilverTextBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverTextBox;
using SilverNumberBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverNumberBox;
using SilverCheckBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverCheckBox;
using SilverButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverButton;
using SilverEventButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverEventButton;
using SilverLabel = JaltaTec.UnitTests.Web.PageModels.Controls.SilverLabel;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.UserControls
{
    // BVT 2634
    [TestFixture]
    public partial class DataRepeaterWebTest : BaseUnitTest
    {
        /// <summary>
        /// Takes a RunFlowPage that is showing the first form of the flow and leaves it after the
        /// sixth form's last check. Within a form, row counts, the selected row and textbox values
        /// carry over from one step to the next. Each expected result therefore depends on every
        /// earlier step, and reordering or dropping a step changes what the later checks should
        /// expect. Control handles are fetched again after each form change because the earlier
        /// ones were found on the previous form.
        /// </summary>
        private void VisibilityRules(RunFlowPage flowPage)
        {
            // Expected Result: New row should be get added on data
            // repeater when clicked on the data repeater add button
            ExceptionHolder exceptionHolder = new ExceptionHolder();

            // This repeater is the trigger: adding rows, removing rows, changing a value and
            // changing the selected row all happen inside it, and rules on those events drive the
            // four repeaters below. Its load check runs directly rather than through the holder,
            // so the method stops at once if the trigger is missing.
            DataRepeater dataRepeaterToTriggerRule = flowPage.GetComponentByID<DataRepeater>("c8f3faca-6910-4b71-be68-d5534b0c934d");
            FrameworkUnitTestAssertion.Assert(dataRepeaterToTriggerRule.IsLoaded, "Fail: Data repeater which triggers visibility rule is not loaded on form load");

            // The four target repeaters, one for each trigger event: selection change, value
            // change, row added and row deleted. Their load state is never checked; only their
            // visibility is asserted later, as repeaters 2 to 5 in the messages.
            DataRepeater dataRepeaterGetVisibleBySelectionChange = flowPage.GetComponentByID<DataRepeater>("8cee10b9-2a78-4b77-b640-16fe428a8f6d");
            DataRepeater dataRepeaterGetVisibleByValueChange = flowPage.GetComponentByID<DataRepeater>("17ed1ebc-517e-4b57-b0c2-b9e9a51d2c1b");
            DataRepeater dataRepeaterGetVisibleWhenRowAdded = flowPage.GetComponentByID<DataRepeater>("b1d5ead0-4ee6-4899-b608-354149826a65");
            DataRepeater dataRepeaterGetVisibleWhenRowDeleted = flowPage.GetComponentByID<DataRepeater>("7bde7372-c2d8-4a49-9a4a-87b278c62ab2");

            // The add and remove buttons act on the trigger repeater. Both must be loaded before
            // any row is added or removed, so these checks fail at once instead of being passed to
            // the holder.
            DataRepeaterAddButton dataRepeaterAddButton = flowPage.GetComponentByID<DataRepeaterAddButton>("dbc1f987-0711-47b6-bf85-37d7e12d6988");
            FrameworkUnitTestAssertion.Assert(dataRepeaterAddButton.IsLoaded, "Fail: Data repeater add button is not loaded on form load");

            DataRepeaterRemoveButton dataRepeaterRemoveButton = flowPage.GetComponentByID<DataRepeaterRemoveButton>("9afabaf9-144d-458b-8507-6051b74b501c");
            FrameworkUnitTestAssertion.Assert(dataRepeaterRemoveButton.IsLoaded, "Fail: Data repeater remove button is not loaded on form load");

            // Kept until the end of the first form's steps, where it submits the form and moves
            // the flow to the second form.
            SilverButton nextButton = flowPage.GetComponentByID<SilverButton>("eae15f64-91b2-4847-af1b-ac9efee577e5");

            // check the visibility of 3rd and 4th datarepeater when rule run at startup as true and rule evaluate false at startup
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(!dataRepeaterGetVisibleWhenRowAdded.IsVisible(), "Data Repeater 3 which gets visible by rule which is trigger by data repeater row added event is expected to hidden when Run rule at start up is true and rule evaluates false"));

            // The first click is expected to raise the trigger repeater from one row to two, so
            // the form starts with a single row. MatchRowCountWithWait gives it up to 2 seconds.
            // The interpolated message is built after that call returns, so the count it reports
            // is the count after the wait.
            dataRepeaterAddButton.Click();
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterToTriggerRule.MatchRowCountWithWait(2, TimeSpan.FromSeconds(2)), $"Row count does not match. New row does not get added on data repeater when clicked on the data repeater add button. Expected row count: '2' but Getting: '{dataRepeaterToTriggerRule.GetAllItems().Count()}'"));

            // Expected Result: Data Repeater 3 should get visible when rule gets trigger by data repeater row added event and rule evaluates true
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterGetVisibleWhenRowAdded.IsVisibleWithWait(TimeSpan.FromSeconds(2)), "Data Repeater 3 is expected to get visible but it is hidden, when rule gets trigger by data repeater row added event and rule evaluates true."));

            // With a third row the row-added rule is expected to hide repeater 3 again. The two
            // checks together show that repeater 3 is visible at two rows and hidden at three.
            dataRepeaterAddButton.Click();
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterToTriggerRule.MatchRowCountWithWait(3, TimeSpan.FromSeconds(2)), $"Row count does not match. New row does not get added on data repeater when clicked on the data repeater add button. Expected row count: '3' but Getting: '{dataRepeaterToTriggerRule.GetAllItems().Count()}'"));

            // Expected Result: Data Repeater 3 should hide when rule gets trigger by data repeater row added event and rule evaluates false
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterGetVisibleWhenRowAdded.IsHiddenWithWait(TimeSpan.FromSeconds(2)), "Data Repeater 3 is expected to get hidden but it is visible, when rule gets trigger by data repeater row added event and rule evaluates false."));

            // Expected Result: Data Repeater 4 which gets visible by rule which is trigger by data repeater row removed event is expected to hidden when Run rule at start up is true
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(!dataRepeaterGetVisibleWhenRowDeleted.IsVisible(), "Data Repeater 4 which gets visible by rule which is trigger by data repeater row removed event is expected to hidden when Run rule at start up is true even when rule evaluates false"));

            // A fourth row is added so that two removals can follow: going from 4 to 3 rows keeps
            // repeater 4 hidden, and going from 3 to 2 rows makes it visible.
            dataRepeaterAddButton.Click();
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterToTriggerRule.MatchRowCountWithWait(4, TimeSpan.FromSeconds(2)), $"Row count does not match. New row does not get added on data repeater when clicked on the data repeater add button. Expected row count: '4' but Getting: '{dataRepeaterToTriggerRule.GetAllItems().Count()}'"));

            // The index argument picks the row, zero-based: 1 is the second row, as the message
            // says. Focusing the textbox selects that row, and the remove button then removes the
            // selected row. The IsActiveWithWait check confirms the focus took before the click.
            SilverTextBox firstNameTextBox = dataRepeaterToTriggerRule.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 1);
            firstNameTextBox.SetFocus();
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(firstNameTextBox.IsActiveWithWait(TimeSpan.FromSeconds(2)), $"Second row First Name textbox does not get active after focusing on it"));

            // Removes the focused second row, so the count is expected to drop from 4 to 3 and
            // repeater 4 to stay hidden.
            dataRepeaterRemoveButton.Click();
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterToTriggerRule.MatchRowCountWithWait(3, TimeSpan.FromSeconds(2)), $"Row count does not match. Selected row does not get removed from the data repeater when clicked on the data repeater remove button. Expected row count: '3' but Getting: '{dataRepeaterToTriggerRule.GetAllItems().Count()}'"));

            // Expected Result: Data Repeater 4 should hide when rule gets trigger by data repeater row removed event and rule evaluates false
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterGetVisibleWhenRowDeleted.IsHiddenWithWait(TimeSpan.FromSeconds(2)), "Data Repeater 4 is expected to be hidden but it is visible, when rule gets trigger by data repeater row removed event and rule evaluates false."));
            
            // Looked up again after the removal, so the handle points at whichever row now sits at
            // index 1 and not at the row that was just removed.
            firstNameTextBox = dataRepeaterToTriggerRule.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 1);
            firstNameTextBox.SetFocus();
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(firstNameTextBox.IsActiveWithWait(TimeSpan.FromSeconds(2)), $"Second row First Name textbox does not get active after focusing on it"));

            // The second removal takes the count from 3 to 2. The row-deleted rule is expected to
            // make repeater 4 visible at this count.
            dataRepeaterRemoveButton.Click();
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterToTriggerRule.MatchRowCountWithWait(2, TimeSpan.FromSeconds(2)), $"Row count does not match. Selected row does not get removed from the data repeater when clicked on the data repeater remove button. Expected row count: '2' but Getting: '{dataRepeaterToTriggerRule.GetAllItems().Count()}'"));

            // Expected Result: Data Repeater 4 should visible when rule gets trigger by data repeater row removed event and rule evaluates true
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterGetVisibleWhenRowDeleted.IsVisibleWithWait(TimeSpan.FromSeconds(2)), "Data Repeater 4 is expected to get visible but it is hidden, when rule gets trigger by data repeater row removed event and rule evaluates true."));

            // Expected Result: Data Repeater 5 should visible when rule gets trigger by data repeater value change event and rule evaluates true
            firstNameTextBox = dataRepeaterToTriggerRule.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 1);
            // With two rows left, setting the second row's first name to "admin" fires the
            // value-change rule. Repeater 5 is expected to become visible within 2 seconds.
            firstNameTextBox.Text = "admin";
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterGetVisibleByValueChange.IsVisibleWithWait(TimeSpan.FromSeconds(2)), "Data Repeater 5 is expected to get visible but it is hidden, when rule gets trigger by data repeater value change event and rule evaluates true."));

            // Expected Result: Data Repeater 5 should hide when rule gets trigger by data repeater value change event and rule evaluates false
            firstNameTextBox = dataRepeaterToTriggerRule.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 1);
            // Changing the same field to "Harry" is expected to hide repeater 5 again. Only these
            // two values are checked here.
            firstNameTextBox.Text = "Harry";
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterGetVisibleByValueChange.IsHiddenWithWait(TimeSpan.FromSeconds(2)), "Data Repeater 5 is expected to get hidden but it is visible, when rule gets trigger by data repeater value change event and rule evaluates false."));

            // Setting value back to Admin for further testing
            firstNameTextBox = dataRepeaterToTriggerRule.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 1);
            // The selection-change checks below run with "admin" in the second row. Repeater 2 is
            // expected to show only once that row becomes the selected one.
            firstNameTextBox.Text = "admin";

            // Expected Result: Data Repeater 2 should hidden when rule gets trigger by data repeater selection change event and no selection change was done
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterGetVisibleBySelectionChange.IsHiddenWithWait(TimeSpan.FromSeconds(2)), "Data Repeater 2 is expected to be hidden but it gets visible, when rule gets trigger by data repeater selection change event even when no selction change was done."));

            // A separate variable holds the first row's textbox so that firstNameTextBox can keep
            // pointing at the second row. Moving focus from the second row to the first is the
            // first selection change.
            SilverTextBox firstNameTextBox1 = dataRepeaterToTriggerRule.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 0);
            firstNameTextBox1.SetFocus();
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(firstNameTextBox1.IsActiveWithWait(TimeSpan.FromSeconds(2)), $"First row First Name textbox does not get active after focusing on it"));

            // Expected Result: Data Repeater 2 should hidden when rule gets trigger by data repeater selection change event and rule evaluates false
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterGetVisibleBySelectionChange.IsHiddenWithWait(TimeSpan.FromSeconds(2)), "Data Repeater 2 is expected to be hidden but it is visible, when rule gets trigger by data repeater selection change event and rule evaluates false."));

            // Focusing the second row again is the selection change that is expected to make
            // repeater 2 visible. It comes after the first-row focus, so there is a real change of
            // selection from row 0 to row 1.
            firstNameTextBox = dataRepeaterToTriggerRule.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 1);
            firstNameTextBox.SetFocus();
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(firstNameTextBox.IsActiveWithWait(TimeSpan.FromSeconds(2)), $"Second row First Name textbox does not get active after focusing on it"));

            // Expected Result: Data Repeater 2 should get visible when rule gets trigger by data repeater selection change event and rule evaluates true
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterGetVisibleBySelectionChange.IsVisibleWithWait(TimeSpan.FromSeconds(2)), "Data Repeater 2 is expected to get visible but it is hidden, when rule gets trigger by data repeater selection change event and rule evaluates true."));

            // The first row's age box is emptied and then tabbed out of, so the first form is
            // submitted with that field blank.
            SilverNumberBox ageNumberBox = dataRepeaterToTriggerRule.GetComponentByID<SilverNumberBox>("3b48a1c3-f5d3-466e-b5cc-63c3b820cf22", 0);
            ageNumberBox.Text = "";
            ageNumberBox.Tabout();

            // The first form is left with WaitForFormSubmit. Later forms wait with
            // WaitUntilSpinnerGone instead.
            nextButton.Click();
            flowPage.WaitForFormSubmit();

            // Second form: enable/disable rules triggered by data repeater events
            DataRepeater dataRepeaterToTriggerRules = flowPage.GetComponentByID<DataRepeater>("478e200a-e6f6-45bc-bb78-a76b074133a8");
            // The four target repeaters on the second form use the same IDs as on the first form,
            // while the trigger repeater has a new ID. They are looked up again so the handles
            // belong to the form now shown. Here the rules switch enabled state instead of
            // visibility.
            DataRepeater dataRepeaterGetEnableBySelectionChange = flowPage.GetComponentByID<DataRepeater>("8cee10b9-2a78-4b77-b640-16fe428a8f6d");
            DataRepeater dataRepeaterGetEnableByValueChange = flowPage.GetComponentByID<DataRepeater>("17ed1ebc-517e-4b57-b0c2-b9e9a51d2c1b");
            DataRepeater dataRepeaterGetEnableWhenRowAdded = flowPage.GetComponentByID<DataRepeater>("b1d5ead0-4ee6-4899-b608-354149826a65");
            DataRepeater dataRepeaterGetEnableWhenRowDeleted = flowPage.GetComponentByID<DataRepeater>("7bde7372-c2d8-4a49-9a4a-87b278c62ab2");

            // The add button has the same ID as on the first form, but it is fetched again and its
            // load is checked directly, for the same reason as the repeaters above.
            dataRepeaterAddButton = flowPage.GetComponentByID<DataRepeaterAddButton>("dbc1f987-0711-47b6-bf85-37d7e12d6988");
            FrameworkUnitTestAssertion.Assert(dataRepeaterAddButton.IsLoaded, "Fail: Data repeater add button is not loaded on the load");

            dataRepeaterRemoveButton = flowPage.GetComponentByID<DataRepeaterRemoveButton>("9afabaf9-144d-458b-8507-6051b74b501c");
            // The remove and next buttons are also looked up again under their first-form IDs.
            nextButton = flowPage.GetComponentByID<SilverButton>("eae15f64-91b2-4847-af1b-ac9efee577e5");

            // Mirrors the first form with enabled state in place of visibility. Repeater 3 starts
            // disabled, becomes enabled at two rows and is disabled again at three. The startup
            // check uses IsDisabled with no wait, so the startup rule must already have run when
            // the page is ready.
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterGetEnableWhenRowAdded.IsDisabled(), "Data Repeater 3 which gets enable by rule which is trigger by data repeater row added event is expected to disabled when Run rule at start up is true and rule evaluates false"));

            // The first add on the second form is expected to go from one row to two, which fires
            // the row-added rule that enables repeater 3.
            dataRepeaterAddButton.Click();
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterToTriggerRules.MatchRowCountWithWait(2, TimeSpan.FromSeconds(2)), $"Row count does not match. New row does not get added on data repeater when clicked on the data repeater add button. Expected row count: '2' but Getting: '{dataRepeaterToTriggerRules.GetAllItems().Count()}'"));
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterGetEnableWhenRowAdded.IsEnabledWithWait(TimeSpan.FromSeconds(2)), "Data Repeater 3 is expected to get enabled but it is still disabled, when rule gets trigger by data repeater row added event and rule evaluates true."));

            // Third row: the row-added rule is expected to disable repeater 3 again.
            dataRepeaterAddButton.Click();
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterToTriggerRules.MatchRowCountWithWait(3, TimeSpan.FromSeconds(2)), $"Row count does not match. New row does not get added on data repeater when clicked on the data repeater add button. Expected row count: '3' but Getting: '{dataRepeaterToTriggerRules.GetAllItems().Count()}'"));
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterGetEnableWhenRowAdded.IsDisabledWithWait(TimeSpan.FromSeconds(2)), "Data Repeater 3 is expected to get disabled but it is still enabled, when rule gets trigger by data repeater row added event and rule evaluates false."));

            // Repeater 4 is checked at three rows, before any removal, and is expected to still be
            // disabled from startup.
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterGetEnableWhenRowDeleted.IsDisabled(), "Data Repeater 4 which gets enabled by rule which is trigger by data repeater row removed event is expected to be disabled when Run rule at start up is true even when rule evaluates false"));

            // A fourth row lets the next two removals go from 4 to 3 rows and then from 3 to 2, as
            // on the first form.
            dataRepeaterAddButton.Click();
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterToTriggerRules.MatchRowCountWithWait(4, TimeSpan.FromSeconds(2)), $"Row count does not match. New row does not get added on data repeater when clicked on the data repeater add button. Expected row count: '4' but Getting: '{dataRepeaterToTriggerRules.GetAllItems().Count()}'"));

            // Focuses the second row so that the remove button takes that row; the active check
            // confirms the selection before the click.
            firstNameTextBox = dataRepeaterToTriggerRules.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 1);
            firstNameTextBox.SetFocus();
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(firstNameTextBox.IsActiveWithWait(TimeSpan.FromSeconds(2)), "Second row First Name textbox does not get active after focusing on it"));

            // From 4 rows to 3: repeater 4 is expected to stay disabled.
            dataRepeaterRemoveButton.Click();
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterToTriggerRules.MatchRowCountWithWait(3, TimeSpan.FromSeconds(2)), $"Row count does not match. Selected row does not get removed from the data repeater when clicked on the data repeater remove button. Expected row count: '3' but Getting: '{dataRepeaterToTriggerRules.GetAllItems().Count()}'"));
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterGetEnableWhenRowDeleted.IsDisabledWithWait(TimeSpan.FromSeconds(2)), "Data Repeater 4 is expected to be disabled but it is enabled, when rule gets trigger by data repeater row removed event and rule evaluates false."));

            // Fetched again after the removal, so the handle refers to the row now at index 1.
            firstNameTextBox = dataRepeaterToTriggerRules.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 1);
            firstNameTextBox.SetFocus();
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(firstNameTextBox.IsActiveWithWait(TimeSpan.FromSeconds(2)), "Second row First Name textbox does not get active after focusing on it"));

            // From 3 rows to 2: the row-deleted rule is expected to enable repeater 4.
            dataRepeaterRemoveButton.Click();
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterToTriggerRules.MatchRowCountWithWait(2, TimeSpan.FromSeconds(2)), $"Row count does not match. Selected row does not get removed from the data repeater when clicked on the data repeater remove button. Expected row count: '2' but Getting: '{dataRepeaterToTriggerRules.GetAllItems().Count()}'"));
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterGetEnableWhenRowDeleted.IsEnabledWithWait(TimeSpan.FromSeconds(2)), "Data Repeater 4 is expected to get enabled but it is disabled, when rule gets trigger by data repeater row removed event and rule evaluates true."));

            firstNameTextBox = dataRepeaterToTriggerRules.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 1);
            // Same value-change trace as the first form: "admin" in the second row is expected to
            // enable repeater 5.
            firstNameTextBox.Text = "admin";
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterGetEnableByValueChange.IsEnabledWithWait(TimeSpan.FromSeconds(2)), "Data Repeater 5 is expected to get enabled but it is disabled, when rule gets trigger by data repeater value change event and rule evaluates true."));

            firstNameTextBox = dataRepeaterToTriggerRules.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 1);
            // "Harry" is expected to disable repeater 5 again.
            firstNameTextBox.Text = "Harry";
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterGetEnableByValueChange.IsDisabledWithWait(TimeSpan.FromSeconds(2)), "Data Repeater 5 is expected to get disabled but it is enabled, when rule gets trigger by data repeater value change event and rule evaluates false."));

            firstNameTextBox = dataRepeaterToTriggerRules.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 1);
            // Restores "admin" before the selection checks. Unlike the first form, the check that
            // repeater 2 is still disabled uses IsDisabled with no wait.
            firstNameTextBox.Text = "admin";
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterGetEnableBySelectionChange.IsDisabled(), "Data Repeater 2 is expected to be disabled but it gets enabled, when rule gets trigger by data repeater selection change event even when no selction change was done."));

            // The first row's textbox is focused first, so the selection moves from the second row
            // to the first. Repeater 2 is expected to stay disabled.
            firstNameTextBox1 = dataRepeaterToTriggerRules.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 0);
            firstNameTextBox1.SetFocus();
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(firstNameTextBox1.IsActiveWithWait(TimeSpan.FromSeconds(2)), "First row First Name textbox does not get active after focusing on it"));
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterGetEnableBySelectionChange.IsDisabledWithWait(TimeSpan.FromSeconds(2)), "Data Repeater 2 is expected to be diabled but it is enabled, when rule gets trigger by data repeater selection change event and rule evaluates false."));

            // Focusing the second row again is expected to enable repeater 2, the enabled-state
            // match of the first form's visibility check.
            firstNameTextBox = dataRepeaterToTriggerRules.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 1);
            firstNameTextBox.SetFocus();
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(firstNameTextBox.IsActiveWithWait(TimeSpan.FromSeconds(2)), "Second row First Name textbox does not get active after focusing on it"));
            exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(dataRepeaterGetEnableBySelectionChange.IsEnabledWithWait(TimeSpan.FromSeconds(2)), "Data Repeater 2 is expected to get enabled but it is disabled, when rule gets trigger by data repeater selection change event and rule evaluates true."));

            // Submits the second form. The page is waited on with WaitUntilSpinnerGone, and the
            // same wait is used for every form after this one.
            nextButton.Click();
            flowPage.WaitUntilSpinnerGone();

            // Third form: rules getting input from data repeater input line number
            DataRepeater lineNumberDataRepeater = flowPage.GetComponentByID<DataRepeater>("b17ed71f-0078-4b9d-9422-ff27eaa0f16b");
            // The third form's repeater is filled by a data flow at startup, so its own spinner
            // must be gone before the load check and the row count check run.
            lineNumberDataRepeater.WaitUntilSpinnerGone();
            FrameworkUnitTestAssertion.Assert(lineNumberDataRepeater.IsLoaded, "Fail: Data repeater is not loaded on the form");
            // Five rows are expected from the startup data flow, with up to 5 seconds to arrive.
            // These checks use longer waits than the 2 seconds used on the first two forms.
            FrameworkUnitTestAssertion.Assert(lineNumberDataRepeater.MatchRowCountWithWait(5, TimeSpan.FromSeconds(5)), $"Deafult row count does not match on the data repeater when data repeater gets data via data flow at startup, Expected: '5' but Getting: '{lineNumberDataRepeater.GetAllItems().Count()}'");

            // The first-row and second-row textboxes are reused as selection targets. The rule
            // textbox and rule checkbox sit outside the repeater and are driven by a rule whose
            // input is the repeater's input line number.
            firstNameTextBox1 = lineNumberDataRepeater.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 0);
            firstNameTextBox = lineNumberDataRepeater.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 1);
            SilverTextBox ruleTextBox = flowPage.GetComponentByID<SilverTextBox>("bc13aa20-f63c-4357-8ba9-0a2eec76380b");
            SilverCheckBox ruleCheckBox = flowPage.GetComponentByID<SilverCheckBox>("7a7e2431-d474-4f1f-afd3-e177d6676e7c");
            // The third form's next button has a different ID from the one used on the first two
            // forms.
            nextButton = flowPage.GetComponentByID<SilverButton>("13dbe416-2078-4325-959c-4eb7de719db7");

            FrameworkUnitTestAssertion.Assert(firstNameTextBox1.IsLoaded, "FirstName textbox on the first row of data repeater is not loaded");
            FrameworkUnitTestAssertion.Assert(firstNameTextBox.IsLoaded, "FirstName textbox on the second row of data repeater is not loaded");
            // The startup state has the rule textbox hidden and the checkbox disabled. These
            // load-time checks, like every check on this form, call the assertion directly and not
            // through the holder.
            FrameworkUnitTestAssertion.Assert(!ruleTextBox.IsVisible(), "Textbox is expected to be hidden at form load but it is visible. Rule does not get trigger at startup when rule gets input from data repeater input line number");
            FrameworkUnitTestAssertion.Assert(ruleCheckBox.IsDisabled(), "Chexkbox is expected to be disable at form load but it is enabled. Rule does not get trigger at startup when rule gets input from data repeater input line number");

            // Selecting the second row is expected to make the rule evaluate true, showing the
            // textbox and enabling the checkbox. Each result gets up to 10 seconds.
            firstNameTextBox.SetFocus();
            FrameworkUnitTestAssertion.Assert(firstNameTextBox.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Second row First Name textbox does not get active after focusing on it");
            FrameworkUnitTestAssertion.Assert(ruleTextBox.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Textbox is expected to get visible when rule evaluates true but it is still hidden. Rule does not get trigger at data repeater selection change event when rule gets input from data repeater input line number");
            FrameworkUnitTestAssertion.Assert(ruleCheckBox.IsEnabledWithWait(TimeSpan.FromSeconds(10)), "Checkbox is expected to get enable when rule evaluates true but it is still disable. Rule does not get trigger at data repeater selection change event when rule gets input from data repeater input line number");

            // Selecting the first row again is expected to make the rule false, hiding the textbox
            // and disabling the checkbox.
            firstNameTextBox1.SetFocus();
            FrameworkUnitTestAssertion.Assert(firstNameTextBox1.IsActiveWithWait(TimeSpan.FromSeconds(5)), "First row First Name textbox does not get active after focusing on it");
            FrameworkUnitTestAssertion.Assert(ruleTextBox.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Textbox is expected to get hidden when rule evaluates false but it is still visible. Rule does not get trigger at data repeater selection change event when rule gets input from data repeater input line number");
            FrameworkUnitTestAssertion.Assert(ruleCheckBox.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Checkbox is expected to get disabled when rule evaluates true but it is still enable. Rule does not get trigger at data repeater selection change event when rule gets input from data repeater input line number");

            // Submits the third form and waits for the page before the fourth form's controls are
            // looked up.
            nextButton.Click();
            flowPage.WaitUntilSpinnerGone();

            // Fourth form: data flows repainting the data repeater
            DataRepeater valueChangeDataRepeater = flowPage.GetComponentByID<DataRepeater>("113436a3-e75f-4124-bb59-a8c19a736f5e");
            // The fourth form has two repeaters whose child controls share the same IDs. Each
            // lookup is made on its own repeater, so each handle refers to that repeater's own
            // first row.
            FrameworkUnitTestAssertion.Assert(valueChangeDataRepeater.IsLoaded, "Fail: Data repeater not loaded on the form");
            // First-row controls of the repeater driven by value change: the first name textbox,
            // the last name label and the age number box.
            SilverTextBox valueChangeFirstNameTextBox = valueChangeDataRepeater.GetComponentByID<SilverTextBox>("51586d70-5ebf-440c-8836-c34bf2c6c6a7", 0);
            SilverLabel valueChangeLastNameLabel = valueChangeDataRepeater.GetComponentByID<SilverLabel>("020ce8e4-d962-4b3b-9e6f-93fd2fc83a35", 0);
            SilverNumberBox valueChangeAgeNumberBox = valueChangeDataRepeater.GetComponentByID<SilverNumberBox>("415e77d1-3c3c-4a65-a464-37da1077b339", 0);

            // The second repeater is repainted by an event button instead of a value change. Its
            // first-row controls are found the same way.
            DataRepeater eventButtonDataRepeater = flowPage.GetComponentByID<DataRepeater>("8e465dae-e210-4a40-b0e8-f55f0818f441");
            FrameworkUnitTestAssertion.Assert(eventButtonDataRepeater.IsLoaded, "Fail: Data repeater not loaded on the form");
            SilverTextBox eventButtonFirstNameTextBox = eventButtonDataRepeater.GetComponentByID<SilverTextBox>("51586d70-5ebf-440c-8836-c34bf2c6c6a7", 0);
            SilverLabel eventButtonLastNameLabel = eventButtonDataRepeater.GetComponentByID<SilverLabel>("020ce8e4-d962-4b3b-9e6f-93fd2fc83a35", 0);
            SilverNumberBox eventButtonAgeNumberBox = eventButtonDataRepeater.GetComponentByID<SilverNumberBox>("415e77d1-3c3c-4a65-a464-37da1077b339", 0);

            // The event button that runs the repaint data flow, and the submit button that leaves
            // the fourth form.
            SilverEventButton repaintEventButton = flowPage.GetComponentByID<SilverEventButton>("270184a8-e1c2-4f70-9256-1d02c9a4d335");
            SilverButton submitButton = flowPage.GetComponentByID<SilverButton>("a16976d5-4139-4efd-9b1d-49a9132b2a35");

            // The startup data flow is expected to fill the value-change repeater with exactly one
            // row. Rules run at startup are expected to leave the last name label disabled and the
            // age box hidden.
            FrameworkUnitTestAssertion.Assert(valueChangeDataRepeater.MatchRowCountWithWait(1, TimeSpan.FromSeconds(5)), $"Data flow at start-up is not executed. Data Repeater not loaded with one item/row on form load, Expected: '1' but Getting: '{valueChangeDataRepeater.GetAllItems().Count()}'");
            FrameworkUnitTestAssertion.Assert(valueChangeLastNameLabel.IsDisabled(), "Fail: LastName label inside data repeater is not disable on form load when visibility rule gets triggers at startup and evaluates as false");
            FrameworkUnitTestAssertion.Assert(!valueChangeAgeNumberBox.IsVisible(), "Fail: Age numberbox inside data repeater is not hidden on form load when visibility rule gets triggers at startup and evaluates as false");

            // Typing "A" fires the value-change data flow. After the repeater's spinner clears,
            // the label is expected to stay disabled and the age box to stay hidden.
            // AssertUntilTextMatch then waits up to 5 seconds for the flow to repaint the first
            // name to "David".
            valueChangeFirstNameTextBox.Text = "A";
            valueChangeDataRepeater.WaitUntilSpinnerGone();
            FrameworkUnitTestAssertion.Assert(valueChangeLastNameLabel.IsDisabledWithWait(TimeSpan.FromSeconds(5)), "Fail: LastName label inside data repeater is not disable after execution of data flow which gets triggered by data repeater value change event when rule evaluates as false");
            FrameworkUnitTestAssertion.Assert(valueChangeAgeNumberBox.IsHiddenWithWait(TimeSpan.FromSeconds(5)), "Fail: Age Numberbox inside data repeater is not hidden after execution of data flow which gets triggered by data repeater value change event when rule evaluates as false");
            valueChangeFirstNameTextBox.AssertUntilTextMatch("David", "Data flow does not repaint the data repeater control via data flow which was triggered by data repeater value change event. FirstName text box value does not match", TimeSpan.FromSeconds(5));

            // The same input is entered a second time to show that the repaint data flow runs more
            // than once. The first name is expected to return to "David" again.
            valueChangeFirstNameTextBox.Text = "A";
            valueChangeDataRepeater.WaitUntilSpinnerGone();
            valueChangeFirstNameTextBox.AssertUntilTextMatch("David", "Data flow does not repaint the data repeater control via data flow more than once when data flow was triggered by data repeater value change event. FirstName text box value does not match", TimeSpan.FromSeconds(5));

            // Same startup checks for the event-button repeater. The count in this message comes
            // from GetUserControlItemsCount, not from GetAllItems as in the other count messages.
            FrameworkUnitTestAssertion.Assert(eventButtonDataRepeater.MatchRowCountWithWait(1, TimeSpan.FromSeconds(5)), $"Fail: Data flow at start-up is not executed. Data Repeater not loaded with one item/row on form load. Expected count: '1' and Actual count: '{eventButtonDataRepeater.GetUserControlItemsCount()}'.");
            FrameworkUnitTestAssertion.Assert(eventButtonLastNameLabel.IsDisabled(), "Fail: LastName label inside data repeater is not disable on form load when visibility rule gets triggers at startup and evaluates as false");
            FrameworkUnitTestAssertion.Assert(!eventButtonAgeNumberBox.IsVisible(), "Fail: Age Numberbox inside data repeater is not hidden on form load when visibility rule gets triggers at startup and evaluates as false");

            // "admin" in this repeater's first name field is expected to enable the last name
            // label and show the age box through rules on the value-change event.
            eventButtonFirstNameTextBox.Text = "admin";
            eventButtonDataRepeater.WaitUntilSpinnerGone();
            FrameworkUnitTestAssertion.Assert(eventButtonLastNameLabel.IsEnabledWithWait(TimeSpan.FromSeconds(5)), "Fail: LastName label inside data repeater does not get enable after execution of rule which results value as true where rule was trigger by 'FirstName' text box value change event.");
            FrameworkUnitTestAssertion.Assert(eventButtonAgeNumberBox.IsVisibleWithWait(TimeSpan.FromSeconds(5)), "Fail: Age NumberBox inside data repeater does not get visible after execution of rule which results value as true where rule was trigger by 'FirstName' text box value change event.");

            // The event button runs the repaint data flow, which is expected to set the first name
            // to "David". With that value both rules turn false, so the label is disabled again
            // and the age box is hidden again.
            repaintEventButton.Click();
            eventButtonDataRepeater.WaitUntilSpinnerGone();
            eventButtonFirstNameTextBox.AssertUntilTextMatch("David", "Data flow does not repaint the data repeater control via data flow which was triggered by event button. FirstName text box value does not match", TimeSpan.FromSeconds(5));
            FrameworkUnitTestAssertion.Assert(eventButtonLastNameLabel.IsDisabledWithWait(TimeSpan.FromSeconds(5)), "Fail: LastName label inside data repeater does not get disable after execution of data flow which repaints the data repeater with constant data where FirstName textbox value becomes David making enable/disable rule resturns as false");
            FrameworkUnitTestAssertion.Assert(eventButtonAgeNumberBox.IsHiddenWithWait(TimeSpan.FromSeconds(5)), "Fail: Age numberbox inside data repeater does not get hidden after execution of data flow which repaints the data repeater with constant data where FirstName textbox value becomes David making hide/show rule resturns as false");

            // The fourth form is left with its submit button, not a next button.
            submitButton.Click();
            flowPage.WaitUntilSpinnerGone();

            // Fifth form: rules applied within the data repeater
            nextButton = flowPage.GetComponentByID<SilverButton>("a6ce36b2-dcb3-42ab-93dd-fb0ad1524c49");
            // The fifth form tests rules defined inside a repeater, one repeater for show/hide and
            // one for enable/disable. Its next button is checked for load first.
            FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded, "Fail: Next button control is not loaded on the fifth form");

            DataRepeater hideShowDataRepeater = flowPage.GetComponentByID<DataRepeater>("ac718f11-d08d-4d35-80c3-8b48870d0c37");
            FrameworkUnitTestAssertion.Assert(hideShowDataRepeater.IsLoaded, "Fail: Data repeater with hide show rule applied within it is not loaded");
            // The four row-0 controls have one ID each, and the same IDs are looked up again in
            // the enable/disable repeater below.
            SilverTextBox hideShowFirstNameTextBox = hideShowDataRepeater.GetComponentByID<SilverTextBox>("97841363-d9d9-4166-887c-13958836fc5e", 0);
            FrameworkUnitTestAssertion.Assert(hideShowFirstNameTextBox.IsLoaded, "Fail: First Name text box within data repeater is not loaded");
            SilverTextBox hideShowLastNameTextBox = hideShowDataRepeater.GetComponentByID<SilverTextBox>("b874bb27-681b-4271-a8da-e40c9c9e34e3", 0);
            SilverNumberBox hideShowAgeNumberBox = hideShowDataRepeater.GetComponentByID<SilverNumberBox>("9c99d8b5-ca5c-4c54-8f3f-50efef6bd85b", 0);
            SilverNumberBox hideShowHeightNumberBox = hideShowDataRepeater.GetComponentByID<SilverNumberBox>("1a2b2209-ad78-4132-9f86-9d0521903f76", 0);

            // Load state depends on each control's initial setting and on its rule. Last name
            // starts hidden and its rule runs at startup. Age starts visible and its rule does not
            // run at startup, so it stays visible. Height starts visible, but its rule runs at
            // startup and evaluates false, so it is hidden.
            FrameworkUnitTestAssertion.Assert(!hideShowLastNameTextBox.IsVisible(), "Fail: Last Name text box is expected to be hidden on form load when rule evaluates false where control is marked as initially hidden and rule run at startup is kept as true");
            // The WithWait calls with no argument use the method's own default timeout, not a
            // timeout set here.
            FrameworkUnitTestAssertion.Assert(hideShowAgeNumberBox.IsVisibleWithWait(), "Fail: Age number box is expected to be visible on form load even when rule evaluates false where control is marked as initially visible and rule run at startup is kept as false");
            FrameworkUnitTestAssertion.Assert(!hideShowHeightNumberBox.IsVisible(), "Fail: Height number box is expected to be hidden on form load even when rule evaluates false where control is marked as initially visible and rule run at startup is kept as true");

            // "admin" followed by a tab-out makes the value-change rules true, so age and height
            // are expected to be visible. Last name stays hidden because its rule runs only at
            // startup.
            hideShowFirstNameTextBox.Text = "admin";
            hideShowFirstNameTextBox.Tabout();
            FrameworkUnitTestAssertion.Assert(!hideShowLastNameTextBox.IsVisible(), "Fail: Last Name text box is expected to be hidden even when rule evaluates true where control is marked as initially hidden and rule trigger at startup only");
            FrameworkUnitTestAssertion.Assert(hideShowAgeNumberBox.IsVisibleWithWait(), "Fail: Age number box is expected to be visible when rule evaluates true where control is marked as initially visible and rule gets triggers on first name value change event");
            FrameworkUnitTestAssertion.Assert(hideShowHeightNumberBox.IsVisibleWithWait(), "Fail: Height number box is expected to be visible when rule evaluates true where control is marked as initially visible and rule gets triggers on first name value change event");

            // "sam" makes the rules false, so age and height are expected to hide while last name
            // stays hidden.
            hideShowFirstNameTextBox.Text = "sam";
            hideShowFirstNameTextBox.Tabout();
            FrameworkUnitTestAssertion.Assert(!hideShowLastNameTextBox.IsVisible(), "Fail: Last Name text box is expected to be hidden even when rule evaluates true where control is marked as initially hidden and rule trigger at startup only");
            FrameworkUnitTestAssertion.Assert(hideShowAgeNumberBox.IsHiddenWithWait(), "Fail: Age number box is expected to hide when rule evaluates false where control is marked as initially visible and rule gets triggers on first name value change event");
            FrameworkUnitTestAssertion.Assert(hideShowHeightNumberBox.IsHiddenWithWait(), "Fail: Height number box is expected to hide when rule evaluates false where control is marked as initially visible and rule gets triggers on first name value change event");

            // Same matrix for enable/disable. Last name starts disabled with a startup-only rule.
            // Age starts enabled with no startup run. Height starts enabled, but its startup rule
            // disables it.
            DataRepeater enableDisableDataRepeater = flowPage.GetComponentByID<DataRepeater>("0e6a78ba-99b5-4016-962f-7a532e55cf72");
            FrameworkUnitTestAssertion.Assert(enableDisableDataRepeater.IsLoaded, "Fail: Data repeater with enable disable rule applied within it is not loaded");
            SilverTextBox enableDisableFirstNameTextBox = enableDisableDataRepeater.GetComponentByID<SilverTextBox>("97841363-d9d9-4166-887c-13958836fc5e", 0);
            FrameworkUnitTestAssertion.Assert(enableDisableFirstNameTextBox.IsLoaded, "Fail: First Name text box within data repeater is not loaded");
            SilverTextBox enableDisableLastNameTextBox = enableDisableDataRepeater.GetComponentByID<SilverTextBox>("b874bb27-681b-4271-a8da-e40c9c9e34e3", 0);
            SilverNumberBox enableDisableAgeNumberBox = enableDisableDataRepeater.GetComponentByID<SilverNumberBox>("9c99d8b5-ca5c-4c54-8f3f-50efef6bd85b", 0);
            SilverNumberBox enableDisableHeightNumberBox = enableDisableDataRepeater.GetComponentByID<SilverNumberBox>("1a2b2209-ad78-4132-9f86-9d0521903f76", 0);

            // These load checks call IsDisabled with no wait for last name and height, while age
            // is checked with IsEnabledWithWait.
            FrameworkUnitTestAssertion.Assert(enableDisableLastNameTextBox.IsDisabled(), "Fail: Last Name text box is expected to be disabled on form load when rule evaluates false where control is marked as initially disabled and rule run at startup is kept as true");
            FrameworkUnitTestAssertion.Assert(enableDisableAgeNumberBox.IsEnabledWithWait(), "Fail: Age number box is expected to be enabled on form load even when rule evaluates false where control is marked as initially enabled and rule run at startup is kept as false");
            FrameworkUnitTestAssertion.Assert(enableDisableHeightNumberBox.IsDisabled(), "Fail: Height number box is expected to be disabled on form load even when rule evaluates false where control is marked as initially enabled and rule run at startup is kept as true");

            // "admin" is expected to enable age and height. Last name stays disabled because its
            // rule runs only at startup.
            enableDisableFirstNameTextBox.Text = "admin";
            enableDisableFirstNameTextBox.Tabout();
            FrameworkUnitTestAssertion.Assert(enableDisableLastNameTextBox.IsDisabled(), "Fail: Last Name text box is expected to be disabled even when rule evaluates true where control is marked as initially disabled and rule trigger at startup only");
            FrameworkUnitTestAssertion.Assert(enableDisableAgeNumberBox.IsEnabledWithWait(), "Fail: Age number box is expected to be enabled when rule evaluates true where control is marked as initially enabled and rule gets triggers on first name value change event");
            FrameworkUnitTestAssertion.Assert(enableDisableHeightNumberBox.IsEnabledWithWait(), "Fail: Height number box is expected to be enabled when rule evaluates true where control is marked as initially enabled and rule gets triggers on first name value change event");

            // "sam" is expected to disable age and height again, and last name is still disabled.
            enableDisableFirstNameTextBox.Text = "sam";
            enableDisableFirstNameTextBox.Tabout();
            FrameworkUnitTestAssertion.Assert(enableDisableLastNameTextBox.IsDisabled(), "Fail: Last Name text box is expected to be disabled even when rule evaluates true where control is marked as initially disabled and rule trigger at startup only");
            FrameworkUnitTestAssertion.Assert(enableDisableAgeNumberBox.IsDisabledWithWait(), "Fail: Age number box is expected to disable when rule evaluates false where control is marked as initially enabled and rule gets triggers on first name value change event");
            FrameworkUnitTestAssertion.Assert(enableDisableHeightNumberBox.IsDisabledWithWait(), "Fail: Height number box is expected to disable when rule evaluates false where control is marked as initially enabled and rule gets triggers on first name value change event");

            // Submits the fifth form and moves to the sixth and last form.
            nextButton.Click();
            flowPage.WaitUntilSpinnerGone();

            // Sixth form: behavior set from constant value and from flow data
            nextButton = flowPage.GetComponentByID<SilverButton>("54357c15-f5c9-429f-bbff-04e5fc9f8974");
            // The sixth form compares repeaters whose enabled or visible state is set from a
            // constant value with repeaters whose state is set from flow data. Its next button is
            // checked for load first.
            FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded, "Fail: Done button control is not loaded on the sixth form");

            // Constant-value repeaters: only the enabled and disabled ones are checked for load.
            // The hidden and visible ones are only checked for visibility.
            DataRepeater initiallyEnabledDataRepeater = flowPage.GetComponentByID<DataRepeater>("32761b27-1ef0-4680-8a8f-aa5508332974");
            FrameworkUnitTestAssertion.Assert(initiallyEnabledDataRepeater.IsLoaded, "Fail: Data repeater as initially enabled not loaded on the form");
            DataRepeater initiallyDisabledDataRepeater = flowPage.GetComponentByID<DataRepeater>("9de1640d-b501-4db8-9705-884301918928");
            FrameworkUnitTestAssertion.Assert(initiallyDisabledDataRepeater.IsLoaded, "Fail: Data repeater as initially disabled not loaded on the form");
            DataRepeater initiallyHiddenDataRepeater = flowPage.GetComponentByID<DataRepeater>("65015356-2629-4e02-82c2-6f186c9c051c");
            DataRepeater initiallyVisibleDataRepeater = flowPage.GetComponentByID<DataRepeater>("23f47e30-fab1-4bc6-bd54-907f271c14ed");

            // Each constant setting is checked once at load with no wait, so it must already be
            // applied when the page is ready.
            FrameworkUnitTestAssertion.Assert(!initiallyEnabledDataRepeater.IsDisabled(), "Fail: Data Repeater is expected to be enabled when control is marked as enabled from constant value but it is disabled");
            FrameworkUnitTestAssertion.Assert(initiallyDisabledDataRepeater.IsDisabled(), "Fail: Data Repeater is expected to be disabled when control is marked as enabled from constant value but it is enabled");
            FrameworkUnitTestAssertion.Assert(!initiallyHiddenDataRepeater.IsVisible(), "Fail: Data Repeater is expected to be hidden when control is marked as hidden from constant value but it is visible");
            FrameworkUnitTestAssertion.Assert(initiallyVisibleDataRepeater.IsVisible(), "Fail: Data Repeater is expected to be visible when control is marked as visible from constant value but it is hidden");

            // The flow-data repeaters follow the same pattern as the constant ones, with the same
            // load checks on only the enabled and disabled pair.
            DataRepeater flowDataEnabledDataRepeater = flowPage.GetComponentByID<DataRepeater>("f24a71a9-e36a-48c3-bc27-3a233e9c60ff");
            FrameworkUnitTestAssertion.Assert(flowDataEnabledDataRepeater.IsLoaded, "Fail: Data repeater as initially enabled from flow data not loaded on the form");
            DataRepeater flowDataDisabledDataRepeater = flowPage.GetComponentByID<DataRepeater>("3def0b5b-099a-44dc-82db-b77f3095c835");
            FrameworkUnitTestAssertion.Assert(flowDataDisabledDataRepeater.IsLoaded, "Fail: Data repeater as initially disabled from flow not loaded on the form");
            DataRepeater flowDataHiddenDataRepeater = flowPage.GetComponentByID<DataRepeater>("033940b6-9db2-4e82-9429-d34dd5d2d339");
            DataRepeater flowDataVisibleDataRepeater = flowPage.GetComponentByID<DataRepeater>("6104c9f9-c839-430c-83bf-15ba74a4f16c");

            // Flow-data settings are checked at load without a wait, the same way as the constant
            // ones.
            FrameworkUnitTestAssertion.Assert(!flowDataEnabledDataRepeater.IsDisabled(), "Fail: Data Repeater is expected to be enabled when control is marked as enabled from flow data but it is disabled");
            FrameworkUnitTestAssertion.Assert(flowDataDisabledDataRepeater.IsDisabled(), "Fail: Data Repeater is expected to be disabled when control is marked as disabled from flow data but it is enabled");
            FrameworkUnitTestAssertion.Assert(!flowDataHiddenDataRepeater.IsVisible(), "Fail: Data Repeater is expected to be hidden when control is marked as hidden from flow data but it is visible");
            FrameworkUnitTestAssertion.Assert(flowDataVisibleDataRepeater.IsVisible(), "Fail: Data Repeater is expected to be visible when control is marked as visible from flow data but it is hidden");

            // The textbox that feeds the rule acting on the flow-data repeaters. Its load is
            // checked directly before any value is typed.
            SilverTextBox ruleInputTextBox = flowPage.GetComponentByID<SilverTextBox>("f6313a54-8da6-4c52-a7b4-0c0e1b14b300");
            FrameworkUnitTestAssertion.Assert(ruleInputTextBox.IsLoaded, "Fail: Text box control is not loaded on the sixth form");

            // "admin" followed by a tab-out is expected to enable the repeater that flow data set
            // as disabled, and to show the one that flow data set as hidden. A rule that evaluates
            // true overrides the flow-data setting.
            ruleInputTextBox.Text = "admin";
            ruleInputTextBox.Tabout();
            FrameworkUnitTestAssertion.Assert(flowDataDisabledDataRepeater.IsEnabledWithWait(), "Fail: Data Repeater is expected to get enabled when rule evaluates true and control is marked as disabled from flow data");
            FrameworkUnitTestAssertion.Assert(flowDataHiddenDataRepeater.IsVisibleWithWait(), "Fail: Data Repeater is expected to be visible when rule evaluates true and control is marked as hidden from flow data");

            // "hello" makes the rule false, so the same two repeaters are expected to be disabled
            // and hidden again.
            ruleInputTextBox.Text = "hello";
            ruleInputTextBox.Tabout();
            FrameworkUnitTestAssertion.Assert(flowDataDisabledDataRepeater.IsDisabledWithWait(), "Fail: Data Repeater is expected to get disabled when rule evaluates false and control behavior is set from flow data");
            FrameworkUnitTestAssertion.Assert(flowDataHiddenDataRepeater.IsHiddenWithWait(), "Fail: Data Repeater is expected to be hidden when rule evaluates false and control behavior is set from flow data");

            // Ends the method by calling Assert on the holder that received every Execute-wrapped
            // check from the first two forms. It has to remain the last step so that all of those
            // checks come before it.
            exceptionHolder.Assert();
        }
    }
}
