/*
 * Base page model for modal dialogs. A constructor resolves the whole dialog element and its
 * content element in one of three ways. It then builds a DialogTitleBar over the container for the
 * title, close, maximize, minimize and restore actions. Subclasses pass their lookups in through
 * DialogParameters and may override ValidationContainer so the lazily created ValidationProvider
 * knows where to read messages. State checks such as IsMaximized, IsDialogDisplayed and
 * IsDialogClosed poll with WaitUntil and return the last result they observed.
 */
using System;
using System.Drawing;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Validation;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class Dialog : BaseSubPage
    {
        /// <summary>
        /// Used as the body selector only when the dialog is found by container selector.
        /// </summary>
        public const string DIALOG_BODY_SELECTOR = ".ui-dialog-content";

        public IWebElement ContainerElement { get; set; } //the whole dialog
        public IWebElement DialogBodyElement { get; set; } //dialog content

        private DialogTitleBar TitleBar { get; set; }
        private ValidationProvider validation;

        /// <summary>
        /// Reading this property on a dialog that does not override it throws
        /// NotSupportedException. It is read lazily through the lambda in
        /// InitializeValidationParam.
        /// </summary>
        protected virtual IWebElement ValidationContainer => throw new NotSupportedException();

        protected Dialog(BasePage page, string dialogTitle, string bodySelector, bool canMaximize = true, bool canMinimize = true) :
                this(new DialogParameters { BasePage = page, DialogTitle = dialogTitle, BodyCssSelector = bodySelector, CanMaximize = canMaximize, CanMinimize = canMinimize })
        {
        }

        /// <summary>
        /// Initializes the dialog with specified container selector
        /// </summary>
        /// <param name="containerSelector">Dialog container CssSelector that is pointing to a .ui-dialog element</param>
        protected Dialog(BasePage page, string containerSelector = ".ui-dialog", bool canMaximize = true, bool canMinimize = true) :
                this(new DialogParameters { BasePage = page, ContainerCssSelector = containerSelector, CanMaximize = canMaximize, CanMinimize = canMinimize })
        {
        }

        /// <summary>
        /// The driver comes from the parameters when set, otherwise from BasePage. A title takes
        /// precedence over a container selector, which takes precedence over a body-only lookup.
        /// </summary>
        protected Dialog(DialogParameters dialogParameters) : base(dialogParameters.Driver ?? dialogParameters.BasePage.GetDriver())
        {
            if (!string.IsNullOrEmpty(dialogParameters.DialogTitle))
            {
                ContainerElement = WebElementHelper.GetDialogByTitle(WaitableDriver, dialogParameters.DialogTitle);
                // In the title path the body is found with BodyCssSelector and a 10-second wait.
                // The container path below uses DIALOG_BODY_SELECTOR with no wait.
                DialogBodyElement = ContainerElement.FindElementSafeWithWait(By.CssSelector(dialogParameters.BodyCssSelector), 10);
            }
            else if (!string.IsNullOrEmpty(dialogParameters.ContainerCssSelector))
            {
                ContainerElement = WebElementHelper.GetDialog(WaitableDriver, dialogParameters.ContainerCssSelector);
                DialogBodyElement = ContainerElement.FindElementSafe(By.CssSelector(DIALOG_BODY_SELECTOR));
            }
            else
            {
                // With neither a title nor a container selector, the body is searched across the
                // whole page, and the container is its nearest .ui-dialog ancestor.
                DialogBodyElement = _driver.FindElementSafeWithWait(By.CssSelector(dialogParameters.BodyCssSelector), 10);
                ContainerElement = DialogBodyElement.FindParent(".ui-dialog");
            }

            // This must come last because DialogTitleBar reads ContainerElement in its
            // constructor.
            TitleBar = new DialogTitleBar(this, dialogParameters.CanMaximize, dialogParameters.CanMinimize);
        }

        public Size Size => ContainerElement.Size;

        public string GetTitle()
        {
            return TitleBar.GetTitle();
        }

        public override void Close()
        {
            TitleBar.ClickClose();
        }

        public bool IsMaximizeIconDisplayed => TitleBar.IsMaximizeIconDisplayed;

        public void Maximize()
        {
            TitleBar.ClickMaximize();
        }

        public bool IsMaximized(bool isTitleBarHidden = false)
        {
            bool result = false;
            // The dialog counts as maximized when both overlay dimensions exceed the dialog's by
            // less than 5. For example, an 800x1000 overlay against a 797x996 dialog gives
            // differences of 3 and 4, so it passes. With isTitleBarHidden, 72 is added to the
            // dialog height before subtracting.
            WaitUntil(() => result = FindElementByCss(".ui-widget-overlay").Size.Height - (isTitleBarHidden ? Size.Height + 72 : Size.Height) < 5 &&
                                     FindElementByCss(".ui-widget-overlay").Size.Width - Size.Width < 5, TimeSpan.FromSeconds(15));
            return result;
        }

        public void Minimize()
        {
            TitleBar.ClickMinimize();
        }

        public void Restore()
        {
            TitleBar.ClickRestore();
        }

        public bool IsTitleBarDisplayed => TitleBar.IsDisplayed;

        public bool IsDialogDisplayed(TimeSpan? timeout = null)
        {
            var result = false;

            // A null timeout is passed straight through to WaitUntil. A dialog whose body was
            // never found reports false.
            DoSafeFromStaling(() => WaitUntil(() => result = DialogBodyElement != null && DialogBodyElement.Displayed, timeout));

            return result;
        }

        public bool IsDialogClosed()
        {
            var isDialogClosed = false;

            WaitUntil(() =>
            {
                try
                {
                    isDialogClosed = !ContainerElement.Displayed;
                }
                catch (StaleElementReferenceException)
                {
                    // A stale container means the element has left the DOM, which is counted as
                    // closed.
                    isDialogClosed = true;
                }

                return isDialogClosed;
            });

            return isDialogClosed;
        }

        /// <summary>
        /// Returns whether the title matched within 10 seconds. It asserts nothing itself.
        /// </summary>
        public bool AssertTitleWithWait(string expectedTitle)
        {
            var result = false;

            WaitUntil(()=> result = GetTitle() == expectedTitle, TimeSpan.FromSeconds(10));

            return result;
        }

        /// <summary>
        /// Validation provider that will work only if there is an appropriate ValidationContainer
        /// </summary>
        public ValidationProvider Validation
        {
            get
            {
                // The provider is rebuilt when it was never created or has gone stale, so callers
                // always get one that is bound to the current page.
                if (validation == null || validation.IsStale())
                    validation = new ValidationProvider(InitializeValidationParam());

                return validation;
            }
        }

        private ValidationParameters InitializeValidationParam()
        {
            return new ValidationParameters
            {
                GetValidationContainer = () => ValidationContainer,
                Driver = _driver,
                Page = this
            };
        }

        public void AssertHeaderStyle(string css, string cssValue, string message)
        {
            TitleBar.AssertStyle(css, cssValue, message);
        }

        public void AssertBodyStyle(string css, string cssValue, string message)
        {
            AssertCssValue(DialogBodyElement, css, cssValue, message);
        }

        public void AssertFooterStyle(string css, string cssValue, string message)
        {
            // The footer is the .ui-dialog-buttonpane inside the container, looked up with a
            // 10-second wait.
            var footer = ContainerElement.FindElementSafeWithWait(By.ClassName("ui-dialog-buttonpane"), 10);
            AssertCssValue(footer, css, cssValue, message);
        }

    }
}
