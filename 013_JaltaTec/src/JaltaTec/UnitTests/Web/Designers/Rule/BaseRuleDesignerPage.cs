/*
 * Drives the rule designer in browser tests through Selenium as a page model. Each constructor
 * waits past the designer lock and reload, finds the designer element whose data-ruleid matches
 * the rule, and stores it as rootElement, so most later lookups are scoped to it. The constructor
 * then checks the header name. Most actions return the page so calls can be chained. Adding and
 * editing output data both open a dialog that SetUpOutputType fills.
 * MakeSelectorForOutcomeRuleResult picks which outcome section (result, else or missing) a
 * selector targets.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using Decisions.UnitTests.Web.Designers;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using System.Linq;
using System.Threading;

namespace JaltaTec.UnitTests.Web.Designers.Rule
{
    public abstract class BaseRuleDesignerPage : BaseDesignerPage
    {
        /// <summary>
        /// Used by EntityId and by GetDesignerSelector to locate rootElement, so it must be set
        /// before GetRuleDesigner runs.
        /// </summary>
        protected string ruleId;
        protected string ruleName;
        /// <summary>
        /// Zero-based designer index passed to SkipDesignerLock; the name-only constructor also
        /// uses it to pick among several designers on the page.
        /// </summary>
        protected int order;

        /// <summary>
        /// The trailing :visible is a jQuery extension rather than standard CSS, so this selector
        /// is only passed to the GetElementByCssSelector helpers and never to By.CssSelector.
        /// </summary>
        protected const string MISSING_RESULT_SELECTOR = ".outcome-rule__results.action-text-container .outcome-rule__missing-result .outcome-rule__missing-label.rule-condition-text:visible";
        public const string RULE_DESIGNER_CLASS = "rule-designer";

        public override string EntityId
        {
            get
            {
                return this.ruleId;
            }
        }

        internal string GetSideBarPanelId()
        {
            return "dp-right-panels-host";
        }

        /// <summary>
        /// For example, ruleId "r1" gives [data-ruleid='r1'].
        /// </summary>
        protected string GetDesignerSelector(string ruleId)
        {
            return "[data-ruleid='" + ruleId + "']";
        }

        protected string designerMessageSelector = ".designer-message .designer-message__content";

        /// <summary>
        /// sampleId is appended only when it is non-empty, and instanceParameterName sets the query
        /// key; with the defaults and ruleId "r1" the query ends "&amp;ruleid=r1&amp;action=edit".
        /// The lock is skipped and the reload awaited before the designer element is searched, and
        /// the header is checked last.
        /// </summary>
        public BaseRuleDesignerPage(RemoteWebDriver driver, string ruleId, string ruleName, string sampleId = null, bool openByUrl = true, int order = 0, string instanceParameterName = "ruleid", string userId = "admin@company.example", string password = "admin")
            : base(driver,
                  "?FolderId=00df329c-d928-11e4-addb-002713cdf0f6&pageName=Tiles&" + instanceParameterName + "=" + ruleId + (string.IsNullOrEmpty(sampleId) ? "" : "&sampleId=" + sampleId) + "&action=edit",
                  openByUrl, userId, password)
        {
            this.ruleId = ruleId;
            this.ruleName = ruleName;
            this.order = order;
            DesignerTestHelper.SkipDesignerLock(driver, this.order);
            DesignerTestHelper.WaitReloading(driver);
            rootElement = this.GetRuleDesigner();

            this.CheckDesignerHeader();
        }

        /// <summary>
        /// Builds no URL and attaches to a designer already shown for a known rule id.
        /// </summary>
        public BaseRuleDesignerPage(RemoteWebDriver driver, string ruleId, string ruleName, int order) : base(driver)
        {
            this.ruleId = ruleId;
            this.ruleName = ruleName;
            this.order = order;
            DesignerTestHelper.SkipDesignerLock(driver, this.order);
            DesignerTestHelper.WaitReloading(driver);
            rootElement = this.GetRuleDesigner();
            this.CheckDesignerHeader();
        }

        /// <summary>
        /// For when the id is not known: it is read from the page by order after the reload wait,
        /// and it must be set before GetRuleDesigner uses it.
        /// </summary>
        public BaseRuleDesignerPage(RemoteWebDriver driver, string ruleName, int order) : base(driver)
        {
            this.ruleName = ruleName;
            this.order = order;
            DesignerTestHelper.SkipDesignerLock(driver, this.order);
            DesignerTestHelper.WaitReloading(driver);
            this.ruleId = this.GetRuleId(order);
            rootElement = this.GetRuleDesigner();
            this.CheckDesignerHeader();
        }

        /// <summary>
        /// With zero or one designer on the page, or order &lt;= 0, index 0 is used. With three
        /// designers and order 2, the third element's data-ruleid is returned. An order past the
        /// end yields null, and the following GetRuleDesigner assertion then fails.
        /// </summary>
        private string GetRuleId(int order)
        {
            var elements = _driver.FindElements(By.ClassName(RULE_DESIGNER_CLASS)).ToArray();
            var newOrder = elements == null || elements.Count() <= 1 || order <= 0 ? 0 : order;
            return elements.ElementAtOrDefault(newOrder)?.GetAttribute("data-ruleid");
        }

        internal BaseRuleDesignerPage CheckNoConditionsMessage()
        {
            IWebElement lblTextNoConditions = null;
            bool hasNoConditionsMessage = false;
            // Keeps polling until the message is displayed and enabled, capturing the element so
            // the asserts below read the same instance.
            WaitableDriver.UntilWithoutTimeout((d) =>
            {
                lblTextNoConditions = WaitableDriver.GetElementByCssSelector(rootElement, "#divNoConditionsText" + designerMessageSelector, false);
                return hasNoConditionsMessage = (lblTextNoConditions != null && lblTextNoConditions.Displayed && lblTextNoConditions.Enabled);
            });
            FrameworkUnitTestAssertion.Assert(hasNoConditionsMessage , "No conditions text is not found or not visible");
            IWebElement messageInfoIcon = rootElement.FindElementSafe(By.CssSelector("#divNoConditionsText .designer-message__info-icon"));
            FrameworkUnitTestAssertion.Assert(messageInfoIcon != null && messageInfoIcon.Displayed && messageInfoIcon.Enabled, "Designer Message Info Icon not found or not visible");
            // The text must match exactly, including the final period.
            FrameworkUnitTestAssertion.Assert(lblTextNoConditions.Text == "Rules with no conditions will always be evaluated to TRUE.", "No conditions text is wrong");
            return this;
        }

        internal BaseRuleDesignerPage CheckNoConditionsMessageHidden()
        {
            // Uses a short 5-second wait and passes when the message is absent or hidden.
            IWebElement lblTextNoConditions = WebDriverExtender.GetElementByCssSelector(WebTestsHelper.GetWaitableDriver(_driver, 5), rootElement, "#divNoConditionsText" + designerMessageSelector, false);
            FrameworkUnitTestAssertion.Assert(lblTextNoConditions == null || lblTextNoConditions.Displayed == false, "No conditions text is visible");
            return this;
        }

        internal BaseRuleDesignerPage CheckUserMessage(string userMessage)
        {
            IWebElement lblUserMessage = null;
            // Polls like CheckNoConditionsMessage, then requires an exact text match with
            // userMessage.
            WaitableDriver.UntilWithoutTimeout((d) =>
            {
                lblUserMessage = WaitableDriver.GetElementByCssSelector(rootElement, "#divUserMessage" + designerMessageSelector, false);
                return lblUserMessage != null && lblUserMessage.Displayed && lblUserMessage.Enabled;
            });
            FrameworkUnitTestAssertion.Assert(lblUserMessage != null && lblUserMessage.Displayed && lblUserMessage.Enabled, "User message is not found or not visible");
            FrameworkUnitTestAssertion.Assert(lblUserMessage.Text == userMessage, "User message text is wrong");
            return this;
        }

        public BaseRuleDesignerPage ClickSave()
        {
            Header.Save();

            return this;
        }

        public BaseRuleDesignerPage ClickClose()
        {
            Header.Close();

            return this;
        }

        public UnitTestsRunnerPage OpenUnitTestsPage()
        {
            // Any open rule builder layer is closed before Debug is clicked in the header; the
            // runner page is built on the same driver.
            CloseRuleBuilderLayerIfOpened();
            Header.Debug();
            var page = new UnitTestsRunnerPage(_driver);
            return page;
        }

        public BaseRuleDesignerPage CloseRuleBuilderLayerIfOpened()
        {
            if (IsRuleBuilderLayerOpened())
                CloseRuleBuilderLayer();
            return this;
        }
        private bool IsRuleBuilderLayerOpened()
        {
            // Waits up to 3 seconds; a missing layer counts as not opened.
            var waitableDriver = WebTestsHelper.GetWaitableDriver(_driver, 3);
            var layer = waitableDriver.GetElementByCssSelector(".rule-layer", false);
            return layer != null && layer.Displayed;
        }

        public BaseRuleDesignerPage CheckDesignerHeader()
        {
            Header.AssertEntityName(ruleName, "Rule name on designer header does not matched");
            return this;
        }

        protected IWebElement GetRuleDesigner()
        {
            // Waits up to 10 seconds and fails the test through the assertion instead of returning
            // null.
            IWebElement ruleDesignerElement = WebTestsHelper.GetWaitableDriver(_driver, 10).GetElementByCssSelector(
                    this.GetDesignerSelector(ruleId), false);
            FrameworkUnitTestAssertion.AssertNotNull(ruleDesignerElement, "Rule designer is not found for rule Id: " + ruleId);
            return ruleDesignerElement;
        }

        internal BaseRuleDesignerPage ClickMenuItem(string itemName, bool containsName = false)
        {
            WebElementHelper.ClickContextMenuItem(WaitableDriver, itemName, containsName);
            return this;
        }
        /// <summary>
        /// Filters by :visible in the selector itself and returns null when no visible layer
        /// appears within the timeout.
        /// </summary>
        internal virtual IWebElement GetRuleBuilderLayer(int timeoutInSeconds = 3)
        {
            var waitableDriver = new WebDriverWait(_driver, TimeSpan.FromSeconds(timeoutInSeconds));
            var layer = waitableDriver.GetElementByCssSelector(".rule-layer:visible", false);
            return layer;
        }

        internal BaseRuleDesignerPage CloseRuleBuilderLayer()
        {
            // Closes the layer by clicking the rule's IF condition text inside rootElement.
            var ruleBuilderLink = rootElement.FindElement(By.CssSelector(".rule-condition-text.rule-info-if"));
            ruleBuilderLink.Click();
            return this;
        }

        internal BaseRuleDesignerPage CloseMappingDialog()
        {
            var CLOSEButton = WaitableDriver.GetElementByCssSelector(".dp-popup-layer .dp-button:contains('CLOSE')", true);
            CLOSEButton.Click();
            return this;
        }

        /// <summary>
        /// Re-evaluated on every access: it waits up to 3 seconds for the layer, then up to 10
        /// seconds for the picker inside it.
        /// </summary>
        protected IWebElement VerbPickerLayer => GetRuleBuilderLayer(3).FindElementSafeWithWait(By.ClassName("rule-verb-picker"), 10);

        internal bool IsVerbPickerLayerDisplayed()
        {
            return VerbPickerLayer != null;
        }

        internal BaseRuleDesignerPage AddOutputData(string name, string type, OutcomeRuleResult outcomeRuleResult)
        {
            IWebElement dialog = null;

            // Each attempt opens the add menu, clicks "New Output Data" and looks for the dialog;
            // returning null makes Until retry the whole sequence.
            WaitableDriver.Until((d) =>
            {
                var addButton = GetAddOutputActionButton(outcomeRuleResult);
                if (addButton == null)
                    return null;
                addButton.Click();

                //open the 'New Output dataSource' popup
                dialog = WebElementHelper.GetDialogByTitle(WaitableDriver, "Add Output Data", true);
                return dialog;
            });

            SetUpOutputType(name, type);
            return this;
        }

        /// <summary>
        /// Same as the overload above, fixed to the Result section.
        /// </summary>
        internal virtual BaseRuleDesignerPage AddOutputData(string name, string type)
        {
            IWebElement dialog = null;

            WaitableDriver.Until((d) =>
            {
                var addButton = GetAddOutputActionButton(OutcomeRuleResult.Result);
                if (addButton == null)
                    return null;
                addButton.Click();

                //open the 'New Output dataSource' popup
                dialog = WebElementHelper.GetDialogByTitle(WaitableDriver, "Add Output Data", true);
                return dialog;
            });

            SetUpOutputType(name, type);
            return this;
        }

        /// <summary>
        /// The trailing space makes a descendant selector: (Else, ".outcome-rule__add.link") gives
        /// ".outcome-rule__else-result .outcome-rule__add.link". Any value other than Result or
        /// Else falls to the missing-result section.
        /// </summary>
        protected string MakeSelectorForOutcomeRuleResult(OutcomeRuleResult outcomeRuleResult, string cssSelector)
        {
            string className;
            if (outcomeRuleResult == OutcomeRuleResult.Result)
                className = ".outcome-rule__result ";
            else if (outcomeRuleResult == OutcomeRuleResult.Else)
                className = ".outcome-rule__else-result ";
            else
                className = ".outcome-rule__missing-result ";

            return className + cssSelector;
        }

        /// <summary>
        /// Two steps: clicks the section's add link to open its context menu, then returns the "New
        /// Output Data" item found within 2 seconds. Returns null when the add link is absent, and
        /// the menu is left open as a side effect.
        /// </summary>
        private IWebElement GetAddOutputActionButton(OutcomeRuleResult outcomeRuleResult)
        {
            var outcomeRuleResultElement = WaitableDriver.GetElementByCssSelector(rootElement, MakeSelectorForOutcomeRuleResult(outcomeRuleResult, ".outcome-rule__add.link"), false);
            if (outcomeRuleResultElement == null)
                return null;
            outcomeRuleResultElement.Click();

            //"Add new output data" context-menu
            return WebDriverExtender.GetElementByCssSelector(WebTestsHelper.GetWaitableDriver(_driver, 2), "span:contains('New Output Data')", false);
        }

        internal virtual BaseRuleDesignerPage EditOutputData(string name, string newName, string newType = null)
        {
            IWebElement dialog = null;

            WaitableDriver.Until((d) =>
            {
                //editing created data
                var mappings = rootElement.FindElements(By.ClassName("mapping-inline")).ToArray();
                // Matches by substring on the mapping text, so the first mapping containing name
                // is edited; for example, name "Out" also matches "Output1".
                var mapping = mappings.FirstOrDefault(s => s.Text.Contains(name));
                if (mapping != null)
                {
                    // Hovering reveals the inline edit button; while no mapping matches, dialog
                    // stays null and Until keeps polling.
                    mapping.Hover();
                    var dataEditButton = mapping.FindElementSafeWithWait(By.ClassName("mapping-inline__edit-data-btn"), 10);
                    if (dataEditButton == null)
                        return null;

                    dataEditButton.Click();

                    //open the 'Edit dataSource' popup
                    dialog = WebElementHelper.GetDialogByTitle(WaitableDriver, "Edit Output Data", true);
                }
                return dialog;
            });

            // A null newType leaves the type as it is, because SetUpOutputType then skips the Type
            // editor.
            SetUpOutputType(newName, newType, dialogTitle: "Edit Output Data");
            return this;
        }

        protected void SetUpOutputType(string name, string type, string dialogTitle = "Add Output Data")
        {
            //set up the fields
            var dialog = new PropertyGridDialog(this, dialogTitle, true, true);
            var txtName = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
            // The name editor is cleared before typing, and the code then waits up to 5 seconds
            // for validation messages to disappear.
            txtName.Clear();
            txtName.Text = name;
            txtName.Validation.WaitUntilAllValidationsGone(5);

            if (type != null)
            {
                var ddlType = dialog.PropertyGrid.GetEditorByDataLabel<TypePickerEditor>("Type");
                var treeView = ddlType.OpenList();
                // If the type node is visible in the tree it is clicked directly; otherwise the
                // type is typed into the combo box and the list is reopened before clicking.
                if (treeView.IsNodeVisible(type, true, 5, false))
                {
                    treeView.Click(type);
                }
                else
                {
                    ddlType.ComboBox.Text = type;
                    ddlType.OpenList().Click(type);
                }
            }

            // After submitting, IsDialogClosed is called but its result is not checked.
            dialog.SubmitValueOnPropertyGrid();
            // dialog may not be closed after done
            dialog.IsDialogClosed();
        }

        internal BaseRuleDesignerPage DeleteOutputData(string name)
        {
            // The name is matched by :contains, so any output whose name contains it can be
            // chosen.
            var output = WaitableDriver.GetElementByCssSelector(
                rootElement, ".mapping-inline__name:contains('" + name + "')", true);
            return DeleteOutput(output, ".mapping-inline__delete-data-btn");
        }

        internal BaseDesignerPage DeleteOutputAction(string name)
        {
            var output = WaitableDriver.GetElementByCssSelector(
               rootElement, ".action-inline-editor__name:contains('" + name + "')", true);
            return DeleteOutput(output, ".action-inline-editor__delete");
        }

        protected BaseRuleDesignerPage DeleteOutput(IWebElement output, string selector)
        {
            // Hovering reveals the delete button; after a one-second pause only a visible button
            // is clicked, and the code then waits for the designer to reload.
            var actions = new Actions(_driver);
            actions.MoveToElement(output).Build().Perform();
            Thread.Sleep(1000);
            WaitableDriver.GetElementByCssSelector(rootElement, selector + ":visible", true).Click();
            DesignerTestHelper.WaitReloading(_driver);
            return this;
        }

        internal BaseRuleDesignerPage Save()
        {
            ClickSave();

            // Saving may show a confirmation with #btnOk; it is clicked if it appears within 5
            // seconds, and then the header waits for saving to finish.
            var waitableDriver = WebTestsHelper.GetWaitableDriver(_driver, 5);
            var btnOk = waitableDriver.GetElementByCssSelector("#btnOk", false);
            if (btnOk != null)
                btnOk.Click();
            Header.WaitForSaving();

            return this;
        }

        public BaseRuleDesignerPage CloseLayer()
        {
            ClickLayerButton("Close");

            return this;
        }

        public BaseRuleDesignerPage ClickLayerButton(string title)
        {
            DoSafeFromStaling(() =>
            {
                // The jQuery filter compares the button's trimmed inner HTML with title, so title
                // must equal the button markup exactly, for example "Close".
                var CLOSEButtonCheckExistance = string.Format("return $('.rule-layer button').filter(function(){{return $.trim($(this).html())=='{0}'}})[0]", title);
                var CLOSEButton = WaitableDriver.GetElementByJavaScript(CLOSEButtonCheckExistance, null, true, "Button " + title + " is not found");
                CLOSEButton.Click();
            });

            return this;
        }

        internal IWebElement GetSideBarPanel()
        {
            return WaitableDriver.GetElementByCssSelector(rootElement, "#" + GetSideBarPanelId(), false);
        }

        internal BaseRuleDesignerPage CheckMissingOutcomeVisible()
        {
            WaitableDriver.GetElementByCssSelector(rootElement, MISSING_RESULT_SELECTOR, true);
            return this;
        }

        internal BaseRuleDesignerPage CheckMissingOutcomeHidden()
        {
            // Pauses one second, then allows 5 seconds for the element to appear; finding it fails
            // the test.
            Thread.Sleep(1000);
            var element = WebDriverExtender.GetElementByCssSelector(WebTestsHelper.GetWaitableDriver(_driver, 5), rootElement, MISSING_RESULT_SELECTOR, false);
            FrameworkUnitTestAssertion.AssertIsNull(element, "Element not deleted");
            return this;
        }

        internal BaseRuleDesignerPage SelectVerb(params string[] verbs)
        {
            // Every verb before the last is expanded as a tree path and the last is clicked;
            // ("Math", "Add") expands Math, then clicks Add. An earlier entry equal to the last
            // verb is clicked instead of expanded, and an empty list clicks nothing but still
            // requires the picker.
            string last = verbs.LastOrDefault();
            var verbPickerLayer = VerbPickerLayer;

            FrameworkUnitTestAssertion.AssertNotNull(verbPickerLayer, "Rule verb picker layer is not displayed");
            TreeView tv = new TreeView(_driver, verbPickerLayer, false, true);
            tv.WaitForTreeLoading();
            foreach (var verb in verbs)
            {
                if (verb != last)
                {
                    tv.Expand(verb);
                    tv.WaitForTreeLoading();
                }
                else
                    tv.Click(verb);
            }
            return this;
        }

        public BaseRuleDesignerPage VariableEditorSelectInputType(int index)
        {
            // The zero-based index becomes a 1-based nth-child, so index 0 selects nth-child(1).
            var typeLocator = By.CssSelector(string.Format(".variable-editor__radio-holder:nth-child({0})", index + 1));
            var typeSelectButton = WaitableDriver.UntilWithoutTimeout(driver => driver.FindElementSafe(typeLocator));

            typeSelectButton.Click();

            return this;
        }
        public override bool CanEditOutputData()
        {
            // Checks the Result section's add menu, which opens that menu as a side effect.
            return GetAddOutputActionButton(OutcomeRuleResult.Result) != null;
        }

    }
}
