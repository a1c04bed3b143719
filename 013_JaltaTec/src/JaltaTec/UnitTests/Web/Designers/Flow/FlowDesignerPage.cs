/*
 * Page object for a flow designer, used by Selenium-driven UI tests. It attaches to the designer's
 * root element, found either by flow id or by flow name, and builds a Canvas on demand over that
 * element. Its helpers drive the side bars: they fill assignment editors in the property grid,
 * create a unit test and open its evaluation rule, and inspect the end step or a named step.
 * Several helpers first click a node in the steps tree so that the right side bar shows that
 * item's properties, then read editors from it. Most helpers return this so calls can be chained.
 */
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using Decisions.UnitTests.Web.Designers;
using JaltaTec.UnitTests.Web.Designers.Rule;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using System.Linq;
using OpenQA.Selenium;
using Decisions.UnitTests.Web.Designers;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.Designers.Flow
{
    public class FlowDesignerPage: BaseDesignerPage
    {
        /// <summary>
        /// Set by both constructors; the name-based constructor reads it from the root element's
        /// data-flowid attribute.
        /// </summary>
        private readonly string flowId;
        /// <summary>
        /// Backing field for Canvas, created on first read.
        /// </summary>
        private Canvas canvas;
        public override string EntityId
        {
            get
            {
                return flowId;
            }
        }
        /// <summary>
        /// Builds a CSS attribute selector with the id inserted as is, so "abc" gives
        /// [data-flowid='abc'].
        /// </summary>
        string GetDesignerSelector(string id) => "[data-flowid='" + id + "']";

        /// <summary>
        /// Reading this also creates the Canvas if it does not exist yet.
        /// </summary>
        public override string GetSelectedStepId
        {
            get
            {
                return Canvas.GetSelectedNodeId();
            }
        }

        protected WebDriverWait WaitableDriver {
            get
            {
                // Creates the wait on first read with 120 passed to the helper and caches it; the
                // setter can replace it.
                return _waitableDriver ?? (_waitableDriver = WebTestsHelper.GetWaitableDriver(_driver, 120));
            }
            set { _waitableDriver = value; }
        }

        /// <summary>
        /// Use this constructor to test server functions with dialog
        /// </summary>
        public FlowDesignerPage(RemoteWebDriver driver, string folderId, string flowId):base(driver, "?FolderId=" + folderId + "&pageName=List&flowId=" + flowId + "&action=edit")
        {
            // The lock prompt is skipped and reloading has finished before the root element is
            // searched for.
            DesignerTestHelper.SkipDesignerLock(driver);
            DesignerTestHelper.WaitReloading(driver);
            this.flowId = flowId;
            // The root element is located by the flow id the caller passed in.
            rootElement = GetDesignerDialog(By.CssSelector(GetDesignerSelector(this.flowId)));
        }


        // Create new designer from flow name.      
        public FlowDesignerPage(RemoteWebDriver driver, string flowName, int order = default(int)  ) : base(driver)
        {
            DesignerTestHelper.SkipDesignerLock(driver, order);
            DesignerTestHelper.WaitReloading(driver);
            // Here the flow is found by name, and its id is then read from the matching element.
            rootElement = WaitableDriver.GetElementByCssSelector("[data-flowname='" + flowName + "']", false);
            flowId = rootElement.GetAttribute("data-flowid");
            // Confirms that the header shows the requested flow name.
            Header.AssertEntityName(flowName, "Correct flow name is not displayed on designer header");
        }

        #region Unit Test developments
        /// <summary>
        /// Add assignment type from unit tests dialog
        /// </summary>
        internal FlowDesignerPage SetUpAssignmentType(string assignmentType)
        {
            // The side bar must finish loading before its property grid is read.
            RightSideBar.WaitForLoading();
            var properties = RightSideBar.Properties;
            ComboEditor combo = properties.GetEditorByDataLabel<ComboEditor>("Assignment Type");
            combo.ClickOnDropDownButton();
            combo.SelectItem(assignmentType);
            return this;
        }

        /// <summary>
        /// Set up assignment parameter with static value
        /// </summary>
        internal FlowDesignerPage SetUpAssignmentParameter(string parameterName, string text) {
            var properties = RightSideBar.Properties;
            // Waits until an editor with this label exists before fetching it as a mapping editor.
            properties.HasEditorByDataLabelWithWait(parameterName);
            MappingTypeSelectorEditor mappingEditor = properties.GetEditorByDataLabel<MappingTypeSelectorEditor>(parameterName);
            mappingEditor.EnterText(text);
            // A suggestion is picked only when the list appears; otherwise the typed text stays as
            // entered.
            if (mappingEditor.IsSuggestionListDisplayed())
                mappingEditor.SelectValue(text);           
            return this;
        }

        /// <summary>
        /// Wait until the row of a certain variable name shows its combobox input in flow unit test dialog
        /// </summary>
        internal FlowDesignerPage AssertAssignmentParameter(string parameterName, string text)
        {
            // Polls until a div whose data-path contains the parameter name is found through
            // jQuery and contains a combobox input.
            WaitableDriver.Until(d =>
            {
                var js = d as IJavaScriptExecutor;
                if (js == null)
                    throw new Exception("WebDriverWait is not IJavaScriptExecutor");
                var rows = (IWebElement)js.ExecuteScript("return $(\"div[data-path*='" + parameterName + "']\")[0]");
                if (rows == null)
                    return false;
                // The combobox input is looked up inside the found row before the wait reports
                // success.
                WaitableDriver.GetElementByCssSelector(rows, ".dp-combobox__input");
                return true;
            });
            return this;
        }

        /// <summary>
        /// Adds a unit test, checks that it appears, then deletes it and adds it again with input
        /// values. It then opens the test for editing and opens its evaluation rule in a rule
        /// designer.
        /// </summary>
        public RuleDesignerPage AddUnitTestAndEditEvaluationRule(string testName, UnitTestInputData [] unitTestInputDatas) {
            LeftSideBar.Toggle(LeftSideToggler.SamplesAndUnitTests);
            DataSamples dataSamples = LeftSideBar.DataSamples;
            PropertyGridDialog dialog = dataSamples.AddNew("Unit Tests", "New Unit Test");
            StringEditor textEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Test Name");
            textEditor.Clear();
            textEditor.Text = testName;
            dialog.IsColumnPropertyEditorDialog = true;
            dialog.SubmitValueOnPropertyGrid();
            WaitUntilSpinnerGone();
            // The first add only confirms that a new test node appears under "Unit Tests".
            FrameworkUnitTestAssertion.Assert(dataSamples.NodeTree.HasChildNode("Unit Tests", testName, true), "Fail: After adding unit test from flow desginer it does't get added");

            dataSamples.DeleteUnitTest(testName);

            dialog = dataSamples.AddNew("Unit Tests", "New Unit Test");
            textEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Test Name");
            textEditor.Clear();
            textEditor.Text = testName;
            // A null array skips filling. Only bool, string and int inputs get an editor; entries
            // of any other type are passed over.
            if (unitTestInputDatas != null) {
                foreach (UnitTestInputData testData in unitTestInputDatas) {
                    if (testData.Type == typeof(bool)) {
                        BoolEditor boolEditor = dialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>(testData.Name);
                        // Value must box the matching type or the cast throws, while the string
                        // branch uses "as" and gets null instead.
                        boolEditor.Value = (bool)testData.Value;
                    }
                    else if (testData.Type == typeof(string)) {
                        StringEditor stringEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>(testData.Name);
                        stringEditor.Text = testData.Value as string;
                    }
                    else if(testData.Type == typeof(int)) {
                        DigitsEditor digitEditor = dialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>(testData.Name);
                        digitEditor.ValueAsInt = (int)testData.Value;
                    }
                }
            }
            dialog.IsColumnPropertyEditorDialog = true;
            dialog.SubmitValueOnPropertyGrid();
            WaitUntilSpinnerGone();
            dialog = dataSamples.EditUnitTest(testName);     
            SelectElementRegistrationEditor ruleEditor = dialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Test Result Evaluation Rule");
            ruleEditor.ClickOnEntityAction(EntityAction.Edit);
            WaitUntilSpinnerGone();
            // Finds the rule registration by behaviour type and by the entity name "<testName>
            // Unit Test Rule". If none matches, the result is null and the next line throws.
            ElementRegistration elementRegistration = ConfigurationStorageService.Instance.FindConfigurationsByBehaviour(UserContextHolder.GetCurrent(), typeof(FlowUnitTestRuleBehavior).FullName).FirstOrDefault(s => s.EntityName == testName + " Unit Test Rule");
            return new RuleDesignerPage(_driver, elementRegistration.ComponentRegistrationId, testName + " Unit Test Rule", 1);
        }
        #endregion

        public Canvas Canvas
        {
            get
            {
                // Created once over rootElement and then reused for the life of the page.
                if (canvas == null)
                    canvas = new Canvas(this, rootElement);
                return canvas;
            }
        }

        public override bool CanEditOutputData()
        {
            // Selects the end step through the steps tree. The result is whether the Output editor
            // shows its edit link button.
            LeftSideBar.Toggle(LeftSideToggler.StepsByType);
            var stepOrDataByStepPage = LeftSideBar.StepsByStep;
            stepOrDataByStepPage.NodeTree.Click("EndStep");
            WaitUntilSpinnerGone();
            var basePropertyGrid = RightSideBar.Properties;
            var dataDefinitionsPropertyEditor = basePropertyGrid.GetEditorByDataLabel<DataDefinitionsPropertyEditor>("Output");
            return dataDefinitionsPropertyEditor.IsShowEditorLinkButtonDisplayed;
        }

        public override void EnsureHasOutputs(params string[] outputs)
        {
            LeftSideBar.Toggle(LeftSideToggler.StepsByType);
            var stepOrDataByStepPage = LeftSideBar.StepsByStep;
            stepOrDataByStepPage.NodeTree.Click("EndStep");
            WaitUntilSpinnerGone();
            var basePropertyGrid = RightSideBar.Properties;
            // Expands the "Inputs" group so that its editors can be found. Each name is then
            // asserted to have an editor; an empty list asserts nothing.
            basePropertyGrid.Expand(new[] { "Inputs" });
            Array.ForEach(outputs, output =>
            {
                FrameworkUnitTestAssertion.Assert(basePropertyGrid.HasEditorByDataLabel(output), "Output with name: " + output + " is not displayed");
            });
        }

        public string GetIdOfStep(string stepName)
        {
            LeftSideBar.Toggle(LeftSideToggler.StepsByType);
            var stepOrDataByStepPage = LeftSideBar.StepsByStep;
            stepOrDataByStepPage.NodeTree.Click(stepName);
            RightSideBar.WaitForLoading();
            var basePropertyGrid = RightSideBar.Properties;
            basePropertyGrid.Expand(new[] { "Step Information" });
            // The step id is read from the "Flow Step Id" display editor in the expanded "Step
            // Information" group.
            return basePropertyGrid.GetEditorByDataLabel<DisplayStringEditor>("Flow Step Id").Text;
        }
    }
}
