/*
 * Page object for the rich text input dialog. It gives access to the rich text control inside the
 * dialog body and a way to confirm with OK.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.PageModels;

namespace Torsanix.UnitTests.Web.PageModels.Dialogs
{
   public class RichTextInputDialog:Dialog
    {
        public RichTextInputDialog(BasePage page,string dialogTitle= "Rich Text Input") :base(page, dialogTitle, ".ui-dialog-content", true, true)
        {
        }
        /// <summary>
        /// This field caches the control on first access of RichText, so every later access returns
        /// that same instance, bound to DialogBodyElement.
        /// </summary>
        RichTextControl richTextControl = null;
        public RichTextControl RichText
        {
            get
            {
                if(richTextControl==null)
                richTextControl = new RichTextControl(_driver, DialogBodyElement);
                return richTextControl;
            }
        }

        public void OK()
        {
            // The OK button is looked up again under the container each time this is called.
            ContainerElement.FindElementSafe(By.Id("btnOk")).Click();
        }
    }
}
