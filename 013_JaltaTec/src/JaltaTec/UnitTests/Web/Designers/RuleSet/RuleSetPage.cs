/*
 * A Selenium page model for the rule set designer. The constructors find the `.rulesets-part`
 * root, pass the designer lock step and wait for any reload before the methods use the page. Most
 * actions return `this`, so calls can be chained. Entities are found by walking from a column
 * title to its container, then to its `item` elements, and `HasEntityPresent` polls that lookup.
 * The setup helpers open the "Setup Rule Set" dialog, change property grid editors, submit and
 * wait for the spinner. Several selectors use `:contains` and `:visible`, which standard CSS does
 * not define, so they depend on the selector support behind `WaitableDriver`.
 */
using System;
using System.Linq;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using JaltaTec.UnitTests.Web.Designers.Rule;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.Designers.Flow;
using OpenQA.Selenium.Remote;
using System.Collections.Generic;

namespace JaltaTec.UnitTests.Web.Designers.RuleSet
{
    public class RuleSetPage : BaseDesignerPage
    {
        private readonly string ruleSetId;
        /// <summary>
        /// Passed to `DesignerTestHelper.SkipDesignerLock`; the parameterless-URL constructor
        /// always uses 0 instead.
        /// </summary>
        private readonly int order;

        protected override bool IsNewDesignerHeader => false;
        /// <summary>
        /// Builds the page query from the id. For example, id "42" gives
        /// "?FolderId=42&amp;pageName=Flow~|~Rule%20Set%20Visualization". The root is found before
        /// the lock step, and the reload wait comes last, so callers start on a settled page.
        /// </summary>
        public RuleSetPage(RemoteWebDriver driver, string ruleSetId, bool openByUrl = true, int order = 0)
            : base(driver, "?FolderId=" + ruleSetId + "&pageName=Flow~|~Rule%20Set%20Visualization", openByUrl)
        {
            this.ruleSetId = ruleSetId;
            this.order = order;
            rootElement = GetRootElement();
            DesignerTestHelper.SkipDesignerLock(_driver, this.order);
            DesignerTestHelper.WaitReloading(_driver);
        }

        /// <summary>
        /// Used when the page is already showing. `ruleSetId` stays null and the lock step gets
        /// order 0.
        /// </summary>
        public RuleSetPage(RemoteWebDriver driver) : base(driver)
        {
            rootElement = GetRootElement();
            DesignerTestHelper.SkipDesignerLock(_driver, 0);
            DesignerTestHelper.WaitReloading(_driver);
        }

        /// <summary>
        /// Evaluated again on each access, so it reads the header from the current DOM under the
        /// stored root element.
        /// </summary>
        IWebElement DesignerHeader => rootElement.FindElementSafe(By.ClassName("DesignerHeader"));

        #region checkers

        /// <summary>
        /// Opens the sample set row and pauses a fixed 2 seconds for the table to fill. It then
        /// checks only the counts that were passed. Each check finds the row holding "True" or
        /// "False", climbs to that row and compares the count cell's `textContent` exactly with the
        /// number's string. For example, trueCount 3 must read "3". A null argument skips that row.
        /// </summary>
        internal RuleSetPage EvaluateSampleSet(int? trueCount = null, int? falseCount = null)
        {
            WaitableDriver.GetElementByCssSelector(".tt-table__col-phrase.open-row").Click();
            System.Threading.Thread.Sleep(2000);
            var sampleSetTable = WaitableDriver.GetElementByCssSelector(".tt-table");
            if (trueCount != null)
            {
                var trueRowTable = WaitableDriver.GetElementByCssSelector(sampleSetTable, ".tt-table__row div:contains('True')").FindParent(".tt-table__row");
                var trueCountTable = WaitableDriver.GetElementByCssSelector(trueRowTable, ".tt-table__col-phrase.count-cell div");
                FrameworkUnitTestAssertion.Assert(trueCountTable.GetAttribute("textContent") == trueCount.ToString(), "Wrong sample set result");
            }
            if (falseCount != null)
            {
                var falseRowTable = WaitableDriver.GetElementByCssSelector(sampleSetTable, ".tt-table__row div:contains('False')").FindParent(".tt-table__row");
                var falseCountTable = WaitableDriver.GetElementByCssSelector(falseRowTable, ".tt-table__col-phrase.count-cell div");
                FrameworkUnitTestAssertion.Assert(falseCountTable.GetAttribute("textContent") == falseCount.ToString(), "Wrong sample set result");
            }

            return this;
        }

        internal RuleSetPage EvaluateSampleTest(string samplesetName, int sampleNumber, bool resultShouldBe)
        {
            // Failure is the default view to wait for; it is replaced below only when a true
            // result is expected.
            var cssSelector = ".text-view-failure:visible";
            PickSample(samplesetName, sampleNumber);
            // The expected result is matched in lower case, so `true` looks for a cell containing
            // "true".
            WaitableDriver.GetElementByCssSelector(".tt-table__col-phrase .tt-inline-readonly-cell:contains('" + resultShouldBe.ToString().ToLower() + "')");
            WaitableDriver.GetElementByCssSelector(".viewDebugInfo.dp-link:visible").Click();

            if (resultShouldBe) cssSelector = ".text-view-success:visible";

            WaitableDriver.GetElementByCssSelector(cssSelector);

            return this;
        }

        internal RuleSetPage ChangeInstance(string instanceName, string rowNameCheck = null)
        {
            // The title is hovered before clicking with `Actions`. Hover and click are built and
            // performed as two separate steps.
            var pageTitle = WaitableDriver.GetElementByCssSelector(".dp-statsheader__middle span.dp-link", false);
            Actions builder = new Actions(_driver);
            builder.MoveToElement(pageTitle).Build().Perform();
            builder.Click().Build().Perform();

            var instaceElement = WaitableDriver.GetElementByCssSelector(".menu-container span:contains('" + instanceName + "')", false);
            Actions builder2 = new Actions(_driver);
            builder2.MoveToElement(instaceElement).Build().Perform();
            builder2.Click().Build().Perform();

            // Looks for RERUN with a 5-second driver and clicks it only when it was found, so a
            // page without the button still continues to the reload wait.
            var rerunButton = WebTestsHelper.GetWaitableDriver(_driver, 5).GetElementByCssSelector(".dp-statsheader__secondary .dp-button:contains('RERUN')", false);
            if (rerunButton != null) rerunButton.Click();
            DesignerTestHelper.WaitReloading(_driver);
            // Waits for the named row only when the caller asks, as proof that the new instance's
            // data is shown.
            if (rowNameCheck != null) WaitableDriver.GetElementByCssSelector(".tt-table__col-phrase.name-cell div:contains('" + rowNameCheck + "')");

            return this;
        }

        internal RuleSetPage OpenSetup()
        {
            WaitableDriver.GetElementByCssSelector(".menu_header__left-section span:contains('Setup')", false).Click();
            return this;
        }

        internal RuleSetPage CloseSetup()
        {
            // Clicks the first visible dialog close button, which is the setup dialog if it is the
            // only one open.
            WaitableDriver.GetElementByCssSelector("button.ui-dialog-titlebar-close:visible", false).Click();
            return this;
        }

        /// <summary>
        /// Create given rule type rule in the currently opened ruleset
        /// </summary>
        /// <param name="ruleType"></param>
        internal string AddRule(string ruleType)
        {
            Actions builder = new Actions(_driver);
            IWebElement button;
            string resultRuleType;
            // Maps the requested type to the button to press and the column to check afterwards.
            // "Truth Table" and "Rule Table" use ADD TRUTH TABLE and the "Truth Table" column.
            // "Matrix" and "Tree" map to "Matrix Rule", and every other value maps to "Rule". For
            // example, AddRule("Tree") presses ADD RULE, picks "Tree" and checks the "Matrix Rule"
            // column.
            if (ruleType == "Truth Table" || ruleType == "Rule Table")
            {
                resultRuleType = "Truth Table";
                button = WaitableDriver.GetElementByCssSelector("label:contains('ADD TRUTH TABLE')", false);
            }
            else
            {
                if (ruleType == "Matrix" || ruleType == "Tree") resultRuleType = "Matrix Rule";
                else resultRuleType = "Rule";
                button = WaitableDriver.GetElementByCssSelector("label:contains('ADD RULE')", false);
            }
            builder.MoveToElement(button).Build().Perform();
            builder.Click().Build().Perform();

            var addRuleButton = WaitableDriver.GetElementByCssSelector(".menu-holder-base span:contains('" + ruleType + "')", false);
            Actions builder2 = new Actions(_driver);
            builder2.MoveToElement(addRuleButton).Build().Perform();
            builder2.Click().Build().Perform();

            // The dialog fills in a default name; it is read before confirming so it can be
            // returned and checked later.
            var name = WaitableDriver.GetElementById("name", false).GetAttribute("value");

            WaitableDriver.GetElementByCssSelector(".ui-dialog .dp-button.dp-right.no-margin").Click();

            DesignerTestHelper.WaitReloading(_driver);
            System.Threading.Thread.Sleep(2000);
            // The new rule opens in its own designer, which is closed so the rule set columns show
            // again for the check below.
            WaitableDriver.GetElementByCssSelector(".dpc-designer-header__close:visible", false).Click();
            DesignerTestHelper.WaitReloading(_driver);

            FrameworkUnitTestAssertion.Assert(HasEntityPresent(resultRuleType, name), "After creating " + resultRuleType + " rule, it does not displayed on rule set designer");
            return name;
        }

        internal RuleSetPage AddIntance(string instanceName)
        {
            // Clicks the tree's "Add" link, names the instance in the "Create Instance" grid,
            // submits, then confirms the name appears in the instance tree.
            WaitableDriver.GetElementByCssSelector(".ruleset-tree .ruleset-tree_node .dp-link:contains('Add')").Click();
            PropertyGridDialog createNewPropertyGrid = new PropertyGridDialog(this, "Create Instance");
            StringEditor nameEditor = createNewPropertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
            nameEditor.Text = instanceName;
            createNewPropertyGrid.SubmitValueOnPropertyGrid();
            DesignerTestHelper.WaitReloading(_driver);
            AssertHasInstances(instanceName);
            return this;
        }

        internal RuleSetPage CreateConditionalRuleSet(string name)
        {
            ClickActionOnHeader("Create Rule Set [Conditional]");
            var ruleSetCreatePropertyGrid = new PropertyGridDialog(this, "Create Rule Set [Conditional]");
            var nameEditor = ruleSetCreatePropertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
            // The dialog must open with the empty-name validation showing; the name is typed only
            // after that is confirmed.
            FrameworkUnitTestAssertion.Assert(nameEditor.Validation.HasValidationWithMessage("Name can not be empty"), "Required validation should be displayed");
            nameEditor.Text = name;
            // Waits until no validation is left before submitting, so the submit is not made while
            // the name is still marked invalid.
            nameEditor.Validation.WaitUntilAllValidationsGone();
            ruleSetCreatePropertyGrid.SubmitValueOnPropertyGrid();
            WaitUntilSpinnerGone();
            return this;
        }

        /// <summary>
        /// Expects the duplicate-name message both under the editor and, after submitting anyway,
        /// in a validation dialog. It then answers Yes and closes the create dialog.
        /// </summary>
        internal RuleSetPage CreateConditionalRuleSetWithDublicateName(string name)
        {
            ClickActionOnHeader("Create Rule Set [Conditional]");
            var ruleSetCreatePropertyGrid = new PropertyGridDialog(this, "Create Rule Set [Conditional]");
            var nameEditor = ruleSetCreatePropertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
            FrameworkUnitTestAssertion.Assert(nameEditor.Validation.HasValidationWithMessage("Name can not be empty"), "Required validation should be displayed");
            nameEditor.Text = name;
            FrameworkUnitTestAssertion.Assert(nameEditor.Validation.HasValidationWithMessage("Rule Set [Conditional] of this name already exists"), "Rule Set [Conditional] of this name already exists validation should be displayed");
            ruleSetCreatePropertyGrid.SubmitValueOnPropertyGrid();
            var validationDialog = new ValidationDialog(this);
            validationDialog.AssertValidationMessage("Rule Set [Conditional] of this name already exists");
            validationDialog.ClickYes();
            WaitUntilSpinnerGone();
            ruleSetCreatePropertyGrid.Close();
            WaitUntilSpinnerGone();
            return this;
        }

        #endregion checkers

        #region Object Action

        /// <summary>
        /// A null result from `FindElementsSafe` makes `?.Any` null, which `== true` turns into
        /// false. The check looks only for a link whose text contains "Add".
        /// </summary>
        public bool IsAddInstanceButtonDisplayed => rootElement.FindElementsSafe(By.CssSelector(".ruleset-tree .ruleset-tree_node .dp-link"))?.Any(s => s.Text.Contains("Add")) == true;
        private IWebElement GetInstance(string instanceName)
        {
            return WaitableDriver.GetElementByCssSelector(".ruleset-tree_node span:contains('" + instanceName + "')");
        }

        /// <summary>
        /// Clicks on provided instance name on instance selector
        /// </summary>
        /// <param name="instanceName">Exact name of the instance. Use <see cref="AssertHasInstances(string[])"/> to check for existance</param>
        /// <returns></returns>
        internal RuleSetPage SelectInstance(string instanceName)
        {
            GetInstance(instanceName).Click();
            // NOTE: if the header was not AngularProcessed - clicking on the SelectInstance (expand ruleset for that instance)  causes it to be locked, so page will be reloaded and
            // will try to lock again. Wait for pageReload to avoid spawning dlg while paga is reloading
            System.Threading.Thread.Sleep(1000);
            DesignerTestHelper.WaitReloading(_driver);
            return this;
        }

        /// <summary>
        /// Asserts a list of instance names to be in the instance selector.
        /// </summary>
        /// <param name="instanceNames">List of instance names</param>
        /// <returns></returns>
        internal void AssertHasInstances(params string[] instanceNames)
        {
            foreach (var item in instanceNames)
            {
                var instanceElement = GetInstance(item);
                FrameworkUnitTestAssertion.AssertNotNull(instanceElement, "Rule Set does not have " + item + " instance");
            }
        }

        internal RuleSetPage CloseInstance()
        {
            // Clicks the first visible tree node, whichever instance that is.
            WaitableDriver.GetElementByCssSelector(".ruleset-tree_node:visible", false).Click();
            // NOTE: if the header was not AngularProcessed - clicking on the CloselInstance (collapse ruleset for that instance)  causes it to be locked, so page will be reloaded and
            // will try to lock again. Wait for pageReload to avoid spawning dlg while paga is reloading
            System.Threading.Thread.Sleep(1000);
            DesignerTestHelper.WaitReloading(_driver);
            return this;
        }

        #endregion Object Action

        #region common check

        /// <summary>
        /// Asserts when the root part is missing, so every method that calls it fails early on a
        /// page without a rule set section.
        /// </summary>
        IWebElement GetRootElement()
        {
            var element = WaitableDriver.GetElementByCssSelector(".rulesets-part", false);
            FrameworkUnitTestAssertion.AssertNotNull(element, "Rule set pagepart is not found");
            return element;
        }

        IWebElement ColumnContainer(string type)
        {
            // Finds the column whose title equals the type ignoring case, so "flow" matches
            // "FLOW", then climbs to its `.column-container`. It returns null when no title
            // matches. It calls `GetRootElement` again, so the root is re-queried on each lookup.
            return (GetRootElement().FindElementsSafe(By.ClassName("column-title")).FirstOrDefault(s => s.Text.Equals(type, StringComparison.OrdinalIgnoreCase)))?.FindParent(".column-container");
        }

        IWebElement GetEntity(string type, string name)
        {
            // Returns the first item whose text contains the name as a substring. If "Rule10" is
            // listed before "Rule1", asking for "Rule1" returns "Rule10".
            return GetAllEntity(type)?.FirstOrDefault(s => s.Text.Contains(name));
        }

        /// <summary>
        /// Null from any step propagates, so an unknown column gives null, not an empty array.
        /// </summary>
        IWebElement[] GetAllEntity(string type)
        {
            return ColumnContainer(type)?.FindElementsSafe(By.ClassName("item"))?.ToArray();
        }

        /// <summary>
        /// `expected` flips the test: true waits for the entity to appear, and false waits for it
        /// to be gone. It polls for up to 10 seconds and returns the last flag computed. So, for
        /// example, with expected false and the entity still listed at the end, the result is
        /// false.
        /// </summary>
        public bool HasEntityPresent(string type, string entityname, bool expected = true)
        {
            bool isDisplayed = false;
            WaitUntil(() =>
            {
                if (expected)
                    isDisplayed = GetEntity(type, entityname) != null;
                else
                    isDisplayed = GetEntity(type, entityname) == null;

                return isDisplayed;
            }, TimeSpan.FromSeconds(10));
            return isDisplayed;
        }

        public void AssertCreatedBy(string type, string entityname, string createdBy)
        {
            var createdByEntity = GetEntity(type, entityname).FindElementSafe(By.ClassName("item-subheading"));
            // Takes the first line of the subheading, splits it on ':' and trims the second part.
            // A first line "Label: value" gives "value", and a value holding another colon is cut
            // at that colon.
            var useCreatedName = createdByEntity.Text.Split("\r\n")[0].Split(':')[1].Trim();
            FrameworkUnitTestAssertion.AssertEqual(useCreatedName, createdBy, "CreatedBy does not matched, Expected: " + createdBy + " and getting: " + useCreatedName);
        }

        public ContextMenu ClickOnMenuIcon(string type, string entityname)
        {
            // Opens the entity's menu and returns a new `ContextMenu` model for choosing an action
            // in it.
            GetEntity(type, entityname).FindElementSafe(By.ClassName("menu")).Click();
            return new ContextMenu(_driver);
        }

        public void ClickOnPenIcon(string type, string entityname)
        {
            // After the pen click and spinner wait, a visible designer close button is the proof
            // that the entity's designer opened.
            GetEntity(type, entityname).FindElementSafe(By.ClassName("pen")).Click();
            WaitForPortalSpinner();
            FrameworkUnitTestAssertion.AssertNotNull(WaitableDriver.GetElementByCssSelector(".dpc-designer-header__close:visible", false), "Designer does not get open after clicking on Pen icon on entity");
        }

        public void AddEvaluationRule(string name)
        {
            IWebElement button = null;
            // The header label is looked up for up to 15 seconds and must be both found and
            // displayed. The lookup runs inside `DoSafeFromStaling`.
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    button = DesignerHeader.FindElementsSafe(By.TagName("label")).FirstOrDefault(s => s.Text.Contains("Add Evaluation Rule"));
                    return button != null && button.Displayed;
                }, TimeSpan.FromSeconds(15));
            });
            // When no button was found the click is skipped, and the dialog lookup that follows is
            // where the call would stop.
            button?.Click();

            var createNewPropertyGrid = new PropertyGridDialog(this, "Create Evaluation Rule");
            createNewPropertyGrid.IsColumnPropertyEditorDialog = true;
            var nameEditor = createNewPropertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");

            nameEditor.Clear();
            nameEditor.Text = name;
            createNewPropertyGrid.SubmitValueOnPropertyGrid();
            // The new rule opens in a designer, which is waited for and closed so control returns
            // to the rule set page.
            var ruleDesignerPage = new RuleDesignerPage(_driver, name, 1);
            ruleDesignerPage.WaitForPortalSpinner();
            ruleDesignerPage.Header.ClickOnCloseIcon();
            ruleDesignerPage.WaitUntilDesignerClosed();
        }

        public void AddFlow(string flowType, string name)
        {
            IWebElement button = null;
            // Unlike `AddEvaluationRule`, the whole flow creation runs inside `DoSafeFromStaling`,
            // from the button click to the final check.
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    button = DesignerHeader.FindElementsSafe(By.TagName("label")).FirstOrDefault(s => s.Text.Contains("ADD FLOW"));
                    return button != null && button.Displayed;
                }, TimeSpan.FromSeconds(15));

                button?.Click();
                new ContextMenu(_driver).ClickOnAction(flowType);
                // The dialog title is built from the type: a type "X" waits for "Create X Flow".
                var createNewPropertyGrid = new PropertyGridDialog(this, "Create " + flowType + " Flow");
                createNewPropertyGrid.IsColumnPropertyEditorDialog = true;
                var nameEditor = createNewPropertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");

                nameEditor.Clear();
                nameEditor.Text = name;
                createNewPropertyGrid.SubmitValueOnPropertyGrid();
                var flowDesignerPage = new FlowDesignerPage(_driver, name);
                flowDesignerPage.WaitForPortalSpinner();
                flowDesignerPage.Header.ClickOnCloseIcon();
                flowDesignerPage.WaitUntilDesignerClosed();
                // New flows are checked in the "Flow" column whatever their type.
                FrameworkUnitTestAssertion.Assert(HasEntityPresent("Flow", name), "After creating " + flowType + " flow, it does not displayed on rule set designer");
            });
        }

        public void ExpandOrCollapseAll(string type)
        {
            // The same toggle is used to expand and to collapse, so the result depends on the
            // column's current state.
            ColumnContainer(type).FindElementSafe(By.ClassName("show-hide-thumbnail")).Click();
        }

        /// <summary>
        /// Waits up to `timeout` seconds for each entity's thumbnail, so the total wait can reach
        /// timeout times the number of entities. The flag is overwritten on each pass. With no
        /// entities it stays false.
        /// </summary>
        public bool IsPreviewPanelDisplayed(string type, int timeout = 10)
        {
            bool isDisplayed = false;
            Array.ForEach(GetAllEntity(type), d =>
            {
                WaitUntil(() => isDisplayed = d.FindElementSafe(By.ClassName("thumbnail-image")) != null, TimeSpan.FromSeconds(timeout));
            });

            return isDisplayed;
        }
        #endregion common check

        #region Input , Output etc
        /// <summary>
        /// Opens setup, adds one input through the "Add Inputs" sub-dialog, then submits both
        /// dialogs. The type, list and null flags are touched only when requested; they are set to
        /// true and never cleared.
        /// </summary>
        public void AddInputFromSetup(string name, string typeName = null, bool isList = false, bool canBeNull = false)
        {
            OpenSetup();
            var propertyGrid = new PropertyGridDialog(this, "Setup Rule Set").PropertyGrid;

            LinkArrayEditor inputArray = propertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Inputs");
            inputArray.Add();
            var addInput = new PropertyGridDialog(this, "Add Inputs");
            propertyGrid = addInput.PropertyGrid;
            StringEditor name_editor = propertyGrid.GetEditorByDataLabel<StringEditor>("Name");
            name_editor.Clear();
            name_editor.Text = name;

            if (typeName != null)
            {
                TypePickerEditor type_editor = propertyGrid.GetEditorByDataLabel<TypePickerEditor>("Type");
                TreeView typeTreeView = type_editor.OpenList();
                // When the type is not already visible in the tree, its name is typed into the
                // combo box and the list is reopened before the click.
                if (typeTreeView.IsNodeVisible(typeName, true, 2, false))
                {
                    typeTreeView.Click(typeName);
                }
                else
                {
                    type_editor.ComboBox.Text = typeName;
                    type_editor.OpenList().Click(typeName);
                }
            }

            if(isList)
            {
                BoolEditor is_list_editor = propertyGrid.GetEditorByDataLabel<BoolEditor>("Is List");
                is_list_editor.Value = true;
            }

            if (canBeNull)
            {
                BoolEditor can_be_null_editor = propertyGrid.GetEditorByDataLabel<BoolEditor>("Can Be Null");
                can_be_null_editor.Value = true;
            }

            addInput.SubmitValueOnPropertyGrid();
            // Expects exactly one input after adding, so the setup must have had no inputs before;
            // `ClearInputFromSetup` gives that state.
            FrameworkUnitTestAssertion.Assert(inputArray.MatchItemCountWithWait(1), "Input does not get added");
            // A fresh model of the outer setup dialog is created to submit it after the inner
            // dialog closes.
            var setup = new PropertyGridDialog(this, "Setup Rule Set");
            setup.SubmitValueOnPropertyGrid();
            WaitUntilSpinnerGone();
        }

        public void ClearInputFromSetup()
        {
            OpenSetup();
            var setup = new PropertyGridDialog(this, "Setup Rule Set");
            LinkArrayEditor inputArray = setup.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Inputs");
            // Removes every input, then waits for the spinner before submitting so the removals
            // have finished.
            inputArray.RemoveAllListItems();
            WaitUntilSpinnerGone();
            setup.SubmitValueOnPropertyGrid();
            WaitUntilSpinnerGone();
        }

        #endregion

        #region Setup
        public void SetRuleSetType(RuleSetType ruleSetType)
        {
            // The enum member's name is used as the radio option label, so each `RuleSetType` name
            // must match the label text in the dialog.
            var type = EnumUtility.GetName(typeof(RuleSetType), ruleSetType);
            OpenSetup();
            var setup = new PropertyGridDialog(this, "Setup Rule Set");
            RadioListEditor value_editor = setup.PropertyGrid.GetEditorByDataLabel<RadioListEditor>("Rule Set Type");
            value_editor.SelectOption(type);
            setup.SubmitValueOnPropertyGrid();
            WaitUntilSpinnerGone();
        }

        public void SetUsage(string usage, string scoringStrategy = null)
        {
            OpenSetup();
            var setup = new PropertyGridDialog(this, "Setup Rule Set");
            RadioListEditor value_editor = setup.PropertyGrid.GetEditorByDataLabel<RadioListEditor>("Usage");
            value_editor.SelectOption(usage);

            if (scoringStrategy != null)
            {
                var scoringStrategyEditor = setup.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Scoring Strategy");
                // The dropdown is opened only when the current value differs, so an already
                // selected strategy is left as it is.
                if (scoringStrategyEditor.GetCurrentValue() != scoringStrategy)
                {
                    scoringStrategyEditor.ClickOnDropDownButton();
                    scoringStrategyEditor.SelectItem(scoringStrategy);
                }
            }

            setup.SubmitValueOnPropertyGrid();
            WaitUntilSpinnerGone();
        }

        public void SetRuleTypes(string[] types, bool value = true)
        {
            OpenSetup();
            var setup = new PropertyGridDialog(this, "Setup Rule Set");
            // Each label in `types` is a bool editor set to the same value. An empty array submits
            // the setup unchanged.
            Array.ForEach(types, type =>
            {
                BoolEditor value_editor = setup.PropertyGrid.GetEditorByDataLabel<BoolEditor>(type);
                value_editor.Value = value;
            });
            setup.SubmitValueOnPropertyGrid();
            WaitUntilSpinnerGone();
        }
        #endregion

        #region Header Actions

        public bool HasActionOnHeader(string actionName, int timeout = 10)
        {
            bool hasAction = false;
            WaitUntil(()=>
            {
                // Polls the header labels for one whose text contains the action name, for up to
                // `timeout` seconds.
                return hasAction = DesignerHeader.FindElementsSafe(By.TagName("label")).FirstOrDefault( s => s.Text.Contains(actionName)) != null;
            }, TimeSpan.FromSeconds(timeout));

            return hasAction;
        }
        public void ClickActionOnHeader(string actionName)
        {
            if(HasActionOnHeader(actionName))
            {
                // The label is looked up again after the check, so the element clicked is a fresh
                // one.
                DesignerHeader.FindElementsSafe(By.TagName("label")).FirstOrDefault(s => s.Text.Contains(actionName)).Click();
            }
            else
            {
                // Fails the test when the action never appeared within the default 10-second wait.
                FrameworkUnitTestAssertion.AssertAlways("There is no " + actionName + " action present on header");
            }
        }
        #endregion

        public void AssertNoDataToDisplay()
        {
            // A single immediate lookup under the root element, with no wait, for the element with
            // class `NoDataavailable`.
            IWebElement NoDataToDisplay = rootElement.FindElementSafe(By.ClassName("NoDataavailable"));
            FrameworkUnitTestAssertion.AssertNotNull(NoDataToDisplay, "No Data To Display message is not displayed");
        }
    }
}
