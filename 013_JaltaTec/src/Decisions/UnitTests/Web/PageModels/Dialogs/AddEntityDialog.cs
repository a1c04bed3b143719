/*
 * Models a dialog that shows an entity tree with a search box. The constructor locates the visible
 * tree holder inside the dialog body and wraps it in a TreeView. The TreeView property finds the
 * holder again whenever the held one is no longer displayed.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.PageModels.Dialogs
{
    class AddEntityDialog : JaltaTec.UnitTests.Web.PageModels.Dialogs.Dialog
    {
        private IWebElement treeContainer;
        public JaltaTec.UnitTests.Web.PageModels.Common.SearchBox Searchbox = null;
        private JaltaTec.UnitTests.Web.PageModels.Controls.TreeView treeView = null;

        public AddEntityDialog(BasePage page, string dialogName)
            : base(page, dialogName, ".ui-dialog-content", true, true)
        {
            // The ':visible' filter picks the tree holder that is showing now, not any hidden
            // holder that may also be in the dialog body.
            treeContainer = WaitableDriver.GetElementByCssSelector(DialogBodyElement, ".treeHolderDiv:visible", false);
            treeView = new TreeView(_driver, treeContainer, false, true);
            Searchbox = new JaltaTec.UnitTests.Web.PageModels.Common.SearchBox(_driver, DialogBodyElement);
        }

        public TreeView TreeView
        {
            get
            {
                // The tree is rebuilt when the cached holder is hidden, so callers always get a
                // tree bound to the holder that is visible now.
                if (treeView == null || !treeContainer.Displayed)
                {
                    treeContainer = WaitableDriver.GetElementByCssSelector(DialogBodyElement, ".treeHolderDiv:visible", false);
                    treeView = new TreeView(_driver, treeContainer, false, true);
                }
                return treeView;
            }

        }

        public void ClickOnAddButton()
        {
            // The Add button is searched in the whole dialog container, not just its body.
            var addElement = ContainerElement.FindElementSafe(By.Id("btnAdd"));
            addElement.Click();
        }


    }
}
