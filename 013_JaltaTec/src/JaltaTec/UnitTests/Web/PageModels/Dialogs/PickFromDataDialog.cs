/*
 * Models the "Pick Data" dialog: a tree view created on first access, and a Pick action that
 * confirms the choice.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class PickFromDataDialog:Dialog
    {
        public  PickFromDataDialog(BasePage page):
            base(page, "Pick Data", ".ui-dialog-content",true,true)
        {
        }

        TreeView treeView = null;
        public TreeView TreeView
        {
            get
            {
                // Built once and never rebuilt, so it keeps the tree element found on first
                // access.
                if (treeView == null)
                {
                    IWebElement treeContainer = FindElementByCss(DialogBodyElement, ".form-data-picker-tree");
                    treeView = new TreeView(_driver, treeContainer, false, true);
                }
                return treeView;
            }
        }

        public void Pick()
        {
            DoSafeFromStaling(() =>
            {
                // The button is found at click time rather than being cached.
                var pickButton = ContainerElement.FindElementSafe(By.Id("dataDefinitionPickerOK"));
                pickButton.Click();
            });
        }
    }
}
