/*
 * Page model for a designer's step panel, used by UI tests: it exposes the panel's steps as a
 * TreeView built lazily over the container and tells that tree which CSS class marks a selected
 * step.
 */
using JaltaTec.UnitTests.Web.Designers;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Designer.Helper
{
    #region Step explorer

    public class StepExplorer : StepsByStep
    {
        public StepExplorer(BaseDesignerPage designerPage, IWebElement container) : base(designerPage, container)
        {
        }

        public override TreeView NodeTree
        {
            get
            {
                if (this.nodeTree == null)
                    this.nodeTree = new TreeView(this._driver, this.container, true, true);

                // This is reassigned on every read, not only when the tree is created, so the tree
                // tests node selection against this step-specific class.
                nodeTree.selectedNodeClassName = "dp-steps-tree__node-content--selected";

                return this.nodeTree;

            }
        }
    }

    #endregion
}
