/*
 * UI tests that open flow forms in a browser through WebTestRunner and check advanced data grids
 * through page-model objects. VisibilityRuleTest sets the mode of each grid, checks its enabled
 * and visible state at form load, then selects rows in one grid and checks that rules enable,
 * show, disable and hide the other grids in turn. It also checks grids whose state comes from flow
 * input values. KeyTriggersTest selects rows in a single-select grid, sends shortcut keys to it,
 * and checks that each key causes its trigger: moving focus, running the Done action, running
 * validation and running a data flow. Each step relies on the state left by the steps before it.
 */
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverAdvancedDataGridTest: BaseUnitTest
    {
        #region Test Methods

        /// <summary>
        /// Tests the visibility and enable rules of advanced data grids in each grid mode.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            // All page-model work runs inside this callback, which gets the Selenium driver from
            // WebTestRunner.
            WebTestRunner.RunTest(driver =>
            {
                string formModuleID = "da54e065-bffd-11e8-9c43-902b34b3f4ae";

                // Opens the form for this module ID and signs in with the test's UserId and
                // Password.
                var flowPage = new RunFlowPage(driver, formModuleID, UserId, Password);

                var enableFromInputButton = flowPage.GetComponentByID<SilverButton>("c45bd2cb-5b09-48dd-b392-71f201ba3a63");
                // SetDataGridMode tells the page model which mode the grid uses, so it knows how
                // to read and drive that grid. It returns the grid object, so one chained call
                // both finds and configures each grid.
                var singleSelect = flowPage.GetComponentByID<SilverAdvancedDataGrid>("344dd612-3588-4543-9d4a-16a9c63dcca6").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                var multiSelect = flowPage.GetComponentByID<SilverAdvancedDataGrid>("6d167473-b510-4634-9789-6918060be070").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                var multiSelectInfo = flowPage.GetComponentByID<SilverAdvancedDataGrid>("5c09cb3c-17c6-4adb-b2e0-588748d1e973").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                var outputAll = flowPage.GetComponentByID<SilverAdvancedDataGrid>("5c13c955-55c1-40d6-976b-c5658ccf36b9").SetDataGridMode(AdvancedDataGridMode.OutputAll);
                var outputAllInfo = flowPage.GetComponentByID<SilverAdvancedDataGrid>("0a1d933d-de9f-4cfa-b83d-d54798ef5658").SetDataGridMode(AdvancedDataGridMode.OutputAll);
                var inlineEdit = flowPage.GetComponentByID<SilverAdvancedDataGrid>("14fce481-c9a1-47be-afc1-0c42f2c12b52").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
                var singleSelectInfo = flowPage.GetComponentByID<SilverAdvancedDataGrid>("efe4d65d-fba0-4db0-a61c-b66320a96b9d").SetDataGridMode(AdvancedDataGridMode.SingleSelect);

                // Each grid gets the test's Culture before any grid is read or asserted on.
                singleSelect.Culture = Culture;
                multiSelect.Culture = Culture;
                multiSelectInfo.Culture = Culture;
                outputAll.Culture = Culture;
                outputAllInfo.Culture = Culture;
                inlineEdit.Culture = Culture;
                singleSelectInfo.Culture = Culture;

                // Only these four grids are checked for a loaded grid view. The Info grids and
                // singleSelectInfo get only visibility checks below.
                FrameworkUnitTestAssertion.Assert(singleSelect.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Single Select which triggers visibility rule does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(multiSelect.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as MultiSelect which is initially enabled but disable via rule at form load does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(outputAll.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll which is initially enabled with visibility rule run at startup as false does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(inlineEdit.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InlineEdit which is initially disabled and gets enable via rule does not loaded with grid view");


                // This checks that no action menu opens for the InlineEdit grid while it is
                // disabled at load.
                var contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsActionMenuNotDisplayed(5), "Delete action menu is shown for the Disabled Advanced Data grid as InlineEdit grid mode");
                // Load-time state: grids whose rule runs at startup are already disabled or
                // hidden. The OutputAll grids are still enabled and visible because their rule
                // does not run at startup. Grids marked initially disabled or hidden start that
                // way.
                FrameworkUnitTestAssertion.Assert(multiSelect.IsDisabled(), "'Run Rule At Startup' as True is not working. MultiSelect data grid is expected to be disable on form load but it is enable");
                FrameworkUnitTestAssertion.Assert(!multiSelectInfo.IsVisible(), "'Run Rule At Startup' as True is not working. MultiSelect data grid is expected to be hidden on form load but it is visible");
                FrameworkUnitTestAssertion.Assert(!outputAll.IsDisabled(), "'Run Rule At Startup' as False is not working. OutputAll data grid is expected to be enable on form load but it is disable");
                FrameworkUnitTestAssertion.Assert(outputAllInfo.IsVisible(), "'Run Rule At Startup' as False is not working. OutputAll data grid is expected to be visible on form load but it is hidden");
                FrameworkUnitTestAssertion.Assert(inlineEdit.IsDisabled(), "Inline data grid is expected to be disabled on form load but it is enable as control was Initially Disabled");
                FrameworkUnitTestAssertion.Assert(!singleSelectInfo.IsVisible(), "SingleSelect data grid is expected to be hidden on form load but it is visible as control was Initially Hidden");

                // Selecting the "Yamaha" row is the event the rules react to, and row "2" must be
                // reported as selected. The enable and visible checks after this depend on it.
                singleSelect.AdvancedGridView.SelectRowByText("Yamaha");
                FrameworkUnitTestAssertion.Assert(singleSelect.AdvancedGridView.HasRowSelectedWithWait("2", TimeSpan.FromSeconds(4)), "Fail : Unable to select third row by clicking on the text on the cell");

                // Each state change is given up to four seconds to appear, because the grids
                // change only after the rule runs following the selection.
                FrameworkUnitTestAssertion.Assert(multiSelect.IsEnabledWithWait(TimeSpan.FromSeconds(4)), "MultiSelect data grid is expected to get enabled when rule evaluates true but it is still disabled");
                FrameworkUnitTestAssertion.Assert(multiSelectInfo.IsVisibleWithWait(TimeSpan.FromSeconds(4)), "MultiSelect data grid is expected to get visible when rule evaluates true but it is still hidden");
                FrameworkUnitTestAssertion.Assert(inlineEdit.IsEnabledWithWait(TimeSpan.FromSeconds(4)), "Initially disabled Inline data grid is expected to get enabled when rule evaluates true but it is still disabled");
                FrameworkUnitTestAssertion.Assert(singleSelectInfo.IsVisibleWithWait(TimeSpan.FromSeconds(4)), "Initially hidden SingleSelect data grid is expected to get visible when rule evaluates true but it is still hidden");

                // Selecting "Honda" switches the rules to false, so the same grids are checked in
                // the other direction. This order matters: the grids were enabled or shown by the
                // "Yamaha" selection, so they can now be seen turning off.
                singleSelect.AdvancedGridView.SelectRowByText("Honda");
                FrameworkUnitTestAssertion.Assert(singleSelect.AdvancedGridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(4)),"Fail : Unable to select first row by clicking on the text on the cell");

                FrameworkUnitTestAssertion.Assert(multiSelect.IsDisabledWithWait(TimeSpan.FromSeconds(4)), "MultiSelect data grid is expected to get disabled when rule evaluates false but it is still enabled");
                FrameworkUnitTestAssertion.Assert(multiSelectInfo.IsHiddenWithWait(TimeSpan.FromSeconds(4)), "MultiSelect data grid is expected to get hidden when rule evaluates false but it is still visible");
                FrameworkUnitTestAssertion.Assert(inlineEdit.IsDisabledWithWait(TimeSpan.FromSeconds(4)), "Initially disabled Inline data grid is expected to get disabled when rule evaluates false but it is still enabled");
                FrameworkUnitTestAssertion.Assert(singleSelectInfo.IsHiddenWithWait(TimeSpan.FromSeconds(4)), "Initially hidden SingleSelect data grid is expected to get hidden when rule evaluates false but it is still visible");
                // outputAll is checked only now. It stayed enabled at load because its rule did
                // not run at startup, and it becomes disabled once the rule runs on this
                // selection.
                FrameworkUnitTestAssertion.Assert(outputAll.IsDisabledWithWait(TimeSpan.FromSeconds(4)), "OutputAll data grid is expected to get disabled when rule evaluates false but it is still enabled");
                FrameworkUnitTestAssertion.Assert(outputAllInfo.IsHiddenWithWait(TimeSpan.FromSeconds(4)), "OutputAll data grid is expected to get hidden when rule evaluates false but it is still visible");

                // Both grids are disabled at this point, so this checks the 'Hide values when
                // control is disable' setting. outputAll must show no data, while multiSelect,
                // with the setting false, must still show its values.
                FrameworkUnitTestAssertion.Assert(!outputAll.IsDataVisibleWithWait(TimeSpan.FromSeconds(4)), "Fail: Disabled data grid shows value even when 'Hide values when control is disable' is set as true.");
                FrameworkUnitTestAssertion.Assert(multiSelect.IsDataVisibleWithWait(TimeSpan.FromSeconds(4)), "Fail: Disabled data grid does not shows value even when 'Hide values when control is disable' is set as false.");

                // A second group of grids whose initial state comes from flow input values rather
                // than from rules triggered on the form.
                var checkFlowInput = flowPage.GetComponentByID<SilverAdvancedDataGrid>("79a56bf9-668c-41f0-976c-9c4cb1a8b73d")
                    .SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                var enableFromFlowInput = flowPage.GetComponentByID<SilverAdvancedDataGrid>("c370a7e7-faf6-4914-b411-669c99472501")
                    .SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                var hideFromFlowInput = flowPage.GetComponentByID<SilverAdvancedDataGrid>("8f5e3668-090c-469e-ab04-39a5c26551ab")
                    .SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                var disableFromFlowInput = flowPage.GetComponentByID<SilverAdvancedDataGrid>("f8c0440f-92c9-431e-934c-00c1bee6ff04")
                    .SetDataGridMode(AdvancedDataGridMode.MultipleSelect);

                // As with the first group, Culture is set before any assertion on these grids.
                checkFlowInput.Culture = Culture;
                enableFromFlowInput.Culture = Culture;
                hideFromFlowInput.Culture = Culture;
                disableFromFlowInput.Culture = Culture;

                // Expected states follow the flow inputs: the enable input is true, the hide input
                // is false, the disable input is false and the visible input is true. The
                // assertions check enabled, hidden, disabled and visible in that order.
                FrameworkUnitTestAssertion.Assert(!enableFromFlowInput.IsDisabled(), "Fail : Given true to its FlowInput then also advancedDataGridEnableFromFlowData is disabled on form ");
                FrameworkUnitTestAssertion.Assert(!hideFromFlowInput.IsVisible(), "Fail : Given false to its FlowInput then also advancedDataGridHiddenFromFlowData is displayed on form ");
                FrameworkUnitTestAssertion.Assert(disableFromFlowInput.IsDisabled(), "Fail : Given false to its FlowInput then also advancedDataGridDisableFromFlowData is enabled on form ");
                FrameworkUnitTestAssertion.Assert(checkFlowInput.IsVisible(), "Fail : Given true to its FlowInput then also advancedDataGridVisibleFromFlowData is not visible on form ");
            });
        }

        /// <summary>
        /// KeyTriggersTest run Done button using trigger types and run other context operation triggers key trigger
        /// </summary>
        [Test]
        public void KeyTriggersTest()
        {
            // Every key step selects a grid row and waits for that selection before it sends the
            // key. The result of each trigger is then checked on the button or the textbox.
            WebTestRunner.RunTest(driver =>
            {
                string formModuleID = "2f2673ed-1766-11ea-9ca5-902b34b3f4ae";
                var flowPage = new RunFlowPage(driver, formModuleID, UserId, Password);
                // This waits for the loading spinner to clear before looking up components, so the
                // checks that the textbox and button are loaded do not run against a form that is
                // still loading.
                flowPage.WaitUntilSpinnerGone();
                var textbox = flowPage.GetComponentByID<SilverTextBox>("c425d410-769a-4c77-b9b9-9b24cd0e2d5b");
                FrameworkUnitTestAssertion.Assert(textbox.IsLoaded, "Fail:Textbox not loaded on the form");
                var button = flowPage.GetComponentByID<SilverButton>("70d471bd-e818-49ba-9a4c-410f463a801d");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail:Button control not loaded on the form");
                var singleSelect = flowPage.GetComponentByID<SilverAdvancedDataGrid>("1b94eeb3-6048-4259-a04e-721cdad6bea2")
                    .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                // The grid view must be loaded before rows can be selected by ID.
                FrameworkUnitTestAssertion.Assert(singleSelect.AdvancedGridView.IsViewLoaded(), "Fail: Advanced Data Grid as Single Select whth key triggres applied on it does not loaded with grid view");
                // Rows "1" and "2" are selected in turn before each key. Up to ten seconds is
                // allowed for each selection to register before the key is sent to the grid.
                singleSelect.AdvancedGridView.SelectRowById("1");
                FrameworkUnitTestAssertion.Assert(singleSelect.AdvancedGridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(10)), "Fail: Second row does not get selected after clicking on the second row");
                // "G" is the GoToControl trigger, so focus must move to the Done button.
                singleSelect.AdvancedGridView.SendKey("G");
                FrameworkUnitTestAssertion.Assert(button.IsActiveWithWait(), "Trigger Type - GoToControl not working. Done button does not get focus when focusing on the data grid and pressing shortcut key.");
                singleSelect.AdvancedGridView.SelectRowById("2");
                FrameworkUnitTestAssertion.Assert(singleSelect.AdvancedGridView.HasRowSelectedWithWait("2", TimeSpan.FromSeconds(10)), "Fail: Third row does not get selected after clicking on the third row");
                // "T" is the TriggerAction trigger, which runs the Done button's action. The
                // textbox is still empty here, so a fatal validation with the message "Value
                // Should Be Admin" must appear.
                singleSelect.AdvancedGridView.SendKey("T");
                FrameworkUnitTestAssertion.Assert(textbox.HasValidationWithMessage("Value Should Be Admin"), "Fail: Trigger Type - TriggerAction not working. Fatal validation was expected on Text Box as no value is provided on it and done button was triggerd by pressing shotcut key");
                // The textbox is focused, checked to be active, given "admin", then tabbed out of.
                // This commits the value before the next trigger runs validation; without the
                // tab-out the "V" step would not see the new value.
                textbox.SetFocus();
                FrameworkUnitTestAssertion.Assert(textbox.IsActiveWithWait(), "Textbox does not get focus after setting focus on it");
                textbox.SendKey("admin");
                textbox.Tabout();
                singleSelect.AdvancedGridView.SelectRowById("1");
                FrameworkUnitTestAssertion.Assert(singleSelect.AdvancedGridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(10)), "Fail: Second row does not get selected after clicking on the second row");
                // "V" is the RunValidation trigger. With the value now set, the textbox's
                // validations must all clear.
                singleSelect.AdvancedGridView.SendKey("V");
                FrameworkUnitTestAssertion.Assert(textbox.WaitUntilAllValidationsGone(), "Fail: Trigger Type - RunValidation not working. Fatal validation is expected to be hidden from the Text Box after providing valid value and by pressing shotcut key validation rule should get trigger and evaluates as true");
                singleSelect.AdvancedGridView.SelectRowById("2");
                FrameworkUnitTestAssertion.Assert(singleSelect.AdvancedGridView.HasRowSelectedWithWait("2", TimeSpan.FromSeconds(10)), "Fail: Third row does not get selected after clicking on the third row");
                // "D" is the RunDataFlow trigger. The data flow must set the textbox to "Hello",
                // replacing the "admin" typed earlier.
                singleSelect.AdvancedGridView.SendKey("D");
                textbox.AssertUntilTextMatch("Hello", "Fail: Trigger Type - RunDataFlow not working. Data flow does not get trigger when pressing shotcut key, textbox value does not match.");
            });
        }
        #endregion
    }
}
