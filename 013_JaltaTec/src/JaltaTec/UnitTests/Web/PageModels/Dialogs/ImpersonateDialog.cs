/*
 * Models the "Login As" dialog: a test picks an account from its options, then triggers
 * impersonation.
 */
using OpenQA.Selenium;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class ImpersonateDialog : Dialog
    {
        public ImpersonateDialog(BasePage page, string dialogTitle = "Login As", string bodySelector = ".ui-dialog-content", bool canMaximize = false, bool canMinimize = false)
            : base(page, dialogTitle, bodySelector, canMaximize, canMinimize)
        { }

        public ImpersonateDialog PickAccount(string emailAddress)
        {
            DoSafeFromStaling(() => DialogBodyElement.FindElements(By.TagName("option")).FirstOrDefault(s => s.Text.Contains(emailAddress))?.Click());
            return this;
        }

        /// <summary>
        /// FindElement throws if the button is absent.
        /// </summary>
        public void Impersonate() => DoSafeFromStaling(() => DialogBodyElement.FindElement(By.Id("btImpersonateDialogImpersonate")).Click());
    }

}
