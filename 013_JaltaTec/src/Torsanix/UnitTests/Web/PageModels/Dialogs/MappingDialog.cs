/*
 * Base class for the mapping dialogs. Its constructor finds the mapping root container and the
 * confirm and cancel buttons once, so the dialog must already be open when an instance is created.
 * Subclasses search inside mappingContainer for their panels.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using OpenQA.Selenium;

namespace Torsanix.UnitTests.Web.PageModels.Dialogs
{
    public class MappingDialog: Dialog
    {
        protected IWebElement mappingContainer;
        protected IWebElement cancel;
        protected IWebElement ok = null;
        public MappingDialog(BasePage page,string dialogTitle): base(page, dialogTitle, ".mappingeditor", true, true)
        {
            mappingContainer = FindElementByCss(DialogBodyElement, ".mappingeditor-root-container", true);
            // The buttons are matched by an id that contains the prefix, because only the start of
            // each id is fixed.
            ok = mappingContainer.FindElementSafe(By.CssSelector("[id*='btnConfirm_']"));
            cancel = mappingContainer.FindElementSafe(By.CssSelector("[id*='btnCancel_']"));
        }

        /// <summary>
        /// Clicks the button element found at construction. It is not looked up again.
        /// </summary>
        public void OK()
        {
            ok.Click();
        }
        public void Cancel()
        {
            cancel.Click();
        }
    }
}
