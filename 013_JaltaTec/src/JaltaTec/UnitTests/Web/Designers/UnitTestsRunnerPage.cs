/*
 * Drives the unit-tests runner view in the browser through Selenium. Every lookup is scoped to the
 * ".unittests-runner" element, which is found again on each use. The left side is a tree of unit
 * tests and data samples, the right side is a property grid with the test's inputs, and link
 * buttons carry actions such as Save, Copy, Delete and Run. A test has to be selected in the tree,
 * or a blank form opened with Add New, before the grid is filled. Most actions wait for the
 * loading spinner to go before returning, and many return the page itself so calls can be chained.
 */
using System;
using System.Linq;
using System.Threading;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Designers.Rule;
using JaltaTec.UnitTests.Web.Editors;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.Designers
{
    public class UnitTestsRunnerPage : BaseSubPage
    {
        private const string NO_UNITTESTS_MESSAGE = "You have no unit tests defined.";

        /// <summary>
        /// Built on first read of UnitTestsTree and then reused for the life of the page.
        /// SampleTree, by contrast, builds a new TreeView on every read.
        /// </summary>
        private TreeView treeView;
        /// <summary>
        /// Created once in the constructor from the runner view found at that moment, so the view
        /// must be present when the page is constructed.
        /// </summary>
        private readonly ExcludedParametersElement excluded;

        public UnitTestsRunnerPage(RemoteWebDriver webDriver) : base(webDriver)
        {
            excluded = new ExcludedParametersElement(this, GetView());
        }

        /// <summary>
        /// Looks the view up again on each call rather than caching it, so callers never hold a
        /// reference taken before a re-render.
        /// </summary>
        private IWebElement GetView()
        {
            return WaitableDriver.GetElementByCssSelector(".unittests-runner");
        }

        public void ExcludeInputs(params string[] inputs)
        {
            excluded.ExcludeInputs(inputs);
        }

        /// <summary>
        /// Hands the current inputs grid to the excluded-parameters element so it can check the
        /// named inputs against that grid.
        /// </summary>
        public bool IsExcluded(params string[] inputs)
        {
            return excluded.IsExcluded(InputsPropertyGrid, inputs);
        }

        /// <summary>
        /// Opens the excluded-parameters dialog on every call; NoExcludedInputs opens it again and
        /// returns the opposite answer.
        /// </summary>
        public bool HasExcludedInputs()
        {
            return excluded.OpenDialog().HasExcludedInputs();
        }

        public bool NoExcludedInputs()
        {
            return !excluded.OpenDialog().HasExcludedInputs();
        }

        /// <summary>
        /// Repeats the lookup inside WaitUntil until the container it finds is not stale, so a grid
        /// rebuilt after selecting a test is not returned as an old reference.
        /// </summary>
        private IWebElement PropertyGridContainer
        {
            get
            {
                IWebElement container = null;

                WaitUntil(() =>
                {
                    container = WaitableDriver.GetElementByCssSelector(GetView(), ".dpc-property-grid");
                    return !container.IsStale();
                });

                return container;
            }
        }

        private IWebElement UnitTestsTreeHolder => WaitableDriver.GetElementByCssSelector(GetView(), ".dp-unittests-tree");

        private IWebElement SampleTreeHolder => WaitableDriver.GetElementByCssSelector(GetView(), ".dp-sample-tree");

        public TreeView UnitTestsTree
        {
            get
            {
                if (treeView == null)
                {
                    treeView = new TreeView(_driver, UnitTestsTreeHolder, true, true);
                }
                return treeView;
            }
        }

        public TreeView SampleTree => new TreeView(_driver, SampleTreeHolder, true, true);

        /// <summary>
        /// Builds a new grid wrapper on every read, with the container resolved again, so each
        /// editor lookup works on the current DOM.
        /// </summary>
        public BasePropertyGrid InputsPropertyGrid => new BasePropertyGrid(this, PropertyGridContainer);

        /// <summary>
        /// Opens a blank form through the tree's "Add New" button, retried if the element goes
        /// stale. It then checks that the empty Test Name shows its required message before the
        /// name and inputs are filled and saved.
        /// </summary>
        public UnitTestsRunnerPage AddTempUnitTest(string testName, UnitTestInputData[] unitTests)
        {
            DoSafeFromStaling(() =>
            {
                GetUnitTestActionButton("Add New").Click();
            });
            WaitUntilSpinnerGone();
            AddUnitTest(testName, unitTests, true, "Test Name cannot be left empty");

            return this;
        }

        /// <summary>
        /// Selects the existing test and overwrites its name and inputs in place, without checking
        /// the required-name validation.
        /// </summary>
        public UnitTestsRunnerPage EditTempUnitTest(string oldTestName, string newTestName, UnitTestInputData[] inputData)
        {
            SelectUnitTest(oldTestName);

            AddUnitTest(newTestName, inputData, false);

            return this;
        }

        /// <summary>
        /// Assumes the form is already open, either from Add New, from a selected test or from
        /// Copy. The name is set first, then each input is matched to an editor by its Type. For
        /// example, {Name="Qty", Value=3, Type=typeof(int)} sets the DigitsEditor labelled "Qty" to
        /// 3. Types other than bool, string and int are skipped and nothing is entered for them.
        /// </summary>
        public void AddUnitTest(string testName, UnitTestInputData[] unitTests, bool checkRequiredValidationOnName, string validationMessage = null)
        {
            var testNameEditor = InputsPropertyGrid.GetEditorByDataLabel<StringEditor>("Test Name");

            if (checkRequiredValidationOnName)
            {
                var isValidationExist = testNameEditor.Validation.HasValidationWithMessage(validationMessage);
                FrameworkUnitTestAssertion.Assert(isValidationExist, "Required validation is not displayed on property 'Test Name'");
            }

            // Clearing first matters when editing or copying, where the editor still holds the
            // previous name.
            testNameEditor.Clear();
            testNameEditor.Text = testName;

            if (unitTests != null)
            {
                foreach (var input in unitTests)
                {
                    if (input.Type == typeof(bool))
                    {
                        var propEditor = InputsPropertyGrid.GetEditorByDataLabel<BoolEditor>(input.Name);
                        // A direct cast, so a Value that is null or not a boxed bool throws here;
                        // the int branch below behaves the same way.
                        var inputValue = (bool)input.Value;
                        propEditor.Value = inputValue;
                    }
                    else if (input.Type == typeof(string))
                    {
                        var propEditor = InputsPropertyGrid.GetEditorByDataLabel<StringEditor>(input.Name);
                        // Uses "as", so a non-string Value enters null instead of throwing.
                        var inputValue = input.Value as string;
                        propEditor.Text = inputValue;
                    }
                    else if (input.Type == typeof(int))
                    {
                        var propEditor = InputsPropertyGrid.GetEditorByDataLabel<DigitsEditor>(input.Name);
                        var inputValue = (int)input.Value;
                        propEditor.ValueAsInt = inputValue;
                    }
                }
            }
            // Save is only clicked after the name's validation messages clear, with a limit of 5,
            // so the form is not submitted while still marked invalid.
            testNameEditor.Validation.WaitUntilAllValidationsGone(5);

            Save();
            WaitUntilSpinnerGone();
        }

        public UnitTestsRunnerPage DeleteUnitTest(string testName)
        {
            SelectUnitTest(testName);
            // Clicked through WebElementHelper.ExecuteClickEvent instead of IWebElement.Click,
            // unlike the other buttons on this page.
            WebElementHelper.ExecuteClickEvent(GetButton("Delete"), _driver);

            // Deleting asks for confirmation in a dialog titled "Confirm". The result of
            // IsDialogClosed is not used; the spinner wait follows regardless.
            var confirm = new ConfirmDialog(this, "Confirm");
            confirm.ClickYes();
            confirm.IsDialogClosed();
            WaitUntilSpinnerGone();
            return this;
        }

        /// <summary>
        /// Finds a ".dp-link" anywhere in the runner view whose text contains buttonText, and
        /// asserts that it exists.
        /// </summary>
        private IWebElement GetButton(string buttonText)
        {
            var button = WaitableDriver.GetElementByCssSelector(GetView(), ".dp-link:contains(" + buttonText + ")", assertNotNull: true);
            FrameworkUnitTestAssertion.AssertNotNull(button, "Fail: Unable to find '" + buttonText + "' link button");
            return button;
        }

        /// <summary>
        /// Like GetButton, but searches only the unit-tests tree holder for ".dpc-link-button"
        /// elements, such as "Add New" and "Run All".
        /// </summary>
        private IWebElement GetUnitTestActionButton(string buttonText)
        {
            var button = WaitableDriver.GetElementByCssSelector(UnitTestsTreeHolder, ".dpc-link-button:contains(" + buttonText + ")", assertNotNull: true);
            FrameworkUnitTestAssertion.AssertNotNull(button, "Fail: Unable to find '" + buttonText + "' link button");
            return button;
        }

        /// <summary>
        /// Does not wait for the spinner; AddUnitTest waits after calling it.
        /// </summary>
        internal void Save()
        {
            GetButton("Save").Click();
        }

        internal void SaveAsUnitTest()
        {
            GetButton("Save As Unit Test").Click();
            WaitUntilSpinnerGone();
        }

        internal void SaveAsDataSample()
        {
            GetButton("Save As Data Sample").Click();
            WaitUntilSpinnerGone();
        }

        public void Copy()
        {
            GetButton("Copy").Click();
        }

        public void Cancel()
        {
            GetButton("Cancel").Click();
        }

        public UnitTestsRunnerPage SelectUnitTest(string name)
        {
            // The "Unit Tests" root is expanded first so the named child node can be clicked.
            UnitTestsTree.Expand("Unit Tests");
            UnitTestsTree.Click(name);
            WaitUntilSpinnerGone();
            return this;
        }

        internal void InputCheckBox(string inputName, bool inputValue)
        {
            WebElementHelper.CheckPropertyEditorCheckBox(_driver, WaitableDriver, GetView(), inputName, inputValue);
        }

        /// <summary>
        /// Selects the test when a name is given; otherwise it runs whatever is currently selected.
        /// The loop waits for the designer to finish reloading and clicks the debugger start
        /// button, and returning a non-null page ends the wait. Callers ignore the returned page
        /// and build the debugger type they need.
        /// </summary>
        private RuleDebuggerPage Run(string testName)
        {
            if (!string.IsNullOrEmpty(testName))
                SelectUnitTest(testName);

            WaitableDriver.UntilWithoutTimeout(dd =>
            {
                var wait = WebTestsHelper.GetWaitableDriver(_driver, 5);
                DesignerTestHelper.WaitReloading(_driver);
                FindElementByCss(GetView(), ".dp-debugger-start-options__start-btn", true).Click();
                return new RuleDebuggerPage(_driver);
            });

            return new RuleDebuggerPage(_driver);
        }
        /// <summary>
        /// Runs the test and returns a truth-table debugger for the result.
        /// </summary>
        public TruthTableDebuggerPage RunTruthTable(string testName = null)
        {
            Run(testName);

            return new TruthTableDebuggerPage(_driver);
        }

        /// <summary>
        /// Runs the test and returns a rule debugger for the result.
        /// </summary>
        public RuleDebuggerPage RunRule(string testName = null)
        {
            Run(testName);

            return new RuleDebuggerPage(_driver);
        }

        internal void RunAll()
        {
            DoSafeFromStaling(() =>
            {
                GetUnitTestActionButton("Run All").Click();
            });
        }

        /// <summary>
        /// Clicks the play icon inside the named tree node, which runs that single test without
        /// opening the start options.
        /// </summary>
        public void RunTest(string testName)
        {
            UnitTestsTree.PerformActionOnNode(testName, unitTest =>
           {
               unitTest.FindElementSafe(By.ClassName("dp-play-icon")).Click();
           });
        }

        /// <summary>
        /// Same click as RunTest, but returns a flow debugger for the run.
        /// </summary>
        internal FlowDebuggerPage RunFlowUnitTest(string testName)
        {
            UnitTestsTree.PerformActionOnNode(testName, node =>
            {
                node.FindElementSafe(By.ClassName("dp-play-icon")).Click();
            });
            return new FlowDebuggerPage(_driver);
        }

        /// <summary>
        /// Each input is typed and followed by Enter, so each string becomes a separate entry. A
        /// fixed 2-second pause comes before the first entry and after each one.
        /// </summary>
        internal UnitTestsRunnerPage InputTextArea(params string[] inputs)
        {
            Thread.Sleep(TimeSpan.FromSeconds(2));
            var textArea = WaitableDriver.GetElementByCssSelector("textarea.dpc-text-area", assertNotNull: true);

            foreach (var input in inputs)
            {
                textArea.SendKeys(input);
                textArea.SendKeys(Keys.Enter);
                Thread.Sleep(TimeSpan.FromSeconds(2));
            }

            // Need to fill focus out of text area element, because value by ENTER KEY will be clear
            textArea.SendKeys(Keys.Tab);
            return this;
        }
        internal UnitTestsRunnerPage InputTextField(string fieldName, string value)
        {
            // A fixed 2-second pause comes before typing into the property editor named by
            // fieldName.
            Thread.Sleep(TimeSpan.FromSeconds(2));
            WebElementHelper.SendKeysToPropertyEditorTextBox(WaitableDriver, GetView(), fieldName, value);
            return this;
        }

        /// <summary>
        /// Clicks the "..." button of the property editor matching dataPath and returns the entity
        /// builder it opens.
        /// </summary>
        internal EntityBuilderPage OpenEntityBuilder(string dataPath)
        {
            WebElementHelper.ClickPropertyEditorButton(WaitableDriver, GetView(), dataPath, "...");
            return new EntityBuilderPage(_driver);
        }

        /// <summary>
        /// The label must match exactly (an ordinal, case-sensitive comparison). The check is
        /// retried if the label element goes stale.
        /// </summary>
        internal UnitTestsRunnerPage EnsurePropertyEditorLabel(string dataPathPart, string label)
        {
            DoSafeFromStaling(() =>
            {
                var propertyLabel = WebElementHelper.GetPropertyEditorLabel(WaitableDriver, GetView(), dataPathPart);
                FrameworkUnitTestAssertion.Assert(string.Equals(propertyLabel.Text, label),
                    "PropertyEditor [data-path*='{0}'] has a different label: '{1}'",
                    dataPathPart, propertyLabel.Text);
            });

            return this;
        }

        /// <summary>
        /// Returns the names of the child nodes under the "Unit Tests" root.
        /// </summary>
        private string[] GetAllAddedUnitTests()
        {
            return UnitTestsTree
                    .GetChildrenNodes("Unit Tests")
                    .ToArray();
        }

        /// <summary>
        /// The names are copied into an array before any deletion, so removing nodes does not
        /// change the list being walked. Each delete then selects its node by name again.
        /// </summary>
        public void DeleteAllUnitTests()
        {
            Array.ForEach(GetAllAddedUnitTests(), ut =>
            {
                DeleteUnitTest(ut);
            });
        }

        public int UnitTestCount()
        {
            return GetAllAddedUnitTests().Length;
        }

        /// <summary>
        /// Polls the count until it equals the expected value or timeOut seconds pass, and returns
        /// the result of the last poll.
        /// </summary>
        public bool UnitTestCountWithWait(int expecetdCount, int timeOut)
        {
            bool isCountMatched = false;
            WaitUntil(() =>
            {
                isCountMatched = UnitTestCount() == expecetdCount;
                return isCountMatched;
            }, TimeSpan.FromSeconds(timeOut));

            return isCountMatched;
        }

        public void EnsureUnitTestCount(int expectedCount)
        {
            // Reads the count again for the message, so the reported actual is a fresh value
            // rather than the one polled.
            FrameworkUnitTestAssertion.Assert(UnitTestCountWithWait(expectedCount, 5), $"Unit Tests count does not matched, expected: {expectedCount} but getting: {UnitTestCount()}");
        }

        /// <summary>
        /// An expected result of true looks for the success icon and false looks for the failure
        /// icon, so false needs a failure icon, not just a missing success icon. Each node is
        /// polled for up to 5 seconds.
        /// </summary>
        public void AssertUnitTestsResult(string testName, bool expectedResult)
        {
            bool result = false;
            UnitTestsTree.PerformActionOnNode(testName, element =>
            {
                WaitUntil(() =>
                {
                    if (expectedResult)
                    {
                        result = element.FindElementSafe(By.ClassName("unittests-icon-success")) != null;
                    }
                    else
                    {
                        result = element.FindElementSafe(By.ClassName("unittests-icon-failure")) != null;
                    }
                    return result;
                }, TimeSpan.FromSeconds(5));
            });

            FrameworkUnitTestAssertion.Assert(result, $"Unit Test with name: {testName} result does not matched, expected: {expectedResult}");
        }

        public bool IsUnitTestPresent(string testName, bool expected = true)
        {
            return UnitTestsTree.IsNodeVisible(testName, expected);
        }

        /// <summary>
        /// The rule name is built from the test name, so "Order" gives "Order Unit Test Rule".
        /// After Edit is clicked, the rule is found in configuration storage by behaviour type and
        /// entity name to get its registration id. If no rule matches, FirstOrDefault returns null
        /// and reading ComponentRegistrationId throws a NullReferenceException.
        /// </summary>
        public RuleDesignerPage EditUnitTestEvaluationRule(string testName, string behaviourType)
        {
            var ruleName = testName + " Unit Test Rule";
            SelectUnitTest(testName);

            var evaluateRuleEditor = InputsPropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Test Result Evaluation Rule");
            evaluateRuleEditor.ClickOnEntityAction(EntityAction.Edit);

            WaitUntilSpinnerGone();

            var currentUserContext = UserContextHolder.GetCurrent();

            var createdEvaluationRule = ConfigurationStorageService.Instance
                .FindConfigurationsByBehaviour(currentUserContext, behaviourType)
                .FirstOrDefault(s => s.EntityName == ruleName);

            return new RuleDesignerPage(_driver, createdEvaluationRule.ComponentRegistrationId, ruleName);
        }

        /// <summary>
        /// Copies the selected test, then expects the copy form to show "Property Test Name can't
        /// be null." before the new name and inputs are entered and saved.
        /// </summary>
        public UnitTestsRunnerPage CopyUnitTest(string testName, string newName, UnitTestInputData[] unitTests)
        {
            SelectUnitTest(testName);
            Copy();
            AddUnitTest(newName, unitTests, true, "Property Test Name can't be null.");
            return this;
        }

        public void Reset()
        {
            GetButton("Reset").Click();
        }

        public void AssertSelectedUnitTestName(string name)
        {
            var testNameEditor = InputsPropertyGrid.GetEditorByDataLabel<StringEditor>("Test Name");
            // Waits with a limit of 10 for the Test Name editor to show the expected name; the
            // message reports the editor's text as it is read at that point.
            FrameworkUnitTestAssertion.Assert(testNameEditor.MatchTextWithWait(name, 10), "Selected unit test name does not matched, expected: " + name + " and getting: " + testNameEditor.Text);
        }
    }
}
