using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.ActionHandler
{
    public partial class BaseActionHandler : ActionHandlerDialog
    {
        protected IWebElement handlerHolder = null;
        /// <summary>
        /// The dialog is looked up by title. The handler holder is captured once here and can be
        /// null when it is absent.
        /// </summary>
        public BaseActionHandler(BasePage page, string dialogTitle) : base(page, dialogTitle, ".ui-dialog-content", false, false)
        {
            handlerHolder = this.DialogBodyElement.FindElementSafe(By.Id("handlerHolder"));
        }

        /// <summary>
        /// The element that holds the handler's inputs; handlers whose inputs sit elsewhere override it.
        /// </summary>
        protected virtual IWebElement ActionHandlerContainer => handlerHolder;

        /// <summary>
        /// Validation messages are read from the handler container instead of the default location.
        /// </summary>
        protected override IWebElement ValidationContainer => this.ActionHandlerContainer;
    }
}
