/*
 * Drives browser tests of combo box controls on running forms through a remote web driver, with
 * each test wrapping its steps in a delegate handed to WebTestRunner.RunTest. Each test opens a
 * RunFlowPage with a fixed identifier and calls WaitForPortalSpinner. It then finds controls with
 * GetComponentByID and checks them with FrameworkUnitTestAssertion.Assert. Paired tests share a
 * helper (DependentTest, OutcomeRule or FatalValidationRule), so the same checks run against two
 * differently identified pages. The helpers depend on order: each step relies on the control state
 * the previous step left, and after a button moves to another form the controls are looked up
 * again.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using NUnit.Framework;
using OpenQA.Selenium.Remote;


namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverComboWebTest : BaseUnitTest
    {
        /// <summary>
        /// Runs the complex-type combo checks first and then DependentTest on the same page, so
        /// this page must host the combo and label below as well as every control DependentTest
        /// looks up.
        /// </summary>
        [Test]
        public void DependencyTestUsingLegacyFormFlows()
        {
            // The delegate receives the RemoteWebDriver from WebTestRunner.RunTest, so every
            // lookup and assertion in this test runs in that one browser session.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "60deda6e-910f-11e9-9c7f-902b34b3f4ae");
                // The wait comes before any GetComponentByID call, so controls are looked up only
                // after it returns.
                runFlowPage.WaitForPortalSpinner(null);

                SilverCombo comboBox = runFlowPage.GetComponentByID<SilverCombo>("f30b4fda-278d-4f63-8acd-c5b3df6ecb4f");
                SilverLabel label = runFlowPage.GetComponentByID<SilverLabel>("c59bee40-bee6-4b0f-ab54-6f04dd1a558d");

                string selText = comboBox.Text; //this line is here just for to be able to include "selText" in the message of following assert. 
                // Both the combo and its label must start empty. The label check goes through
                // AssertUntilTextMatch instead of a single comparison, so a label that updates
                // late can still match.
                FrameworkUnitTestAssertion.Assert(comboBox.Text == string.Empty, "Fail: Expected no value to be selected on complexTypeComboBox, but getting selected value as '" + selText + "'.");
                label.AssertUntilTextMatch(string.Empty, "Fail: expected value is not displayed on complexTypeLabel.");

                //Testing first complex type dependency combo flow
                comboBox.Click();
                // The Click opens the list before SelectItem picks the entry. Picking 'SCR 950'
                // must then make the label show 'Yamaha'.
                comboBox.SelectItem("SCR 950");
                label.AssertUntilTextMatch("Yamaha", "Fail: expected value is not displayed on complexTypeLabel, after selecting 'SCR 950' from complexTypeComboBox list via data flow run at value change of input.");

                //Testing second complex type dependency combo flow
                comboBox.Click();
                // A second pick on the same combo replaces the first, so the label must switch
                // from 'Yamaha' to 'Kawasaki'. This shows the label follows each change, not only
                // the first one.
                comboBox.SelectItem("Z125 Pro");
                label.AssertUntilTextMatch("Kawasaki", "Fail: expected value is not displayed on complexTypeLabel, after selecting 'Z125 Pro' from complexTypeComboBox list via data flow run at value change of input.");

                // DependentTest gets this same page and starts from the state the steps above
                // left. It looks up its own controls by other identifiers.
                DependentTest(runFlowPage);
            });
        }

        /// <summary>
        /// Runs only the shared dependency sequence, on a page opened with a different identifier
        /// than the legacy test.
        /// </summary>
        [Test]
        public void DependencyTestUsingWithActiveFormFlows()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "121f1d07-8faa-11ea-9cc3-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner(null);
                DependentTest(runFlowPage);
            });
        }

        /// <summary>
        /// Takes a BasePage and is static, so both dependency tests can pass their RunFlowPage. On
        /// the first form it works with two parent and child combo pairs, an event button and a
        /// Done button. It then clicks Done and checks two combos whose lists come from flows,
        /// together with a text box, on the second form.
        /// </summary>
        public static void DependentTest(BasePage page)
        {
            SilverCombo comboBox1 = page.GetComponentByID<SilverCombo>("25867486-49a3-4c02-94a4-37006c6545d5");
            // Each control is asserted as loaded right after lookup, so a missing control fails
            // with its own message instead of at a later step.
            FrameworkUnitTestAssertion.Assert(comboBox1.IsLoaded, "Fail: First Parent Combo Box not loaded on first form");
            SilverCombo comboBox2 = page.GetComponentByID<SilverCombo>("1b93ce94-f2be-40b8-9e55-e7de2404abd7");
            FrameworkUnitTestAssertion.Assert(comboBox2.IsLoaded, "Fail: First Dependent Combo Box not loaded on first form");
            SilverCombo comboBox3 = page.GetComponentByID<SilverCombo>("ca30fc40-b385-43b3-a8ed-39e1017aae1a");
            FrameworkUnitTestAssertion.Assert(comboBox3.IsLoaded, "Fail: Second Parent Combo Box not loaded on first form");
            SilverCombo comboBox4 = page.GetComponentByID<SilverCombo>("bda46d0d-d7b9-46f3-998c-a3e0f7f39651");
            FrameworkUnitTestAssertion.Assert(comboBox4.IsLoaded, "Fail: Second Dependent Combo Box not loaded on first form");

            SilverEventButton startDataFlowBtn = page.GetComponentByID<SilverEventButton>("12f5c393-81d2-447b-bdd7-927615597999");
            SilverButton silverBtn = page.GetComponentByID<SilverButton>("17e43294-3f13-49aa-af4c-d805fe22e5a4");
            // This silverBtn is the first form's Done button. The same variable is reassigned
            // after navigation to the second form's Done button.
            FrameworkUnitTestAssertion.Assert(silverBtn.IsLoaded, "Fail: Done silver button not loaded on first form");            

            //Testing if the value is not selected in the parent first combo box on form load, Dependent First Child Combo Box should be empty.
            FrameworkUnitTestAssertion.Assert(comboBox1.HasValueWithWait("", TimeSpan.FromSeconds(5)), "Fail: First Parent Combo Box is expected to have no value as selected on form load but it has some value " + comboBox1.Text + " as selected.");
            // The Click opens the child's list so its items can be counted. With no parent value,
            // the child must have 0 items within five seconds.
            comboBox2.Click();
            FrameworkUnitTestAssertion.Assert(comboBox2.TotalItemsInListWithWait(0, TimeSpan.FromSeconds(5)), $"Fail: Dependent First Child Combo Box is expected to have no value on its list as no value is selected on First Parent Combo Box. Expected value on list: '0' but getting: '{comboBox2.TotalItemsInList}'.");

            //Testing if the value is selected in the parent combo box by opening the list 
            //and selecting the value from the list, Dependent First Child Combo Box should display the list as per its parent combo box selection
            comboBox1.Click();
            // Picking 'A' in the parent must fill the child with exactly 2 items. The count is
            // checked first, with a wait, and the names Apple and Ant after that.
            comboBox1.SelectItem("A");
            // The parent's list must close without another click before the child is inspected.
            FrameworkUnitTestAssertion.Assert(!comboBox1.IsListOpen(5), "Fail: Combo box list does not get closed by its own after selecting value from the list");
            FrameworkUnitTestAssertion.Assert(comboBox2.TotalItemsInListWithWait(2, TimeSpan.FromSeconds(5)), $"Fail: Item count on list does not match. Dependent First Child Combo Box does not get updated as per the selected value of First Parent Combo Box. Expected value on list: '2' but getting: '{comboBox2.TotalItemsInList}'.");
            FrameworkUnitTestAssertion.Assert(comboBox2.IsInList(new string[] { "Apple", "Ant" }), "Fail: Dependent First Child Combo Box value does not match as per the selection made on the First Parent Combo Box. Expected value on the list is 'Apple and Ant'.");

            //Testing if the value is selected in the parent combo box by opening the list 
            //and clicking on the cross icon to clear the value, Dependent First Child Combo Box value should be cleared too
            comboBox1.ClearDropDownValue();
            // ClearDropDownValue empties the parent. When the child's list is reopened it must
            // fall back from 2 items to 0.
            FrameworkUnitTestAssertion.Assert(comboBox1.HasValueWithWait("", TimeSpan.FromSeconds(5)), "Fail: Unable to clear value when clicked on the cross icon, selected item text does not match. Actual value: '" + comboBox1.Text + "' & Expected value as null.");
            comboBox2.Click();
            FrameworkUnitTestAssertion.Assert(comboBox2.TotalItemsInListWithWait(0, TimeSpan.FromSeconds(5)), $"Fail: Item count on list does not match. Dependent First Child Combo Box does not get updated when First Parent Combo Box selected value is cleared by clicking on the cross icon. Expected value on list: '0' but getting: '{comboBox2.TotalItemsInList}'.");

            //Testing if the value is selected in the parent combo box by opening the list 
            //and selecting the another value from the list by which parent combo box selected value is changed, Dependent First Child Combo Box should display the new list as per the updated value selected in its parent combo box
            comboBox1.Click();
            // Switching the parent from empty to 'C' must give the child 3 items: Cat, Car and
            // Cartar. The child's list is rebuilt for each parent value and does not keep the 'A'
            // entries.
            comboBox1.SelectItem("C");
            FrameworkUnitTestAssertion.Assert(!comboBox1.IsListOpen(5), "Fail: Combo box list does not get closed by its own after selecting value from the list");
            FrameworkUnitTestAssertion.Assert(comboBox2.TotalItemsInListWithWait(3, TimeSpan.FromSeconds(5)), $"Fail: Item count on list does not match. Dependent First Child Combo Box does not get updated as per the selected value of First Parent Combo Box. Expected value on list: '3' but getting: '{comboBox2.TotalItemsInList}'.");
            FrameworkUnitTestAssertion.Assert(comboBox2.IsInList(new string[] { "Cat", "Car", "Cartar" }), "Fail: Dependent First Child Combo Box value does not match as per the selection made on the First Parent Combo Box. Expected value on the list is 'Cat, Car and Cartar'.");

            //Testing dependent combobox behavior via a data flow. Value of first ParentComboBox is being updated via a flow. 
            //Parent's new value should set all dependent combo boxes. Expected behavior should be same the behavior 
            //we get on choosing values manually.
            startDataFlowBtn.Click();
            // The event button's run must leave the parent empty even though it held 'C'. The
            // child then has to return to 0 items, the same result as a manual clear.
            FrameworkUnitTestAssertion.Assert(comboBox1.HasValueWithWait("", TimeSpan.FromSeconds(5)), "Fail: Unable to set selected value as null via data flow, selected item text does not match. Actual value: '" + comboBox1.Text + "' & Expected value as null.");
            FrameworkUnitTestAssertion.Assert(comboBox2.TotalItemsInListWithWait(0, TimeSpan.FromSeconds(5)), $"Fail: Item count on list does not match. Dependent First Child Combo Box does not get updated when First Parent Combo Box selected value is cleared by clicking on the cross icon. Expected value on list: '0' but getting: '{comboBox2.TotalItemsInList}'.");

            //Testing if the list gets closed when clicked on the arrow to expand the silver combo box
            comboBox2.Click();
            // The assertion expects this click to leave the child's list closed, in line with its
            // message about clicking the arrow while the list is open.
            FrameworkUnitTestAssertion.Assert(!comboBox2.IsListOpen(3), "Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");

            // Typing 'B' and tabbing out must make 'B' the selected item, so typed text alone
            // commits a choice on the second parent.
            comboBox3.Text = "B";
            comboBox3.Tabout();
            FrameworkUnitTestAssertion.Assert(comboBox3.SelectedItem() == "B", "Fail: Selected item on secondParentComboBox is not matching to expected, when opening list by pressing down arrow key, expected 'B',but getting '" + comboBox3.SelectedItem() + "'");

            //Testing if the list gets closed when clicked on the arrow to expand the silver combo box
            comboBox3.Click();
            // After this click the second parent's list must be closed. Its child, whose message
            // names Flow as its list source, must then list exactly Bat and Ball for the parent
            // value 'B'.
            FrameworkUnitTestAssertion.Assert(!comboBox3.IsListOpen(5), "Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");
            FrameworkUnitTestAssertion.Assert(comboBox4.TotalItemsInListWithWait(2, TimeSpan.FromSeconds(5)), $"Fail: Item count on list does not match. Dependent Second Child Combo Box does not get updated as per the selected value of Second Parent Combo Box where dependent combo box has List Input Source as Flow. Expected value on list: '2' but getting: '{comboBox4.TotalItemsInList}'.");
            FrameworkUnitTestAssertion.Assert(comboBox4.IsInList(new string[] { "Bat", "Ball" }), "Fail: Dependent Second Child Combo Box value does not match as per the selection made on the Second Parent Combo Box. Expected value on the list is 'Bat and Ball'.");

            //checking combo box containing flows, whether value is 
            //directly exposed as input to the flows through select combo box component properties
            silverBtn.Click();
            // Clicking Done leads to the second form. The spinner wait comes before the new
            // lookups so they run against the loaded form.
            page.WaitUntilSpinnerGone();
            SilverCombo linkedFlowCombo1 = page.GetComponentByID<SilverCombo>("fe83542f-ca09-4a0a-8ca5-dc5f80c32b79");
            FrameworkUnitTestAssertion.Assert(linkedFlowCombo1.IsLoaded, "Fail: Combo Box with List Input Source as Flow and Flow Input Data - Source Type as TypedText not loaded on second form");
            SilverCombo linkedFlowCombo2 = page.GetComponentByID<SilverCombo>("dd18b154-faa9-4c41-a285-5686b05141d8");
            FrameworkUnitTestAssertion.Assert(linkedFlowCombo2.IsLoaded, "Fail: Combo Box with List Input Source as Flow and Flow Input Data - Source Type as Expose as Form Input not loaded on second form");
            SilverTextBox silverTextBox = page.GetComponentByID<SilverTextBox>("2a4e9311-0c39-4c07-b72e-b7c2c49c3dd5");
            FrameworkUnitTestAssertion.Assert(silverTextBox.IsLoaded, "Fail: Text box not loaded on second form");
            // Reusing silverBtn for the second form's Done button matters because the focus check
            // after the text box tab-out asserts on this button.
            silverBtn = page.GetComponentByID<SilverButton>("a2be689e-47ed-4e45-ad12-beb22d77c50c");
            FrameworkUnitTestAssertion.Assert(silverBtn.IsLoaded, "Fail: Done silver button not loaded on second form");

            //send keys for silver combo containing flow and source type as 'TypedText'
            linkedFlowCombo1.Text = "A";  //send keys
            // Setting Text types the keys. The list must open from typing alone, and 'A' must give
            // 2 items (Apple, Ant), the same data the first parent and child pair showed.
            FrameworkUnitTestAssertion.Assert(linkedFlowCombo1.IsListOpen(10), "Fail: Suggestion list is not displayed after performing send keys on the combo box when combo box has List Input Source as Flow and Flow Input Data - Source Type as TypedText");
            FrameworkUnitTestAssertion.Assert(linkedFlowCombo1.TotalItemsInListWithWait(2, TimeSpan.FromSeconds(10)), $"Fail: Item count on list does not match. Self Dependent Combo Box does not get updated as per the typed text when combo box has List Input Source as Flow and Flow Input Data - Source Type is TypedText. Expected value on list: '2' but getting: '{linkedFlowCombo1.TotalItemsInList}'.");
            FrameworkUnitTestAssertion.Assert(linkedFlowCombo1.IsInList(new string[] { "Apple", "Ant" }), "Fail: Drop down list value does not match as per the typed text on the combo box which has List Input Source as Flow and Flow Input Data - Source Type is TypedText. Expected value on the list is 'Apple and Ant'.");
            linkedFlowCombo1.ClearDropDownValue(); //focuing on again silver combo not wise idea, blur event triggers
            // The value must be empty before 'C' is typed, so the second list (Cat, Car, Cartar)
            // follows the new text only.
            FrameworkUnitTestAssertion.Assert(linkedFlowCombo1.HasValueWithWait("", TimeSpan.FromSeconds(10)), "Fail: Unable to clear value by clicking on the cross icon. Actual value: '" + linkedFlowCombo1.Text + "' & Expected value as null.");
            linkedFlowCombo1.Text = "C";  //send keys
            FrameworkUnitTestAssertion.Assert(linkedFlowCombo1.IsListOpen(10), "Fail: Suggestion list is not displayed after performing send keys on the combo box for the second time when combo box has List Input Source as Flow and Flow Input Data - Source Type as TypedText.");
            FrameworkUnitTestAssertion.Assert(linkedFlowCombo1.TotalItemsInListWithWait(3, TimeSpan.FromSeconds(10)), $"Fail: Item count on list does not match. Self Dependent Combo Box does not get updated as per the typed text for the second time when combo box has List Input Source as Flow and Flow Input Data - Source Type is TypedText. Expected value on list: '3' but getting: '{linkedFlowCombo1.TotalItemsInList}'.");
            FrameworkUnitTestAssertion.Assert(linkedFlowCombo1.IsInList(new string[] { "Cat", "Car", "Cartar" }), "Fail: Drop down list value does not match as per the typed text on the combo box for the second time which has List Input Source as Flow and Flow Input Data - Source Type is TypedText. Expected value on the list is 'Cat, Car and Cartar'.");

            //checking combo box containing flow and source type as 'Expose as Form Input'
            linkedFlowCombo2.Click();
            // Opening this combo with no typing must already list Apple and Ant. Its list input
            // comes from a form input, not from typed text.
            FrameworkUnitTestAssertion.Assert(linkedFlowCombo2.IsListOpen(10), "Fail: Suggestion list is not displayed after clicking on the drop down arrow when combo box has List Input Source as Flow and Flow Input Data - Source Type as Expose as Form Input");
            FrameworkUnitTestAssertion.Assert(linkedFlowCombo2.TotalItemsInListWithWait(2, TimeSpan.FromSeconds(10)), $"Fail: Item count on list does not match. Combo Box does not get value when its List Input Source is Flow and Flow Input Data - Source Type is Expose as Form Input. Expected value on list: '2' but getting: '{linkedFlowCombo2.TotalItemsInList}'.");
            FrameworkUnitTestAssertion.Assert(linkedFlowCombo2.IsInList(new string[] { "Apple", "Ant" }), "Fail: Drop down list value does not match as per value provided at form input level when the combo box has List Input Source as Flow and Flow Input Data - Source Type is Expose as Form Input. Expected value on the list is 'Apple and Ant'.");
            linkedFlowCombo2.Click();
            // A second click on the arrow must close the list before the text box is changed.
            FrameworkUnitTestAssertion.Assert(!linkedFlowCombo2.IsListOpen(5), "Fail: Suggestion list does not get closed after clicking on the arrow button");
            // Typing 'C' in the text box is what changes this combo's list. After the tab-out and
            // the focus check, reopening the combo must show 3 items: Cat, Car and Cartar.
            silverTextBox.Text = "C";
            silverTextBox.Tabout(); // Set focus to the button so that list gets blur.
            FrameworkUnitTestAssertion.Assert(silverBtn.IsActiveWithWait(), "Fail: Done button does not have focus after tabbing out from the text box.");
            linkedFlowCombo2.Click();
            FrameworkUnitTestAssertion.Assert(linkedFlowCombo2.IsListOpen(10), "Fail: Suggestion list is not displayed after clicking on the drop down arrow when combo box has List Input Source as Flow and Flow Input Data - Source Type as Expose as Form Input");
            FrameworkUnitTestAssertion.Assert(linkedFlowCombo2.TotalItemsInListWithWait(3, TimeSpan.FromSeconds(10)), $"Fail: Item count on list does not match. Combo Box does not get value when its List Input Source is Flow and Flow Input Data - Source Type is Expose as Form Input. Expected value on list: '3' but getting: '{linkedFlowCombo2.TotalItemsInList}'.");
            FrameworkUnitTestAssertion.Assert(linkedFlowCombo2.IsInList(new string[] { "Cat", "Car", "Cartar" }), "Fail: Drop down list value does not match as per value provided at form input level when the combo box has List Input Source as Flow and Flow Input Data - Source Type is Expose as Form Input. Expected value on the list is 'Cat, Car and Cartar'.");
         }

        /// <summary>
        /// Both the combo and the button must show the required-field message before any value is
        /// entered. Selecting 'B' must then clear the validations from both.
        /// </summary>
        [Test]
        public void RunAssumingOutcomeTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "543232c0-930a-11ea-9cc3-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner(null);

                SilverCombo comboBox=runFlowPage.GetComponentByID<SilverCombo>("e6ae5f78-1ae0-449d-ba63-3a2d9f89aa14");
                FrameworkUnitTestAssertion.Assert(comboBox.IsLoaded, "Fail: ComboBox not loaded on form");
                SilverButton btn=runFlowPage.GetComponentByID<SilverButton >("524145bc-7991-4c42-a4dc-ab14f0ca4246");
                FrameworkUnitTestAssertion.Assert(btn.IsLoaded, "Fail: Button not loaded on form");
                // If 'Run Assuming Outcome' gets set on form field then fatal rule in the active form flow gets trigger without
                // entering the value in the required combo box.
                FrameworkUnitTestAssertion.Assert(comboBox.HasValidationWithMessage("'selectedComboBox' must be specified"), "Fail: Validation is not shown on the combo box. 'Run Assuming Outcome' does not work.");
                // The same message text is expected on the button as on the combo, so the
                // validation is checked on both controls.
                FrameworkUnitTestAssertion.Assert(btn.HasValidationWithMessage("'selectedComboBox' must be specified"), "Fail: Validation is not shown on the button. 'Run Assuming Outcome' does not work.");
                //entering value in combo box
                comboBox.SelectItem("B");
                // WaitUntilAllValidationsGone returns a flag that is asserted. Validation must
                // clear on the combo and, on the next line, on the button.
                FrameworkUnitTestAssertion.Assert(comboBox.WaitUntilAllValidationsGone(),"Fail: Validation should get remove from comboBox after selecting any value from the list");
                FrameworkUnitTestAssertion.Assert(btn.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from button after selecting any value from the list.");
            });
        }

        /// <summary>
        /// Pairs with the next test. Both pass their page to OutcomeRule and differ only in the
        /// identifier given to RunFlowPage.
        /// </summary>
        [Test]
        public void OutcomeRuleTestWithLegacyFormRules()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "002ea893-8d8b-11ea-9cc3-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner(null);
                OutcomeRule(runFlowPage);
            });
        }

        [Test]
        public void OutcomeRuleTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "bd5edb92-8d85-11ea-9cc3-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner(null);
                OutcomeRule(runFlowPage);
            });
        }
        /// <summary>
        /// Checks four combos, one after another: value type and complex type, each with a
        /// value-change and a selection-change trigger. For each one it selects an entry and waits
        /// for the form submit, then looks up the Previous button. When found, the button shows the
        /// outcome rule fired, and for the first three combos clicking it returns to the form
        /// holding the next combo.
        /// </summary>
        private void OutcomeRule(RunFlowPage runFlowPage)
        {
            // One identifier serves every Previous lookup, because each outcome is expected to
            // reach a form with this same button.
            string previousBtnID = "3dbf6e83-83a6-4669-8c23-227713033174";
            //test not active rules by providing silver combo of value type
            SilverCombo comboBox = runFlowPage.GetComponentByID<SilverCombo>("188d57f6-c957-45f5-8760-409c51305c69");
            FrameworkUnitTestAssertion.Assert(comboBox.IsLoaded, "Fail: Silver Combo with value type which triggers outcome rule on value change event does not load on form");
            // Selecting the entry is the only action. The submit that follows has to come from the
            // combo's own rule trigger.
            comboBox.SelectItem("63");
            runFlowPage.WaitForFormSubmit();
            // The lookup happens after WaitForFormSubmit, because the button is expected only on
            // the form the outcome reaches.
            SilverButton btn = runFlowPage.GetComponentByID<SilverButton >(previousBtnID);
            FrameworkUnitTestAssertion.Assert(btn.IsLoaded, "Fail: Previous button not loaded, outcome rule does not get trigger via 'Run Rule On Value Change' event from silver combo of value type");
            btn.Click();
            // Waiting for the submit after going back lets the next combo be found. Each step uses
            // a fresh GetComponentByID call instead of a handle from an earlier form.
            runFlowPage.WaitForFormSubmit();
            comboBox = runFlowPage.GetComponentByID<SilverCombo>("bb022af3-d4a7-4182-99bf-74570d5bfe8b");
            FrameworkUnitTestAssertion.Assert(comboBox.IsLoaded, "Fail: Silver Combo with value type which triggers outcome rule on selection change event does not load on form");
            comboBox.SelectItem("96");
            runFlowPage.WaitForFormSubmit();
            btn = runFlowPage.GetComponentByID<SilverButton >(previousBtnID);
            FrameworkUnitTestAssertion.Assert(btn.IsLoaded, "Fail: Previous button not loaded, outcome rule does not get trigger via 'Selection Change' event from silver combo of value type");
            btn.Click();
            runFlowPage.WaitForFormSubmit();
            //test not active rules by providing silver combo of complex type
            comboBox = runFlowPage.GetComponentByID<SilverCombo>("6d8f8801-cf6f-400b-a07e-de2716495865");
            FrameworkUnitTestAssertion.Assert(comboBox.IsLoaded, "Fail: Silver Combo with complex type which triggers outcome rule on value change event does not load on form");
            comboBox.SelectItem("29");
            runFlowPage.WaitForFormSubmit();
            btn = runFlowPage.GetComponentByID<SilverButton >(previousBtnID);
            FrameworkUnitTestAssertion.Assert(btn.IsLoaded, "Fail: Previous button not loaded, outcome rule does not get trigger via 'Run Rule On Value Change' event from silver combo of complex type");
            btn.Click();
            runFlowPage.WaitForFormSubmit();
            // For the last combo the sequence ends with the Previous button's load check.
            comboBox = runFlowPage.GetComponentByID<SilverCombo>("fa9b20d6-45b5-4149-91b5-faabaa84398c");
            FrameworkUnitTestAssertion.Assert(comboBox.IsLoaded, "Fail: Silver Combo with complex type which triggers outcome rule on selection change event does not load on form");
            comboBox.SelectItem("27");
            runFlowPage.WaitForFormSubmit();
            btn = runFlowPage.GetComponentByID<SilverButton >(previousBtnID);
            FrameworkUnitTestAssertion.Assert(btn.IsLoaded, "Fail: Previous button not loaded, outcome rule does not get trigger via 'Selection Change' event from silver combo of complex type");
        }

        /// <summary>
        /// Pairs with the next test. Both pass their page to FatalValidationRule and differ only in
        /// the identifier given to RunFlowPage.
        /// </summary>
        [Test]
        public void FatalValidationRuleTestWithLegacyFormRules()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "1b4de5c3-9171-11ea-9cc3-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner(null);
                FatalValidationRule(runFlowPage);
            });
        }

        /// <summary>
        /// Uses the same FatalValidationRule sequence as the legacy-rules test, on a page opened
        /// with its own identifier.
        /// </summary>
        [Test]
        public void FatalValidationRuleTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "ecdc05ac-9173-11ea-9cc3-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner(null);
                FatalValidationRule(runFlowPage);
            });
        }
    }
}
