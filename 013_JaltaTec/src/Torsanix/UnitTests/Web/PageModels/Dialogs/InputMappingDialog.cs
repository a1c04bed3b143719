/*
 * Page object for an input mapping dialog, used by UI tests to inspect and change how inputs are
 * mapped. The left tree holds data nodes, found by their "jsdatalabel" text and typed by "jstype".
 * The right panel holds input nodes, found by their "mappingeditor-label" text. Every lookup reads
 * the live page again from the container that the MappingDialog base found, so each poll inside
 * WaitUntil sees current elements. The Has/Is checks return the last value their polling predicate
 * computed, and the Assert methods pass that value to FrameworkUnitTestAssertion with the last
 * observed state in the message. A test can drag an input node onto a left node and then check the
 * data path shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web;
using OpenQA.Selenium;
using SeleniumExtras.WaitHelpers;
using OpenQA.Selenium.Interactions;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;

namespace Torsanix.UnitTests.Web.PageModels.Dialogs
{
    public class InputMappingDialog: MappingDialog
    {
        /// <summary>
        /// The title passed to the base is "Input Mapping: " followed by the step name, so the
        /// default gives "Input Mapping: Show Form".
        /// </summary>
        public InputMappingDialog(BasePage page,string stepName = "Show Form") : base(page,"Input Mapping: "+ stepName)
        {
        }

        #region Treepanel actions left

        //Tree panel actions
        private IWebElement LeftTreePanel { get => mappingContainer.FindElementSafe(By.ClassName("input-mapping-left-tree")); }
        /// <summary>
        /// Only displayed nodes count, so a node that is present but not visible is treated as
        /// absent by every lookup that uses this list.
        /// </summary>
        private IWebElement[] AllLeftTreeNode { get => LeftTreePanel.FindElementsSafe(By.ClassName("mapping-editor-node-info")).Where(i => i.Displayed).ToArray(); }

        /// <summary>
        /// Matches the label text exactly and returns the first match when labels repeat, or null
        /// when none matches.
        /// </summary>
        private IWebElement GetLeftTreeNode(string node)
        {
            return AllLeftTreeNode.FirstOrDefault(i => i.FindElementSafe(By.ClassName("jsdatalabel")).Text == node);
        }

        /// <summary>
        /// The predicate stores its outcome in result, and that stored value is what the method
        /// returns once WaitUntil finishes.
        /// </summary>
        public bool HasLeftTreeNodeWithWait(string node, int timeout = 5)
        {
            bool result = false;
            WaitUntil(
                  () =>
                  {
                      return result = GetLeftTreeNode(node) != null;
                  }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// Reads the node once with no waiting, so the node must already be displayed when this is
        /// called.
        /// </summary>
        public bool IsLeftTreeNodeHasCorrectType(string node, string type)
        {
            return GetLeftTreeNode(node).FindElementSafe(By.ClassName("jstype")).Text == type;
        }

        private IWebElement GetLeftTreeNodeExpandIcon(string node)
        {
            return GetLeftTreeNode(node).FindElementSafe(By.ClassName("list-caret"));
        }
        /// <summary>
        /// While the node is collapsed the predicate stays false, so this check can last the full
        /// timeout before it returns false.
        /// </summary>
        public bool IsLeftTreeNodeExpanded(string node, int timeout = 5)
        {
            bool result = false;
            WaitUntil(
                 () =>
                 {
                     return result = GetLeftTreeNodeExpandIcon(node).HasClass("list-caret-down");
                 }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// Clicking the caret toggles the node, so the click happens only when the node is not
        /// already expanded. Expanding a collapsed node can therefore first spend up to five
        /// seconds in the expanded check.
        /// </summary>
        public void ExpandLeftTreeNodeNode(string node)
        {
            if (!IsLeftTreeNodeExpanded(node))
                GetLeftTreeNodeExpandIcon(node).Click();
        }
        public void CollapseLeftTreeNodeNode(string node)
        {
            if (IsLeftTreeNodeExpanded(node))
                GetLeftTreeNodeExpandIcon(node).Click();

        }

        /// <summary>
        /// A new grid is built on each get and is scoped to the left tree panel.
        /// </summary>
        public BasePropertyGrid PropertyGrid { get => new BasePropertyGrid(this, LeftTreePanel); }
        #endregion

        #region operate DataInput panels

        private IWebElement RightTreePanel { get => mappingContainer.FindElementSafe(By.ClassName("input-mapping-right-tree")); }
        private IWebElement[] AllInputNodes { get => RightTreePanel.FindElementsSafe(By.ClassName("mapping-editor-node-info")).Where(i => i.Displayed).ToArray(); }

        /// <summary>
        /// actualCount keeps the count from the last poll, so a failure message reports what the
        /// page showed at the end of the wait.
        /// </summary>
        public void AssertNumberOfInputNodes(int expectedCount, int timeout = 5)
        {
            bool result = false;
            int actualCount = 0;
            WaitUntil(
                () =>
                {
                    actualCount = AllInputNodes.Count();
                    return result = actualCount == expectedCount;
                }, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, $"Fail: Not getting expected input count on the mapping dialog, expected '{expectedCount}' but getting '{actualCount}'.");
        }
        /// <summary>
        /// SequenceEqual compares in order, so expected {"a","b"} against displayed {"b","a"} fails
        /// even though the same labels are present.
        /// </summary>
        public void AssertInputNodes(string[] expectedNodes, string failMessage, int timeout = 5)
        {
            bool result = false;
            List<string> actualNodes = new List<string>();
            WaitUntil(
                () =>
                {
                    actualNodes = AllInputNodes.Select(i => i.FindElementSafe(By.ClassName("mappingeditor-label")).Text).ToList();
                    return result = actualNodes.SequenceEqual(expectedNodes);
                }, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result,"Fail: "+failMessage+", expected '"+string.Join(",", expectedNodes) + "', but getting '" + string.Join(",", actualNodes) + "'");
        }
        private IWebElement GetInputNode(string node)
        {
            return AllInputNodes.FirstOrDefault(i => i.FindElementSafe(By.ClassName("mappingeditor-label")).Text == node);
        }

        public bool HasInputNodeWithWait(string node, int timeout = 5)
        {
            bool result = false;
            WaitUntil(
                   () =>
                   {
                       return result = GetInputNode(node) != null;
                   }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// The whole polling wait runs inside DoSafeFromStaling. The node is looked up again on
        /// every poll rather than held across attempts.
        /// </summary>
        public void AssertInputNodeType(string node,string expectedType,int timeout=5)
        {
            bool result = false;
            string actualType=null;
            DoSafeFromStaling(()=> {
                WaitUntil(() => {
                    actualType = GetInputNode(node).FindElementSafe(By.ClassName("mapping-editor-type-label")).Text;
                    return result = actualType == expectedType;
                }, TimeSpan.FromSeconds(timeout));                
            });
            FrameworkUnitTestAssertion.Assert(result, "Fail: Not getting expected type for node '" + node + "', expected type as '" + expectedType + "' but getting '" + actualType + "'.");
        }

        private IWebElement GetInputNodeActionIcon(string node)
        {
            return GetInputNode(node).FindElementSafe(By.ClassName("selectmapping"));
        }
        public void ClickOnInputNodeActionIcon(string node)
        {
            GetInputNodeActionIcon(node).Click();
        }

        public void AssertMappingTypeSelectedForInput(string node,string expectedMapping,string failMessage,int timeout=5)
        {
            bool result = false;
            string actualMapping=null;
            WaitUntil(()=> {
                // Each run of characters that are not letters is removed without regard to case,
                // so a value of "Map-To 1" becomes "MapTo" before it is compared with
                // expectedMapping.
                actualMapping = Regex.Replace(GetInputNodeActionIcon(node).GetAttribute("value"), "[^A-Z]+", "", RegexOptions.IgnoreCase);
                return result = actualMapping == expectedMapping;
            },TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result,"Fail: "+failMessage+", expected mapping type as '"+ expectedMapping + "' but getting '"+actualMapping+"'.");
        }

        // d&d between sides
        public void ConnectInputToLeftNode(string rightNode, string leftNode)
        {
            // Both elements are looked up once with no waiting, so the source input node and the
            // target left node must both be displayed. The drag goes from the right panel onto the
            // left tree.
            Actions actions = new Actions(_driver);
            IWebElement sourceNode = GetInputNode(rightNode);
            IWebElement destinationNode = GetLeftTreeNode(leftNode);
            actions.DragAndDrop(sourceNode, destinationNode).Build().Perform();
        }

        public bool IsCorrectDataPathDisplayed(string node, string dataPath, int timeout = 5)
        {
            bool result = false;
            WaitUntil(
                 () =>
                 {
                     // The data path is read from the nearest ".dp-me-node" ancestor. If that
                     // ancestor or its path element is missing, the chain yields null, so the
                     // check passes only when dataPath is also null.
                     return result = GetInputNode(node).FindParent(".dp-me-node")?.FindElementSafe(By.ClassName("mappingeditor-datapath"))?.Text == dataPath;
                 }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        #endregion
    }
}
