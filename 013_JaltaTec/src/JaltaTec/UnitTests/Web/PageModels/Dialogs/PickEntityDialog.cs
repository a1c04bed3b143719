/*
 * Models the entity picker dialog. It keeps a search box and a tree view over the visible tree
 * holder, and rebuilds the tree view whenever that holder stops being displayed. ClickOnPickButton
 * confirms the choice.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class PickEntityDialog : Dialog
    {
        private IWebElement treeContainer;
        public SearchBox Searchbox = null;
       private TreeView treeView = null;
        public PickEntityDialog(BasePage page, string dialogName = "Pick Entity") :
            base(page, dialogName, ".ui-dialog-content", true, true)
        {
            // Only a visible tree holder is targeted, since the body may hold more than one.
            treeContainer = WaitableDriver.GetElementByCssSelector(DialogBodyElement, ".treeHolder:visible");
            treeView = new TreeView(_driver, treeContainer, false, true);
            Searchbox = new SearchBox(_driver, DialogBodyElement);
        }

        public TreeView TreeView
        {
            get
            {
                // Rebuilding when the cached holder is hidden makes TreeView follow whichever
                // holder is visible now.
                if (treeView == null || !treeContainer.Displayed)
                {
                    treeContainer = WaitableDriver.GetElementByCssSelector(DialogBodyElement, ".treeHolder:visible");
                    treeView = new TreeView(_driver, treeContainer, false, true);
                }
                return treeView;
            }
        }

        /// <summary>
        /// Confirms with the picker's OK button in the container.
        /// </summary>
        public void ClickOnPickButton() => ContainerElement.FindElementSafe(By.Id("ctl00_Content_EntityPicker_btnOK")).Click();

    }
}
