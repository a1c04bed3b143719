/*
 * Drives the rule designer page in browser UI tests through Selenium. It finds condition rows,
 * opens the rule builder layer, picks data paths, verbs and constant inputs, maps outcome outputs
 * and asserts what the rule surface shows. Most actions return the same page object so a test can
 * chain calls, and lookups are mostly scoped to rootElement or to the rule builder layer from the
 * base page. Condition rows are queried again on each access through the Conditions property, so
 * no row handle is kept between calls. Building a step follows the designer's stages in order:
 * open the layer, pick data, click Next or Done, then close the layer.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using OpenQA.Selenium.Support.Extensions;
using SeleniumExtras.WaitHelpers;
using JaltaTec;
using JaltaTec.UnitTests.Web;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.Designers.Rule
{
    /// <summary>
    /// Page model for one rule in the designer. It adds steps for building conditions, checking
    /// samples and mapping outputs on top of BaseRuleDesignerPage.
    /// </summary>
    public class RuleDesignerPage : BaseRuleDesignerPage
    {
        /// <summary>
        /// Opens a rule with the given id and name and passes three fixed extra string arguments to
        /// the base constructor. By default the page is opened by URL and sampleId stays null.
        /// </summary>
        public RuleDesignerPage(
            RemoteWebDriver driver, string ruleId, string ruleName, string sampleId = null,
            bool openByUrl = true, int order = 0)
            : base(driver, ruleId, ruleName, sampleId, openByUrl, order, "ruleid", "admin@company.example", "<password>")
        {
        }

        /// <summary>
        /// Overload that forwards only the rule id, name and order, without the open-by-URL or
        /// sample options.
        /// </summary>
        public RuleDesignerPage(RemoteWebDriver driver, string ruleId, string ruleName,  int order)
            : base(driver, ruleId, ruleName, order)
        {
        }

        /// <summary>
        /// Overload without a rule id; the base receives only the name and order.
        /// </summary>
        public RuleDesignerPage(RemoteWebDriver driver, string ruleName, int order)
            : base(driver, ruleName, order)
        {
        }

        //---------- areas ----------
        private IWebElement ConditionsContainer
        {
            // Looked up with the false flag; callers in this class treat results from that flag as
            // possibly null, as in the fallback chain in ClickSelectDataElement.
            get { return WaitableDriver.GetElementByCssSelector(rootElement, ".panel-items-container", false); }
        }

        private IWebElement[] Conditions
        {
            // Each read searches the container again and returns one element per rule-step-holder,
            // in document order. Methods taking rowIndex, conIndex or conditionNumber with
            // Conditions index into this array.
            get { return ConditionsContainer.FindElementsSafe(By.ClassName("rule-step-holder")).ToArray(); }
        }

        /// <summary>
        /// Binds a picker to the currently open builder layer and passes it the path, e.g. ("Flow
        /// Data", "BaseUrlToPortal") as BuildBaseUrlCondition uses. It then waits for the spinner,
        /// so a chained ClickLayerButton acts on the updated layer.
        /// </summary>
        public RuleDesignerPage SelectSequence(params string[] path)
        {
            SequentialPicker sequentialPicker = new SequentialPicker(this, GetRuleBuilderLayer());
            sequentialPicker.SelectSequence(path);
            WaitUntilSpinnerGone();
            return this;
        }

        public void EnsureHasPropertiesInSequentialPicker(params string[] names)
        {
            SequentialPicker sequentialPicker = new SequentialPicker(this, GetRuleBuilderLayer());
            // Every name is checked against the same picker, which is bound to the layer that was
            // open when this method started.
            Array.ForEach(names, name => { sequentialPicker.EnsureHasProperty(name); });
        }

        public void AssertRuleBuilderTextItemValue(int stepNumber, int elementNumber, string expectedValue, string errorMessage)
        {
            bool result = false;
            // Polls for up to ten seconds. result keeps the last comparison the poll made, and the
            // assert message reads the text once more to show the actual value.
            this.WaitUntil(() => result = GetRuleBuilderTextItem(stepNumber, elementNumber).Text == expectedValue, TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(result, $"Error: {errorMessage} Expected: {expectedValue} and actual:{GetRuleBuilderTextItem(stepNumber, elementNumber).Text}");
        }

        //---------- rule methods ----------
        internal RuleDesignerPage BuildCondition(string verb, RuleBuilderInput ruleBuilderInput, params string[] selectData)
        {
            // Builds one condition in stage order: open the layer through the select-data element,
            // pick the data path, Next, choose the verb, optionally Next and set a constant, then
            // Done and close the layer.
            ClickSelectDataElement();
            SelectSequence(selectData);
            ClickLayerButton("Next");
            SelectVerb(verb);

            // With a null input the second Next is skipped, so Done follows the verb directly.
            if (ruleBuilderInput != null)
            {
                ClickLayerButton("Next");
                SetConstantInputValue(ruleBuilderInput);
            }

            ClickLayerButton("Done").CloseRuleBuilderLayer();
            return this;
        }

        /// <summary>
        /// Reopens the builder on an existing condition by clicking text item index 2, the third
        /// item, of row conditionIndex. It then sets the constant and closes the layer with Done.
        /// </summary>
        public void AddConstantInput(int conditionIndex, RuleBuilderInput ruleBuilderInput)
        {
            OpenRuleBuilderLayer(2, conditionIndex);
            SetConstantInputValue(ruleBuilderInput);
            ClickLayerButton("Done").CloseRuleBuilderLayer();
        }

        /// <summary>
        /// Fills the operand editor in the open layer. It first switches the mapping selector to
        /// Constant if that selector has loaded, then picks an editor by ruleBuilderInput.Type.
        /// Only string, int and bool have a branch; for any other type nothing is typed after the
        /// mapping switch.
        /// </summary>
        private void SetConstantInputValue(RuleBuilderInput ruleBuilderInput)
        {
            var ruleBuilder = GetRuleBuilderLayer();
            // Fails before the property grid is bound when no builder layer is shown.
            FrameworkUnitTestAssertion.AssertNotNull(ruleBuilder, "Rule Builder layer is not displayed");
            BasePropertyGrid grid = new BasePropertyGrid(this, ruleBuilder);

            var mappingTypeSelectorEditor = grid.GetEditorByDataLabel<MappingTypeSelectorEditor>(ruleBuilderInput.DataLabel);
            // The mapping switch happens only when IsLoaded reports true for the selector found
            // under this DataLabel.
            if (mappingTypeSelectorEditor.IsLoaded())
                mappingTypeSelectorEditor.SelectMappingType(MappingType.Constant);

            if (ruleBuilderInput.Type == typeof(string))
            {
                var input = grid.GetEditorByDataLabel<StringEditor>(ruleBuilderInput.DataLabel);
                input.Clear();
                // Cast with as, so a Value that is not a string sets null here instead of
                // throwing.
                input.Text = ruleBuilderInput.Value as string;
            }
            else if (ruleBuilderInput.Type == typeof(int))
            {
                var digitsEditor = grid.GetEditorByDataLabel<DigitsEditor>(ruleBuilderInput.DataLabel);
                // The unboxing cast throws when Value is not a boxed int, for example a boxed long
                // 5 or null.
                digitsEditor.ValueAsInt = (int)ruleBuilderInput.Value;
            }
            else if (ruleBuilderInput.Type == typeof(bool))
            {
                var editor = grid.GetEditorByDataLabel<BoolEditor>(ruleBuilderInput.DataLabel);
                editor.Value = (bool)ruleBuilderInput.Value;
            }
        }

        /// <summary>
        /// Runs the same stages as BuildCondition with fixed choices: data path Flow Data then
        /// BaseUrlToPortal, verb Equals, and the value from Helpers.GetBaseUrl() as the constant.
        /// </summary>
        internal RuleDesignerPage BuildBaseUrlCondition()
        {
            ClickSelectDataElement();
            SelectSequence("Flow Data", "BaseUrlToPortal");
            ClickLayerButton("Next");
            SelectVerb("Equals").ClickLayerButton("Next");
            // Types straight into the value__constant text box of the layer instead of going
            // through the property grid used by SetConstantInputValue.
            WebElementHelper.SendKeysToPropertyEditorTextBox(WaitableDriver, GetRuleBuilderLayer(), "value__constant", Helpers.GetBaseUrl());
            ClickLayerButton("Done").CloseRuleBuilderLayer();
            return this;
        }

        /// <summary>
        /// Reads the first resolved-value label under a rule step evaluation container anywhere on
        /// the page, not only under rootElement. When visible is true, its text must equal value
        /// exactly.
        /// </summary>
        internal RuleDesignerPage CheckFirstResovableData(bool visible, string value = "" )
        {
            if (visible)
            {
                var resolvableDataElement = WaitableDriver.GetElementByCssSelector(".rule-step-evaluation-container .dpc-resolved-anchor-value__text");
                FrameworkUnitTestAssertion.Assert(resolvableDataElement.Text == value, "Wrong ResolvableData value");
            }
            else
            {
                // A separate five-second driver with the false flag is used, and the assert
                // accepts either a null result or empty text.
                var resolvableDataElement = WebTestsHelper.GetWaitableDriver(_driver, 5).GetElementByCssSelector(".rule-step-evaluation-container .dpc-resolved-anchor-value__text", false);
                FrameworkUnitTestAssertion.Assert(resolvableDataElement == null || resolvableDataElement.Text == "", "Wrong ResolvableData value");
            }
            return this;
        }

        internal RuleDesignerPage CheckConditionsDataCount(int count)
        {
            // Counts the rows at this moment, with no wait for the surface to settle.
            FrameworkUnitTestAssertion.Assert(Conditions.Length == count, "Wrong conditions count");
            return this;
        }

        /// <summary>
        /// Checks that the surface came back after a reload by polling until exactly one
        /// rule-text-container exists. If a sample set is active, exactly one sample-set holder
        /// must exist too. The counters keep the last polled value, so a poll that ends on 0 or 2
        /// fails the assert.
        /// </summary>
        internal RuleDesignerPage TestSurfaceReloading(bool isSampleSetActive = false)
        {
            // The surface is captured once, and both polls search inside that same element.
            IWebElement surface = WaitableDriver.GetElementByCssSelector(".rule-surface", false);
            int ruleTextContainersCount = 0;
            this.WaitUntil(() => (ruleTextContainersCount = surface.FindElements(By.ClassName("rule-text-container")).Count) == 1);
            FrameworkUnitTestAssertion.Assert(ruleTextContainersCount == 1, "Error to refresh Rule Designer");

            if (isSampleSetActive)
            {
                int ruleSampleHoldersCount = 0;
                this.WaitUntil(() => (ruleSampleHoldersCount = surface.FindElements(By.ClassName("dp-rule-samplesetholder")).Count) == 1);
                FrameworkUnitTestAssertion.Assert(ruleSampleHoldersCount == 1, "Error to refresh Rule Designer");
            }
            return this;
        }

        /// <summary>
        /// Clicks text item elementNumber (zero-based) of condition row rowIndex, so a call with
        /// the defaults opens the first item of the first row. The poll reads Conditions again on
        /// each attempt, and the null assert covers a poll that ends without an item.
        /// </summary>
        internal RuleDesignerPage OpenRuleBuilderLayer(int elementNumber = 0, int rowIndex = 0)
        {
            var ruleBuilderTextItem = WebTestsHelper.GetWaitableDriver(_driver, 5).UntilWithoutTimeout(d => Conditions.ElementAtOrDefault(rowIndex).FindElementsSafe(By.ClassName("rule-builder-text-item")).ElementAtOrDefault(elementNumber));

            FrameworkUnitTestAssertion.AssertNotNull(ruleBuilderTextItem, "RuleBuilderTextItem is null");
            ruleBuilderTextItem.Click();
            return this;
        }

        /// <summary>
        /// Polls with a five-second driver until the evaluation marker of row conIndex has a title
        /// equal to evalText. actualText keeps the last title read, so the failure message shows
        /// what the page displayed.
        /// </summary>
        public void EnsureRuleStepEvaluation(int conIndex, string evalText)
        {
            string actualText = String.Empty;

            var actualEvalResult = WebTestsHelper.GetWaitableDriver(_driver, 5).UntilWithoutTimeout(d =>
            {
                actualText = Conditions.ElementAtOrDefault(conIndex)?.FindElementSafe(By.ClassName("dpc-rule-step-evaluation"))?.GetAttribute("title");
                return actualText.Equals(evalText);
            });

            FrameworkUnitTestAssertion.Assert(actualEvalResult,
                $"Rule step evaluation text is not matched, expected: {evalText} but getting {actualText}");
        }

        /// <summary>
        /// Picks the sample, then checks that the success or failure marker matches valueShouldBe.
        /// </summary>
        internal RuleDesignerPage EvaluateSampleTest(string samplesetName, int sampleNumber, bool valueShouldBe)
        {
            PickSample(samplesetName, sampleNumber);
            EnsureLogicalResult(valueShouldBe);
            return this;
        }

        /// <summary>
        /// After picking the sample, the error text view under the root must not carry the hidden
        /// class. The class is read once, without polling.
        /// </summary>
        internal RuleDesignerPage TestBrokenSample(string samplesetName, int sampleNumber)
        {
            PickSample(samplesetName, sampleNumber);
            FrameworkUnitTestAssertion.Assert(!WaitableDriver.GetElementByCssSelector(rootElement, ".text-view-error", false).HasClass("hidden"), "Wrong sample value");
            return this;
        }

        /// <summary>
        /// Checks only that an exception footer exists under the root; its text is not compared.
        /// </summary>
        internal RuleDesignerPage TestBrokenSamleSet()
        {
            var hasException = WaitableDriver.GetElementByCssSelector(rootElement, ".dp-flextile-footer__exception", false);
            FrameworkUnitTestAssertion.AssertNotNull(hasException, "Erros not displayed");
            return this;
        }

        /// <summary>
        /// Chooses the marker class from the expected outcome, e.g. true looks for
        /// text-view-success. It polls until an element with that class is found and displayed; the
        /// opposite marker is not checked.
        /// </summary>
        public void EnsureLogicalResult(bool resultToCheck)
        {
            string elementToCheck = resultToCheck ? "text-view-success" : "text-view-failure";

            var actualStepRunningResult = WebTestsHelper.GetWaitableDriver(_driver, 5).UntilWithoutTimeout(d =>
            {
                var statusElement = rootElement.FindElementSafe(By.ClassName(elementToCheck));
                return statusElement != null && statusElement.Displayed;
            });

            FrameworkUnitTestAssertion.Assert(actualStepRunningResult,
                $"Logical Result does not matched, expected: {resultToCheck} but getting: {actualStepRunningResult}");
        }

        /// <summary>
        /// Clicks the next text item and selects only Flow Data, a one-element path, where
        /// BuildBaseUrlCondition goes on to BaseUrlToPortal.
        /// </summary>
        internal RuleDesignerPage BreakRule()
        {
            WaitableDriver.GetElementByCssSelector(rootElement, ".rule-builder-text-item.next", false).Click();
            SelectSequence("Flow Data");
            return this;
        }

        /// <summary>
        /// Wraps the base close so that chained calls get this page type back.
        /// </summary>
        internal RuleDesignerPage CloseRuleBuilderLayer()
        {
            base.CloseRuleBuilderLayer();
            return this;
        }

        /// <summary>
        /// Drags the layer's resize handle x pixels horizontally and reports whether the layer
        /// became wider. For example, a 200 px layer that ends at 250 after a drag of 50 gives
        /// true, while a negative x or an unchanged width gives false.
        /// </summary>
        internal bool ResizeRuleBuilderLayer(int x)
        {
            var resizeHandle = GetRuleBuilderLayer().FindElementSafe(By.ClassName("ui-resizable-handle"));
            // The width is read before the drag and read again after the spinner is gone, so both
            // values come from the layer after each state settles.
            int ruleBuilderWidth = GetRuleBuilderLayer().Size.Width;

            var actions = new Actions(_driver);
            actions.ClickAndHold(resizeHandle).MoveByOffset(x, 0).Build().Perform();
            WaitUntilSpinnerGone();
            int ruleBuilderNewWidth = GetRuleBuilderLayer().Size.Width;

            return ruleBuilderNewWidth > ruleBuilderWidth;
        }

        /// <summary>
        /// Adds a Run Flow action to the then block when output is true, otherwise to the else
        /// block. It clicks the add link, hovers Run Flow, clicks the visible Pick item, then
        /// selects flowName in the Pick Entity dialog and confirms. The whole sequence sits inside
        /// Until, so returning null when the add link is missing makes the wait run it again from
        /// the start.
        /// </summary>
        internal BaseRuleDesignerPage AddActionFlow(bool output, string flowName)
        {
            IWebElement dialog = null;
            WaitableDriver.Until(d =>
            {
                var jsExecutor = d as IJavaScriptExecutor;
                if (jsExecutor == null)
                    throw new Exception("WebDriverWait is not IJavaScriptExecutor");
                var element = output
                    ? WaitableDriver.GetElementByCssSelector(rootElement, ".outcome-rule__result .outcome-rule__add.link", false)
                    : WaitableDriver.GetElementByCssSelector(rootElement, ".outcome-rule__else-result .outcome-rule__add.link", false);
                if (element == null)
                    return null;
                WebElementHelper.ExecuteClickEvent(element, _driver);
                var actionRun =
                    WaitableDriver.GetElementByCssSelector("span.Action-text-center:contains('Run Flow'):visible");
                var hov = new Actions(_driver);
                hov.MoveToElement(actionRun).Build().Perform();
                WaitableDriver.GetElementByCssSelector("span.Action-text-center:contains('Pick'):visible").Click();
                dialog = WebElementHelper.GetDialogByTitle(WaitableDriver, "Pick Entity");
                // Any exception from finding or clicking the flow header or the OK button counts
                // as not ready, and the pair is tried again on the next poll.
                WaitableDriver.Until(p =>
                {
                    try
                    {
                        WaitableDriver.GetElementByCssSelector($".header span:contains('{flowName}'):visible").Click();
                        WaitableDriver.GetElementByCssSelector(dialog, "#btnOk").Click();
                        return true;
                    }
                    catch(Exception)
                    {
                        return false;
                    }
                });

                // A non-null dialog ends the outer wait.
                return dialog;
            });

            // Returns the page typed as BaseRuleDesignerPage, so calls chained after this one see
            // only base members.
            return this;
        }

        internal RuleDesignerPage SpecifyTrueOutputValue(string outputName, string outputValue)
        {
            return SpecifyOutputValue(outputName, outputValue, true);
        }

        internal RuleDesignerPage SpecifyFalseOutputValue(string outputName, string outputValue)
        {
            return SpecifyOutputValue(outputName, outputValue, false);
        }

        /// <summary>
        /// Sets a constant for one output in the then or else block. It hovers the output name to
        /// expose the edit button, opens the mapping popup, switches it to Constant and waits for
        /// the reload, then types into the box keyed outputName__constant, e.g. Total__constant for
        /// an output named Total.
        /// </summary>
        private RuleDesignerPage SpecifyOutputValue(string outputName, string outputValue, bool isTrueOutput)
        {
            IWebElement returnContainer;
            if(isTrueOutput)
                returnContainer = WaitableDriver.GetElementByCssSelector(rootElement, ".outcome-rule__result");
            else
                returnContainer = WaitableDriver.GetElementByCssSelector(rootElement, ".outcome-rule__else-result");
            // jQuery :contains matches substrings, so a name that only contains outputName also
            // matches.
            var outputOptions = WaitableDriver.GetElementByCssSelector(returnContainer, ".mapping-inline__name:contains('" + outputName + "')");
            var hover = new Actions(_driver);
            hover.MoveToElement(outputOptions).Build().Perform();
            // The edit button is searched across the whole root, and only the :visible filter
            // narrows it to the button the hover revealed.
            WaitableDriver.GetElementByCssSelector(rootElement, ".mapping-inline__edit-mapping-btn:visible").Click();
            var mappingDialog = WaitableDriver.GetElementByCssSelector(".dp-popup-layer:visible", false);
            WebElementHelper.SelectMappingType(WaitableDriver, "Constant");
            DesignerTestHelper.WaitReloading(_driver);

            var constantInput = WebElementHelper.GetPropertyEditorTextInput(WaitableDriver, mappingDialog, outputName + "__constant");
            // Nothing is typed when the box already holds outputValue. Otherwise an existing value
            // is erased by Home followed by one Delete per character, e.g. abc sends Home plus
            // three Deletes, before outputValue is typed.
            if (constantInput.GetAttribute("value") != outputValue)
            {
                if (!string.IsNullOrEmpty(constantInput.GetAttribute("value")))
                    WebElementHelper.SendKeysToPropertyEditorTextBox(WaitableDriver, mappingDialog, outputName + "__constant",
                        new[] {Keys.Home}.Concat(constantInput.GetAttribute("value").Select(v => Keys.Delete)).ToArray());

                WebElementHelper.SendKeysToPropertyEditorTextBox(WaitableDriver, mappingDialog, outputName + "__constant", outputValue);
            }
            CloseMappingDialog();
            return this;
        }

        /// <summary>
        /// Waits for the designer to finish reloading before the then block is read; the else
        /// variant checks without this wait.
        /// </summary>
        internal RuleDesignerPage EnsureTrueReturnInfoHasText(int numberOfElement, string text)
        {
            DesignerTestHelper.WaitReloading(_driver);
            return EnsureReturnInfoHasText(numberOfElement, text, true);
        }

        internal RuleDesignerPage EnsureFalseReturnInfoHasText(int numberOfElement, string text)
        {
            return EnsureReturnInfoHasText(numberOfElement, text, false);
        }

        /// <summary>
        /// Takes the numberOfElement-th (zero-based) string input of the chosen block through a
        /// jQuery script and compares its text with the expected text.
        /// </summary>
        private RuleDesignerPage EnsureReturnInfoHasText(int numberOfElement, string text, bool isTrue)
        {
            EnsureElementHasTextBySript(
                $"return $(\"{(isTrue ? ".outcome-rule__result" : ".outcome-rule__else-result")} .mrd-string-edit__input\")[{numberOfElement}]", $"True Return Info Block [{numberOfElement}]",
                text);
            return this;
        }

        /// <summary>
        /// Checks that step conditionNumber (zero-based) is visible and, from the second step on,
        /// that the separator before it is visible too. For example, 2 checks step 2 and separator
        /// 1, while 0 checks no separator.
        /// </summary>
        internal RuleDesignerPage EnsureRulePhrase(int conditionNumber)
        {
            EnsureElementIsVisibleByScript($"return $(\".rule-step-holder\")[{conditionNumber}]", $"rule phrase [{conditionNumber}]", true);

            int andConditionNumber = conditionNumber - 1;
            if (andConditionNumber >= 0)
                EnsureElementIsVisibleByScript($"return $(\".rule-info-block-sep\")[{andConditionNumber}]", $"And [{andConditionNumber}]", true);

            return this;
        }

        /// <summary>
        /// Opens the picker's search box and types searchText. With select true, each combobox item
        /// whose bold text contains searchText is clicked, at least one must match, and
        /// SequenceContainsItem(1, ...) must then confirm propertyName with typeName and isList.
        /// </summary>
        internal RuleDesignerPage SearchVariable(string searchText, string propertyName, bool select = false, string typeName = "String", bool isList = false)
        {
            IWebElement searchBox = WaitableDriver.GetElementByCssSelector(".sequential-picker__value", false);
            var hover = new Actions(_driver);
            hover.MoveToElement(searchBox).Build().Perform();
            searchBox.Click();

            IWebElement searchInput = WaitableDriver.GetElementByCssSelector(".sequential-picker__search-box-input:visible");
            searchInput.SendKeys(searchText);
            // A fixed one-second pause gives the result list time to filter before the items are
            // read.
            Thread.Sleep(1000);

            if (select)
            { 
                bool isSearched = false;
                IWebElement itemsContainer = WaitableDriver.GetElementByCssSelector(".items-container", false);
                List<IWebElement> items = itemsContainer.FindElements(By.CssSelector(".dp-combobox-item")).ToList();
                FrameworkUnitTestAssertion.AssertNotNull(items,"Element not found");
                // A one-second driver keeps each lookup on a non-matching item to about one
                // second.
                var fastDriver = WebTestsHelper.GetWaitableDriver(_driver, 1);

                // The loop does not stop after a match, so each matching item is clicked.
                items.ForEach(item =>
                {
                    var resultItem = fastDriver.GetElementByCssSelector(item, $"b:contains('{searchText}')", false);
                    if (resultItem != null)
                    {
                        isSearched = true;
                        resultItem.Click();
                    }
                });

                FrameworkUnitTestAssertion.Assert(isSearched,"Element not found");

                SequentialPicker sequentialPicker = new SequentialPicker(this, GetRuleBuilderLayer());
                FrameworkUnitTestAssertion.Assert(sequentialPicker.SequenceContainsItem(1, propertyName, typeName, isList), "Searched Variable does not get selected after click on it");
            }
            return this;
        }

        /// <summary>
        /// Finds the remove-phrase span in row rowIndex and the input inside it, hovers the span,
        /// then clicks the input.
        /// </summary>
        internal RuleDesignerPage RemoveCondition(int rowIndex = 0)
        {
            IWebElement buttonSpan = Conditions.ElementAtOrDefault(rowIndex).FindElementSafe(By.ClassName("remove-phrase"));
            IWebElement input = WaitableDriver.GetElementByCssSelector(buttonSpan, "input", false);
            var hover = new Actions(_driver);
            hover.MoveToElement(buttonSpan).Build().Perform();
            input.Click();
            return this;
        }

        /// <summary>
        /// Opens the Add menu and picks Add Condition, passing false to ClickMenuItem where
        /// AddEitherGroup passes true.
        /// </summary>
        internal RuleDesignerPage AddCondition()
        {
            ClickAdd();
            ClickMenuItem("Add Condition", false);
            return this;
        }

        internal RuleDesignerPage ClickAdd()
        {
            // Uses plain FindElement under the root, with no explicit wait.
            IWebElement addTextElement = rootElement.FindElement(By.CssSelector("div.rule-action-info-block input[value='Add']"));
            addTextElement.Click();
            return this;
        }

        /// <summary>
        /// Opens the builder only when it is not already displayed. It looks for a .next element in
        /// the conditions panel first and falls back to .active, each with a five-second driver,
        /// and fails if neither is found.
        /// </summary>
        internal RuleDesignerPage ClickSelectDataElement()
        {
            IWebElement ruleBuilder = GetRuleBuilderLayer();
            bool buttonClicked = ruleBuilder != null && ruleBuilder.Displayed;
            if (!buttonClicked)
            {
                WebDriverWait driver = WebTestsHelper.GetWaitableDriver(_driver, 5);
                IWebElement selectDataButton = driver.GetElementByCssSelector(ConditionsContainer, ".next", false) ?? driver.GetElementByCssSelector(ConditionsContainer, ".active", false);
                FrameworkUnitTestAssertion.AssertNotNull(selectDataButton, "Select Data Element button not found");
                selectDataButton.Click();
            }

            return this;
        }

        /// <summary>
        /// Closes any open builder layer first, then right-clicks the chosen text item.
        /// </summary>
        internal RuleDesignerPage RightClickOnStep(int stepNumber, int elementNumber = 0)
        {
            if (GetRuleBuilderLayer() != null)
                CloseRuleBuilderLayer();

            IWebElement item = GetRuleBuilderTextItem(stepNumber, elementNumber);
            Actions actions = new Actions(_driver);
            actions.ContextClick(item).Perform();
            return this;
        }

        /// <summary>
        /// Picks step stepNumber among the rule-step-holder divs, then item elementNumber among
        /// that step's text items, both through GetElementByCssSelectorAndNumber.
        /// </summary>
        private IWebElement GetRuleBuilderTextItem(int stepNumber, int elementNumber)
        {
            IWebElement ruleTextItem = WaitableDriver.GetElementByCssSelectorAndNumber(rootElement, "div.rule-step-holder", stepNumber);
            return WaitableDriver.GetElementByCssSelectorAndNumber(ruleTextItem, "span.rule-builder-text-item", elementNumber);
        }

        /// <summary>
        /// Finds the duplicate-info span whose HTML contains similarRuleName and opens it through
        /// Edit Rule. It returns a new page for that rule with openByUrl false and order 1, because
        /// the rule was opened from the menu rather than by URL.
        /// </summary>
        internal RuleDesignerPage OpenSimilarRule(string similarRuleId, string similarRuleName)
        {
            IWebElement duplicateInfoBlock = WaitableDriver.GetElementByJavaScript(
                $"return $(\".duplicate-element span\").filter(function(){{return $(this).html().indexOf('{similarRuleName}')>-1}})[0]", null, true,
                "Similar rule is not found by name " + similarRuleName);
            duplicateInfoBlock.Click();
            ClickMenuItem("Edit Rule", false);
            return new RuleDesignerPage(_driver, similarRuleId, similarRuleName, null, false, 1);
        }

        /// <summary>
        /// Method check if the rule has required type
        /// </summary>
        public RuleDesignerPage EnsureRuleType(RuleType ruleType)
        {
            // Each rule type maps to a set of visibility checks on the Then blocks and sidebar
            // fields; any RuleType not listed throws NotImplementedException.
            switch (ruleType)
            {
                case RuleType.LogicalRule:
                    EnsureDataReturnSettings(false);
                    EnsureOutputTypePicker(false);
                    break;
                case RuleType.DataReturnRule:
                    EnsureDataReturnSettings(true);
                    EnsureOutputTypePicker(true);
                    break;
                case RuleType.MultipleDataRule:
                    EnsureDataReturnSettings(true);
                    EnsureMultipleOutputData(true);
                    EnsureOutputTypePicker(false);
                    break;
                // Checked exactly like MultipleDataRule, so these checks do not tell the two types apart.
                case RuleType.MultipleDataRuleValueOutput:
                    EnsureDataReturnSettings(true);
                    EnsureMultipleOutputData(true);
                    EnsureOutputTypePicker(false);
                    break;
                case RuleType.ActionRule:
                    EnsureActionRuleSettings(true);
                    EnsureOutputTypePicker(false);
                    break;
                default:
                    throw new NotImplementedException();
            }

            return this;
        }

        /// <summary>
        /// Both selectors are scoped to the sidebar panel id. The second one looks for an output
        /// type input whose value contains hasValue, Boolean by default.
        /// </summary>
        private void EnsureOutputTypePicker(bool visible, string hasValue = "Boolean")
        {
            EnsureElementIsVisibleByScript("return $(\"#" + GetSideBarPanelId() + " div.field-container[data-path*='OverrideOutputType']\")[0]", "Output Type", visible);
            EnsureElementIsVisibleByScript("return $(\"#" + GetSideBarPanelId() + " input[id*='input_Output_OverrideOutputType_'][value*='" + hasValue + "']\")[0]", "Output Type", visible);
        }

        private void EnsureMultipleOutputData(bool visible)
        {
            EnsureElementIsVisibleByScript("return $(\"#" + GetSideBarPanelId() + " div.field-container.RTEInlineStartOpen[data-path*='MultipleOutputData']\")[0]", "Output Data", visible);
        }

        /// <summary>
        /// Takes the last Then label on the page, while EnsureActionRuleSettings takes the first,
        /// so the two checks can look at different labels when both exist.
        /// </summary>
        private void EnsureDataReturnSettings(bool visible)
        {
            EnsureElementIsVisibleByScript("return $('.rule-condition-text').filter(function() { return ($(this).text() === 'Then') }).last()[0]", "Then", visible);
            EnsureElementIsVisibleByScript("return $(\".info-text-block.info-text-block-bold:contains('Return')\")[0]", "Return", visible);
            EnsureElementIsVisibleByScript("return $(\".info-text-block.info-text-block-bold:contains('Else Return')\")[0]", "Else Return", visible);
        }

        private void EnsureActionRuleSettings(bool visible)
        {
            EnsureElementIsVisibleByScript("return $('.rule-condition-text').filter(function() { return ($(this).text() === 'Then') }).first()[0]", "Then", visible);
            EnsureElementIsVisibleByScript("return $(\".info-text-block.info-text-block-bold:contains('Execute')\")[0]", "Execute", visible);
            EnsureElementIsVisibleByScript("return $(\".info-text-block.info-text-block-bold:contains('Else Execute')\")[0]", "Else Execute", visible);
        }

        /// <summary>
        /// Opens the unit tests page, fills one text input and runs the rule, returning the
        /// debugger page instead of this designer page.
        /// </summary>
        internal RuleDebuggerPage RunDebuggerWithStringInput(string textInputName, string textInputValue)
        {
            UnitTestsRunnerPage testsPage = OpenUnitTestsPage();
            testsPage.InputTextField(textInputName, textInputValue);
            return testsPage.RunRule();
        }

        internal RuleDebuggerPage RunDebuggerWithoutInputs()
        {
            UnitTestsRunnerPage testsPage = OpenUnitTestsPage();
            return testsPage.RunRule();
        }

        /// <summary>
        /// Looks only inside the first step holder. With isNot true, the NOT marker is looked up
        /// with the helper's default flag and the result is not checked further; otherwise a
        /// three-second lookup must return null.
        /// </summary>
        internal RuleDesignerPage EnsureEvaluationWithNot(bool isNot)
        {
            IWebElement bodyTextContainer = WaitableDriver.GetElementByCssSelector(rootElement, ".rule-step-holder");
            if (isNot)
            {
                WaitableDriver.GetElementByCssSelector(bodyTextContainer, "div.rule-info-not");
            }
            else
            {
                var notElement = WebTestsHelper.GetWaitableDriver(_driver, 3).GetElementByCssSelector(bodyTextContainer, "div.rule-info-not", false);
                FrameworkUnitTestAssertion.AssertIsNull(notElement, "Not is shown");
            }
            return this;
        }

        /// <summary>
        /// Toggles the NOT checkbox in the open layer after asserting it is in the opposite state,
        /// e.g. check true requires it to be unchecked before the click.
        /// </summary>
        internal RuleDesignerPage SetEvaluationWithNot(bool check)
        {
            IWebElement checkNot = WaitableDriver.GetElementByCssSelector(GetRuleBuilderLayer(), ".evaluate-with-not-check-holder input[type='checkbox']");

            if (check)
                FrameworkUnitTestAssertion.Assert(!checkNot.Selected, "NOT is checked already");
            else
                FrameworkUnitTestAssertion.Assert(checkNot.Selected, "NOT is unchecked already");

            checkNot.Click();
            return this;
        }

        /// <summary>
        /// A script filter looks for a text input in the then or else block whose value equals name
        /// exactly.
        /// </summary>
        internal void EnsureDataReturn(string name, bool isSuccess)
        {
            string returnContainer = isSuccess ? ".outcome-rule__result" : ".outcome-rule__else-result";
            string containerBySript = "return $('" + returnContainer + " .mapping-inline input[type=text]').filter(function() { return this.value === '" + name + "'})[0]";
            EnsureElementIsVisibleByScript(containerBySript, "Data Return with name " + name);
        }


        /// <summary>
        /// Closes the builder layer if adding the group opened one, so later steps do not act
        /// inside it.
        /// </summary>
        internal RuleDesignerPage AddEitherGroup()
        {
            ClickAdd();
            ClickMenuItem("Add Either/Or Group", true);
            CloseRuleBuilderLayerIfOpened();
            return this;
        }

        internal RuleDesignerPage AddOr()
        {
            WaitableDriver.GetElementByCssSelector(rootElement, ".any-row-add input[value='Add']").Click();
            return this;
        }

        /// <summary>
        /// Counts Either rows and Or rows across the rule surface through scripts and compares each
        /// count; ShouldNotHaveEitherGroup reuses this with 0 and 0.
        /// </summary>
        public RuleDesignerPage ShouldHaveEitherGroup(int numOfEither, int numOfOr)
        {
            EnsureScriptResultEqualsNumber("return $(\".rule-surface .any-row-either\").length", numOfEither, "Wrong Either rows number");
            EnsureScriptResultEqualsNumber("return $(\".rule-surface .any-row-or\").length", numOfOr, "Wrong Or rows number");
            return this;
        }

        public RuleDesignerPage ShouldNotHaveEitherGroup()
        {
            return ShouldHaveEitherGroup(0, 0);
        }

        /// <summary>
        /// Clicks the label in the first cell of the last Or row, then picks Delete from its menu.
        /// </summary>
        public RuleDesignerPage DeleteLastOr()
        {
            WaitableDriver.GetElementByCssSelector(rootElement, ".any-row-or:last>td:first>.info-text-block").Click();
            ClickMenuItem("Delete", false);
            return this;
        }

        /// <summary>
        /// The selector matches Either rows in general, so with several groups the row the helper
        /// returns is the one deleted.
        /// </summary>
        public RuleDesignerPage DeleteEitherGroup()
        {
            WaitableDriver.GetElementByCssSelector(rootElement , ".any-row-either>td:first>.info-text-block").Click();
            ClickMenuItem("Delete", false);
            return this;
        }

        /// <summary>
        /// Polls for up to ten seconds, inside DoSafeFromStaling, until whether row rowIndex shows
        /// a displayed rule-validation marker equals expected. isExpected holds the last
        /// comparison, so expected false passes once the marker is missing or hidden.
        /// </summary>
        public void AssertStepValidation(int rowIndex, bool expected = true)
        {
            bool isExpected = false;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    IWebElement bodyTextContainer = Conditions.ElementAtOrDefault(rowIndex);
                    IWebElement validationPopup = bodyTextContainer?.FindElementSafe(By.ClassName("rule-validation"));
                    return (isExpected = Equals(validationPopup != null && validationPopup.Displayed, expected)) == true;
                }, TimeSpan.FromSeconds(10));
            });
            
            FrameworkUnitTestAssertion.Assert(isExpected, $"Validation on rule step with index {rowIndex} does not matched, expected: {expected} and getting: {!expected}");
        }
        
        /// <summary>
        /// Requires the marker first, then hovers it and follows its aria-describedby id to the
        /// tooltip element, whose trimmed text must contain validationMessage.
        /// </summary>
        public void AssertStepValidationWithMessage(int rowIndex, string validationMessage)
        {
            AssertStepValidation(rowIndex);
            IWebElement bodyTextContainer = Conditions.ElementAtOrDefault(rowIndex);
            IWebElement validationPopup = bodyTextContainer?.FindElementSafe(By.ClassName("rule-validation"));
            validationPopup?.Hover();
            string id = validationPopup?.GetAttribute("aria-describedby");
            IWebElement messageElement = WebTestsHelper.GetWaitableDriver(_driver, 5).GetElementByCssSelector($"#{id}", false);
            bool isExpected = messageElement.Text.Trim().Contains(validationMessage);
            FrameworkUnitTestAssertion.Assert(isExpected, $"Validation message on rule step with index {rowIndex} does not matched, expected: {validationMessage} and getting: {messageElement.Text}");
        }

        /// <summary>
        /// Compares the row's trimmed rule-info text exactly, with no wait.
        /// </summary>
        public void AssertRulePhrase(int conditionNumber, string condition)
        {
            bool isExpected = Conditions.ElementAtOrDefault(conditionNumber).FindElementSafe(By.ClassName("rule-info")).Text.Trim().Equals(condition);
            FrameworkUnitTestAssertion.Assert(isExpected, $"Condition {condition} does not present on conditionNumber {conditionNumber}");
        }

        /// <summary>
        /// Finds the output whose name text equals mappingName in the chosen outcome block, moves
        /// up to its mapping-inline container and ticks the checkbox only when the container
        /// carries the disabled class. Calling it on an enabled output changes nothing.
        /// </summary>
        public void EnableOutputMapping(string mappingName, OutcomeRuleResult outcomeRuleResult)
        {
            string cssSelector = MakeSelectorForOutcomeRuleResult(outcomeRuleResult, ".mapping-inline__name");
            
            IWebElement imputContainerText = WebTestsHelper.GetWaitableDriver(_driver, 5).UntilWithoutTimeout(d =>
            {
                return rootElement.FindElementsSafe(By.CssSelector(cssSelector))
                    .FirstOrDefault(s => s.Text.Equals(mappingName));
            });
            
            IWebElement imputContainer = imputContainerText.FindParent(".mapping-inline");
            
            if (imputContainer.HasClass("mapping-inline--disabled"))
            {
                imputContainer.FindElementSafe(By.CssSelector("input[type='checkbox']")).Click();
            }
        }

        private IWebElement[] GetAllOutputs(OutcomeRuleResult outcomeRuleResult)
        {
            return rootElement.FindElements(By.CssSelector(MakeSelectorForOutcomeRuleResult(outcomeRuleResult, ".mapping-inline"))).ToArray();
        }

        /// <summary>
        /// Checks only the Result block. Each requested output must appear among the trimmed names,
        /// and extra outputs on the page are allowed.
        /// </summary>
        public override void EnsureHasOutputs(params string[] outputs)
        {
            var GetAllOutputName = GetAllOutputs(OutcomeRuleResult.Result).Select(s => s.FindElementSafe(By.ClassName("mapping-inline__name")).Text.Trim())
                .ToArray();
            Array.ForEach(outputs, output =>
            {
                FrameworkUnitTestAssertion.Assert(GetAllOutputName.Contains(output),
                    $"Output with name: {output} is not displayed");
            });
        }
    }
}
