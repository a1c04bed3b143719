/*
 * Drives a browser through several run-flow pages to test a tree editor form control from end to
 * end. Each test passes a lambda to WebTestRunner.RunTest, which supplies the Selenium driver. The
 * lambda opens a RunFlowPage by its identifier string and gets typed component wrappers from it
 * with GetComponentByID. The tests check that components loaded, click or expand tree nodes, send
 * keys or set values on neighbouring controls, and then assert on selection, visibility,
 * validation, data-flow updates and CSS. Where a button is clicked, WaitForFormSubmit is called
 * before any control shown after the submit is looked up, so the order click, wait, look up must
 * be kept. The class holds no fields, and each test builds its own page from its own identifier.
 */
using TorveNor;
using TorveNor.Design.Flow;
using System;
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    /// <summary>
    /// Tags the fixture with the two category strings 'Form Controls' and 'Form Input Controls' for
    /// the framework's own grouping, while NUnit's TestFixture marks the class so its tests are
    /// discovered.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Input Controls")]
    [TestFixture]
    public class SilverTreeEditorTest : BaseUnitTest
    {
        /// <summary>
        /// Checks two tree editors on one form. The first starts with 'Punjab' selected. The second
        /// builds its tree from flow input and must open with an expanded level of 1. After the
        /// selections are changed to Thane and Alphonso and Done is clicked, the result text boxes
        /// must show each selected path.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // All browser work runs inside this lambda, and RunTest hands in the driver, so
            // nothing in the lambda creates or disposes it.
            WebTestRunner.RunTest(driver =>
            {
                // The component identifiers used below must come from the form this flow shows, so
                // changing the flow identifier means changing them too.
                RunFlowPage flowAdapterTestPage = new RunFlowPage(driver, "3c670b4d-0290-11e9-9e94-902b34b80ee3");
				// Each lookup is followed by an IsLoaded assertion, so a missing control fails
				// with its own message before any interaction reaches it.
				SilverTreeEditor comboboxControl1 = flowAdapterTestPage.GetComponentByID<SilverTreeEditor>("78b02305-e28a-4346-9be4-d2ba0205e70c");
                FrameworkUnitTestAssertion.Assert(comboboxControl1.IsLoaded, "Fail: SilverTreeEditor with static value is not loaded on form.");
				SilverTreeEditor comboboxControl2 = flowAdapterTestPage.GetComponentByID<SilverTreeEditor>("f1185c81-8b26-4c52-827d-8b0f90d4334e");
                FrameworkUnitTestAssertion.Assert(comboboxControl2.IsLoaded, "Fail: SilverTreeEditor is not loaded on form.");
				SilverButton buttonControl = flowAdapterTestPage.GetComponentByID<SilverButton>("11e61f7e-2c01-4765-ade9-736ccd2d232d");
                FrameworkUnitTestAssertion.Assert(buttonControl.IsLoaded, "Fail: SilverButton is not loaded on form.");
                // Check selected node
                FrameworkUnitTestAssertion.Assert(comboboxControl1.TreeView.SelectedNode == "Punjab", 
                                                $"Fail: Selected node value does not matched. Expected is 'Punjab' and actual is '{comboboxControl1.TreeView.SelectedNode}'.");
				// The second editor is checked for its expanded level, not its selection, because
				// its tree comes from the flow rather than from a static value.
				FrameworkUnitTestAssertion.Assert(comboboxControl2.ExpandedLevel == 1,
												$"Fail: Expanded level of the tree view which take the input from the flow does not matched. Expected is '1' and actual is '{comboboxControl2.ExpandedLevel}'");
                // Check root nodes
                List<string> expectedNodes = new List<string> { "Maharashtra", "Punjab" };
                // SequenceEqual makes this check order-sensitive: the roots must come back as
                // Maharashtra then Punjab, so a result of Punjab then Maharashtra would fail even
                // though it holds the same names.
                List<string> actualNodes = comboboxControl1.TreeView.GetRootNodes();
                FrameworkUnitTestAssertion.Assert(expectedNodes.SequenceEqual(actualNodes), "Fail: Nodes value does not matched.");
                // Expand tree Maharashtra and click in thane
                comboboxControl1.TreeView.Expand("Maharashtra").Click("Thane");
                FrameworkUnitTestAssertion.Assert(comboboxControl1.TreeView.SelectedNode == "Thane", 
                                                $"Fail: Selected node value does not matched. Expected is 'Thane' and actual is '{comboboxControl1.TreeView.SelectedNode}'.");
                 // Check child nodes
                expectedNodes.Clear();
                // Both lists are cleared, and expectedNodes is refilled in place, while
                // actualNodes is replaced by the new list that GetChildrenNodes returns.
                actualNodes.Clear();
                expectedNodes.Add("Mumbai");
                expectedNodes.Add("Thane");
                // The children of Maharashtra must be exactly Mumbai then Thane, in that order.
                actualNodes = comboboxControl1.TreeView.GetChildrenNodes("Maharashtra");
                FrameworkUnitTestAssertion.Assert(expectedNodes.SequenceEqual(actualNodes), "Fail: Nodes value does not matched.");                
                // check tree expanded as 1 node while loading in first time
                expectedNodes.Clear();
                actualNodes.Clear();
                expectedNodes.Add("Game");
                expectedNodes.Add("Fruit");
                // For the second editor the roots must be Game then Fruit, in that order, read
                // without any Expand call first.
                actualNodes = comboboxControl2.TreeView.GetRootNodes();
                FrameworkUnitTestAssertion.Assert(expectedNodes.SequenceEqual(actualNodes), "Fail: Nodes value does not matched.");
                // Expand Fruit tree and verify selected value
                comboboxControl2.TreeView.Expand("Mango").Click("Alphonso");                
                // Alphonso must be the selected node after the click, and its full path is what
                // the second result box is checked for after submit.
                FrameworkUnitTestAssertion.Assert(comboboxControl2.TreeView.SelectedNode == "Alphonso",
                                                $"Fail: Selected node value does not matched. Expected is 'Alphonso' and actual is '{comboboxControl2.TreeView.SelectedNode}'.");
                // Click on Done button
                buttonControl.Click();
                // The result text boxes are looked up only after this wait, so the lookups run
                // once the submit has completed.
                flowAdapterTestPage.WaitForFormSubmit();
				SilverTextBox resultTextBox1 = flowAdapterTestPage.GetComponentByID<SilverTextBox>("a01abcaa-c4d3-41e3-8b3c-721668e94843");
				SilverTextBox resultTextBox2 = flowAdapterTestPage.GetComponentByID<SilverTextBox>("11e7c6e5-6732-4c9c-a587-4088a4c30a96");
                FrameworkUnitTestAssertion.Assert(resultTextBox1.IsLoaded, "Fail: SilverTextBox as 'mappedStaticValueTextbox' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(resultTextBox2.IsLoaded, "Fail: SilverTextBox as 'mappedFlowInputValueTextbox' is not loaded on form.");
                // The expected texts follow the selections made above, root first and joined with
                // '/': Thane under Maharashtra gives 'Maharashtra/Thane', and Alphonso gives the
                // three-level 'Fruit/Mango/Alphonso'.
                resultTextBox1.AssertUntilTextMatch("Maharashtra/Thane", "Value does not mapped correctly.");
                resultTextBox2.AssertUntilTextMatch("Fruit/Mango/Alphonso", "Value does not mapped correctly");
            });
        }

        /// <summary>
        /// Checks that tree editors start with their configured visibility and enabled state. It
        /// also checks that a selection in the third editor changes the state of two others. With
        /// Hockey selected, the fourth must be disabled and the fifth hidden. With Cricket
        /// selected, the fifth must be visible and the fourth enabled.
        /// </summary>
        [Test]
        public void VisibilityTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage flowAdapterTestPage = new RunFlowPage(driver, "25d30778-0381-11e9-9e94-902b34b80ee3");                    
                SilverTreeEditor comboboxControl1 = flowAdapterTestPage.GetComponentByID<SilverTreeEditor>("af922832-57c8-4ed6-9826-94ac027ada29");                
                SilverTreeEditor comboboxControl2 = flowAdapterTestPage.GetComponentByID<SilverTreeEditor>("0015084a-904e-4518-b4a8-7b54a3b12548");
				SilverTreeEditor comboboxControl3 = flowAdapterTestPage.GetComponentByID<SilverTreeEditor>("8ab3e4d5-a748-41b1-9b79-a4204cea31eb");
				SilverTreeEditor comboboxControl4 = flowAdapterTestPage.GetComponentByID<SilverTreeEditor>("e9f71113-5a73-420d-ab10-8741ed3f8f45");
				SilverTreeEditor comboboxControl5 = flowAdapterTestPage.GetComponentByID<SilverTreeEditor>("00e23cbb-551d-459a-a5c4-3a5e97c5b6fc");                                                           
                SilverButton buttonControl = flowAdapterTestPage.GetComponentByID<SilverButton>("88ca0701-68d1-401d-881d-de803a6f1051");                
                // Initially check Visible and Enable of the tree view
                FrameworkUnitTestAssertion.Assert(comboboxControl2.IsVisibleWithWait(), "Initially Visible as true is not working on tree view form control.");
				FrameworkUnitTestAssertion.Assert(comboboxControl2.IsDisabledWithWait(), "Initially Enable as false is not working on tree view form control.");
                FrameworkUnitTestAssertion.Assert(comboboxControl1.IsVisibleWithWait(), "Initially Visible as true is not working on tree view form control.");
                FrameworkUnitTestAssertion.Assert(comboboxControl1.IsEnabledWithWait(), "Initially Enable as true is not working on tree view form control.");
                // Change selection in the tree and verify changes in Enable and visible
				comboboxControl3.TreeView.Expand("Game").Click("Hockey");
				FrameworkUnitTestAssertion.Assert(comboboxControl4.IsDisabledWithWait(), "Initially Enable as false is not working on tree view form control.");
                FrameworkUnitTestAssertion.Assert(comboboxControl5.IsHiddenWithWait(), "Initially Enable as false is not working on tree view form control.");    
				// Game was expanded by the previous step, so Cricket is clicked directly, and this
				// selection must reverse both effects.
				comboboxControl3.TreeView.Click("Cricket");
                FrameworkUnitTestAssertion.Assert(comboboxControl5.IsVisibleWithWait(), "Initially Enable as false is not working on tree view form control.");
				FrameworkUnitTestAssertion.Assert(comboboxControl4.IsEnabledWithWait(), "Initially Enable as false is not working on tree view form control.");  
            });
        }

        /// <summary>
        /// Submits the form first, so that required, overridden-message and rule-based validations
        /// all show. It then checks that Hockey brings the rule message back and that Cricket
        /// clears it. Finally, it checks that picking a child node in the first two editors clears
        /// their required and override messages.
        /// </summary>
        [Test]
        public void ValidationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage flowAdapterTestPage = new RunFlowPage(driver, "6302baab-0387-11e9-9e94-902b34b80ee3");
                SilverTreeEditor comboboxControl1 = flowAdapterTestPage.GetComponentByID<SilverTreeEditor>("432ce5ac-4617-4f89-bd2a-24df28c4b5c4");
                FrameworkUnitTestAssertion.Assert(comboboxControl1.IsLoaded, "Fail: SilverTreeEditor as 'requiredValidationTreeView' is not loaded on form.");
                // A DataName is set on the first editor, which is later checked with
                // HasRequiredValidation. KeyTriggersTest does the same for its checkbox list.
                comboboxControl1.DataName = "selected requiredValidationTreeView";
				SilverTreeEditor comboboxControl2 = flowAdapterTestPage.GetComponentByID<SilverTreeEditor>("556c49de-82ab-46d7-918f-5d6ea7a4630f");
                FrameworkUnitTestAssertion.Assert(comboboxControl2.IsLoaded, "Fail: SilverTreeEditor as 'overrideValidationMessage' is not loaded on form.");
				SilverTreeEditor comboboxControl3 = flowAdapterTestPage.GetComponentByID<SilverTreeEditor>("3b19244a-2e11-4304-a8c5-589403d8f9ed");
                FrameworkUnitTestAssertion.Assert(comboboxControl3.IsLoaded, "Fail: SilverTreeEditor as 'validationOnTreeViewByRule' is not loaded on form.");
				SilverTreeEditor comboboxControl4 = flowAdapterTestPage.GetComponentByID<SilverTreeEditor>("562b1b58-d0ab-49e0-ab5e-aa4c16205c8e");
                FrameworkUnitTestAssertion.Assert(comboboxControl4.IsLoaded, "Fail: SilverTreeEditor as 'validationOnTreeViewByFlow' is not loaded on form.");
				SilverButton buttonControl = flowAdapterTestPage.GetComponentByID<SilverButton>("8c6a63fb-5aaf-4888-b937-ea12c1aa11ae");
                FrameworkUnitTestAssertion.Assert(buttonControl.IsLoaded, "Fail: SilverButton is not loaded on form.");
                // The editor wrappers fetched before this click are reused after the wait.
                // BasicTest, by contrast, looks up new controls after its submit.
                buttonControl.Click();
                flowAdapterTestPage.WaitForFormSubmit();
                // Assert Required Validation
                FrameworkUnitTestAssertion.Assert(comboboxControl1.HasRequiredValidation(), "Fail: Required validation does not visible on the tree view.");
                // Assert Override validation message
                FrameworkUnitTestAssertion.Assert(comboboxControl2.HasValidationWithMessage("Any fruit should be selected"), "Fail: override validation message does not mathced on the tree view.");
                // Verify by outcome rule trigger
                FrameworkUnitTestAssertion.Assert(comboboxControl3.HasValidationWithMessage("Game should be 'Cricket'"), "Fail: Validation does not appear on the tree view after triggering validation rule by outcome trigger(i.e; done button click)");
                // The fourth editor must show the same message as the third and also report it as
                // a warning, which is the difference between the two rule setups.
                FrameworkUnitTestAssertion.Assert(comboboxControl4.HasValidationWithMessage("Game should be 'Cricket'"), "Fail: Warning validation does not appear on the tree view after triggering validation rule by outcome trigger(i.e; done button click)");
                FrameworkUnitTestAssertion.Assert(comboboxControl4.HasWarningValidations(), "Fail: Warning validation does not appear on the tree view after triggering validation rule by outcome trigger(i.e; done button click)");
                // Verify by selection change rule
                comboboxControl3.TreeView.Expand("Game").Click("Hockey");
                FrameworkUnitTestAssertion.Assert(comboboxControl3.HasValidationWithMessage("Game should be 'Cricket'"), "Fail: Validation does not appear on the tree view after triggering validation rule by selection change");
                comboboxControl4.TreeView.Expand("Game").Click("Hockey");
                FrameworkUnitTestAssertion.Assert(comboboxControl4.HasValidationWithMessage("Game should be 'Cricket'"), "Fail: Validation does not appear on the tree view after triggering validation rule by selection change");
                FrameworkUnitTestAssertion.Assert(comboboxControl4.HasWarningValidations(), "Fail: Warning validation does not appear on the tree view after triggering validation rule by selection change");
                // Atfer rectified error
                comboboxControl3.TreeView.Click("Cricket");
                FrameworkUnitTestAssertion.Assert(comboboxControl3.WaitUntilAllValidationsGone(), "Fail: Validation still appear on the tree view after triggering validation rule by selection change with valid value.");
                comboboxControl4.TreeView.Click("Cricket");
                FrameworkUnitTestAssertion.Assert(comboboxControl4.WaitUntilAllValidationsGone(), "Fail: Validation still appear on the tree view after triggering validation rule by selection change with valid value.");
                // Check validation on the the change off specific value
				comboboxControl1.TreeView.Expand("Maharashtra").Click("Mumbai");
                FrameworkUnitTestAssertion.Assert(comboboxControl1.WaitUntilAllValidationsGone(), "Fail: Validation still appear on the tree view after triggering validation rule by selection change.");
				comboboxControl2.TreeView.Expand("Fruit").Click("Mango");
                FrameworkUnitTestAssertion.Assert(comboboxControl2.WaitUntilAllValidationsGone(), "Fail: Validation still appear on the tree view after triggering validation rule by selection change.");
            });
        }

        /// <summary>
        /// Checks that a selection alone moves the flow forward. No button is clicked, yet after
        /// Cricket is chosen under Game the test waits for a submit and reads 'Game/Cricket' from
        /// the result text box.
        /// </summary>
        [Test]
        public void OutcomeRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage flowAdapterTestPage = new RunFlowPage(driver, "00b0a2d1-04ee-11e9-9e96-902b34b80ee3");
                SilverTreeEditor comboboxControl1 = flowAdapterTestPage.GetComponentByID<SilverTreeEditor>("2c42a9bc-a039-4e38-b26d-fd833f2383e3");                
				SilverButton buttonControl = flowAdapterTestPage.GetComponentByID<SilverButton>("a365de75-0fa9-4329-93e6-0b196ba14e4e");
                FrameworkUnitTestAssertion.Assert(comboboxControl1.IsLoaded, "Fail: SilverTreeEditor as 'outcomeRuleTreeView' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(buttonControl.IsLoaded, "Fail: SilverButton is not loaded on form.");
                // This click is the only trigger before WaitForFormSubmit, so the submit that
                // follows must come from the tree selection itself.
                comboboxControl1.TreeView.Expand("Game").Click("Cricket");
                flowAdapterTestPage.WaitForFormSubmit();
				// This is the same text box identifier as the second result box in BasicTest.
				SilverTextBox resultTextBox1 = flowAdapterTestPage.GetComponentByID<SilverTextBox>("11e7c6e5-6732-4c9c-a587-4088a4c30a96");
                FrameworkUnitTestAssertion.Assert(resultTextBox1.IsLoaded, "Fail: SilverTextBox is not loaded on form.");
                resultTextBox1.AssertUntilTextMatch("Game/Cricket", "Value does not mapped correctly");
            });
        }

        /// <summary>
        /// Walks three forms. On the first, a checkbox feeds one tree editor: true fills a Samsung
        /// tree and false empties it. A second editor on that form feeds a list box whose contents
        /// depend on the node clicked. On the second form, one editor is filled at startup and
        /// another refills as list box selections change. On the third form, a list box must show
        /// the Samsung paths.
        /// </summary>
        [Test]
        public void DataFlowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage flowAdapterTestPage = new RunFlowPage(driver, "96e386b2-04fd-11e9-9e96-902b34b80ee3");
                 // Test one way data flow get property  results in CS(data consumer)
                SilverTreeEditor comboboxControl1 = flowAdapterTestPage.GetComponentByID<SilverTreeEditor>("6a736a99-5109-42b3-a1f2-1420a6f0d2f2");
                FrameworkUnitTestAssertion.Assert(comboboxControl1.IsLoaded, "Fail: SilverTreeEditor as 'dataConsumerTreeView' is not loaded on form.");
                // The checkbox is the source for the first editor, and its Value is written
                // directly further down rather than clicked.
                SilverCheckBox checkboxControl1 = flowAdapterTestPage.GetComponentByID<SilverCheckBox>("6773fab6-8d8e-4782-9481-df272c692a35");                
                FrameworkUnitTestAssertion.Assert(checkboxControl1.IsLoaded, "Fail: SilverCheckBox as 'checkboxToUpdateTreeView' is not loaded on form.");
				// Test one way DF data producer Method producing results in form(data Producer)
                SilverTreeEditor comboboxControl2 = flowAdapterTestPage.GetComponentByID<SilverTreeEditor>("7330b94e-aed7-4f43-97ac-c89cd69caa2a");
                FrameworkUnitTestAssertion.Assert(comboboxControl2.IsLoaded, "Fail: SilverTreeEditor as 'dataProducerTreeView' is not loaded on form.");
                // This list box is driven by the second editor's selection and is read after each
                // Click below.
                SilverList listBoxControl1 = flowAdapterTestPage.GetComponentByID<SilverList>("b22f24fc-f098-4aa2-b740-77d07f416036");
                FrameworkUnitTestAssertion.Assert(listBoxControl1.IsLoaded, "Fail: SilverList as 'listBoxUpdateByTreeViewSelectionChange' is not loaded on form.");
                SilverButton buttonControl = flowAdapterTestPage.GetComponentByID<SilverButton>("a2e412cb-009c-4cd9-a77b-7c55c11ccd52");
                // Manually set the value
                checkboxControl1.Value = true;
                // Check one way DF property flow and it's update on the tree view
                FrameworkUnitTestAssertion.Assert(comboboxControl1.IsRootNodesMatchedWithWait(TimeSpan.FromSeconds(10), "Samsung"),
                                                 "Fail: Tree view with data name 'dataConsumerTreeView' does not update via DF.");
                // The root check above has already waited up to 10 seconds for Samsung, so the
                // four children are read without a wait of their own and compared in order.
                List<string> expectedNodes = new List<string>{ "Galaxy On8", "Galaxy A8", "Galaxy J8", "Galaxy C7"};
                List<string> actualNodes = comboboxControl1.TreeView.GetChildrenNodes("Samsung");
                FrameworkUnitTestAssertion.Assert(expectedNodes.SequenceEqual(actualNodes), "Fail: Child dodes value does not matched.");
                // Manually set the value to false and this will clear the dataflowTo list values which will pass to the DF
                checkboxControl1.Value = false;
                // Setting the checkbox to false must empty the consumer tree, so its root node
                // count is asserted to be 0 instead of checking names.
                comboboxControl1.TreeView.AssertRootNodesCount(0, "Fail: Tree view with data name 'dataConsumerTreeView' does not update via DF.", 5);
				// Select some value in the treeview which has a dataflow to DF method and it will update the listbox
                comboboxControl2.TreeView.Click("Cricket");
				// Each click changes the list contents: Cricket must give four countries and
				// Hockey five.
				FrameworkUnitTestAssertion.Assert(listBoxControl1.IsInList("India", "Sri Lanka", "England", "Australia"), "Fail: Listbox does not update on the selection change of tree view.");
                comboboxControl2.TreeView.Click("Hockey");
                FrameworkUnitTestAssertion.Assert(listBoxControl1.IsInList("India", "Argentina", "Australia", "Belgium", "China"), "Fail: Listbox does not update on the selection change of tree view.");
                // Check when return tree is empty by selecting parent group, it will return empty as treeview returns parent group by default on selection change without any child nodes
                comboboxControl2.TreeView.Click("Game");
                // The list box must still be loaded but hold 0 items, so an empty result clears it
                // rather than removing it.
                FrameworkUnitTestAssertion.Assert(listBoxControl1.IsLoaded, "Fail: Listbox does not update on the selection change of tree view.");
                FrameworkUnitTestAssertion.Assert(listBoxControl1.GetListItemCount() == 0, "Fail: Listbox does not update on the selection change of tree view.");
                // Click in Done button
                buttonControl.Click();
                flowAdapterTestPage.WaitForFormSubmit();
                // The controls shown after the submit are looked up fresh, and buttonControl is
                // reassigned to that form's own button, which the second click below relies on.
                SilverTreeEditor comboboxControl3 = flowAdapterTestPage.GetComponentByID<SilverTreeEditor>("f0ee2c38-e9e6-4d97-a20d-b52485caa2fa");
                SilverTreeEditor comboboxControl4 = flowAdapterTestPage.GetComponentByID<SilverTreeEditor>("a4a55baa-b135-4d51-a0ab-3c5ddb6179c4");
                SilverList listBoxControl2 = flowAdapterTestPage.GetComponentByID<SilverList>("955261e5-f951-409e-9847-0c5b6ed49818");
                buttonControl = flowAdapterTestPage.GetComponentByID<SilverButton>("503e5d2f-ff6e-43b5-a612-176c53a060c0");
                // Check data flow from DF to tree view (Test RunAtStartup Flag Data Flow)
                FrameworkUnitTestAssertion.Assert(comboboxControl3.IsRootNodesMatched("Samsung"),
                                                "Fail: Tree view with data name 'runAtStartupTreeview' does not update via DF which was run at startup. Expected root node is 'Samsung', but getting");
                // Samsung is expanded before its children are read, which the first editor's check
                // above did not do.
                comboboxControl3.TreeView.Expand("Samsung");
                expectedNodes = new List<string>{ "Galaxy On8", "Galaxy A8", "Galaxy J8", "Galaxy C7"};
                actualNodes = comboboxControl3.TreeView.GetChildrenNodes("Samsung");
                FrameworkUnitTestAssertion.Assert(expectedNodes.SequenceEqual(actualNodes), "Fail: Child dodes value does not matched.");
                // Check data flow from DF to tree view (Test AutoRun Flag Data Flow)
                FrameworkUnitTestAssertion.Assert(comboboxControl4.IsRootNodesMatchedWithWait(TimeSpan.FromSeconds(7), "India", "Sri Lanka", "England", "Australia"),
                                                "Fail: Tree view with data name 'autoRunTreeview' does not update via DF which is autorun with time limit of 5sec.");
                // Select some value on listbox so DF update the results in the tree view without clicking any button
                listBoxControl2.SelectItem("Game/Hockey");
                // Choosing Game/Hockey in the list box must swap the fourth editor's roots from
                // the four Cricket countries to the five Hockey countries within 7 seconds, with
                // no button pressed.
                FrameworkUnitTestAssertion.Assert(comboboxControl4.IsRootNodesMatchedWithWait(TimeSpan.FromSeconds(7), "India", "Argentina", "Australia", "Belgium", "China"),
                                                "Fail: Tree view with data name 'autoRunTreeview' does not update via DF which is autorun with time limit of 5sec.");
                // Click on done button
                buttonControl.Click();
                flowAdapterTestPage.WaitForFormSubmit();
                // The final list box must hold all four Samsung paths, each written as
                // parent/child, such as 'Samsung/Galaxy On8'.
                SilverList listBoxControl3 = flowAdapterTestPage.GetComponentByID<SilverList>("63599fa3-ecc0-4b3b-a89a-c941404827c1");
                // Test output of data flow from DF method which sets the flowData in CS and check updated result in the listbox
                FrameworkUnitTestAssertion.Assert(listBoxControl3.IsInList("Samsung/Galaxy On8", "Samsung/Galaxy A8", "Samsung/Galaxy J8", "Samsung/Galaxy C7"),
                                                "Fail: DF output from previous form does not mapped correctly on the next form list box control.");
			});
        }

        /// <summary>
        /// Checks keyboard triggers set on a tree editor. G must move focus to the button, D must
        /// fill a list box, R must run validation on a text box and T must raise the required
        /// validation of a checkbox list. The editor must also open with Game expanded.
        /// </summary>
        [Test]
        public void KeyTriggersTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage flowAdapterTestPage = new RunFlowPage(driver, "26481b25-051b-11e9-9e96-902b34b80ee3");
                SilverTreeEditor comboboxControl1 = flowAdapterTestPage.GetComponentByID<SilverTreeEditor>("917fd3b1-b1a9-432d-8371-ace8dbf66c94");
                FrameworkUnitTestAssertion.Assert(comboboxControl1.IsLoaded, "Fail: SilverTreeEditor is not loaded on form.");
                SilverTextBox textboxControl1 = flowAdapterTestPage.GetComponentByID<SilverTextBox>("e87ebba4-5bbe-4bde-be40-26a507a2f846");
                FrameworkUnitTestAssertion.Assert(textboxControl1.IsLoaded, "Fail: SilverTextBox is not loaded on form.");
                SilverList listBoxControl1 = flowAdapterTestPage.GetComponentByID<SilverList>("9bbdf091-0331-485d-8449-12003842028b");
                FrameworkUnitTestAssertion.Assert(listBoxControl1.IsLoaded, "Fail: SilverList is not loaded on form.");
                SilverCheckBoxList checkboxListControl1 = flowAdapterTestPage.GetComponentByID<SilverCheckBoxList>("ceeaa12c-31f2-44de-b684-d8c21dfaef15");
                FrameworkUnitTestAssertion.Assert(checkboxListControl1.IsLoaded, "Fail: SilverCheckBoxList is not loaded on form.");
                // As with the first editor in ValidationTest, a DataName is set on the checkbox
                // list, which is later checked with HasRequiredValidation.
                checkboxListControl1.DataName = "selected checkboxList";
                SilverButton buttonControl = flowAdapterTestPage.GetComponentByID<SilverButton>("bfca981d-b788-4b61-9103-e0c20c1ed18c");
                FrameworkUnitTestAssertion.Assert(buttonControl.IsLoaded, "Fail: SilverButton is not loaded on form.");
                // Verify tree node expanded 
                FrameworkUnitTestAssertion.Assert(comboboxControl1.TreeView.IsExpanded("Game", true), "Fail: 'keyTriggerTreeView' is not in expanded mode.");
                // Key ('G') trigger which will set focus on the button control
                comboboxControl1.SendKey("G");
                // Focus must reach the button within 300 milliseconds of the key press.
                FrameworkUnitTestAssertion.Assert(buttonControl.IsActiveWithWait(TimeSpan.FromMilliseconds(300)), "Fail: Button control does not get focus on the KeyTrigger of 'G'");
                // Select some value on the tree and check key events(D: will update listbox and R:run validation will trigger validation on the textbox control)
                comboboxControl1.TreeView.Click("Game");
                // D must leave the list box loaded and holding India, Sri Lanka, England and
                // Australia.
                comboboxControl1.SendKey("D");                
                FrameworkUnitTestAssertion.Assert(listBoxControl1.IsLoaded, "Fail: Listbox does not loaded on the key trigger of tree view.");
                FrameworkUnitTestAssertion.Assert(listBoxControl1.IsInList("India", "Sri Lanka", "England", "Australia"), "Fail: Listbox does not upaded on the key trigger of tree view.");
                // R must bring up the 'Value should be admin' message on the text box, which is a
                // different control from the one receiving the key.
                comboboxControl1.SendKey("R");
                FrameworkUnitTestAssertion.Assert(textboxControl1.HasValidationWithMessage("Value should be admin"), "Fail: Validation does not appear on the textbox control by tree view key trigger (RunValidation).");
                // Key T: will trigger validation on other tree view
                comboboxControl1.SendKey("T");
                // T is sent while Game is still selected, and it must show the required validation
                // on the checkbox list.
                FrameworkUnitTestAssertion.Assert(checkboxListControl1.HasRequiredValidation(), "Required validation is not found on the checkbox list control by tree view key trigger (TriggerAction).");
            });
        }

        /// <summary>
        /// Reads the computed CSS of one tree editor. Three border sides must share one colour, the
        /// left border must have another, and the box shadow string must match exactly.
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage flowAdapterPage = new RunFlowPage(driver, "2cce744d-0778-11e9-9e96-902b34b80ee3");
                SilverTreeEditor comboboxControl1 = flowAdapterPage.GetComponentByID<SilverTreeEditor>("2157ac29-1647-45fb-a483-91e211b6a942");                
                FrameworkUnitTestAssertion.Assert(comboboxControl1.IsLoaded, "Fail: SilverTreeEditor is not loaded on form.");
                // Check Colors border
                comboboxControl1.AssertCssStyle("border-top-color", "rgba(51, 102, 255, 1)", "coloredTreeView border-top-color does not matched");
                comboboxControl1.AssertCssStyle("border-right-color", "rgba(51, 102, 255, 1)", "coloredTreeView border-right-color does not matched");
                comboboxControl1.AssertCssStyle("border-bottom-color", "rgba(51, 102, 255, 1)", "coloredTreeView border-bottom-color does not matched");
                // In the shadow string below, the colour comes first, followed by x and y offsets
                // of 0px, a 5px blur and a 5px spread, in CSS box-shadow order.
                comboboxControl1.AssertCssStyle("border-left-color", "rgba(255, 192, 203, 1)", "coloredTreeView border-left-color does not matched");
                // Check color, width and blur border
                comboboxControl1.AssertCssStyle("box-shadow", "rgb(226, 133, 39) 0px 0px 5px 5px", "coloredTreeView box shadow value does not matched");
            });
        }
    }
}
