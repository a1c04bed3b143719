/*
 * Models the merge editor's field tree on top of TreeView, taking its driver from the owning page.
 * Clicking a node does not click its label: it hovers over the node's container and presses the
 * .dp-add-icon button inside it, asserting that the button exists. Expanding clicks the node icon
 * only when the node is not already expanded.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    /// <summary>
    /// MergeTree
    /// Tree of Merge Editor component.
    /// </summary>
    public class MergeTree : TreeView
    {
        public MergeTree(BasePage basePage, IWebElement mergeTree) : base(basePage.GetDriver(), mergeTree, false, false)
        {
            // Unless the owner is a BaseDataControl, anchor nodes are looked up by the
            // merge-text-field class instead of the value TreeView holds.
            if (!(basePage is BaseDataControl))
                anchorNodeClassName = "merge-text-field";
        }
        public override TreeView Click(string nodeName)
        {
            DoSafeFromStaling(() =>
            {
                // The node's nearest ancestor with nodeClassName is used because the add-field
                // button is searched for inside that container, not inside the node text.
                var parentElement = GetNode(nodeName).FindParent("." + nodeClassName);
                parentElement.ScrollIntoView();
                if (parentElement != null)
                    parentElement.Hover();

                var addField = GetAddFieldButton(parentElement);
                addField.Click();
            });

            return this;
        }

        public override TreeView Expand(string nodeName)
        {
            // The click is skipped when the node is already expanded, so calling Expand twice
            // clicks the icon at most once.
            if (!IsExpanded(nodeName, false))
                GetNode(nodeName).FindParent("." + nodeClassName).FindElementSafe(By.ClassName(nodeIconClassName)).ScrollIntoView().Click();

            return this;
        }

        /// <summary>
        /// MergeTree.GetAddFieldButton
        /// </summary>
        /// <param name="parentElement">Parent element.</param>
        /// <param name="assert">Decides if assertion should be done.</param>
        /// <returns>Add field button.</returns>
        private IWebElement GetAddFieldButton(IWebElement parentElement, bool assert = true)
        {
            var addField = parentElement.FindElementSafe(By.CssSelector(".dp-add-icon"));
            // With assert set to false, a missing button is returned as null instead of failing
            // the test.
            if (assert) FrameworkUnitTestAssertion.AssertNotNull(addField, $"Add field button not found on merge tree");
            return addField;
        }
    }
}
