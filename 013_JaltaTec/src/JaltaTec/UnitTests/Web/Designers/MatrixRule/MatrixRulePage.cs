/*
 * Drives the matrix rule designer in a browser through Selenium for UI tests, with fluent methods
 * that return the page so test steps can be chained. A page is built either by opening a rule's
 * designer URL or by attaching to a designer already on screen. Both paths handle the designer
 * lock, wait for reloading, then scope rootElement to the designer chosen by its order index.
 * Intersections, the cells holding output values, are looked up fresh inside rootElement on each
 * call, so methods index into the current list rather than cached elements. Edits go through
 * hover-revealed buttons and "Edit Intersection" or "Edit Rule" dialogs, with reload or spinner
 * waits between steps so later lookups see the updated page.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using TorveNor.ServiceLayer.Services.Portal;

namespace JaltaTec.UnitTests.Web.Designers.MatrixRule
{
    public class MatrixRulePage : BaseDesignerPage
    {
        /// <summary>
        /// Sent as the FolderId query value when the first constructor opens a rule by URL.
        /// </summary>
        public const string MRD_DESIGNER_FOLDER_ID = "e2fefbcb-3b74-11e9-9e89-2016d8b5209f";

        private readonly string ruleId;
        private readonly string ruleName;
        /// <summary>
        /// Zero-based index of the designer to drive when several are stacked on the page; it picks
        /// both the lock to skip and the root element.
        /// </summary>
        private readonly int order;
        /// <summary>
        /// CSS nth-child is one-based, hence the +1: order 0 becomes ".mrd-designer:nth-child(1)"
        /// and order 2 becomes nth-child(3).
        /// </summary>
        private By GetDesignerLocator() => By.CssSelector($".mrd-designer:nth-child({order + 1})");

        public override string EntityId
        {
            get { return ruleId; }
        }

        /// <summary>
        /// Opens the rule by URL with FolderId, pageName=Tiles, matrixRuleId and action=edit; the
        /// sampleId pair is added only when sampleId is non-empty, so null or "" leaves it out.
        /// Construction ends by checking the header name, so it fails if a different rule opened.
        /// </summary>
        public MatrixRulePage(RemoteWebDriver driver, string ruleId, string ruleName, string sampleId = null, bool openByUrl = true, int order = 0) : base(driver,
            "?FolderId=" + MRD_DESIGNER_FOLDER_ID + "&pageName=Tiles&matrixRuleId=" + ruleId + (string.IsNullOrEmpty(sampleId) ? "" : "&sampleId=" + sampleId) + "&action=edit",
            openByUrl, "admin@company.example", "<password>")
        {
            this.ruleId = ruleId;
            this.ruleName = ruleName;
            this.order = order;
            // The lock is handled for the same order index that selects the designer element
            // below, and the reload wait runs only after that.
            DesignerTestHelper.SkipDesignerLock(driver, this.order);
            DesignerTestHelper.WaitReloading(driver);
            rootElement = GetDesignerDialog(GetDesignerLocator());
            Header.AssertEntityName(ruleName, "Matrix rule name does not matched");
        }

        /// <summary>
        /// Attaches to a designer already on screen, so the rule id and name are read from the page
        /// instead of being passed in.
        /// </summary>
        public MatrixRulePage(RemoteWebDriver driver, int order = 0) : base(driver)
        {
            this.order = order;
            DesignerTestHelper.SkipDesignerLock(driver, this.order);
            DesignerTestHelper.WaitReloading(driver);
            // Waits with no timeout, so construction blocks until the designer element exists; its
            // data-matrixruleid attribute supplies ruleId.
            var element = WaitableDriver.UntilWithoutTimeout(d => d.FindElementSafe(GetDesignerLocator()));
            ruleId = element.GetAttribute("data-matrixruleid");
            rootElement = GetDesignerDialog(GetDesignerLocator());
            ruleName = Header.DesignerEntityName;
        }

        /// <summary>
        /// Expands the Output Data section, opens the Output Type picker and clicks the entry whose
        /// text is type, then waits for the designer to reload before returning.
        /// </summary>
        internal MatrixRulePage SetUpOutputType(string type)
        {
            BasePropertyGrid properties = RightSideBar.Properties;
            properties.Expand("Output Data");
            TypePickerEditor typePickerEditor = properties.GetEditorByDataLabel<TypePickerEditor>("Output Type");
            typePickerEditor.OpenList().Click(type);
            DesignerTestHelper.WaitReloading(_driver);
            return this;
        }

        /// <summary>
        /// The checks run inside a wait callback that returns true after one full pass, so the wait
        /// ends as soon as every intersection has been checked once.
        /// </summary>
        internal MatrixRulePage TestIntersectionsOnValidValues()
        {
            this.WaitableDriver.Until(d =>
            {
                var intersections = GetIntersections().ToList();
                FrameworkUnitTestAssertion.Assert(intersections.Count > 0, "Intersection not found");
                intersections.ForEach(TestIntersectionOnValidValue);
                return true;
            });
            return this;
        }
        
        /// <summary>
        /// Opens the editor for the intersection at the given index, picks typeName from the
        /// dialog's common dropdown and confirms with the dialog's .dp-button, then waits for the
        /// reload.
        /// </summary>
        internal MatrixRulePage SetIntersectionConstantType(string typeName, int intersectionNumber = 0)
        {
            IWebElement IntersectionEditorDialog = OpenIntersectionEditorDialog(intersectionNumber);

            WebElementHelper.SelectCommonDropdownItem(this.WaitableDriver, typeName, IntersectionEditorDialog);
            
            this.WaitableDriver.GetElementByCssSelector(IntersectionEditorDialog, ".dp-button", true).Click();
            DesignerTestHelper.WaitReloading(_driver);
            return this;
        }

        /// <summary>
        /// Polls for up to five seconds, re-reading the intersections on each try so elements
        /// replaced by a reload are not reused. The match uses Contains, so expecting "12" also
        /// passes for "123". isContains keeps the last poll's result for the final assertion.
        /// </summary>
        private void AssertIntersectionValue(int intersectionNumber, string value)
        {

            bool isContains = false;
            WaitUntil(() =>
            {
                var intersections = GetIntersections().ToList();
                var defaultValueIntersection = this.WaitableDriver.GetElementByCssSelector(intersections[intersectionNumber], ".mrd-editable-value", true);
                return isContains = defaultValueIntersection.Text.Contains(value);
            }, TimeSpan.FromSeconds(5));
            FrameworkUnitTestAssertion.Assert(isContains, "Wrong Intersection Value");
        }

        /// <summary>
        /// Sets the DATA field through the "Edit Intersection" property grid using en-US culture
        /// and the default TimeFormats value, then confirms the dialog; the displayed value is
        /// checked only when intersectionValueToAssert is given.
        /// </summary>
        internal MatrixRulePage SetIntersectionDateTimeValue(int intersectionNumber, DateTime value, string intersectionValueToAssert = null)
        {
            IWebElement IntersectionEditorDialog = OpenIntersectionEditorDialog(intersectionNumber);

            PropertyGridDialog propertyGridDialog = new PropertyGridDialog(this, "Edit Intersection")
            {
                IsColumnPropertyEditorDialog = true
            };
            PropertyGridUtilities.SetDateTime(propertyGridDialog.PropertyGrid, "DATA", value, "en-US", default(TimeFormats));
            // The dialog must offer a Close button after the date is set, or the test fails here
            // before the dialog is confirmed.
            FrameworkUnitTestAssertion.Assert(propertyGridDialog.HasButtonWithText("Close"), "Fail: On 'Edit Intersection' property grid dialog not getting button with text as 'Close'.");
            DesignerTestHelper.WaitReloading(_driver);
            this.WaitableDriver.GetElementByCssSelector(IntersectionEditorDialog, ".dp-button", true).Click();
            DesignerTestHelper.WaitReloading(_driver);
            if (intersectionValueToAssert != null) AssertIntersectionValue(intersectionNumber, intersectionValueToAssert);
            return this;
        }

        /// <summary>
        /// Edits the cell in place instead of through a dialog. Each step is followed by a fixed
        /// one-second sleep rather than a condition wait; the displayed text is checked only when
        /// intersectionTextValue is given.
        /// </summary>
        internal MatrixRulePage SetIntersectionInlineValue(int intersectionNumber, string value, string intersectionTextValue = null)
        {
            var intersections = GetIntersections().ToList();

            IWebElement intersection = intersections[intersectionNumber];

            intersection.Click();
            Thread.Sleep(TimeSpan.FromSeconds(1));

            Actions actions = new Actions(_driver);
            // The keys go to whatever element has focus after the click, not to the intersection
            // element itself.
            actions.SendKeys(value).Build().Perform();
            Thread.Sleep(TimeSpan.FromSeconds(1));

            // Clicking the top-left corner of the viewport moves focus out of the inline editor,
            // which commits the typed value.
            actions
            .MoveToLocation(0, 0)
            .Click()
            .Build().Perform();
            Thread.Sleep(TimeSpan.FromSeconds(1));

            if (intersectionTextValue != null) AssertIntersectionValue(intersectionNumber, intersectionTextValue);
            return this;
        }

        /// <summary>
        /// Checks the first two rows of the sample set table; each row's label cell decides whether
        /// trueCount or falseCount applies. A null count means zero is expected: with trueCount
        /// null, a True row showing 3 fails.
        /// </summary>
        internal MatrixRulePage EvaluateSampleSet(int? trueCount = null, int? falseCount = null)
        {
            IWebElement sampleSetTable = this.WaitableDriver.GetElementByCssSelector(rootElement, ".dp-sampleset-table", false);
            IWebElement row = this.WaitableDriver.GetElementByCssSelectorAndNumber(sampleSetTable, "tr", 1, false);

            evaluateRow(trueCount, falseCount, row);

            row = this.WaitableDriver.GetElementByCssSelectorAndNumber(sampleSetTable, "tr", 2, false);
            evaluateRow(trueCount, falseCount, row);

            return this;
        }

        /// <summary>
        /// The first cell holds the row's label; rows whose label is neither "True" nor "False" are
        /// skipped without any assertion.
        /// </summary>
        private void evaluateRow(int? trueCount, int? falseCount, IWebElement row)
        {
            string boolean = this.WaitableDriver.GetElementByCssSelectorAndNumber(row, "td", 1, false).Text;
            if (boolean == "False")
            {
                // Convert.ToInt32 throws a FormatException if the count cell holds non-numeric
                // text, which fails the test as well.
                int count = Convert.ToInt32(this.WaitableDriver.GetElementByCssSelector(row, ".dp-sampleset-table__cell.dp-sampleset-table__cell--count", false).Text);
                FrameworkUnitTestAssertion.Assert(count == falseCount.GetValueOrDefault(), "wrong false count");
            }
            else if (boolean == "True")
            {
                int count = Convert.ToInt32(this.WaitableDriver.GetElementByCssSelector(row, ".dp-sampleset-table__cell.dp-sampleset-table__cell--count", false).Text);
                FrameworkUnitTestAssertion.Assert(count == trueCount.GetValueOrDefault(), "wrong true count");
            }
        }

        /// <summary>
        /// The .mrd-button on a cell is only reachable after hovering, so the pointer is moved over
        /// the cell first and given a second to reveal it. The dialog is then found by its "Edit
        /// Intersection" title and returned.
        /// </summary>
        private IWebElement OpenIntersectionEditorDialog(int intersectionNumber = 0)
        {
            List<IWebElement> intersections = GetIntersections().ToList();

            Actions hoverAction = new Actions(_driver);
            hoverAction.MoveToElement(intersections[intersectionNumber]).Build().Perform();
            Thread.Sleep(1000);

            this.WaitableDriver.GetElementByCssSelector(intersections[intersectionNumber], ".mrd-button", false).Click();

            DesignerTestHelper.WaitReloading(_driver);
            var dialog = WebElementHelper.GetDialogByTitle(this.WaitableDriver, "Edit Intersection", true);

            return dialog;
        }

        /// <summary>
        /// Opens the same intersection editor but hands it back as a property grid dialog so
        /// callers can set editors themselves.
        /// </summary>
        public PropertyGridDialog EditIntersection(int intersectionNumber = 0)
        {
            OpenIntersectionEditorDialog(intersectionNumber);

            PropertyGridDialog propertyGridDialog = new PropertyGridDialog(this, "Edit Intersection")
            {
                IsColumnPropertyEditorDialog = true
            };
            return propertyGridDialog;
        }

        /// <summary>
        /// Retries until rootElement contains at least one .mrd-intersection element and returns
        /// the list from the last try. When none ever appear, the wait times out and throws instead
        /// of returning, so callers can index [0] without an empty check.
        /// </summary>
        internal IEnumerable<IWebElement> GetIntersections()
        {
            var webElements = new List<IWebElement>();
            WaitableDriver.Until(d =>
            {
                webElements = rootElement.FindElements(By.ClassName("mrd-intersection")).ToList();
                if (webElements == null || webElements.Count == 0) return false;
                return true;
            });
            return webElements;
        }

        /// <summary>
        /// The wait has no timeout and only ends once the count matches, so whenever this method
        /// returns, it returns true.
        /// </summary>
        internal bool IsIntersectionsCountMatched(int count)
        {
            bool isCountMatched = false;
            WaitableDriver.UntilWithoutTimeout(d =>
            {
                isCountMatched = GetIntersections().Count().Equals(count);
                return isCountMatched;
            });
            return isCountMatched;
        }
        
        /// <summary>
        /// Reads textContent, which includes text that is not rendered. If the value element is
        /// missing, the exception is swallowed and the empty default passes; only the literal text
        /// "[null]" fails.
        /// </summary>
        private void TestIntersectionOnValidValue(IWebElement element)
        {
            string defaultValue = "";
            try
            {
                defaultValue = element.FindElement(By.ClassName("mrd-editable-value")).GetAttribute("textContent");
            }
            catch
            {
            }
            FrameworkUnitTestAssertion.Assert(defaultValue != "[null]", "Error to get default value");
        }

        internal MatrixRulePage SetOneAxis()
        {
            SetAxis("Tree [One Axis]");
            return this;
        }

        internal MatrixRulePage SetTwoAxis()
        {
            SetAxis("Matrix [Two Axis]");
            return this;
        }

        /// <summary>
        /// Selects the given label from the Rule Type combo; no reload wait follows here.
        /// </summary>
        private void SetAxis(string name)
        {
            BasePropertyGrid properties = RightSideBar.Properties;
            ComboEditor ruleTypeEditor = properties.GetEditorByDataLabel<ComboEditor>("Rule Type");
            ruleTypeEditor.ClickOnDropDownButton()
                .SelectItem(name);
        }
        
        /// <summary>
        /// Picks the sample, then asserts that the intersection at index intersectionShouldBeTrue
        /// is highlighted.
        /// </summary>
        internal MatrixRulePage EvaluateSampleTest(string samplesetName, int sampleNumber, int intersectionShouldBeTrue = 0)
        {
            PickSample(samplesetName, sampleNumber, true);

            var intersections = GetIntersections().ToList();

            FrameworkUnitTestAssertion.Assert(IntersectionIsTrue(intersections[intersectionShouldBeTrue]), "Wrong sample value");

            return this;
        }

        /// <summary>
        /// Any background other than opaque white counts as true: a computed value of "rgba(255,
        /// 255, 255, 1)" gives false, any other colour gives true.
        /// </summary>
        private bool IntersectionIsTrue(IWebElement intersectionHolder)
        {
            return intersectionHolder.GetCssValue("background-color") != "rgba(255, 255, 255, 1)";
        }

        internal DebugDialog OpenDebugDialog()
        {
            return Header.Debug();
        }

        /// <summary>
        /// Keeps starting debugging until the visible debugger window contains a dt-session
        /// element, so StartDebugging can run several times before one attempt succeeds.
        /// </summary>
        internal MatrixRulePage RunDebug(DebugDialog debugDialog)
        {
            WaitableDriver.Until(p =>
            {
                IWebElement debuggerWindow = WaitableDriver.GetElementByCssSelector(".debugger-window:visible", false);
                try
                {
                    debugDialog.StartDebugging();
                    IWebElement debugResult = debuggerWindow.FindElement(By.ClassName("dt-session"));
                    // FindElement throws when nothing matches instead of returning null; the catch
                    // below turns that into another retry.
                    if (debugResult == null) return false;

                    FrameworkUnitTestAssertion.AssertNotNull(debugResult, "Debug result not found");
                }
                catch
                {
                    return false;
                }

                return true;
            });
            return this;
        }

        /// <summary>
        /// Builds a matrix rule from a flow: selects the step at stepPoint, expands Advanced,
        /// clicks the Target field, chooses Create New with the Matrix Rule template and accepts
        /// the name dialog as it stands.
        /// </summary>
        internal static void CreateMatrixRuleForRunMatrixRuleStep(RemoteWebDriver remoteDriver, string folderId, string flowId, Point stepPoint)
        {
            FlowDesignerPage flowDesignerPage = new FlowDesignerPage(remoteDriver, folderId, flowId);
            flowDesignerPage.Canvas.SelectCanvasElementByPoint(stepPoint);
            flowDesignerPage.RightSideBar.WaitForLoading();
            BasePropertyGrid properties = flowDesignerPage.RightSideBar.Properties;
            properties.Expand("Advanced");

            // A separate 60-second wait is used to find the Target field, independent of the
            // page's own wait.
            WebDriverWait driver = WebTestsHelper.GetWaitableDriver(remoteDriver, 60);
            IWebElement webElement = driver.GetElementByCssSelector("[data-label='Target']", false);
            webElement.Click();

            CreateEntityDialog newTestExerciser = new EitherOrDialog(flowDesignerPage, "Create or Pick Matrix Rule").Create<CreateEntityDialog>("Create New");
            newTestExerciser.SelectTemplate("Matrix Rule");

            CreateEntityNameDialog createEntityNameDialog = new CreateEntityNameDialog(flowDesignerPage, "Create Matrix Rule");
            createEntityNameDialog.Create();
            flowDesignerPage.WaitForPortalSpinner();
        }

        /// <summary>
        /// True when the Output Type editor is present after the Output Data section has been
        /// expanded.
        /// </summary>
        public override bool CanEditOutputData()
        {
            BasePropertyGrid properties = RightSideBar.Properties;
            properties.Expand("Output Data");
            return properties.HasEditorByDataLabel("Output Type");
        }

        /// <summary>
        /// Adds an "Object Is Null" rule on the x axis, then reads the output type through the
        /// first intersection. Only the first entry of outputs is compared; an empty outputs array
        /// makes First throw InvalidOperationException.
        /// </summary>
        public override void EnsureHasOutputs(params string[] outputs)
        {
            AddRule("Object Is Null", true);
            string outputType = GetOutputType();
            FrameworkUnitTestAssertion.Assert(outputType.Equals(outputs.First()),
                "Matrix rule output type does not matched, expected: "  + outputs.First() + " but getting: " + outputType);
        }

        /// <summary>
        /// Step headers are used by position: index 1 for the x axis and index 0 otherwise.
        /// Hovering reveals the header's add button. The dialog is found by its exact title,
        /// including the double space. After adding, the "Edit Rule" dialog's Value editor is set
        /// to a constant mapping and submitted.
        /// </summary>
        public void AddRule(string step, bool x_Axis)
        {
            IWebElement[] plusButtons = rootElement.FindElements(By.ClassName("mrd-step-header")).ToArray();

            if (x_Axis)
                plusButtons[1].Hover().FindElementSafe(By.ClassName("mrd-add-button")).Click();
            else
                plusButtons[0].Hover().FindElementSafe(By.ClassName("mrd-add-button")).Click();

            AddEntityDialog addEntityDialog = new AddEntityDialog(this, "Add After:  -> done");
            addEntityDialog.Searchbox.Text = step;
            addEntityDialog.Searchbox.Enter();
            addEntityDialog.TreeView.Click(step);
            addEntityDialog.ClickOnAddButton();

            PropertyGridDialog propertyGridDialog = new PropertyGridDialog(this, "Edit Rule")
            {
                IsColumnPropertyEditorDialog = true
            };

            MappingTypeSelectorEditor mappingTypeSelectorEditor =
                propertyGridDialog.PropertyGrid.GetEditorByDataLabel<MappingTypeSelectorEditor>("Value");

            mappingTypeSelectorEditor.SelectMappingType(MappingType.Constant);

            propertyGridDialog.SubmitValueOnPropertyGrid();
            WaitUntilSpinnerGone();
        }

        /// <summary>
        /// Opens the first intersection through its hover-revealed edit button and reads the field
        /// type from the DATA editor. The dialog is submitted to close it, and the method waits for
        /// the spinner before returning.
        /// </summary>
        private string GetOutputType()
        {
            var intersection = GetIntersections().FirstOrDefault();

            intersection.Hover().FindElementSafe(By.ClassName("mrd-edit-button")).Click();

            PropertyGridDialog propertyGridDialog = new PropertyGridDialog(this, "Edit Intersection")
            {
                IsColumnPropertyEditorDialog = true
            };

            MappingTypeSelectorEditor mappingTypeSelectorEditor =
                propertyGridDialog.PropertyGrid.GetEditorByDataLabel<MappingTypeSelectorEditor>("DATA");

            var outputType = mappingTypeSelectorEditor.GetFieldType;

            propertyGridDialog.SubmitValueOnPropertyGrid();
            WaitUntilSpinnerGone();

            return outputType;
        }
    }
}
