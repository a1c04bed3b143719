/*
 * Abstract Selenium page model that the designer pages in these UI tests build on. It holds the
 * designer's root element and lazily builds and caches the panel models: right and left side bars,
 * header, validation and help center. Its chainable actions drive sample data, unit tests,
 * input-data prompts, checkpoints, integration settings and closing, and most of them end with
 * `return this`. Actions usually click and then call DesignerTestHelper.WaitReloading before the
 * next step, while checks poll the DOM with WaitUntil and then assert through
 * FrameworkUnitTestAssertion. rootElement is never assigned in this class, so every member that
 * searches within it depends on a derived page setting it first.
 */
using System;
using System.Linq;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using BreakLevel = TorveNor.BreakLevel;
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.Designers.MatrixRule;
using Decisions.UnitTests.Web.Designers.InputDataDesigner;
using JaltaTec.UnitTests.Web.Designers;
using Torsanix.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.Designers
{
    /// <summary>
    /// Base type for designer page models; derived pages add designer-specific actions and may
    /// override the virtual members near the end.
    /// </summary>
    public abstract class BaseDesignerPage : BaseUrlAccessiblePage
    {
        //Properties
        protected RightSidePanel rightSidePanel = null;
        /// <summary>
        /// Lazily created panel models, built on first access by the matching properties at the end
        /// of the class and then reused for the life of the page object.
        /// </summary>
        private LeftSidePanel leftSidePanel = null;
        private DesignerHeader header = null;
        private DesignerValidation validation = null;
        /// <summary>
        /// Container of the designer; most lookups here are scoped to it so that elements of other
        /// open designers or dialogs are not matched.
        /// </summary>
        protected IWebElement rootElement;
        /// <summary>
        /// Cached help center model; the HelpCenter property replaces it whenever it is null or
        /// reports IsStaleOrHidden.
        /// </summary>
        private HelpCenter helpCenter = null;

        /// <summary>
        /// Getter-only and virtual with no setter, so in this class it stays null unless a derived
        /// page overrides it.
        /// </summary>
        public virtual string EntityId { get; }

        /// <summary>
        /// Lazily creates a wait with 120 passed as the timeout and keeps it in _waitableDriver;
        /// assigning null through the setter makes the next read build a fresh one.
        /// </summary>
        protected override WebDriverWait WaitableDriver
        {
            get
            {
                return _waitableDriver ?? (_waitableDriver = WebTestsHelper.GetWaitableDriver(_driver, 120));
            }
            set
            {
                _waitableDriver = value;
            }
        }

        //Constructor
        public BaseDesignerPage(RemoteWebDriver driver, string subUrl, bool openUrl = true, string userId = "admin@designer.example", string password = "admin") : 
            base(driver, $"{subUrl}&userid={userId}&password={password}", openUrl)
        {
        }

        /// <summary>
        /// Uses only the driver and builds no URL, for wrapping a designer that is already open.
        /// </summary>
        public BaseDesignerPage(RemoteWebDriver driver) : base(driver)
        {
        }

        /// <summary>
        /// Waits for an element matching designerLocator and returns its nearest ancestor with the
        /// class ui-dialog, so callers get the whole dialog rather than the inner designer element.
        /// </summary>
        protected IWebElement GetDesignerDialog(By designerLocator)
        {
            return WaitableDriver.UntilWithoutTimeout(driver => driver.FindElementSafe(designerLocator)).FindParent(".ui-dialog");
        }

        /// <summary>
        /// Selects one sample row: the tree lives on the Samples / Unit Tests tab, so that tab is
        /// opened first, then "Sample Data" and the set are expanded and the child at sampleNumber
        /// is clicked.
        /// </summary>
        internal BaseDesignerPage PickSample(string samplesetName, int sampleNumber, bool assertSamplesetRemoved = false)
        {
            
            OpenSamplesAndUnitTestsTab();
            DataSamples sampletab = LeftSideBar.DataSamples;
            sampletab.NodeTree.Expand("Sample Data");
            sampletab.NodeTree.Expand(samplesetName);
            sampletab.NodeTree.ClickOnChildNode(samplesetName, sampleNumber);
            DesignerTestHelper.WaitReloading(_driver);

            // With assertSamplesetRemoved, the sample set view must be gone after picking a single
            // sample: the holder must be missing or empty, and no flex-tile row may remain.
            if (assertSamplesetRemoved)
            {
                // Uses a separate 5-second wait because an element that is expected to be absent
                // would otherwise hold the check for the full 120 seconds of WaitableDriver.
                IWebElement sampleSetHolder = WebTestsHelper.GetWaitableDriver(_driver, 5).
                    GetElementByCssSelector(rootElement, ".dp-sampleset-holder", false);

                FrameworkUnitTestAssertion.Assert(sampleSetHolder == null || sampleSetHolder.IsEmpty(),
                    "Sample Set holder not removed from page");

                IWebElement sampleRow = WebTestsHelper.GetWaitableDriver(_driver, 5).
                    GetElementByCssSelector(rootElement, ".dp-flextiles-row", false);

                FrameworkUnitTestAssertion.AssertIsNull(sampleRow, "Sample Set holder not removed from page");
            }
            return this;
        }

        /// <summary>
        /// Undo followed by a reload wait; ClickUnDoFast below skips the wait for callers that send
        /// several undos in a row or handle waiting themselves.
        /// </summary>
        internal BaseDesignerPage ClickUnDo()
        {
            ClickUnDoFast();
            DesignerTestHelper.WaitReloading(_driver);
            return this;
        }
        internal BaseDesignerPage ClickUnDoFast()
        {
            Header.Undo();
            return this;
        }
        internal BaseDesignerPage ClickReDo()
        {
            Header.Redo();
            DesignerTestHelper.WaitReloading(_driver);
            return this;
        }
        /// <summary>
        /// Opens the "Add Checkpoint" dialog from the header, names it and saves. The waits between
        /// steps let the dialog appear and the save finish before the next action.
        /// </summary>
        internal BaseDesignerPage SaveCheckpoint(string name)
        {
            Header.CheckPoint();
            DesignerTestHelper.WaitReloading(_driver);
            ElementRegistrationDialog elementRegistrationDialog = new ElementRegistrationDialog (this, "Add Checkpoint");

            elementRegistrationDialog.Name = name;
            elementRegistrationDialog.Save();
            DesignerTestHelper.WaitReloading(_driver);
            return this;
        }
        /// <summary>
        /// Clicks the tab only when it lacks the active class, so calling this from several helpers
        /// in a row does not click an already selected tab.
        /// </summary>
        internal BaseDesignerPage OpenSamplesAndUnitTestsTab()
        {
            IWebElement tabElement = WaitableDriver.GetElementByCssSelector("li:contains('Samples / Unit Tests')", false);
            if (!tabElement.HasClass("active"))
            {
                tabElement.Click();
                DesignerTestHelper.WaitReloading(_driver);
            }
            return this;
        }

        /// <summary>
        /// Unlike PickSample, this clicks the sample set node itself, so the set view is expected;
        /// CheckSampleSetShown asserts its holder exists, and samplesetHolderClass lets designers
        /// with a different holder class reuse the method.
        /// </summary>
        internal BaseDesignerPage PickSampleset(string samplesetName, string samplesetHolderClass = ".dp-sampleset-holder")
        {
            OpenSamplesAndUnitTestsTab();
            DataSamples sampletab = LeftSideBar.DataSamples;
            sampletab.NodeTree.Expand("Sample Data");
            sampletab.NodeTree.Click(samplesetName);
            DesignerTestHelper.WaitReloading(_driver);
            CheckSampleSetShown(samplesetHolderClass);
            DesignerTestHelper.WaitReloading(_driver);
            return this;
        }


        /// <summary>
        /// Saves one sample as a unit test. The save icon on the sample row opens a context menu,
        /// "Save As Unit Test" opens the "New Unit Test" property grid, and every label in
        /// inputDataLabels must appear there within 5 seconds before the test name is set and
        /// submitted.
        /// </summary>
        internal BaseDesignerPage SaveSampleDataAsUnitTest(string samplesetName, int sampleIndex, string unitTestName, string[] inputDataLabels)
        {
            OpenSamplesAndUnitTestsTab();
            DataSamples sampletab = LeftSideBar.DataSamples;
            sampletab.NodeTree.Expand("Sample Data");
            sampletab.NodeTree.Expand(samplesetName);
            sampletab.NodeTree.PerformActionOnChildNode(samplesetName, sampleIndex, element =>
            {
                element.FindElementSafeWithWait(By.ClassName("dp-save-icon"), 10).Click();
            });

            

            ContextMenu contextMenu = new ContextMenu(_driver);
            contextMenu.ClickOnAction("Save As Unit Test");
            PropertyGridDialog unitTestDataPropertyGridDialog = new PropertyGridDialog(this, "New Unit Test", true, true);

            // Set before the label checks so the dialog is treated as a column property editor
            // when its editors are looked up.
            unitTestDataPropertyGridDialog.IsColumnPropertyEditorDialog = true;
            foreach (string inputDataLabel in inputDataLabels)
            {
                bool hasInputDataLabel = unitTestDataPropertyGridDialog.PropertyGrid.HasEditorByDataLabelWithWait(inputDataLabel, 5, true);
                FrameworkUnitTestAssertion.Assert(hasInputDataLabel, $"Input Data {inputDataLabel} is not displayed on property grid");
            }

            StringEditor testNameEditor = unitTestDataPropertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Test Name");
            testNameEditor.Text = unitTestName;

            unitTestDataPropertyGridDialog.SubmitValueOnPropertyGrid();

            // Waits for the spinner so the next call does not act while the save is still running.
            unitTestDataPropertyGridDialog.WaitUntilSpinnerGone();

            return this;
        }
        /// <summary>
        /// Same navigation as SaveSampleDataAsUnitTest, but clicks the play icon on the row and
        /// then only waits for the spinner to go.
        /// </summary>
        internal BaseDesignerPage DebugSampleData(string samplesetName, int sampleIndex)
        {
            OpenSamplesAndUnitTestsTab();
            DataSamples sampletab = LeftSideBar.DataSamples;
            sampletab.NodeTree.Expand("Sample Data");
            sampletab.NodeTree.Expand(samplesetName);
            sampletab.NodeTree.PerformActionOnChildNode(samplesetName, sampleIndex, element =>
            {
                element.FindElementSafeWithWait(By.ClassName("dp-play-icon"), 10).Click();
            });
            WaitUntilSpinnerGone();
            return this;
        }

        /// <summary>
        /// Sets the "Default Sample Set" property through its Pick action. The "Create or Pick
        /// Report" choice dialog opens, "Pick Existing" is chosen, and the named entry is searched
        /// for, clicked and picked.
        /// </summary>
        internal BaseDesignerPage PickDefaultSampleSet(string sampleSetName = "5rows.csv")

        {
            BasePropertyGrid propertyGrid = RightSideBar.Properties;

            var editor = propertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Default Sample Set");

            editor.ClickOnEntityAction(EntityAction.Pick);

            PickElementRegistrationDialog pickElementRegistratonDialog
                = new EitherOrDialog(this, "Create or Pick Report").
                    Pick<PickElementRegistrationDialog>("Pick Existing");

            pickElementRegistratonDialog.All.Search(sampleSetName);
            pickElementRegistratonDialog.All.TreeView.Click(sampleSetName);

            pickElementRegistratonDialog.Pick();
            DesignerTestHelper.WaitReloading(_driver);

            return this;
        }

        /// <summary>
        /// Same entry point as PickDefaultSampleSet, but takes "Create New", selects the "Report"
        /// template and names it in the "Create Report" dialog; it ends by waiting for the portal
        /// spinner.
        /// </summary>
        internal BaseDesignerPage CreateDefaultSampleSet(string name)
        {
            BasePropertyGrid propertyGrid = RightSideBar.Properties;
            var editor = propertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Default Sample Set");

            editor.ClickOnEntityAction(EntityAction.Pick);

            CreateEntityDialog createEntityDialog
                = new EitherOrDialog(this, "Create or Pick Report").
                    Create<CreateEntityDialog>("Create New");
            createEntityDialog.SelectTemplate("Report");

            CreateEntityNameDialog createEntityNameDialog = new CreateEntityNameDialog(this, "Create Report");

            createEntityNameDialog.Name = name;
            createEntityNameDialog.Create();

            WaitForPortalSpinner();

            return this;
        }

        /// <summary>
        /// Opens the selected default sample set for editing and returns a ReportDesigner on the
        /// same driver; later calls should go to that returned page.
        /// </summary>
        internal ReportDesigner EditDefaultSampleSet()
        {
            BasePropertyGrid propertyGrid = RightSideBar.Properties;
            var editor = propertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Default Sample Set");

            editor.ClickOnEntityAction(EntityAction.Edit);
            DesignerTestHelper.WaitReloading(_driver);

            return new ReportDesigner(_driver);
        }

        /// <summary>
        /// Polls up to 5 seconds for the selected entity to match expectedName; the failure message
        /// includes what the editor actually shows.
        /// </summary>
        internal void EnsureDefaultSampleSetName(string expectedName)
        {
            BasePropertyGrid propertyGrid = RightSideBar.Properties;
            var editor = propertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Default Sample Set");

            bool isMatched = editor.MatchSelectedEntityWithWait(expectedName, 5);
            FrameworkUnitTestAssertion.Assert(isMatched, $"Selected default sample set does not matched, expected: {expectedName}, getting: {editor.SelectedEntity}");
        }

        /// <summary>
        /// Uses the long WaitableDriver wait, so a missing holder fails only after the full
        /// timeout.
        /// </summary>
        public void CheckSampleSetShown(string samplesetHolderClass = ".dp-sampleset-holder")
        {
            IWebElement sampleSetHolder = WaitableDriver.GetElementByCssSelector(rootElement, samplesetHolderClass, false);
            FrameworkUnitTestAssertion.AssertNotNull(sampleSetHolder, "Sample Set holder not found");
        }


        //Input Data Designer

        internal DataDesignerPage OpenInputDataDesigner(bool isDesignPatternSupport = true)
        {
            // Set inside the retry block, so it holds the button text read on the last attempt
            // that reached that line.
            string buttonText = string.Empty;

            DoSafeFromStaling(() =>
            {
                IWebElement inputDataDesignerPromptButton = GetInputDataPromptButton();

                buttonText = inputDataDesignerPromptButton.Text;
                WebElementHelper.ExecuteClickEvent(inputDataDesignerPromptButton, _driver);
            });

            string tileText = "Rule Input Data";

            // Chooses the title of the choice dialog from the runtime page type. For example, a
            // MatrixRulePage gets "Matrix Input Data", and any type not listed keeps "Rule Input
            // Data".
            switch (this)
            {
                case FlowDesignerPage _:
                    tileText = "Flow Input Data";
                    break;
                case MatrixRulePage _:
                    tileText = "Matrix Input Data";
                    break;
                case FormDesigner _:
                    tileText = "Form Input Data";
                    break;
            }

            // The choice dialog is handled only when design patterns are supported and the button
            // did not read "EDIT". A button reading "EDIT" goes straight to the returned
            // DataDesignerPage.
            if (isDesignPatternSupport && (buttonText != "EDIT")) new EitherOrDialog(this, tileText).Create("Define Input Data");
            return new DataDesignerPage(_driver);
        }

        public void ClickOnInputDataPromptButton()
        {
            GetInputDataPromptButton().Click();
        }
        /// <summary>
        /// Returns null when the prompt holder or its button is not found within timeout, because
        /// of the ?. on PromptHolder.
        /// </summary>
        private IWebElement GetInputDataPromptButton(int timeout = 5)
        {
            return PromptHolder(timeout)?.FindElementSafeWithWait(By.CssSelector(".dp-input-data-prompt .dp-input-data-prompt__button"), timeout);
        }

        /// <summary>
        /// Probes with a 1-second timeout so a false result costs little time.
        /// </summary>
        public bool CanAddInputData => GetInputDataPromptButton(1) != null;

        internal DataDefinitionEditor OpenDataDefinitionDialog()
        {
            ClickOnInputDataPromptButton();
            return new DataDefinitionEditor(this, "Data Definitions");
        }

        /// <summary>
        /// isHidden starts true, so a sync bar that is not found counts as hidden: visible false
        /// passes and visible true fails. When the bar is found, its hidden class is polled for up
        /// to 3 seconds until isHidden != visible; timeout only limits the initial lookup.
        /// </summary>
        internal BaseDesignerPage CheckSyncInputDataMessage(bool visible, int timeout = 3)
        {
            IWebElement promptSync = WebTestsHelper.GetWaitableDriver(_driver, timeout).
                GetElementByCssSelector(rootElement, ".rule-sync-bar .designer-message", false);

            bool isHidden = true;

            if (promptSync != null)
            {
                WaitUntil(() =>
                {
                    isHidden = promptSync.HasClass("hidden");
                    return isHidden != visible;
                }, TimeSpan.FromSeconds(3));
            }

            if (visible)
                FrameworkUnitTestAssertion.Assert(!isHidden, "Sync Prompt Message not shown");
            else
                FrameworkUnitTestAssertion.Assert(isHidden, "Sync Prompt Message not hide");

            return this;
        }

        internal ResolveSampleDataMismatchDialog SyncWithSampleData()
        {
            IWebElement syncElement = WebTestsHelper.GetWaitableDriver(_driver, 3).
                GetElementByCssSelector(rootElement, ".input-mismatch-validation__resolve", false);

            syncElement.Click();
            return new ResolveSampleDataMismatchDialog(this, "Resolve Sample Data Mismatch");
        }

        /// <summary>
        /// Fatal is checked against the fatal count, and every other break level against the
        /// warning count.
        /// </summary>
        internal BaseDesignerPage CheckValidationIssues(int count, BreakLevel breakLevel)
        {
            if (breakLevel == BreakLevel.Fatal)
            {
                Validation.AssertFatalValidationCount(count);
            }
            else
            {
                Validation.AssertWarningValidationCount(count);
            }
            return this;
        }

        /// <summary>
        /// Expects the prompt message text to be the inputs joined with ", ". For example,
        /// ("Amount", "Rate") must read exactly "Amount, Rate". Polling lasts up to 2 seconds
        /// inside a stale-element retry, and the final assertion uses only the text match.
        /// </summary>
        internal BaseDesignerPage CheckPromptShowsInputs(params string[] inputs)
        {
            IWebElement givenInputs = null;
            bool expectedInputsVisible = false;
            bool expectedInputsMatched = false;

            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    givenInputs = PromptHolder(10).FindElementSafe(By.CssSelector(".dp-input-data-prompt__message"));
                    expectedInputsVisible = givenInputs != null && givenInputs.Displayed;
                    expectedInputsMatched = object.Equals(givenInputs?.Text, string.Join(", ", inputs) ?? "");
                    return expectedInputsVisible && expectedInputsMatched;
                }, TimeSpan.FromSeconds(2));
            });

            FrameworkUnitTestAssertion.Assert(expectedInputsMatched,
                $"Prompt is not showing correct inputs, expected: {string.Join(",", inputs)} and getting: {givenInputs?.Text}");

            return this;
        }

        /// <summary>
        /// Re-queried on each call; FindElementSafeWithWait can give null when the prompt is
        /// absent.
        /// </summary>
        private IWebElement PromptHolder(int timeout = 10) => rootElement.FindElementSafeWithWait(By.ClassName("dp-designer-prompt"), timeout);

        /// <summary>
        /// True when the prompt contains the from-design-pattern block.
        /// </summary>
        public bool HasDesignPatternApplied => PromptHolder(10)?.FindElementSafe(By.ClassName("dp-input-data-prompt__from-design-pattern")) != null;

        /// <summary>
        /// With inputs, the defined-data message must read the inputs joined with ", ". With no
        /// inputs, the empty message must read "Design Pattern Doesn't Have Input Data". In both
        /// cases the design pattern name shown must equal designPatternName.
        /// </summary>
        internal BaseDesignerPage CheckPromptShowsInputsFromDesignPattern(string designPatternName, params string[] inputs)
        {
            bool isInputsMatched = false;
            bool expectedInputsVisible = false;
            bool expectedInputsMatched = false;

            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    if (inputs != null && inputs.Length > 0)
                    {
                        var expectedInputsHolder = PromptHolder(10).FindElementSafe(By.CssSelector(".dp-input-data-prompt__defined-data .dp-input-data-prompt__message"));
                        expectedInputsVisible = expectedInputsHolder != null && expectedInputsHolder.Displayed;
                        expectedInputsMatched = object.Equals(expectedInputsHolder?.Text, string.Join(", ", inputs) ?? "");
                    }
                    else
                    {
                        var expectedInputsHolder = PromptHolder(10).FindElementSafe(By.CssSelector(".dp-input-data-prompt__message--empty"));
                        expectedInputsVisible = expectedInputsHolder != null && expectedInputsHolder.Displayed;
                        expectedInputsMatched = object.Equals(expectedInputsHolder?.Text, "Design Pattern Doesn't Have Input Data");
                    }

                    var designPatternHolder = PromptHolder(10).FindElementSafe(By.CssSelector(".dp-input-data-prompt__from-design-pattern .dp-input-data-prompt__message"))?.Text;

                    // The assignment records the combined result of the last poll, which the
                    // assertion below reads after the wait ends.
                    return isInputsMatched = expectedInputsVisible && expectedInputsMatched && designPatternHolder.Equals(designPatternName);

                }, TimeSpan.FromSeconds(2));
            });

            FrameworkUnitTestAssertion.Assert(isInputsMatched, "Prompt does not show expected inputs or design pattern name");

            return this;
        }

        /// <summary>
        /// Passes only if the empty-input message is displayed within 10 seconds and no
        /// defined-data message is present.
        /// </summary>
        internal BaseDesignerPage CheckPromptDoesNotShowInputs()
        {
            var expectedInputsHolder = PromptHolder(10).FindElementSafeWithWait(By.CssSelector(".dp-input-data-prompt__message--empty"), 10);
            FrameworkUnitTestAssertion.Assert(expectedInputsHolder?.Displayed ?? false, $"Prompt does not show no inputs message");

            var inputs = PromptHolder(10).FindElementSafe(By.CssSelector(".dp-input-data-prompt__defined-data .dp-input-data-prompt__message"));

            FrameworkUnitTestAssertion.AssertIsNull(inputs, $"Given inputs should not be found");
            return this;
        }

        /// <summary>
        /// Looks up .prompt-holder across the whole page rather than under rootElement.
        /// </summary>
        internal BaseDesignerPage CheckInputPromptIsVisible()
        {
            IWebElement element = WaitableDriver.GetElementByCssSelector(".prompt-holder", true);
            FrameworkUnitTestAssertion.Assert(element.Displayed, "Prompt not shown");
            return this;
        }

        internal BaseDesignerPage CheckInputPromptIsHidden()
        {
            IWebElement element = WaitableDriver.GetElementByCssSelector(".prompt-holder", true);
            FrameworkUnitTestAssertion.Assert(!element.Displayed, "Prompt not hidden");
            return this;
        }

        /// <summary>
        /// Polls until no prompt button's text contains "edit"; the Contains check is
        /// case-sensitive, so only lowercase "edit" counts.
        /// </summary>
        internal BaseDesignerPage CheckEditInputButtonIsHidden()
        {
            IWebElement rulePrompt = WaitableDriver.GetElementByCssSelector(rootElement, ".prompt-holder", false);

            IWebElement editButton = null;
            WaitUntil(() =>
            {
                editButton = rulePrompt.FindElementsSafe(By.CssSelector(".dp-input-data-prompt__button"))?.FirstOrDefault(i => i.Text.Contains("edit"));
                return editButton == null;
            });

            FrameworkUnitTestAssertion.AssertIsNull(editButton, "Edit Input button data in prompt should be hidden");
            return this;
        }

        internal BaseDesignerPage CheckEditInputButtonIsVisible()
        {
            IWebElement rulePrompt = WaitableDriver.GetElementByCssSelector(rootElement, ".prompt-holder", false);
            IWebElement editButton = WaitableDriver.GetElementByCssSelector(rulePrompt, ".dp-input-data-prompt__button:contains(edit)", false);

            FrameworkUnitTestAssertion.AssertNotNull(editButton, "Edit Input button data in prompt should be visible");
            return this;
        }

        /// <summary>
        /// Opens the "Sync Policy" combo, asserts its list opens within 10 seconds and then selects
        /// policyType by its displayed text.
        /// </summary>
        internal BaseDesignerPage SetUpSamplePolicy(string policyType)
        {
            var propertyGrid = RightSideBar.Properties;
            ComboEditor comboEditor = propertyGrid.GetEditorByDataLabel<ComboEditor>("Sync Policy");

            comboEditor.ClickOnDropDownButton();
            FrameworkUnitTestAssertion.Assert(comboEditor.IsListOpen(10),
                "List does not open after clicking on combo box arrow button of 'Sync Policy'.");

            comboEditor.SelectItem(policyType);
            return this;
        }

        /// <summary>
        /// Checks the rule condition text and surface, toggles the samples tab, checks again, then
        /// toggles back, so the tab ends where it started. The lambda returns true, so Until stops
        /// after the first pass that finishes.
        /// </summary>
        internal BaseDesignerPage TestLayout()
        {
            WaitableDriver.Until(d =>
            {
                CheckRuleConditionText();
                ClickSamplesAndUnitTestsTab();
                CheckRuleConditionText();
                ClickSamplesAndUnitTestsTab();
                return true;
            });
            return this;
        }

        /// <summary>
        /// Toggles regardless of the current state, unlike OpenSamplesAndUnitTestsTab, which clicks
        /// only when the tab is inactive.
        /// </summary>
        internal BaseDesignerPage ClickSamplesAndUnitTestsTab()
        {
            LeftSideBar.Toggle(LeftSideToggler.SamplesAndUnitTests);
            DesignerTestHelper.WaitReloading(_driver);
            return this;
        }

        /// <summary>
        /// Both the "if" condition text and the rule surface under rootElement must be enabled and
        /// displayed.
        /// </summary>
        internal BaseDesignerPage CheckRuleConditionText()
        {
            IWebElement element = WaitableDriver.GetElementByCssSelector(rootElement, ".rule-condition-text.rule-info-if", false);
            FrameworkUnitTestAssertion.Assert(element.Enabled && element.Displayed, "Element not Displayed");

            element = WaitableDriver.GetElementByCssSelector(rootElement, ".rule-surface", false);
            FrameworkUnitTestAssertion.Assert(element.Enabled && element.Displayed, "Element not Displayed");

            DesignerTestHelper.WaitReloading(_driver);

            return this;
        }

        /// <summary>
        /// With needToSave, clicks #btnOk within 10 seconds in the save prompt. It then waits up to
        /// 10 seconds for the designer to close.
        /// </summary>
        public void CloseDesigner(bool needToSave = false)
        {
            Header.ClickOnCloseIcon();
            if (needToSave)
                WebElementHelper.FindElementAndClickOnIt(WebTestsHelper.GetWaitableDriver(_driver, 10), _driver, "#btnOk", "Save dialog does not displayed");
            IsDesignerGetsClosed();
        }
        /// <summary>
        /// Polls until the root element is no longer displayed. A StaleElementReferenceException
        /// means the element has left the DOM, so it also counts as closed. result holds the last
        /// poll.
        /// </summary>
        public bool IsDesignerGetsClosed(int timeout = 10)
        {
            bool result = false;
            WaitUntil(() =>
            {
                try
                {
                    result = !rootElement.Displayed;
                }
                catch (StaleElementReferenceException)
                {
                    result = true;
                }
                return result;
            },TimeSpan.FromSeconds(timeout));
            return result;
        }
        public void WaitUntilDesignerClosed()
        {
            IsDesignerGetsClosed(60);
        }
        /// <summary>
        /// Default allows editing output data; derived pages may override.
        /// </summary>
        public virtual bool CanEditOutputData()
        {
            return true;
        }
        /// <summary>
        /// Pages that support output checks override this; in this class it always throws.
        /// </summary>
        public virtual void EnsureHasOutputs(params string[] outputs)
        {
            throw new NotSupportedException();
        }

        //Properties
        public virtual RightSidePanel RightSideBar => rightSidePanel ?? (rightSidePanel = new RightSidePanel(_driver, rootElement, false));
        /// <summary>
        /// The side bar, header and validation models are created once against rootElement and
        /// cached in their fields. IsNewDesignerHeader selects the header variant.
        /// </summary>
        public LeftSidePanel LeftSideBar => leftSidePanel ?? (leftSidePanel = new LeftSidePanel(this, rootElement));
        public DesignerHeader Header => header ?? (header = new DesignerHeader(_driver, rootElement, IsNewDesignerHeader));

        public DesignerValidation Validation => validation ?? (validation = new DesignerValidation(this, rootElement));

        /// <summary>
        /// Virtual so pages whose help center sits elsewhere can override the lookup.
        /// </summary>
        protected virtual IWebElement HelpCenterContainer => rootElement.FindElementSafe(By.ClassName("dp-designer-helpcenter"));

        /// <summary>
        /// Rebuilt whenever the cached model is missing, stale or hidden, so a help center that was
        /// closed and reopened gets a fresh element.
        /// </summary>
        public HelpCenter HelpCenter
        {
            get
            {
                if (helpCenter == null || helpCenter.IsStaleOrHidden)
                    helpCenter = new HelpCenter(_driver, HelpCenterContainer);
                return helpCenter;
            }
        }

        /// <summary>
        /// Default header style passed to DesignerHeader; overriding pages can return false.
        /// </summary>
        protected virtual bool IsNewDesignerHeader => true;

        /// <summary>
        /// Restores a checkpoint through data access rather than the UI. It fetches the first
        /// ElementRegistration whose entity_name equals checkpointName and restores its
        /// ComponentRegistrationId backup for the current user context. It does nothing when no
        /// match exists.
        /// </summary>
        public void RevertToCheckPoint(string checkpointName)
        {
            ORM<ElementRegistration> elementRegistrationRM = new ORM<ElementRegistration>();
            var element = elementRegistrationRM.Fetch(
                    new FieldWhereCondition("entity_name", QueryMatchType.Equals, checkpointName))
                .FirstOrDefault();
            if (element != null)
                ConfigurationStorageService.Instance.RestoreBackup(UserContextHolder.GetCurrent(),
                    element.ComponentRegistrationId);
        }

        /// <summary>
        /// Polls the database through a 20-second wait until a registration named checkpointName
        /// exists, then asserts the result.
        /// </summary>
        public void EnsureCheckPointExist(string checkpointName)
        {
            ORM<ElementRegistration> elementRegistrationORM = new ORM<ElementRegistration>();
            bool isExists = WebTestsHelper.GetWaitableDriver(_driver, 20).UntilWithoutTimeout(d => elementRegistrationORM.Fetch(
                    new FieldWhereCondition("entity_name", QueryMatchType.Equals, checkpointName))
                .FirstOrDefault() != null);

            FrameworkUnitTestAssertion.Assert(isExists, $"Checkpoint: {checkpointName} is not exist");
        }

        /// <summary>
        /// Lets callers run custom searches scoped to the designer's root element.
        /// </summary>
        public void PerformActionOnRootElement(Action<IWebElement> action)
        {
            action.Invoke(rootElement);
        }

        /// <summary>
        /// Both lookups are made again on every access; the choice is searched inside the
        /// integration prompt section.
        /// </summary>
        private IWebElement ConfigureIntegrationSection => rootElement.FindElementSafe(By.ClassName("dp-integration-prompt"));
        private IWebElement ConfigureIntegrationChoice => ConfigureIntegrationSection.FindElementSafe(By.ClassName("dp-integration-prompt__choice-type"));

        /// <summary>
        /// Does nothing when the choice element is not found.
        /// </summary>
        public void ClickOnConfigureIntegration()
        {
            ConfigureIntegrationChoice?.Click();
        }

        /// <summary>
        /// Polls for up to timeout seconds until the choice message text equals type. The assertion
        /// sits inside the stale-element retry, so a stale element during the read causes a retry
        /// of the whole check.
        /// </summary>
        public void AssertSelectedType(string type, string failMessage, int timeout = 5)
        {
            string selectedType = null;
            bool result = false;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    selectedType = ConfigureIntegrationChoice.FindElementSafe(By.ClassName("dp-integration-prompt__message")).Text;
                    return result = selectedType == type;
                }, TimeSpan.FromSeconds(timeout));
                FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected '{type}' but getting '{selectedType}'.");
            });
        }

        /// <summary>
        /// Looked up again on each access. IsViewButtonDisplayed therefore reads the current
        /// element on every poll.
        /// </summary>
        private IWebElement ViewButton => ConfigureIntegrationSection.FindElementSafe(By.ClassName("dp-input-data-prompt__button"));
        public bool IsViewButtonDisplayed(int timeout = 5)
        {
            bool result = false;
            WaitUntil(() =>
            {
                return result = ViewButton != null && ViewButton.Displayed;
            }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        public void View()
        {
            ViewButton.Click();
        }

        /// <summary>
        /// Searches for the layer with the given timeout, 60 seconds by default.
        /// </summary>
        private IWebElement IntegrationSettingsLayer(int timeout = 60) => FindElementByCss(".dp-integration-settings-layer", false, timeout);
        public bool IsIntegrationSettingsLayerDisplayed(int timeout = 5)
        {
            bool result = false;
            WaitUntil(() =>
            {
                return result = IntegrationSettingsLayer(60) != null && IntegrationSettingsLayer(60).Displayed;
            }, TimeSpan.FromSeconds(timeout));
            return result;
        }
        /// <summary>
        /// Builds a new grid over the current layer on every access, so grids from before the layer
        /// was reopened are not reused.
        /// </summary>
        public BasePropertyGrid IntegrationSettingsPropertyGrid => new BasePropertyGrid(this, IntegrationSettingsLayer(60));

        /// <summary>
        /// Waits up to 10 seconds for the layer's button to become clickable, hovers and clicks it,
        /// then asserts that the layer closes.
        /// </summary>
        public void CloseIntegrationSettingsLayer()
        {
            IWebElement button = null;
            WaitUntil(() =>
            {
                button = IntegrationSettingsLayer().FindElementSafeWithWait(By.ClassName("dp-button"), 10);
                return button.IsClickable();
            }, TimeSpan.FromSeconds(10));

            button.Hover().Click();
            WaitForLayerToGetClosed();
        }
        /// <summary>
        /// Probes with a 1-second timeout so each poll is short. A missing or stale layer both
        /// count as closed.
        /// </summary>
        public void WaitForLayerToGetClosed()
        {
            bool result = false;
            WaitUntil(() =>
            { 
                IWebElement layer = IntegrationSettingsLayer(1);
                return result = layer == null || layer.IsStale();
            });
            FrameworkUnitTestAssertion.Assert(result, "Fail: Integration settings layer does not get closed.");
        }

        /// <summary>
        /// Pages that track a selected step override this; in this class reading it always throws.
        /// </summary>
        public virtual string GetSelectedStepId => throw new NotSupportedException();
    }
}
