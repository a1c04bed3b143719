/*
 * Page object for the output mapping dialog, the mirror image of the input dialog. Here the output
 * nodes sit on the left and are found by "mappingeditor-label". The right tree holds data nodes,
 * found by "jsdatalabel" and typed by "jstype". Lookups query the live page under the base class's
 * mapping container on every call. The wait-based checks return the last result their polling
 * predicate produced. A test drags an output node onto a right-tree node and can then check the
 * displayed data path, the mapping shown on the action icon, and whether nodes are expanded.
 */
using System;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web;
using OpenQA.Selenium;
using SeleniumExtras.WaitHelpers;
using OpenQA.Selenium.Interactions;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;

namespace Torsanix.UnitTests.Web.PageModels.Dialogs
{
    public class OutputMappingDialog: MappingDialog
    {
        /// <summary>
        /// Unlike the input dialog, the title is fixed to "Output Mapping: Show Form" and cannot be
        /// set by the caller.
        /// </summary>
        public OutputMappingDialog(BasePage page): base(page,"Output Mapping: Show Form")
        {
        }

        #region operate left panels
        private IWebElement LeftTreePanel { get => mappingContainer.FindElementSafe(By.ClassName("output-mapping-left-tree")); }  
        /// <summary>
        /// Hidden output nodes are filtered out, so only displayed ones can be matched.
        /// </summary>
        private IWebElement[] AllOutputNodes { get => LeftTreePanel.FindElementsSafe(By.ClassName("mapping-editor-node-info")).Where(i => i.Displayed).ToArray(); }
        /// <summary>
        /// Uses an exact label match and returns the first hit, or null when no label matches.
        /// </summary>
        private IWebElement GetOutputNode(string node)
        {
            return AllOutputNodes.FirstOrDefault(i => i.FindElementSafe(By.ClassName("mappingeditor-label")).Text == node);
        }

        public bool HasOutputNodeWithWait(string node, int timeout = 5)
        {
            bool result = false;
            WaitUntil(
                   () =>
                   {
                       return result = GetOutputNode(node) != null;
                   }, TimeSpan.FromSeconds(timeout));
            return result;
        }


        /// <summary>
        /// Reads the node without waiting, so the node must already be displayed.
        /// </summary>
        public bool IsOutputNodeHasCorrectType(string node, string type)
        {
            return GetOutputNode(node).FindElementSafe(By.ClassName("mapping-editor-type-label")).Text == type;
        }

        private IWebElement GetOutputNodeActionIcon(string node)
        {
            return GetOutputNode(node).FindElementSafe(By.ClassName("selectmapping"));
        }
        public void ClickOnOutputNodeActionIcon(string node)
        {
            GetOutputNodeActionIcon(node).Click();
        }

        /// <summary>
        /// Compares the icon's visible text after trimming. The input dialog instead reads the
        /// value attribute and strips everything but letters.
        /// </summary>
        public bool IsCorrectMappingSelectedForOutput(string node, string expectedMapping, int timeout = 5)
        {
            bool result = false;
            WaitUntil(
               () =>
               {
                   return result = GetOutputNodeActionIcon(node).Text.Trim() == expectedMapping;
               }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        // d&d between sides
        public void ConnectOutputToRightNode(string leftNode,string rightNode)
        {
            // The drag runs from the left output node to the right tree node, the reverse of the
            // input dialog. Both are looked up once with no wait.
            Actions actions = new Actions(_driver);
            IWebElement sourceNode = GetOutputNode(leftNode);
            IWebElement destinationNode = GetRightTreeNode(rightNode);
            actions.DragAndDrop(sourceNode, destinationNode).Build().Perform();
        }

        public bool IsCorrectDataPathDisplayed(string node,string dataPath,int timeout=5)
        {
            bool result = false;
            WaitUntil(
                 () =>
                 {
                     // If the ".dp-me-node" ancestor or its path element is missing, the chain
                     // gives null and the check fails unless dataPath is null.
                     return result=GetOutputNode(node).FindParent(".dp-me-node")?.FindElementSafe(By.ClassName("mappingeditor-datapath"))?.Text == dataPath;
                 }, TimeSpan.FromSeconds(timeout));
           return result;
        }

        private IWebElement GetOutputNodeExpandIcon(string node)
        {
            return GetOutputNode(node).FindElementSafe(By.ClassName("list-caret"));
        }

        /// <summary>
        /// A collapsed node keeps the predicate false, so this can wait the full timeout before it
        /// returns false.
        /// </summary>
        public bool IsOutputNodeExpanded(string node, int timeout = 5)
        {
            bool result = false;
            WaitUntil(
                 () =>
                 {
                     return result = GetOutputNodeExpandIcon(node).HasClass("list-caret-down");
                 }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// The caret toggles, so it is clicked only when the node's state differs from the one
        /// wanted.
        /// </summary>
        public void ExpandOutputNodeNode(string node)
        {
            if (!IsOutputNodeExpanded(node))
                GetOutputNodeExpandIcon(node).Click();
        }
        public void CollapseOutputNodeNode(string node)
        {
            if (IsOutputNodeExpanded(node))
                GetOutputNodeExpandIcon(node).Click();
        }


        #endregion


        #region operate right panels

        private IWebElement RightTreePanel { get => mappingContainer.FindElementSafe(By.ClassName("output-mapping-right-tree")); }  // root element
        private IWebElement[] AllRightTreeNode { get => RightTreePanel.FindElementsSafe(By.ClassName("mapping-editor-node-info")).Where(i => i.Displayed).ToArray(); }
        /// <summary>
        /// Right-tree nodes are matched by the "jsdatalabel" text, not by the label class used for
        /// output nodes.
        /// </summary>
        private IWebElement GetRightTreeNode(string node)
        {
            return AllRightTreeNode.FirstOrDefault(i => i.FindElementSafe(By.ClassName("jsdatalabel")).Text == node);
        }

        public bool HasRightTreeNodeWithWait(string node, int timeout = 5)
        {
            bool result = false;
            WaitUntil(
                   () =>
                   {
                       return result = GetRightTreeNode(node) != null;
                   }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// Reads the "jstype" text immediately, so the node must already be displayed.
        /// </summary>
        public bool IsRightTreeNodeHasCorrectType(string node, string type)
        {
            return GetRightTreeNode(node).FindElementSafe(By.ClassName("jstype")).Text == type;
        }

        private IWebElement GetRightTreeNodeExpandIcon(string node)
        {
            return GetRightTreeNode(node).FindElementSafe(By.ClassName("list-caret"));
        }

        public bool IsRightTreeNodeExpanded(string node, int timeout = 5)
        {
            bool result = false;
            WaitUntil(
                 () =>
                 {
                     return result = GetRightTreeNodeExpandIcon(node).HasClass("list-caret-down");
                 }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        public void ExpandRightTreeNodeNode(string node)
        {
            if (!IsRightTreeNodeExpanded(node))
                GetRightTreeNodeExpandIcon(node).Click();
        }
        public void CollapseRightTreeNodeNode(string node)
        {
            if (IsRightTreeNodeExpanded(node))
                GetRightTreeNodeExpandIcon(node).Click();
        }
        /// <summary>
        /// A new grid is created on each get, scoped to the right tree panel.
        /// </summary>
        public BasePropertyGrid PropertyGrid { get => new BasePropertyGrid(this, RightTreePanel); }

        #endregion

    }
}
