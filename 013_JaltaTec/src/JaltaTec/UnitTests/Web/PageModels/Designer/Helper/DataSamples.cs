/*
 * Drives the "Samples / Unit Tests" tab of a designer toolbox so tests can add, edit, pick, count
 * and delete unit tests and sample data. The constructor switches to that tab first, so every
 * later call works against its node tree. Create flows go through AddNew, which clicks a node's
 * add link and returns the property-grid dialog that opens. Edit and delete flows act on a named
 * node's icon and then handle the dialog that follows. AddNewSampleData chains these steps into
 * one full sample-creation form fill and submit.
 */
using System;
using JaltaTec.UnitTests.Web.Designers;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.Designers.Rule;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;

using TorveNor.Utilities.FrameworkUnitTests;

using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Designer.Helper
{
    /// <summary>
    /// Inherits the search box, container and node-tree caching from ToolBox, but overrides
    /// NodeTree so this tab's tree is built with different options.
    /// </summary>
    public class DataSamples : ToolBox
    {
        #region Constructor

        public DataSamples(BaseDesignerPage designerPage, IWebElement container) : base(designerPage, container)
        {
            // Runs before any member is used, so each method can assume the Samples / Unit Tests
            // tab is the visible one.
            OpenSamplesAndUnitTestsTab();
        }

        #endregion
        #region Public Fuction
        /// <summary>
        /// The nodeName picks the tree node whose own add link is clicked, for example "Sample
        /// Data". The dialogTitle must match the title of the dialog that opens, because the
        /// returned PropertyGridDialog is looked up by it.
        /// </summary>
        public PropertyGridDialog AddNew(string nodeName, string dialogTitle = "New Unit Test")
        {
            // The whole lookup-and-click runs inside DoSafeFromStaling, so the node search is
            // redone if the tree re-renders under it.
            DoSafeFromStaling(() =>
            {
                NodeTree.PerformActionOnNode(nodeName, e =>
                {
                    IWebElement addNewLink = e.FindElementSafe(By.ClassName("dpc-link-button"));
                    // Fails the test with the node name when the node has no add link, instead of
                    // letting Click throw on null.
                    FrameworkUnitTestAssertion.AssertNotNull(addNewLink, $"Add new link does not visible on node '{nodeName}'");
                    addNewLink.Click();
                    WaitUntilSpinnerGone();
                });
            });
            return new PropertyGridDialog(this, dialogTitle);
        }
        /// <summary>
        /// Built lazily on first use with both TreeView flags set to true, where the base ToolBox
        /// passes false, false; the instance is then reused.
        /// </summary>
        public override TreeView NodeTree => nodeTree ?? (nodeTree = new TreeView(_driver, container, true, true));
        /// <summary>
        /// Clicks the node's edit icon and binds to the dialog titled "Edit Unit Test".
        /// EditSampleData below does the same click but expects the title "Edit Sample".
        /// </summary>
        public PropertyGridDialog EditUnitTest(string name)
        {
            NodeTree.PerformActionOnNode(name, element =>
            {
                element.FindElementSafe(By.ClassName("dp-edit-icon")).Click();
            });
            return new PropertyGridDialog(this, "Edit Unit Test");
        }

        public PropertyGridDialog EditSampleData(string name)
        {
            NodeTree.PerformActionOnNode(name, element =>
            {
                element.FindElementSafe(By.ClassName("dp-edit-icon")).Click();
            });
            return new PropertyGridDialog(this, "Edit Sample");
        }
        public void PickUnitTest(string name)
        {
            // The parent group is expanded first so that the child node exists in the tree before
            // it is clicked.
            NodeTree.Expand("Unit Tests");
            NodeTree.Click(name);
        }
        public void DeleteUnitTest(string name)
        {
            NodeTree.PerformActionOnNode(name, element =>
            {
                element.FindElementSafe(By.ClassName("dp-delete-icon")).Click();
            });
            var deleteUnitTest = new ConfirmDialog(this, "Confirm");
            deleteUnitTest.ClickYes();
            deleteUnitTest.IsDialogClosed();
            // Waits for the tree to reload after confirming, so the presence check below does not
            // read the tree before the node is gone.
            NodeTree.WaitForTreeLoading();
            // The second argument tells IsNodeVisible which state is expected. The assertion
            // passes only when that call returns true.
            FrameworkUnitTestAssertion.Assert(IsUnitTestPresent(name, false),
                "Fail: After deleting unit test from flow desginer it does't get deleted");
        }
        public bool IsUnitTestPresent(string testName, bool expected = true)
        {
            return NodeTree.IsNodeVisible(testName, expected);
        }
        public void AssertUnitTestsCount(int expected)
        {
            NodeTree.Expand("Unit Tests");
            NodeTree.AssertChildNodeCount("Unit Tests", expected, "Unit Tests count does not matched");
        }

        public void RemoveSampleData(string name)
        {
            NodeTree.PerformActionOnNode(name,
                s => { s.FindElementSafeWithWait(By.ClassName("dp-delete-icon"), 10).Click(); });
            var confirmDialog = new ConfirmDialog(this, "Confirm");
            confirmDialog.ClickYes();
            WaitUntilSpinnerGone();
        }
        #endregion

        #region Helper
        private void OpenSamplesAndUnitTestsTab()
        {
            // The ":contains" pseudo-selector matches the tab by its visible text inside the
            // toolbox container, waiting up to 5 for it to appear.
            IWebElement tab = _driver.GetWaitableDriver(5).GetElementByCssSelector(container, "li:contains('Samples / Unit Tests')");
            // Clicks and waits for the reload only when the tab is not already active, so repeated
            // construction does not trigger a needless reload.
            if (!tab.HasClass("active"))
            {
                tab.Click();
                DesignerTestHelper.WaitReloading(_driver);
            }
        }

        public void AddNewSampleData(bool createSampleType, string name, RuleBuilderInput[] ruleBuilderInputs, string newTypeName = null, string selectSampleType = null)
        {
            // Opens the New Sample dialog from the "Sample Data" node. Fields are then filled in
            // form order, and the form is only submitted at the end.
            var addNewSampleDataPropertyGrid = AddNew("Sample Data", "New Sample");
            addNewSampleDataPropertyGrid.IsColumnPropertyEditorDialog = true;

            // SelectType
            var createSampleTypeBool = addNewSampleDataPropertyGrid.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Create Sample Type");
            createSampleTypeBool.Value = createSampleType;
            // An existing type is selected only when no new type is being created and a name is
            // given. Otherwise the combo is left at its current value.
            if (!createSampleType && !string.IsNullOrEmpty(selectSampleType))
            {
                var sampleTypeEditor = addNewSampleDataPropertyGrid.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Select Sample Type");
                sampleTypeEditor.ClickOnDropDownButton();
                sampleTypeEditor.SelectItem(selectSampleType);
            }

            // Name
            var sampleDataName = addNewSampleDataPropertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
            sampleDataName.Text = name;

            // Enter New Type Name
            if (createSampleType && !string.IsNullOrEmpty(newTypeName))
            {
                var newTypeNameEditor = addNewSampleDataPropertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("New Type Name");
                newTypeNameEditor.Text = newTypeName;
            }

            //Adding Attributes
            Array.ForEach(ruleBuilderInputs, ruleBuilderInput =>
            {
                if (ruleBuilderInput.Type == typeof(string))
                {
                    var createStringAttribute = addNewSampleDataPropertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>(ruleBuilderInput.DataLabel);
                    createStringAttribute.Text = ruleBuilderInput.Value as string;
                }
                else if (ruleBuilderInput.Type == typeof(int))
                {
                    var createIntAttribute = addNewSampleDataPropertyGrid.PropertyGrid.GetEditorByDataLabel<DigitsEditor>(ruleBuilderInput.DataLabel);
                    createIntAttribute.ValueAsInt = (int)ruleBuilderInput.Value;
                }
                else if (ruleBuilderInput.Type == typeof(bool))
                {
                    var createBoolAttribute = addNewSampleDataPropertyGrid.PropertyGrid.GetEditorByDataLabel<BoolEditor>(ruleBuilderInput.DataLabel);
                    createBoolAttribute.Value = (bool)ruleBuilderInput.Value;
                }
            });

            // Submits once after all fields are set, then blocks until the spinner is gone so the
            // next step sees the saved sample.
            addNewSampleDataPropertyGrid.SubmitValueOnPropertyGrid();
            WaitUntilSpinnerGone();
        }
        #endregion
    }
}
