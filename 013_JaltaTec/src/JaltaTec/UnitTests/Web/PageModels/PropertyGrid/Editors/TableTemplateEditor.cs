/*
 * Holds two page models. The table template editor's three-dots button opens the edit-template
 * dialog. That dialog finds its cell data view and OK button when it is constructed, and builds a
 * cells table layout over the data view on first access.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class TableTemplateEditor : BaseEditor
    {
        public TableTemplateEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

        public void OpenEditTemplateDialog()
        {
            FieldContainer.FindElementSafe(By.ClassName("dp-three-dots-btn-blue")).Click();
        }
    }

    public class EditTemplateDialog : JaltaTec.UnitTests.Web.PageModels.Dialogs.Dialog
    {
        IWebElement cellDataView;
        IWebElement okBtn;

        CellsTableLayout CellsTableLayout = null;
        /// <summary>
        /// Elements are looked up once here, so create the dialog instance only after the dialog is
        /// shown.
        /// </summary>
        public EditTemplateDialog(BasePage page) : base(page,".dp-dialog", true,true) {
            cellDataView = FindElementByCss(DialogBodyElement, "#CellDataView", true);
            okBtn = ContainerElement.FindElementSafe(By.Id("btnOk"));
        }

        public void ClickOnOKBtn()
        {
            okBtn.Click();
        }

        public CellsTableLayout CellsLayout
        {
            get
            {
                if (CellsTableLayout == null)
                    CellsTableLayout = new CellsTableLayout(this,cellDataView);
                return CellsTableLayout;
            }
        }
    }

   
}
