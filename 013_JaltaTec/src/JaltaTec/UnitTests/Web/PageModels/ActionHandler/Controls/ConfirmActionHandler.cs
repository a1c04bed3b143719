/*
 * Reads the label text from a confirmation dialog whose title defaults to "Move Folder to Root".
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls
{
    public class ConfirmActionHandler : BaseActionHandler
    {
        public ConfirmActionHandler(BasePage page, string dialogTitle = "Move Folder to Root") : base(page, dialogTitle)
        {

        }

        public string GetMessage()
        {
            // Returns null if the label lookup yields null.
            return DialogBodyElement.FindElementSafe(By.ClassName("confirmLabel"))?.Text;
        }
    }
}
