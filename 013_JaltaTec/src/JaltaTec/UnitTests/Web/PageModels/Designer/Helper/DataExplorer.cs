/*
 * Page model for a designer's data-selection panel, used by UI tests: it wraps the panel's
 * container element as a ToolBox and exposes its contents as a TreeView built over that same
 * container.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Designers;

namespace JaltaTec.UnitTests.Web.PageModels.Designer.Helper
{
    #region Data selection
    public class DataExplorer : ToolBox
    {
        public DataExplorer(BaseDesignerPage designerPage, IWebElement container) : base(designerPage, container)
        {
        }

        public override TreeView NodeTree
        {
            get
            {
                // The tree is built once, on first access, and the same instance is returned on
                // later reads.
                if (this.nodeTree == null)
                    this.nodeTree = new TreeView(this._driver, this.container, true, true);

                return this.nodeTree;
            }
        }
    }
    #endregion
}
