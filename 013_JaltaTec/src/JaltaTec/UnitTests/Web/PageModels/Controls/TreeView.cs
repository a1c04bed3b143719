/*
 * Drives a tree control in browser tests through Selenium, for either the older jstree markup or
 * the newer dpc-tree markup, chosen once in the constructor by InitializeSelectors. Most public
 * queries and actions first resolve a node by its visible text through GetNode, which tries an
 * exact match and then a substring match. They then climb from that anchor to the enclosing node
 * element to read its expand icon, expanded class or children. Lookups sit inside WaitUntil
 * predicates, usually wrapped in DoSafeFromStaling, and each evaluation recomputes its result from
 * the live page. The state shared between calls is the selector strings, the container element and
 * the rootNodes list that the RootNodes getter refills and GetRootNodes then reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    // Added the 'isNewSelectors' property to decide which selectors need to use according to new and old tree made using "Tree.SelectTrees" control.
    public class TreeView : BaseSubPage
    {
        /// <summary>
        /// Root element that every search is scoped to. It is set once by the constructor, handed
        /// out by PerformActionOnContainer and checked by IsStale.
        /// </summary>
        private readonly IWebElement treeContainer = null;

        /// <summary>
        /// Refilled on each read of RootNodes. GetRootNodes reads the RootNodes getter once and
        /// then iterates this field, so those two steps must stay in that order.
        /// </summary>
        private List<IWebElement> rootNodes = new List<IWebElement>();

        /// <summary>
        /// The selector strings below are assigned together by InitializeSelectors.
        /// treeContainerulClassName is only used by the XPath search, to find the tree's list
        /// element.
        /// </summary>
        internal string treeContainerulClassName;
        internal string anchorNodeClassName;
        internal string nodeClassName;
        internal string rootNodeCssSelector;
        internal string nodeIconClassName;
        internal string selectedNodeClassName;
        internal string expandedNodeClassName;
        internal string loadingSpinnerClassName;
        /// <summary>
        /// When true, nodes are found with an XPath text test. When false, the Text of each anchor
        /// element is read and compared.
        /// </summary>
        internal bool useXpath;

        /// <summary> Tree view works on old code which is written for the jstree.
        /// In order to migrate new code well, we need to write tests again.
        /// And we dont have to write existing tests again So added support
        /// for isNewSelectors using which we decide which selectors to use according
        /// to old or new Trees.</summary>
        public TreeView(RemoteWebDriver driver, IWebElement container, bool isNewSelectors = false, bool useXpath = true)
            : base(driver)
        {
            this.treeContainer = container;
            this.useXpath = useXpath;
            // Must run before any lookup, because every selector field stays null until it does.
            InitializeSelectors(isNewSelectors);
        }

        /// <summary>
        /// Tries an exact text match first, giving it a 2 second element wait, then a substring
        /// match with no extra wait. Both run inside a WaitUntil bounded by timeout seconds. A
        /// found node is hovered before it is returned; if nothing matched, node stays null.
        /// </summary>
        protected IWebElement GetNode(string nodeName, int timeout=10)
        {
            IWebElement node = null;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    // Use 'YYY A/YYY Abc' to also select 'A/YYY Abc' without matching 'YYY Abc'
                    node = GetNodeWithTextEqualsOrContains(nodeName, true, 2);
                    // Falls back to a substring match, so 'Abc' can still resolve to an anchor
                    // whose text only contains it.
                    if (node == null)
                        node = GetNodeWithTextEqualsOrContains(nodeName, false, 0);

                    // A node that went stale between the lookup and this check does not end the
                    // wait.
                    return node != null && !node.IsStale();
                },
                TimeSpan.FromSeconds(timeout));
                node?.Hover();
            });
            return node;
        }

        /// <summary>
        /// Returns true when the node's presence matches isVisibleExpected within timeout seconds,
        /// and false otherwise.
        /// </summary>
        public bool IsNodeVisible(string nodeName, bool isVisibleExpected= true, int timeout = 5, bool checkInAdvanced = false)
        {
            return  CheckNodeVisibility(nodeName,isVisibleExpected, timeout);
        }

        /// <summary>
        /// When the node should be visible, each attempt gives GetNode a 1 second budget and also
        /// requires Displayed. When it should be absent, an exact-text search with zero wait must
        /// return null. result keeps the last attempt's value, so false means the expectation never
        /// held.
        /// </summary>
        private bool CheckNodeVisibility(string nodeName, bool isVisibleExpected, int timeout)
        {
            var result = false;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    if (isVisibleExpected)
                    {
                        var element = GetNode(nodeName, 1);
                        result = element != null && element.Displayed;
                    }                       
                    else
                        result = GetNodeWithTextEqualsOrContains(nodeName, true,0) == null;
                    
                    return result;
                },
                TimeSpan.FromSeconds(timeout));
            });
            return result;
        }

        /// <summary> It is private as we don't want to expose it
        /// everyone should always use IsParentNode(string) method. </summary>
        /// <param name="node">It must be a sub node of the tree container element.</param>
        private bool IsNodeIconDislplayed(IWebElement node, int timeout = 5)
        {
            IWebElement iconButton = null;
            bool result = false;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    // Climbs from the anchor to the enclosing node element and looks for its
                    // expand icon there. A null anywhere along the chain leaves iconButton null,
                    // which gives false.
                    iconButton = node?.FindParent("." + nodeClassName)?.FindElementSafe(By.ClassName(nodeIconClassName));
                    result = iconButton != null && iconButton.Displayed;
                    return result;
                },
                TimeSpan.FromSeconds(timeout));
            });
            return result;
        }

        /// <summary> If node is parent node (that means node is expandable) then icon is visible
        /// otherwise not visible. </summary>
        /// <param name="node">It must be sub node of the tree container element. </param>
        private bool IsParentNode(IWebElement node, int timeout = 5)
        {
            return IsNodeIconDislplayed(node, timeout);
        }

        /// <summary>
        /// Resolves the node with GetNode's default 10 second budget, then checks its icon for up
        /// to timeout seconds.
        /// </summary>
        public bool IsParentNode(string nodeName, int timeout = 5)
        {
            return IsNodeIconDislplayed(GetNode(nodeName), timeout);
        }

        private bool IsExpanded(IWebElement node, bool wait)
        {
            // wait true gives the expanded-class check 10 seconds and false gives it 1 second.
            // Expand(string) passes false, so its check on a collapsed node is bounded by one
            // second.
            var timeoutToWait = wait ? TimeSpan.FromSeconds(10) : TimeSpan.FromSeconds(1);
            bool isExpanded = false;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    // Expansion is read from the class of the nearest li ancestor of the anchor,
                    // not from the anchor itself.
                    isExpanded = node.FindParent("li").HasClass(expandedNodeClassName);
                    return isExpanded;
                }, timeoutToWait);
            });

            return isExpanded;
        }

        public bool IsExpanded(string nodeName, bool wait = true)
        {
            return IsExpanded(GetNode(nodeName), wait);
        }

        /// <summary> For dymanically generated childnodes.</summary>
        public bool IsChildNodeExpanded(string parentNode, object childNodeNameOrIndex, bool exactMatch = false, bool wait = true)
        {
            // GetChildNode finds the child by name or index and asserts that it exists before the
            // expanded check runs.
            return IsExpanded(GetChildNode(parentNode, childNodeNameOrIndex, exactMatch), wait);
        }

        /// <summary>don't call this method for leaf node in tree, before calling call IsParentNode(string) method.</summary>
        private void Expand(IWebElement node, bool wait = true)
        {
            // Clicks only nodes that show an expand icon and are not already expanded, so calling
            // Expand twice does not toggle a node closed.
            if (IsParentNode(node) && !IsExpanded(node, wait))
            {
                node.FindParent("." + nodeClassName).FindElementSafe(By.ClassName(nodeIconClassName)).Click();
                // The click can start loading children. Waiting here keeps later child lookups
                // from reading a half-built list.
                WaitForTreeLoading();
            }
        }

        /// <summary>
        /// Passes wait false, so a collapsed node is detected within one second instead of ten.
        /// </summary>
        public virtual TreeView Expand(string nodeName)
        {
            Expand(GetNode(nodeName), false);
            return this;
        }

        public virtual TreeView ExpandChildNode(string parentNode, object childNodeNameOrIndex, bool exactMatch = false)
        {
            Expand(GetChildNode(parentNode, childNodeNameOrIndex, exactMatch), false);
            return this;
        }

        public TreeView Collapse(string nodeName)
        {
            // IsExpanded(string) waits up to 10 seconds for the expanded class. Collapsing a node
            // that is already closed therefore spends that budget and clicks nothing.
            if (IsExpanded(nodeName))
                GetNode(nodeName).FindParent("." + nodeClassName).FindElementSafe(By.ClassName(nodeIconClassName)).Click();

            return this;
        }

        /// <summary>
        /// Gives GetNode 60 seconds and asserts that the node exists before clicking it.
        /// </summary>
        public virtual TreeView Click(string nodeName)
        {
            DoSafeFromStaling(() =>
            {
                var element = GetNode(nodeName, 60);
                FrameworkUnitTestAssertion.AssertNotNull(element, $@"Element with name: {nodeName} is not present in Tree View");
                element.Click();
            });
            return this;
        }

        public virtual Action.ContextMenu ContextClick(string nodeName)
        {
            // The returned ContextMenu wraps the same driver, for working with the menu opened by
            // the right click.
            GetNode(nodeName).ContextClick();
            return new Action.ContextMenu(_driver);
        }

        /// <summary> Hover on node.</summary>
        public TreeView Hover(string node)
        {
            GetNode(node)?.Hover();
            return this;
        }

        /// <summary> It perform the given action on node of tree if the node is not null & displayed. </summary>
        /// <param name="nodePath">Contains the node name that you want to perform action on</param>
        public void PerformActionOnNode(string nodePath, Action<IWebElement> action)
        {
            // Allows up to 60 seconds to resolve the node. A missing node throws a plain Exception
            // instead of going through the assertion helper.
            IWebElement node = GetNode(nodePath, 60);
            if (node == null)
                throw new Exception($"Fail: Control with name '{nodePath}' does not found.");

            // The node must also be displayed before it is passed to action.
            WaitUntil(() =>
            {
                return node.Displayed;
            });
            action(node);
        }

        /// <summary> Available in new tree </summary>
        protected IWebElement SelectedNodeElement
        {
            get
            {
                IWebElement element = null;
                DoSafeFromStaling(() =>
                {
                    WaitUntil(() =>
                    {
                        // Takes the first element in the container that carries the selected-node
                        // class, and accepts it only once it is displayed.
                        element = treeContainer.FindElementSafe(By.ClassName(selectedNodeClassName));
                        return element != null && element.Displayed;
                    });
                });
                return element;
            }
        }

        /// <summary> Available in new tree </summary>
        public string SelectedNode
        {
            get
            {
                string name = null;
                DoSafeFromStaling(() =>
                {
                    // Gives the text of the selected element, or null when none was found.
                    name = SelectedNodeElement?.Text;
                });
                return name;
            }
        }

        /// <summary> Available in new tree </summary>
        public void AssertSelectedNode(string expectedNode, string failMessage, int timeout = 10)
        {
            var result = false;
            WaitUntil(() =>
            {
                // result keeps the outcome of the last comparison for the assertion below. The
                // failure message reads SelectedNode again to show the actual value.
                return result = SelectedNode == expectedNode;
            }, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, $"{failMessage},  expected selected node '{expectedNode}' but getting '{SelectedNode}' ");
        }

        /// <summary> Available in new tree </summary>
        /// <param name="timeout"> in seconds</param>
        public bool NodeHasFocus(string nodeName, int timeout = 10)
        {
            var result = false;
            WaitUntil(() =>
            {
                IWebElement node = GetNode(nodeName);
                // Focus is read from a fixed hovered class name, whatever isNewSelectors was.
                return result = node.HasClass("jstree-hovered");
            }, TimeSpan.FromSeconds(timeout));

            return result;
        }

        /// <summary>Right click context menu on selected node.</summary>
        public Action.ContextMenu ContextClickOnSelectedNode()
        {
            var selectedElement = SelectedNodeElement;
            // Asserts that a selection exists before hovering over it and right-clicking it.
            if (selectedElement == null)
                FrameworkUnitTestAssertion.AssertAlways("Any node should be selected");

            selectedElement.Hover().ContextClick();
            return new Action.ContextMenu(_driver);
        }

        /// <summary> Available in new tree </summary>
        protected List<IWebElement> RootNodes
        {
            get
            {
                WaitUntil(() =>
                {
                    // Collects the root li elements through rootNodeCssSelector and keeps only the
                    // displayed ones. The wait ends once at least one is found and the first is
                    // not stale.
                    rootNodes = FindElementsByCss(treeContainer, rootNodeCssSelector, false)
                                            .Where(i => i.Displayed).ToList();

                    return rootNodes.Count() > 0 && !rootNodes.FirstOrDefault().IsStale();
                }, TimeSpan.FromSeconds(10));

                return rootNodes;
            }
        }

        /// <summary> Available in new tree </summary>
        public List<string> GetRootNodes()
        {
            var nodesValue = new List<string>();
            DoSafeFromStaling(() =>
            {
                // Cleared at the start of the block, so running it again does not append duplicate
                // names.
                nodesValue.Clear();
                string newNodeString;

                // Reading RootNodes refreshes rootNodes, which the loop below then walks.
                if (RootNodes.Count() > 0)
                {
                    foreach ( var treeNode in rootNodes )
                    {
                        newNodeString = treeNode.Text;
                        // Keeps only the first line of a root element's text. For example,
                        // 'Docs\r\nReports' has '\n' at index 5, so Substring gives 'Docs\r' and
                        // TrimEnd gives 'Docs'.
                        if ( newNodeString.Contains("\n") )
                            newNodeString = newNodeString.Substring(0, newNodeString.IndexOf('\n')).TrimEnd('\r');

                        nodesValue.Add(newNodeString);
                    }
                }
            });
            return nodesValue;
        }

        public bool HasRootNode(string rootNode, int timeout = 5)
        {
            bool hasRootNode = false;
            WaitUntil(() =>
            {
                // Membership is an exact, case-sensitive comparison with the first-line texts from
                // GetRootNodes.
                hasRootNode = GetRootNodes().Contains(rootNode);
                return hasRootNode;
            }, TimeSpan.FromSeconds(timeout));

            return hasRootNode;
        }

        /// <summary> Available in new tree </summary>
        public void AssertRootNodes(string[] expectedRootNodes, string failMessage, int timeout = 5)
        {
            bool result = false;
            string[] actualRootNodes = null;
            WaitUntil(() =>
            {
                actualRootNodes = GetRootNodes().ToArray();
                // SequenceEqual makes both order and count matter: expected {A,B} fails against
                // actual {B,A}.
                result = actualRootNodes.SequenceEqual(expectedRootNodes);
                return result;
            }, TimeSpan.FromSeconds(timeout));

            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected root nodes " +
                string.Join(",", expectedRootNodes) + " but getting : " + string.Join(",", actualRootNodes));
        }

        /// <summary> Available in new tree </summary>
        public void AssertRootNodesCount(int expectedCount, string failMessage, int timeout = 5)
        {
            bool result = false;
            int actualCount = 0;
            WaitUntil(() =>
            {
                // Counts first-line root texts, so only displayed roots are included.
                actualCount = GetRootNodes().Count();
                result = actualCount == expectedCount;
                return result;
            }, TimeSpan.FromSeconds(timeout));

            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected root nodes count {expectedCount} but getting : {actualCount}");
        }

        /// <summary> gets visible child nodes of given node. </summary>
        public List<string> GetChildrenNodes(string parentNodeName)
        {
            // Expands the parent first so its children are rendered. The collected names are the
            // Text values of the children's anchor elements.
            Expand(parentNodeName);
            var childNodesValue = new List<string>();
            DoSafeFromStaling(() =>
            {
                childNodesValue.Clear();
                var childNodes = GetAllChildrenNodes(parentNodeName);
                if (childNodes != null && childNodes.Count() > 0)
                {
                    foreach (var node in childNodes)
                    {
                        childNodesValue.Add(node.Text);
                    }
                }
            });
            return childNodesValue;
        }

        private IWebElement[] GetAllChildrenNodes(string parentNodeName)
        {
            IWebElement[] children = GetAllChildrenList(parentNodeName);
            // Maps each child node element to its anchor child, whose text is used for names and
            // comparisons.
            return children?.Select(s => 
                s.FindElementSafe(By.ClassName(anchorNodeClassName))).ToArray();
        }

        private IWebElement[] GetAllChildrenList(string parentNodeName)
        {
            // Climbs from the parent's anchor to its node element and collects the elements
            // beneath it that have the node class. A parent that cannot be found gives null, not
            // an empty array.
            return GetNode(parentNodeName)?.FindParent("." + nodeClassName)?.FindElementsSafe(By.ClassName(nodeClassName)).ToArray();
        }

        public void AssertChildNodeCount(string parentNodeName, int childNodeCount, string failMessage, int timeout = 10)
        {
            bool result = false;
            int actualCount =  0;
            WaitUntil(() =>
            {
                // GetChildrenNodes expands the parent on every attempt. This clicks nothing once
                // the parent is already open.
                actualCount = GetChildrenNodes(parentNodeName).Count();
                return result = actualCount == childNodeCount;
            },
            TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected count as '{childNodeCount}' but getting '{actualCount}'.");
        }

        private IWebElement GetChildNode(string parentNode, object childNodeNameOrIndex, bool exactMatch)
        {
            IWebElement childNode = null;
            // A string selects a child by its text. Any other value is unboxed as int and used as
            // a zero-based position, so passing a long, for example, throws InvalidCastException.
            if (childNodeNameOrIndex.GetType().Equals(typeof(string)))
            {
                DoSafeFromStaling(() =>
                {
                    WaitUntil(() =>
                    {
                        if (exactMatch)
                            childNode = GetAllChildrenNodes(parentNode).FirstOrDefault(s => s.Text.Equals(childNodeNameOrIndex));
                        else
                            childNode = GetAllChildrenNodes(parentNode).FirstOrDefault(s => s.Text.Contains((string)childNodeNameOrIndex));

                        return childNode != null;
                    },
                    TimeSpan.FromSeconds(20));
                });
            }
            else
            {
                WaitUntil(() =>
                {
                    childNode = GetAllChildrenNodes(parentNode).ElementAtOrDefault((int)childNodeNameOrIndex);
                    return childNode != null;
                },
                TimeSpan.FromSeconds(20));
            }
            // Runs after both branches, so an unmatched name or an out-of-range index is reported
            // here.
            FrameworkUnitTestAssertion.AssertNotNull(childNode, $"There is no child node with the NameOrIndex: {childNodeNameOrIndex} is present inside parent node: {parentNode}");
            return childNode;
        }

        public TreeView ClickOnChildNode(string parentNode, string ChildNode, bool exactMatch = false)
        {
            var childNode = GetChildNode(parentNode, ChildNode, exactMatch);
            childNode.Click();
            // After the click, waits for the portal spinner instead of the tree's own loading
            // class.
            WaitForPortalSpinner();
            return this;
        }

        public TreeView ClickOnChildNode(string parentNode, int index)
        {
            // exactMatch has no effect on the index path.
            var childNode = GetChildNode(parentNode, index, true);
            childNode.Click();
            WaitForPortalSpinner();
            return this;
        }

        public  void AssertChildNodes(string parentNode, string[] childNodes, string failMessage)
        {
            DoSafeFromStaling(() =>
            {
                bool result = false;
                string[] actualNodes = null;
                WaitUntil(() =>
                {
                    actualNodes = GetChildrenNodes(parentNode).ToArray();
                    // Order matters: the child texts must equal childNodes position by position.
                    result = actualNodes.SequenceEqual(childNodes);
                    return result;
                }, TimeSpan.FromSeconds(15));

                FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, Expected : {string.Join(", ", childNodes)}, Actual : {string.Join(", ", actualNodes)}");
           });
        }

        public bool HasChildrenNodes(string parentNode, params string[] childNodes)
        {
            bool hasChildren = false;
            DoSafeFromStaling(() =>
            {
                // wait till node is rendered if node hangs then node shows up as "Xyzz..." instead of Xyzz
                WaitUntil(() =>
                {
                    // Except leaves the requested names that are missing from the child texts.
                    // True therefore means every requested name is present; extra children do not
                    // matter, and passing no names gives true.
                    return hasChildren = !childNodes.Except(GetChildrenNodes(parentNode)).Any();

                }, TimeSpan.FromSeconds(10));
            });

            return hasChildren;
        }

        public bool HasChildNode(string parentNode, string childNode, bool exactMatch = true)
        {
            bool hasChildren = false;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    if(exactMatch)
                        hasChildren = GetChildrenNodes(parentNode).Any(s => s.Equals(childNode));
                    else
                        hasChildren = GetChildrenNodes(parentNode).Any(s => s.Contains(childNode));

                    return hasChildren;
                }, TimeSpan.FromSeconds(3));
            });
            return hasChildren;
        }

        public void PerformActionOnChildNode(string parentNode, object childNodeNameOrIndex, Action<IWebElement> action, bool exactMatch = false)
        {
            IWebElement childNode = GetChildNode(parentNode, childNodeNameOrIndex, exactMatch);
            action(childNode);
        }

        private IWebElement IconImageElement(string nodeName)
        {
            // Looks for an img inside the node's anchor. HasIconImage treats a null result as no
            // icon.
            return GetNode(nodeName).FindElementSafe(By.TagName("img"));
        }

        public bool HasIconImage(string nodeName)
        {
            return IconImageElement(nodeName) != null;
        }

        public bool AssertIconImage(string nodeName, string source, bool reletive = true)
        {
            // Returns the result of HasSource for the caller to check.
            return IconImageElement(nodeName).HasSource(source, reletive) ;
        }

        public void AssertColor(string nodeName, string color)
        {
            // Reads the CSS color of the node's name element, located by a fixed class name
            // whatever isNewSelectors was.
            AssertCssValue(GetNode(nodeName).FindElementSafe(By.ClassName("dp-folder-tree__name")), "color",
               color, $"Fail:'{nodeName}' folder does not has expected color.");
        }

        public void PerformActionOnContainer(Action<IWebElement> action)
        {
            action(treeContainer);
        }

        public void WaitForTreeLoading()
        {
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    // First waits up to 2 seconds for the spinner to appear, so the second wait
                    // cannot pass before loading has even started.
                    return treeContainer.FindElementSafe(By.ClassName(loadingSpinnerClassName)) != null;
                }, TimeSpan.FromSeconds(2));

                WaitUntil(() =>
                {
                    // Then waits until no spinner element remains in the container.
                    return treeContainer.FindElementSafe(By.ClassName(loadingSpinnerClassName)) == null;
                });
            });
        }

        public bool IsStale()
        {
            // Checks only whether the container element itself has gone stale.
            return treeContainer.IsStale();
        }

        private void InitializeSelectors(bool isNew)
        {
            // Holds two fixed selector sets: dpc-tree classes for the new tree and jstree classes
            // for the old one. In both, the root selector targets the li children of the tree's
            // list.
            if (isNew)
            {
                treeContainerulClassName = "dpc-tree";
                anchorNodeClassName = "dpc-tree-node__content";
                nodeClassName = "dpc-tree-node";
                rootNodeCssSelector = ".dpc-tree > li";
                nodeIconClassName = "dpc-tree-node__chevron";
                selectedNodeClassName = "dpc-tree-node__content--selected";
                expandedNodeClassName = "dpc-tree-node--expanded";
                loadingSpinnerClassName = "dp-spinner";
            }
            else
            {
                treeContainerulClassName = "jstree-container-ul";
                anchorNodeClassName = "jstree-anchor";
                nodeClassName = "jstree-node";
                // The old root selector also requires a .jstree-default ancestor, so a container
                // without that class yields no roots.
                rootNodeCssSelector = ".jstree-default ul.jstree-container-ul > li";
                nodeIconClassName = "jstree-icon";
                selectedNodeClassName = "jstree-clicked";
                expandedNodeClassName = "jstree-open";
                loadingSpinnerClassName = "jstree-loading";
            }
        }

        private IWebElement GetNodeWithTextEqualsOrContains(string nodeName, bool textEquals, int timeout)
        {
            IWebElement node = null;
            if (useXpath)
            {         
                // Exact mode uses normalize-space, so ' Reports ' in the markup matches 'Reports'.
                // Contains mode is a plain substring test on the element's own text node.
                string textExpression = textEquals ? $"normalize-space(text())= '{nodeName}'" : $"contains(text(),'{nodeName}')";

                // Added "descendant::" just after "//" to make it work when xpath used with FindChild()
                node = treeContainer.FindElementSafeWithWait(By.XPath(
                    $".//*[contains(@class,'{treeContainerulClassName}')]" +
                    $"//descendant::*[{textExpression}]"), timeout);

                // The text match may land on an element inside the anchor, so it is lifted to its
                // anchor ancestor before use.
                if (node != null)
                {
                    if (!node.HasClass(anchorNodeClassName))
                        node = node.FindParent("." + anchorNodeClassName);

                    // The anchor's full Text must equal nodeName exactly, or the exact match is
                    // discarded. For example, an anchor whose full text reads 'Reports (3)' is
                    // rejected for 'Reports'.
                    if (textEquals && node.Text != nodeName)
                        return null;
                }
            }
            else
            {
                // Without XPath, exact mode compares anchor texts case-insensitively through the
                // helper's waitable driver created with 5. Contains mode scans once and is
                // case-sensitive.
                if (textEquals)
                    node = WebTestsHelper.GetWaitableDriver(_driver, 5).UntilWithoutTimeout(d =>
                    {
                        return treeContainer.FindElementsSafe(By.ClassName(anchorNodeClassName))
                               .FirstOrDefault(s => s.Text.Equals(nodeName, StringComparison.OrdinalIgnoreCase));
                    });
                else
                    node = treeContainer.FindElementsSafe(By.ClassName(anchorNodeClassName))
                               .FirstOrDefault(s => s.Text.Contains(nodeName));
            }

            return node;
        }
    }
}
