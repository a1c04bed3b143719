/*
 * Page model for a dialog located by its title through the base Dialog constructor. It exposes the
 * dialog's container and body and drives its OK and Cancel buttons. The OK button selector is
 * virtual, so subclasses can point it at a different id.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    [Description("The 'Choose Action Handler' dialog.")]
    [ExcludeFromCodeCoverage]
    // ReSharper disable once UnusedMember.Global
    public class ActionHandlerDialog : Dialog
    {
        [Description("The container just containing this dialog.")]
        public IWebElement Container { get; set; }

        [Description("The body of this dialog.")]
        public IWebElement DialogBody { get; set; }

        public ActionHandlerDialog(BasePage page, string dialogTitle, string bodySelector = ".ui-dialog-content", bool canMaximize = false, bool canMinimize = false)
            : base(page, dialogTitle, bodySelector, canMaximize, canMinimize)
        {
            Container = ContainerElement;
            DialogBody = DialogBodyElement;
        }

        protected virtual string OKButtonCssSelector => "#btOK";

        /// <summary>
        /// Not cached: each read of OkButtonText and each ClickOnOkButton searches the container
        /// again, passing 10 as the wait argument.
        /// </summary>
        private IWebElement OkButton => Container.FindElementSafeWithWait(By.CssSelector(OKButtonCssSelector), 10);

        public string OkButtonText => OkButton.Text;

        public void ClickOnOkButton() => OkButton.Click();

        /// <summary>
        /// Clicks the cancel button on the dialog.
        /// </summary>
        public void ClickOnCancel()
        {
            // This is a substring match on id, so any element whose id contains btCancel matches.
            // Unlike the OK button, it has no wait.
            Container.FindElementSafe(By.CssSelector("[id*='btCancel']")).Click();
        }
    }
}
